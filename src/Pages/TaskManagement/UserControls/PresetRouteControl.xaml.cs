/*
 * Shows the stored preset routes in a list view and lets the user add, edit or delete them. Reload
 * fetches every PresetRouteV row through the main window's database interface and replaces the
 * list's items. Each button handler calls Reload again once the database call reports success, and
 * shows a message box if it fails. Editing and adding both open EditPresetRoutePage in a modal
 * EditWindow through ShowEditPage, then convert the page's DataContext to a PresetRoute before
 * saving it.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using MManager.Common;
using MManager.Models;
using MManager.Pages.TaskManagement.Pages;
using MManager.Remote.StationInterfaces;
using MShared.Common;
using MStation.Entities;

namespace MManager.Pages.TaskManagement.UserControls;
/// <summary>
/// PresetRouteControl.xaml 的交互逻辑
/// </summary>
public partial class PresetRouteControl : UserControl
{
    /// <summary>
    /// Resolves the application's main window on each access; it is null when that window is not a
    /// MainWindow.
    /// </summary>
    MainWindow win => Application.Current.MainWindow as MainWindow;
    public PresetRouteControl()
    {
        InitializeComponent();
    }
    public async Task Reload()
    {
        try
        {
            // If the list call throws, the error is logged and the list view keeps its previous
            // items.
            var lst = await win.Intf<DBInterface>().List<PresetRouteV>();
            ObservableCollection<PresetRouteV> routes = new ObservableCollection<PresetRouteV>(lst);
            listView.ItemsSource = routes;
        }
        catch (Exception e) { Logger.Error(this, e); }
    }
    private async void btnEdit_Click(object sender, RoutedEventArgs e)
    {
        // The button's CommandParameter carries the row id; a sender that is not a Button gives
        // -1, which the id > 0 check then skips.
        long id = long.Parse((sender as Button)?.CommandParameter.ToString() ?? "-1");
        if (id > 0)
        {
            var lst = listView.ItemsSource as ObservableCollection<PresetRouteV>;
            // The row comes from the items already listed, not from a new query, and is converted
            // to the view model the edit page binds to.
            var data = lst?.First(i => i.id == id);
            var item = EntityConvertor.Convert<PresetRouteVModel>(data);
            EditPresetRoutePage page = new EditPresetRoutePage() { DataContext = item };
            if (ShowEditPage(page, false))
            {
                var route = EntityConvertor.Convert<PresetRoute>(page.DataContext);
                if (await win.Intf<DBInterface>().Update(route, true))
                {
                    await Reload();
                }
                else
                {
                    MessageBox.Show("保存失败了.");
                }
            }
        }
    }
    private async void btnDelete_Click(object sender, RoutedEventArgs e)
    {
        long id = long.Parse((sender as Button)?.CommandParameter.ToString() ?? "-1");
        // A delete needs both a positive id and OK in the confirmation box.
        if (id > 0 && MessageBox.Show("您确认要删除吗？", "提示", MessageBoxButton.OKCancel) == MessageBoxResult.OK)
        {
            if (await win.Intf<DBInterface>().Delete<PresetRoute>(id))
            {
                await Reload();
            }
            else
                MessageBox.Show("删除失败了.");
        }
    }
    private async void btnAppend_Click(object sender, RoutedEventArgs e)
    {
        EditPresetRoutePage page = new EditPresetRoutePage() { DataContext = new PresetRouteVModel() };
        if (ShowEditPage(page, true))
        {
            var data = EntityConvertor.Convert<PresetRoute>(page.DataContext);
            if (await win.Intf<DBInterface>().Append(data, true))
            {
                await Reload();
            }
            else
            {
                MessageBox.Show("添加失败了.");
            }
        }
    }
    bool ShowEditPage(EditPresetRoutePage page, bool append)
    {
        // Hidden, unlike Collapsed, keeps the id box's layout space, so the form keeps the same
        // layout in both modes.
        page.txtId.Visibility = append ? Visibility.Hidden : Visibility.Visible;
        EditWindow win = new EditWindow()
        {
            Title = (append ? "添加" : "编辑") + "预置点",
            Height = 450,
        };
        win.frmEdit.Navigate(page);
        // ShowDialog returns a nullable bool, so only an explicit true counts as confirmed;
        // closing the window returns false.
        return win.ShowDialog() == true;
    }
}

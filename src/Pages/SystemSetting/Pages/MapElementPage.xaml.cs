/*
 * Lists map elements from the station database and lets the user add, edit or delete them. Adding
 * and editing open an EditMapElementPage inside a modal EditWindow. After the window is confirmed,
 * the page's DataContext is converted to a MapElement and sent through DBInterface. On success
 * Reload rebuilds the list. On failure a message box is shown. Reload is also queued from the
 * constructor; its errors are logged and posted to the home page's system messages.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Controls;
using MManager.Common;
using MManager.Remote.StationInterfaces;
using MShared.Common;
using MStation.Entities;

namespace MManager.Pages.SystemSetting.Pages;

public partial class MapElementPage : Page
{
    private MainWindow? win => System.Windows.Application.Current.MainWindow as MainWindow;
    public MapElementPage()
    {
        InitializeComponent();
        Dispatcher.BeginInvoke(Reload);
    }
    /// <summary>
    /// Replaces the list's ItemsSource with a new collection on every call, so the edit handler
    /// always searches the latest loaded rows.
    /// </summary>
    private async Task Reload()
    {
        try
        {
            List<MapElementV> lst = await win!.Intf<DBInterface>().List<MapElementV>();
            ObservableCollection<MapElementV> collection = new ObservableCollection<MapElementV>(lst);
            listView.ItemsSource = collection;
        }
        catch(Exception ex)
        {
            Logger.Error(this, ex);
            (win!.pages[(int)MainWindow.NavigPage.Home] as Home.HomePage)?.AddSysMsg(ex.Message);
        }
    }
    private async void btnEdit_Click(object sender, System.Windows.RoutedEventArgs e)
    {
        // The row id comes from the clicked button's CommandParameter; when sender is not a Button
        // the id becomes -1 and the id > 0 check skips the edit.
        long id = long.Parse((sender as Button)?.CommandParameter.ToString() ?? "-1");
        if (id > 0)
        {
            // Finds the row in the collection that Reload last bound to the list view.
            var current = (listView.ItemsSource as ObservableCollection<MapElementV>)?.FirstOrDefault(i=>i.id== id);
            var data = EntityConvertor.Convert<Models.MapElementVModel>(current!);
            EditMapElementPage page = new EditMapElementPage() { DataContext = data };
            if (ShowEditPage(page, false))
            {
                // DataContext is read again after the dialog because the edit page reassigns it
                // when data is collected.
                var rv = EntityConvertor.Convert<MapElement>(page.DataContext);
                // When Update returns false, a failure message is shown and the list is not
                // reloaded.
                if (await win!.Intf<DBInterface>().Update<MapElement>(rv, true))
                {
                    await Reload();
                }
                else
                {
                    System.Windows.MessageBox.Show("保存失败了.");
                }
            }
        }
    }

    private async void btnDelete_Click(object sender, System.Windows.RoutedEventArgs e)
    {
        long id = long.Parse((sender as Button)?.CommandParameter.ToString() ?? "-1");
        if (id > 0)
        {
            // Deletion goes ahead only when the user presses OK; Cancel leaves the element
            // untouched.
            if (System.Windows.MessageBox.Show("您确认要删除吗？", "提示", System.Windows.MessageBoxButton.OKCancel)
                == System.Windows.MessageBoxResult.OK)
            {
                if (await win!.Intf<DBInterface>().Delete<MapElement>(id))
                {
                    await Reload();
                }
                else
                {
                    System.Windows.MessageBox.Show("删除失败了.");
                }
            }

        }
    }

    private async void btnAppend_Click(object sender, System.Windows.RoutedEventArgs e)
    {
        // An append starts from a new, empty model.
        EditMapElementPage page = new EditMapElementPage() { DataContext = new Models.MapElementVModel() };
        if (ShowEditPage(page, true))
        {
            var data = EntityConvertor.Convert<MapElement>(page.DataContext);
            if (await win!.Intf<DBInterface>().Append(data, true))
            {
                await Reload();
            }
            else
            {
                System.Windows.MessageBox.Show("添加失败了.");
            }
        }
    }
    private bool ShowEditPage(EditMapElementPage page, bool append)
    {
        // The id field is hidden when appending and shown when editing.
        page.txtId.Visibility = append ? System.Windows.Visibility.Collapsed : System.Windows.Visibility.Visible;
        EditWindow win = new EditWindow
        {
            Title = (append ? "添加" : "编辑") + "地图元素",
            Height = 450,
            Width = 680,
        };
        win.frmEdit.Navigate(page);
        // Only a dialog result of exactly true counts as confirmed, and any other result returns
        // false.
        return win.ShowDialog() == true;
    }
}

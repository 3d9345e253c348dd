/*
 * Lists the light button records from the station database in a list view and lets the user add,
 * edit or delete them. Each action opens EditLightButtonPage in a modal EditWindow, converts
 * between the LightButton entity and its view model with EntityConvertor, and sends the change
 * through the main window's DBInterface. After a successful change, Reload fetches the whole table
 * again and rebinds the list.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using MManager.Common;
using MManager.Models;
using MManager.Pages.Home;
using MManager.Remote.StationInterfaces;
using MStation.Entities;

namespace MManager.Pages.SystemSetting.Pages
{
    /// <summary>
    /// LightButtonPage.xaml 的交互逻辑
    /// </summary>
    public partial class LightButtonPage : Page
    {
        /// <summary>
        /// Read from the application's main window on each access. Every database call and the home
        /// page's message list go through it.
        /// </summary>
        MainWindow win => Application.Current.MainWindow as MainWindow;
        public LightButtonPage()
        {
            InitializeComponent();
            // Queued on the dispatcher rather than awaited, so the constructor returns before the
            // rows arrive.
            Dispatcher.BeginInvoke(Reload);
        }
        /// <summary>
        /// Binds a new collection on each call. A failure is posted to the home page's system
        /// messages instead of showing a dialog.
        /// </summary>
        private async Task Reload()
        {
            try
            {
                List<LightButton> lst = await win.Intf<DBInterface>().List<LightButton>();
                ObservableCollection<LightButton> lightButton = new(lst);
                listView.ItemsSource = lightButton;
            }
            catch (Exception ex)
            {
                (win.pages[(int)MainWindow.NavigPage.Home] as HomePage)?.AddSysMsg(ex.Message);
            }
        }
        private async void btnEdit_Click(object sender, RoutedEventArgs e)
        {
            // If the sender is not a Button, the fallback "-1" parses to -1 and fails the check
            // below, so the click does nothing.
            long id = long.Parse((sender as Button)?.CommandParameter.ToString() ?? "-1");
            if (id > 0)
            {
                ObservableCollection<LightButton> datasource = listView.ItemsSource as ObservableCollection<LightButton>;
                // Searches the collection that Reload last bound, so the dialog starts from the
                // values currently shown.
                LightButton? ds = datasource?.FirstOrDefault(i => i.id == id);
                LightButtonVModel vm = EntityConvertor.Convert<LightButtonVModel>(ds);
                EditLightButtonPage page = new() { DataContext = vm };

                bool? editResult = ShowEditPage(page, false);
                if (editResult == true)
                {
                    // page.DataContext is the same view model the dialog edited.
                    LightButton data = EntityConvertor.Convert<LightButton>(page.DataContext);
                    if (await win.Intf<DBInterface>().Update(data, true))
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
            // Because of &&, the confirmation appears only for a positive id.
            if (id > 0 && MessageBox.Show("您确认要删除吗？", "提示", MessageBoxButton.OKCancel) == MessageBoxResult.OK)
            {
                bool result = await win.Intf<DBInterface>().Delete<LightButton>(id);
                if (result)
                {
                    await Reload();
                }
                else
                {
                    MessageBox.Show("删除失败了.");
                }
            }
        }

        private async void btnAppend_Click(object sender, RoutedEventArgs e)
        {
            // A blank view model gives an empty form. ShowEditPage hides the id box for it.
            EditLightButtonPage page = new() { DataContext = new LightButtonVModel() };

            bool? editResult = ShowEditPage(page, true);
            if (editResult == true)
            {
                LightButton data = EntityConvertor.Convert<LightButton>(page.DataContext);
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
        private bool? ShowEditPage(EditLightButtonPage page, bool append)
        {
            page.txtId.Visibility = append ? Visibility.Hidden : Visibility.Visible;
            EditWindow wnd = new() { Title = (append ? "添加" : "编辑") + "灯光照明设备", Height = 450 };
            wnd.frmEdit.Navigate(page);
            // Blocks until the window closes. Callers save only on true, so false or null discards
            // the edits.
            return wnd.ShowDialog();
        }

    }
}

/*
 * Lists Ethernet devices fetched through the main window's DBInterface and lets the user add, edit
 * or delete them. Reload fills listView with a fresh ObservableCollection, and every successful
 * change calls it again instead of patching the collection in place. Add and edit both open
 * EditEthernetDevicePage inside a modal EditWindow through ShowEditPage. When the dialog returns
 * true, the edited DataContext is converted to an EthernetDevice entity and saved.
 */
using MStation.Entities;
using MManager.Common;
using MManager.Models;
using MManager.Pages.Home;
using MManager.Remote.StationInterfaces;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

namespace MManager.Pages.SystemSetting.Pages
{
    /// <summary>
    /// EthernetDevicePage.xaml 的交互逻辑
    /// </summary>
    public partial class EthernetDevicePage : Page
    {
        private MainWindow win => Application.Current.MainWindow as MainWindow;
        public EthernetDevicePage()
        {
            InitializeComponent();
            // Queues the first load on the dispatcher, so the constructor returns before any data
            // arrives.
            this.Dispatcher.BeginInvoke(Reload);
        }
        private async Task Reload()
        {
            try
            {
                var lst = await win.Intf<DBInterface>().List<MStation.Entities.EthernetDeviceV>();
                this.listView.ItemsSource = new System.Collections.ObjectModel.ObservableCollection<EthernetDeviceV>(lst);
            }
            catch (Exception ex)
            {
                // Load errors are posted as system messages on the home page; if that page is not
                // a HomePage, the message is dropped.
                var hp = win.pages[(int)MainWindow.NavigPage.Home] as HomePage;
                hp?.AddSysMsg(ex.Message);
            }
        }
        private async void btnEdit_Click(object sender, RoutedEventArgs e)
        {
            // The button's CommandParameter carries the row id; when the sender is not a Button,
            // "-1" is parsed and the id check below skips the edit.
            var id = long.Parse((sender as Button)?.CommandParameter.ToString() ?? "-1");
            if (id > 0)
            {
                var list = this.listView.ItemsSource as System.Collections.ObjectModel.ObservableCollection<EthernetDeviceV>;
                // Finds the clicked row in the collection currently bound to the list.
                var m = list?.FirstOrDefault(i => i.id == id);
                var row = EntityConvertor.Convert<EthernetDeviceVModel>(m);
                EditEthernetDevicePage page = new EditEthernetDevicePage { DataContext = row };
                // ShowDialog yields a bool?, so only an explicit true saves; false or null
                // discards the edits.
                var ret = await ShowEditPage(page, false);
                if (ret == true)
                {
                    var data = EntityConvertor.Convert<EthernetDevice>(page.DataContext);
                    var suc = await win.Intf<DBInterface>().Update<EthernetDevice>(data, true);
                    if (suc)
                    {
                        // Reloads the whole list so it shows the stored state after the update.
                        await this.Reload();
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
            // Deletes only when the id is positive and the user presses OK.
            if (id > 0 && MessageBox.Show("您确认要删除吗？", "提示", MessageBoxButton.OKCancel) == MessageBoxResult.OK)
            {
                var suc = await win.Intf<DBInterface>().Delete<EthernetDevice>(id);
                if (suc)
                {
                    await this.Reload();
                }
                else
                {
                    MessageBox.Show("删除失败了.");
                }
            }
        }

        private async void btnAppend_Click(object sender, RoutedEventArgs e)
        {

            // A blank view model starts the new record; passing true hides the id field.
            EditEthernetDevicePage page = new EditEthernetDevicePage { DataContext = new EthernetDeviceVModel() };
            var ret = await ShowEditPage(page, true);
            if (ret == true)
            {
                var data = EntityConvertor.Convert<EthernetDevice>(page.DataContext);
                var suc = await win.Intf<DBInterface>().Append<EthernetDevice>(data, true);
                if (suc)
                {
                    await this.Reload();
                }
                else
                {
                    MessageBox.Show("添加失败了.");
                }
            }
        }

        private async Task<bool?> ShowEditPage(EditEthernetDevicePage page, bool append)
        {
            page.txtId.Visibility = append ? Visibility.Collapsed : Visibility.Visible;
            EditWindow wnd = new EditWindow { Title = (append ? "添加" : "编辑") + "以太网设备", Height = 500, Width = 600 };
            wnd.frmEdit.Navigate(page);
            // ShowDialog blocks until the window closes, so this method finishes synchronously
            // despite being async.
            return wnd.ShowDialog();
        }

    }
}

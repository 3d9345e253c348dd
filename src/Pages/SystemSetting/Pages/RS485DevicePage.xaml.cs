/*
 * Lists the station's RS485 devices and lets the user add, edit or delete them through a modal
 * edit window. Every change goes through the DBInterface obtained from the main window, and each
 * successful save or delete calls Reload, which fetches the whole list again and replaces the
 * ListView's source. The list is always shown as the view type RS485DeviceV, while saves send the
 * entity type RS485Device built from the edit page's DataContext, with type_id read from the
 * page's type combo box.
 */
using MManager.Common;
using MManager.Models;
using MManager.Remote.StationInterfaces;
using MManager.Windows;
using MStation.Entities;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace MManager.Pages.SystemSetting.Pages
{
    /// <summary>
    /// RS485DevicePage.xaml 的交互逻辑
    /// </summary>
    public partial class RS485DevicePage : Page
    {
        private MainWindow win => Application.Current.MainWindow as MainWindow;
        public RS485DevicePage()
        {
            InitializeComponent();
            // Queued on the dispatcher, so the first load runs after the constructor returns
            // rather than inside it.
            Dispatcher.BeginInvoke(Reload);
        }

        /// <summary>
        /// 加载
        /// </summary>
        private async Task Reload()
        {
            // Failed loads don't raise an error box; the message goes to the home page's system
            // messages, and the list keeps whatever it showed before.
            try
            {
                List<RS485DeviceV> lst = await win.Intf<DBInterface>().List<RS485DeviceV>();
                var collection = new ObservableCollection<RS485DeviceV>(lst);
                // A new collection replaces the old one on every reload, so nothing is updated in
                // place.
                listView.ItemsSource = collection;
            }
            catch (Exception ex)
            {
                (win.pages[(int)MainWindow.NavigPage.Home] as Home.HomePage)?.AddSysMsg(ex.Message);
            }
        }

        private async void btnEdit_Click(object sender, RoutedEventArgs e)
        {
            // Each row's button carries the device id in CommandParameter, and ids of 0 or less
            // are ignored.
            long id = long.Parse((sender as Button)?.CommandParameter.ToString() ?? "-1");
            if (id > 0)
            {
                var collection = listView.ItemsSource as ObservableCollection<RS485DeviceV>;
                // The edit model is built from the row already loaded in the list, not fetched
                // again from the database.
                var entityV = collection?.FirstOrDefault(i => i.id == id);
                var model = EntityConvertor.Convert<RS485DeviceVModel>(entityV);
                EditRS485DevicePage page = new EditRS485DevicePage { DataContext = model };
                // Only an explicit true from the dialog saves; false or null discards the edits.
                if (ShowEditPage(page, false) == true)
                {
                    var data = EntityConvertor.Convert<RS485Device>(page.DataContext);
                    // type_id comes from the combo box's selected value instead of the converted
                    // DataContext.
                    data.type_id = (long)page.cmbType.SelectedValue;
                    if (await win.Intf<DBInterface>().Update<RS485Device>(data, true))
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
            // The confirmation question is asked only for a positive id, and nothing is deleted
            // unless the user picks Yes.
            if (id > 0 && MessageBox.Show("您确认要删除吗？", "提示", MessageBoxButton.YesNo) == MessageBoxResult.Yes)
            {
                if (await win.Intf<DBInterface>().Delete<RS485Device>(id))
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
            // Starts from an empty model; the id box is hidden in add mode, as set in
            // ShowEditPage.
            EditRS485DevicePage page = new EditRS485DevicePage { DataContext = new RS485DeviceVModel() };
            if (ShowEditPage(page, true) == true)
            {
                var data = EntityConvertor.Convert<RS485Device>(page.DataContext);
                data.type_id = (long)page.cmbType.SelectedValue;
                if (await win.Intf<DBInterface>().Append<RS485Device>(data, true))
                {
                    await Reload();
                }
                else
                {
                    MessageBox.Show("添加失败了.");
                }
            }
        }

        private bool? ShowEditPage(EditRS485DevicePage page, bool append)
        {
            // Hidden keeps the id box's layout space, so the form lays out the same in both modes.
            page.txtId.Visibility = append ? Visibility.Hidden : Visibility.Visible;
            var w = new EditWindow
            {
                Title = $"{(append ? "添加" : "编辑")}RS485设备",
                Height = 450
            };
            w.frmEdit.Navigate(page);
            // Blocks until the window closes; its DialogResult decides whether the caller saves.
            return w.ShowDialog();
        }
    }
}

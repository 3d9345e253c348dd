/*
 * Lists the Light records from the station database and offers add, edit and delete through a
 * modal EditWindow hosting EditLightPage. Records go from Light to LightVModel with
 * EntityConvertor for editing and back to Light for saving through the main window's DBInterface.
 * Every successful change triggers Reload, which rebuilds the bound collection from a fresh query.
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
    /// LightPage.xaml 的交互逻辑
    /// </summary>
    public partial class LightPage : Page
    {
        /// <summary>
        /// Read from the main window on each access, and used for the database interface and the
        /// home page.
        /// </summary>
        MainWindow win => Application.Current.MainWindow as MainWindow;
        public LightPage()
        {
            InitializeComponent();
            // Deferred through the dispatcher, so loading starts only after construction has
            // finished.
            Dispatcher.BeginInvoke(Reload);
        }
        /// <summary>
        /// Errors go to the home page's system message list and leave the previous ItemsSource in
        /// place.
        /// </summary>
        private async Task Reload()
        {
            try
            {
                List<Light> lst = await win.Intf<DBInterface>().List<Light>();
                ObservableCollection<Light> datasource = new(lst);
                listView.ItemsSource = datasource;
            }
            catch (Exception ex)
            {
                (win.pages[(int)MainWindow.NavigPage.Home] as HomePage)?.AddSysMsg(ex.Message);
            }
        }
        private async void btnEdit_Click(object sender, RoutedEventArgs e)
        {
            // A sender that is not a Button falls back to "-1", which the id > 0 test rejects.
            long id = long.Parse((sender as Button)?.CommandParameter.ToString() ?? "-1");
            if (id > 0)
            {
                ObservableCollection<Light>? datasource = listView.ItemsSource as ObservableCollection<Light>;
                // Finds the row in the currently bound collection rather than querying the
                // database again.
                Light? ds = datasource?.FirstOrDefault(i => i.id == id);
                LightVModel vm = EntityConvertor.Convert<LightVModel>(ds);
                EditLightPage page = new() { DataContext = vm };
                bool? editResult = await ShowEditPage(page, false);
                if (editResult == true)
                {
                    // Converts the edited view model back into an entity. Update receives true as
                    // its second argument.
                    Light data = EntityConvertor.Convert<Light>(page.DataContext);
                    if (await win.Intf<DBInterface>().Update<Light>(data, true))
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
            // The delete runs only after the user confirms with OK. Cancel or a non-positive id
            // leaves everything unchanged.
            if (id > 0 && MessageBox.Show("您确认要删除吗？", "提示", MessageBoxButton.OKCancel) == MessageBoxResult.OK)
            {
                bool result = await win.Intf<DBInterface>().Delete<Light>(id);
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
            // Starts from an empty view model, since a new record has no id yet.
            EditLightPage page = new() { DataContext = new LightVModel() };

            bool? editResult = await ShowEditPage(page, true);
            if (editResult == true)
            {
                Light data = EntityConvertor.Convert<Light>(page.DataContext);
                if (await win.Intf<DBInterface>().Append<Light>(data, true))
                {
                    await Reload();
                }
                else
                {
                    MessageBox.Show("添加失败了.");
                }
            }
        }
        private async Task<bool?> ShowEditPage(EditLightPage page, bool append)
        {
            // The id box is hidden when adding and shown when editing.
            page.txtId.Visibility = append ? Visibility.Hidden : Visibility.Visible;
            EditWindow wnd = new() { Title = (append ? "添加" : "编辑") + "灯光照明设备", Height = 450 };
            wnd.frmEdit.Navigate(page);
            // ShowDialog returns the window's DialogResult. Only true makes the callers write to
            // the database.
            return wnd.ShowDialog();
        }

    }
}

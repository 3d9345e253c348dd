/*
 * Drives a page holding three list controls for preset points, preset routes and cruise tasks.
 * LoadAll queues a reload of each control and also a data-creation call through the main window's
 * preset-point interface, and UnloadAll detaches all three list sources.
 */
using MStation.Entities;

using System;
using System.Windows;
using System.Windows.Controls;

namespace MManager.Pages.TaskManagement
{
    public partial class TaskManagementPage : Page, IPage
    {
        MainWindow win => Application.Current.MainWindow as MainWindow;

        public TaskManagementPage()
        {
            InitializeComponent();
        }

        public void LoadAll()
        {
            // Each reload is queued separately on the dispatcher, so LoadAll returns before any
            // list has refreshed.
            Dispatcher.BeginInvoke(async () =>
            {
                await this.ucPresetPoint.Reload();
            });
            Dispatcher.BeginInvoke(async () =>
            {
                await this.ucPresetRoute.Reload();
            });
            Dispatcher.BeginInvoke(async () =>
            {
                await this.ucCruiseTask.Reload();
            });
            Dispatcher.BeginInvoke(async () =>
            {
                return await win.Intf<MManager.Remote.StationInterfaces.PresetPointInterface>().CreateData();
            });
        }

        public void UnloadAll()
        {
            ucCruiseTask.listView.ItemsSource = ucPresetRoute.listView.ItemsSource = ucPresetPoint.listView.ItemsSource = null;
        }
    }
}

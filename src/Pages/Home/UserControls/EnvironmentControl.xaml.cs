/*
 * Load shows the control and, on the dispatcher, fills the list with the station's sensor
 * readings, then posts the interface's message to the home page; Unload clears the list and hides
 * the control.
 */
using MManager.Remote.StationInterfaces;

using System.Windows;
using System.Windows.Controls;

namespace MManager.Pages.Home.UserControls;

/// <summary>
/// The station's sensor readings.
/// </summary>
public partial class EnvironmentControl : UserControl {
    MainWindow win => Application.Current.MainWindow as MainWindow;
    public EnvironmentControl() {
        InitializeComponent();
    }
    public void Load() {
        Dispatcher.BeginInvoke(async () => {
            listView.ItemsSource = await win.Intf<SensorInterface>().ReadAll();
            (win.pages[(int)MainWindow.NavigPage.Home] as HomePage)?.AddSysMsg($"加载传感器 {win.Intf<SensorInterface>().message}.");
        });
        Visibility = Visibility.Visible;
    }
    public void Unload() {
        // Clearing the source drops the old readings, so a later Load never shows stale rows.
        listView.ItemsSource = null;
        Visibility = Visibility.Collapsed;
    }
}

using MManager.Remote.StationInterfaces;

using System.Windows;
using System.Windows.Controls;

namespace MManager.Pages.Home.UserControls;

/// <summary>
/// The station's light controllers with their status, one button each to light it.
/// </summary>
public partial class LightControl : UserControl {
    MainWindow win => Application.Current.MainWindow as MainWindow;
    public LightControl() {
        InitializeComponent();
    }
    public void Load() {
        Dispatcher.BeginInvoke(async () => {
            listView.ItemsSource = await win.Intf<LightInterface>().Status();
            (win.pages[(int)MainWindow.NavigPage.Home] as HomePage)?.AddSysMsg($"加载灯控器 {win.Intf<LightInterface>().message}.");
        });
        Visibility = Visibility.Visible;
    }
    public void Unload() {
        listView.ItemsSource = null;
        Visibility = Visibility.Collapsed;
    }

    private void btnCommand_Click(object sender, RoutedEventArgs e) {
        if (int.TryParse((sender as Button)?.CommandParameter?.ToString(), out int id)) {
            Dispatcher.BeginInvoke(async () => {
                await win.Intf<LightInterface>().Command(id);
                // The list is asked again so that the row shows the status the station now reports.
                listView.ItemsSource = await win.Intf<LightInterface>().Status();
            });
        }
    }
}

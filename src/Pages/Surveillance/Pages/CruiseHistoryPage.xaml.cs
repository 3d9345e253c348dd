/*
 * Lists cruise history records read through the station's database interface and plays a recorded
 * video for a row in a modal window over the station's HTTP port. Load fills the list, Unload
 * clears it, and the refresh button runs Load again.
 */
using System.Net.Http;
using System.Windows.Controls;
using System.Windows;
using MManager.Remote.StationInterfaces;
using MStation.Entities;
using MShared.Common;

namespace MManager.Pages.Surveillance.Pages {
    /// <summary>
    /// Interaction logic for CruiseHistoryPage.xaml
    /// </summary>
    public partial class CruiseHistoryPage : Page {
        MainWindow? win => Application.Current.MainWindow as MainWindow;

        public CruiseHistoryPage() {
            InitializeComponent();
        }

        public async Task Load() {
            List<CruiseHistoryV> lst = await win!.Intf<DBInterface>().List<CruiseHistoryV>();
            listView.ItemsSource = lst;
        }

        public void Unload() {
            listView.ItemsSource = null;
        }

        private void btnViewVideo_Click(object sender, RoutedEventArgs e) {
            string p = (sender as Button)?.CommandParameter?.ToString() ?? "";
            // The button's CommandParameter is the file name: a parameter "42" gives a URL ending
            // in /video/42.ts. With no station the host part is empty, and a missing parameter
            // gives /video/.ts.
            string url = $"http://{win!.station?.IP}:{Config.StationHttpPort}/video/{p}.ts";
            // Failures from creating the window or parsing the URL, such as a UriFormatException,
            // are logged and not rethrown.
            try {
                HistoryVideoWindow hv = new HistoryVideoWindow();
                hv.media.Source = new Uri(url);
                hv.ShowDialog();
            } catch(Exception ex) {
                Logger.Error(this, ex);
            }
        }

        private void btnViewLog_Click(object sender, RoutedEventArgs e) {
            string p = (sender as Button)?.CommandParameter?.ToString() ?? "";
            if(p == "") {
            }
        }

        private async void btnRefresh_Click(object sender, RoutedEventArgs e) {
            await Load();
        }
    }
}

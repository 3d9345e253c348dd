/*
 * Hosts four surveillance sub-pages in one frame and switches between them by tab. LoadAll creates
 * each page once, queues their loads on the Dispatcher, and subscribes to the OnOpened event of
 * every main-window displayer, forwarding it to the realtime page. UnloadAll removes those
 * subscriptions and unloads the realtime page.
 */
using System.Windows;
using System.Windows.Controls;
using MManager.Pages.Surveillance.Pages;

namespace MManager.Pages.Surveillance {
    /// <summary>
    /// Interaction logic for SurveillancePage.xaml
    /// </summary>
    public partial class SurveillancePage : Page, IPage {
        RealtimeVideoPage? realtimeVideoPage;
        HumanChasingPage? humanChasingPage;
        ManualCruisePage? manualCruisePage;
        CruiseHistoryPage? cruiseHistoryPage;

        MainWindow? win => Application.Current.MainWindow as MainWindow;

        public SurveillancePage() {
            InitializeComponent();
        }

        /// <summary>
        /// The ??= assignments reuse pages on repeated calls, but each call adds the OnOpened
        /// handler again. UnloadAll must therefore run between calls to keep one subscription per
        /// displayer.
        /// </summary>
        public void LoadAll() {
            realtimeVideoPage ??= new RealtimeVideoPage();
            humanChasingPage ??= new HumanChasingPage();
            manualCruisePage ??= new ManualCruisePage();
            cruiseHistoryPage ??= new CruiseHistoryPage();

            win?.displayer.Displayers.ForEach(p => p.OnOpened += OnMediaStreamOpened);
            // The loads are only queued, so LoadAll returns before any list is filled.
            Dispatcher.BeginInvoke(realtimeVideoPage.Load);
            Dispatcher.BeginInvoke(async () => await humanChasingPage.Load());
            Dispatcher.BeginInvoke(async () => await manualCruisePage.Load());
            Dispatcher.BeginInvoke(async () => await cruiseHistoryPage.Load());
        }

        public void UnloadAll() {
            win?.displayer.Displayers.ForEach(p => p.OnOpened -= OnMediaStreamOpened);
            realtimeVideoPage?.Unload();
        }

        private void TabControl_SelectionChanged(object sender, SelectionChangedEventArgs e) {
            frmVideos.Visibility = System.Windows.Visibility.Visible;

            // Tab 3 and any unknown index navigate with null, as do all tabs before LoadAll has
            // created the pages.
            Page? page = tbcSurveillance.SelectedIndex switch {
                0 => realtimeVideoPage,
                1 => humanChasingPage,
                2 => manualCruisePage,
                3 => null,
                4 => cruiseHistoryPage,
                _ => null,
            };
            frmVideos.Navigate(page);
        }

        /// <summary>
        /// Only the realtime page receives the opened stream's id.
        /// </summary>
        public void OnMediaStreamOpened(int id) {
            realtimeVideoPage?.OnMediaStreamOpened(id);
        }

        private void frmVideos_SizeChanged(object sender, System.Windows.SizeChangedEventArgs e) {
            // The resize is queued to run after the size event, and every size change queues one
            // more.
            Dispatcher.BeginInvoke(() => {
                realtimeVideoPage?.ChangeAllVideoSize();
            });
        }
    }
}

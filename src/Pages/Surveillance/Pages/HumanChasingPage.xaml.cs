/*
 * Shows the detector cameras and plays the selected one either as a normal stream through the main
 * window's shared displayer or, when the camera is marked detecting, as a detection stream. For
 * the detection stream it asks the station to start detection, then plays an RTMP stream through a
 * MediaDisplayer that this page owns. The `displayer` field holds that one detection player, and
 * CloseDetectingVideo stops detection for its camera and closes it. Most work is queued on the
 * Dispatcher, so closing and displaying run after the click or selection handler returns, in queue
 * order.
 */
using MManager.Common;
using MManager.Models;
using MManager.Remote.ServerInterfaces;
using MManager.Remote.StationInterfaces;
using MShared.Common;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;

namespace MManager.Pages.Surveillance.Pages {
    /// <summary>
    /// Interaction logic for HumanChasingPage.xaml
    /// </summary>
    public partial class HumanChasingPage : Page {
        MainWindow? win => Application.Current.MainWindow as MainWindow;

        /// <summary>
        /// Detection player, null until the first OpenDetectingVideo call. Its ID is the camera id
        /// that CloseDetectingVideo stops.
        /// </summary>
        MediaDisplayer? displayer;

        public HumanChasingPage() {
            InitializeComponent();
        }

        public async Task Load() {
            List<CameraD> lst = await win!.Intf<CameraInterface>().ListDetectorCamera();
            var items = new ObservableCollection<CameraDModel>();
            // ChangeState looks cameras up through ItemsSource as this collection type, so any
            // other source type makes it find nothing.
            lst.ForEach(c => items.Add(EntityConvertor.Convert<CameraDModel>(c)));
            listView.ItemsSource = items;
        }

        public void Unload() {
            listView.ItemsSource = null;
        }

        private void listView_SelectionChanged(object sender, SelectionChangedEventArgs e) {
            if (listView.SelectedItem is not null) {
                // The close is queued before the display and so starts first, but while it awaits
                // the station the display can run.
                Dispatcher.BeginInvoke(async () => await CloseDetectingVideo());
                DisplayCameraVideo((CameraDModel)listView.SelectedItem);
            }
        }

        void DisplayCameraVideo(CameraDModel cam) {
            Dispatcher.BeginInvoke(async () => {
                // Only a true value selects the detection stream.
                if(cam.detecting == true) {
                    await DisplayDetectingVideo(cam.id);
                } else {
                    DisplayNormalVideo(cam.id);
                }
            });
        }

        async Task DisplayDetectingVideo(int cid) {
            // Both sources are detached first, so only the stream attached next feeds imgVideo.
            win!.displayer.Detach(imgVideo);
            displayer?.Detach(imgVideo);

            var opened = await OpenDetectingVideo(cid);
            if (opened) {
                displayer?.Attach(imgVideo);
                bool playing = displayer?.Display() ?? false;
                Logger.Info(this, $"play({cid}, deteting) {playing}");
            }
        }

        void DisplayNormalVideo(int cid) {
            win!.displayer.Detach(imgVideo);
            displayer?.Detach(imgVideo);
            // This only pauses the detection player, and detection keeps running on the station
            // until CloseDetectingVideo.
            displayer?.Pause();

            win!.displayer.Attach(cid, imgVideo);
            win!.displayer.Display(cid);
        }

        private void btnStart_Click(object sender, RoutedEventArgs e) {
            // A missing parameter becomes "-1" and fails the cid > 0 test, so only positive ids
            // act.
            if (int.TryParse((sender as Button)?.CommandParameter?.ToString() ?? "-1", out int cid) && cid >0) {
                Dispatcher.BeginInvoke(async () => await CloseDetectingVideo());
                // Changing the selection raises SelectionChanged, which displays the camera's
                // detection stream once it is marked detecting; only an already selected camera
                // needs an explicit display here.
                if (!cid.Equals(listView.SelectedValue)) {
                    // This must come before the selection change, so that the handler sees the
                    // camera as detecting.
                    ChangeState(cid, true);
                    // 选中相应摄像头
                    listView.SelectedValue = cid;
                } else {
                    Dispatcher.BeginInvoke(async ()=> await DisplayDetectingVideo(cid ));
                }
            }
        }

        private void btnStop_Click(object sender, RoutedEventArgs e) {
            // The close runs whatever the parameter is, because the page has only one detection
            // player.
            Dispatcher.BeginInvoke(async () => await CloseDetectingVideo());
            if (int.TryParse((sender as Button)?.CommandParameter?.ToString() ?? "-1", out int cid) && cid > 0) {
                // SelectedValue is an object, so Equals compares the boxed id. If another camera
                // is selected, the selection handler shows it; if this camera is already selected,
                // the normal stream is shown directly.
                if (!cid.Equals(listView.SelectedValue)) {
                    // 选中相应摄像头
                    listView.SelectedValue = cid;
                } else {
                    DisplayNormalVideo(cid);
                }
            }
        }

        /// <summary>
        /// Does nothing when no listed camera has this id.
        /// </summary>
        private void ChangeState(int cid, bool detecting) {
            CameraDModel? cam = (listView.ItemsSource as ObservableCollection<CameraDModel>)?.FirstOrDefault(c => c.id == cid);
            if (cam is not null) {
                cam.detecting = detecting;
            }
        }

        async Task<bool> OpenDetectingVideo(int cid) {
            bool started = await win!.Intf<CameraInterface>().StartDetecting(cid, true);
            if (started) {
                string rtmp = $"rtmp://{win!.station?.IP}/{Config.MediaServerAccount}/cam{cid}/detecting";
                displayer = new MediaDisplayer(cid, 12);
                bool opened = displayer.Open(rtmp);
                ChangeState(cid, opened);
                Logger.Info(this, $"Open({rtmp}) {opened}");
                return opened;
            } else {
                // On refusal the interface's message is logged and nothing is opened.
                Logger.Warning(this, win!.Intf<CameraInterface>().message);
                return false;
            }
        }

        async Task CloseDetectingVideo() {
            // The displayer is taken before the station call: a display queued meanwhile may put a
            // new one in the field, and that one stays open.
            var closing = displayer;
            int cid = closing?.ID ?? -1;
            // With no player the id is -1, so the station is not called and the null-safe calls
            // below do nothing.
            if (cid > 0) {
                await win!.Intf<CameraInterface>().StopDetecting(cid);
                ChangeState(cid, false);
            }
            closing?.DetachAll();
            closing?.Close();
        }
    }
}

/*
 * Shows live video of one camera chosen from a combo box and ties the PTZ panel to it. Load defers
 * LoadCameras, which binds the displayer's camera list and selects the first entry. That selection
 * runs cmbCamera_SelectionChanged, which pauses every camera, then attaches and displays the
 * chosen one on imgHomeVideo. When a display attempt leaves the image hidden, OnMediaStreamOpened
 * retries once the matching stream reports open. Unload clears the list so that a later Load
 * rebinds it.
 */
using MManager.Common;
using MManager.Remote.StationInterfaces;
using MShared.Common;

using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace MManager.Pages.Home.UserControls;

public partial class CameraVideoControl : UserControl {

    MainWindow win => Application.Current.MainWindow as MainWindow;
    HomePage home => win.pages[(int)MainWindow.NavigPage.Home] as HomePage;

    #region lifecycle
    public CameraVideoControl() {
        InitializeComponent();
    }
    public void Load() {
        Visibility = Visibility.Visible;
        Dispatcher.BeginInvoke(() => LoadCameras());
    }
    public void Unload() {
        Visibility = Visibility.Collapsed;
        cmbCamera.ItemsSource = null;
    }
    #endregion

    #region event handler
    /// <summary>
    /// Retries only while the image is still hidden, a camera is selected and the opened stream id
    /// matches it; here the image is attached before Display, the reverse order of the selection
    /// path.
    /// </summary>
    public void OnMediaStreamOpened(int cid) {
        if (imgHomeVideo.Visibility == Visibility.Hidden
            && cmbCamera.ItemsSource != null && cmbCamera.SelectedIndex >= 0 && cid > 0) {
            var cam = cmbCamera.SelectedItem as Camera;
            if (cam.id == cid) {
                win.displayer.Detach(imgHomeVideo);
                win.displayer.Attach(cam.id, imgHomeVideo);
                bool playing = win.displayer.Display(cam.id);
                Logger.Info(this,$"OnMediaStreamOpened(), Display({cam.id}) = {playing}");
                imgHomeVideo.Visibility = playing ? Visibility.Visible : Visibility.Hidden;
            }
        }
    }
    /// <summary>
    /// Id of the selected camera, or -1 when no list is bound or nothing is selected.
    /// </summary>
    private int CID => cmbCamera.ItemsSource == null || cmbCamera.SelectedIndex < 0 ? -1 :
        (cmbCamera.SelectedItem as Camera).id;

    #region 事件处理器
    void Video_MouseDoubleClick(object sender, MouseButtonEventArgs e) {
        if (CID >= 0) {
            Dispatcher.BeginInvoke(async()=>await win.ShowRealtimeVideoWindow(CID));
        }
    }
    private void LoadCameras() {
        // The PTZ buttons stay disabled when the camera list is empty.
        ucPTZ.DisableButtons();
        cmbCamera.ItemsSource = win.displayer.Cameras;
        if (win.displayer.Cameras.Count > 0) {
            cmbCamera.SelectedIndex = 0;
            ucPTZ.EnableButtons();
        }
    }

    private void cmbCamera_SelectionChanged(object sender, SelectionChangedEventArgs e) {
        imgHomeVideo.Visibility = Visibility.Hidden;
        // Every camera is paused before the new one is shown, so only the selected stream is left
        // playing.
        win.displayer.Cameras.ForEach(c => win.displayer.Pause(c.id));
        ucPTZ.CID = CID;
        if (CID >= 0) {
            var cam = cmbCamera.SelectedItem as Camera;
            Dispatcher.BeginInvoke(async () => {
                win.displayer.Detach(imgHomeVideo);
                bool playing = win.displayer.Display(cam.id);
                win.displayer.Attach(cam.id, imgHomeVideo);
                imgHomeVideo.Visibility = playing ? Visibility.Visible : Visibility.Hidden;
                Logger.Info(this, $"cmbCamera_SelectionChanged(), Display({cam.id}) = {playing}");

                // The assignment sets IsEnabled to whether the camera is PTZ and the if tests that
                // value; for a PTZ camera it is then replaced by the login result.
                if (ucPTZ.IsEnabled = cam.type_code=="Cam_PTZ") {
                    ucPTZ.IsEnabled = await win.Intf<PTZCameraInterface>().Login(cam.id);
                }
            });
        }
    }
    #endregion

    #endregion
}

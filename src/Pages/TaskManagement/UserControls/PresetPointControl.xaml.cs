/*
 * Lets the user pick a PTZ camera, watch its video, manage its preset points and steer it by
 * holding direction buttons. Reload fills the camera list, and it must run before anything else
 * can act. Choosing a camera attaches the video, logs in and loads that camera's presets. The
 * preset buttons pass a point id and the steering buttons pass a control code, both through
 * CommandParameter. Remote calls go through the main window's Intf<T>() and are queued on the
 * Dispatcher, while the pressing and starting fields link the press, release and leave handlers.
 */
using MManager.Common;
using MManager.Remote.StationInterfaces;
using MStation.Entities;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Imaging;

namespace MManager.Pages.TaskManagement.UserControls
{
    /// <summary>
    /// PresetPointControl.xaml 的交互逻辑
    /// </summary>
    public partial class PresetPointControl : UserControl
    {
        private MainWindow win => Application.Current.MainWindow as MainWindow;
        /// <summary>
        /// Yields -1 when nothing is selected, so the preset and steering calls below receive -1
        /// until a camera is chosen.
        /// </summary>
        private int cameraId => cmbPTZCameras.SelectedIndex >= 0 ? (cmbPTZCameras.SelectedItem as Camera).id : -1;
        
        public PresetPointControl()
        {
            InitializeComponent();

            // The Preview events are used because Button handles the plain mouse-down itself, so a
            // bubbling MouseDown handler would not fire.
            UIHelper.FindAllChild<Button>(pnlPTZ).ForEach(btn =>
            {
                btn.PreviewMouseDown += btnPTZ_MouseDown;
                btn.PreviewMouseUp += btnPTZ_MouseUp;
                btn.MouseLeave += btnPTZ_MouseLeave;
            });
        }

        public async System.Threading.Tasks.Task Reload()
        {
            var lst = await win.Intf<CameraInterface>().List();
            // Only cameras whose type_code is "Cam_PTZ" are offered, since presets and steering
            // apply only to them.
            cmbPTZCameras.ItemsSource = lst.FindAll(t => t.type_code == "Cam_PTZ");
        }

        private void btnSave_Click(object sender, RoutedEventArgs e)
        {
            int pid = int.Parse((sender as Button)?.CommandParameter.ToString() ?? "-1");
            // Only positive ids count, and the user must confirm before the camera's current
            // position is saved over the preset.
            if (pid > 0 && MessageBox.Show("您确定要保存当前点位作为预置点吗？","提示", MessageBoxButton.OKCancel) == MessageBoxResult.OK)
            {
                Dispatcher.BeginInvoke(async () =>
                {
                    await win.Intf<PTZCameraInterface>().PresetPointSave(pid);
                    // The list is fetched again for the selected camera so the view shows the
                    // change just made.
                    listView.ItemsSource = await win.Intf<PTZCameraInterface>().PresetPointList(cameraId);
                });
            }
        }
        private void btnClean_Click(object sender, RoutedEventArgs e)
        {
            int pid = int.Parse((sender as Button)?.CommandParameter.ToString() ?? "-1");
            // Clearing also needs a positive id and a confirmation, then refreshes the list the
            // same way as saving.
            if (pid > 0 && MessageBox.Show("您确定要清除此预置点吗？", "提示", MessageBoxButton.OKCancel) == MessageBoxResult.OK)
            {                
                Dispatcher.BeginInvoke(async () =>
                {
                    await win.Intf<PTZCameraInterface>().PresetPointClean(pid);
                    listView.ItemsSource = await win.Intf<PTZCameraInterface>().PresetPointList(cameraId);
                });
            }
        }
        private void btnGoto_Click(object sender, RoutedEventArgs e)
        {
            int pid = int.Parse((sender as Button)?.CommandParameter.ToString() ?? "-1");
            if (pid > 0)
                Dispatcher.BeginInvoke(async () => await win.Intf<PTZCameraInterface>().PresetPointGoto(pid));
        }

        private void cmbPTZCameras_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // The image stays hidden unless Display below reports the stream as ready.
            imgVideo.Visibility = Visibility.Hidden;

            if (cmbPTZCameras.ItemsSource != null && cmbPTZCameras.SelectedIndex >= 0)
            {
                var cam = (Camera)cmbPTZCameras.SelectedItem;


                // The image is detached from its previous camera before it is attached to the new
                // one, so it is bound to a single stream.
                win.displayer.Detach(imgVideo);
                win.displayer.Attach(cam.id, imgVideo);

                bool standby = win.displayer.Display(cam.id);
                imgVideo.Visibility = standby ? Visibility.Visible : Visibility.Hidden;

                Dispatcher.BeginInvoke(async () => await win.Intf<PTZCameraInterface>().Login(cam.id));
                Dispatcher.BeginInvoke(async () => listView.ItemsSource = await win.Intf<PTZCameraInterface>().PresetPointList(cam.id));
            }
        }

        bool pressing = false;
        /// <summary>
        /// It starts as a completed task, so a release before any press does not wait.
        /// </summary>
        Task<bool> starting = Task.FromResult(false);

        private void btnPTZ_MouseDown(object sender, MouseButtonEventArgs e)
        {
            string code = (sender as Button)?.CommandParameter.ToString() ?? "";
            // The flag is set while the button is held and stays only if the start call succeeded,
            // so MouseLeave only sends a stop for a movement that began and was not yet released.
            pressing = true;
            // If the button is released before ControlStart returns, pressing is already false and
            // the && keeps it false.
            Dispatcher.BeginInvoke(async () => { return pressing = await (starting = win.Intf<PTZCameraInterface>().ControlStart(cameraId, code)) && pressing; });
        }
        private void btnPTZ_MouseUp(object sender, MouseButtonEventArgs e)
        {
            string code = (sender as Button)?.CommandParameter.ToString() ?? "";
            // Cleared before the stop is queued, so a following MouseLeave does not send a second
            // stop. The stop waits for the start call, so it never reaches the camera first.
            pressing = false;
            Dispatcher.BeginInvoke(async () => { await starting; await win.Intf<PTZCameraInterface>().ControlStop(cameraId, code); }); //松开
        }
        private void btnPTZ_MouseLeave(object sender, MouseEventArgs e)
        {
            // MouseUp is passed a null argument, which is harmless because it never reads the
            // event argument.
            if (pressing) //此时鼠标已按下状态
                btnPTZ_MouseUp(sender, null);
        }

        private void listView_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // The old photo is cleared first, so deselecting an item or choosing one with no photo
            // leaves the image empty.
            imgPhoto.Source = null;
            if (listView.SelectedItem != null)
            {
                PresetPointV item = (PresetPointV)listView.SelectedItem;
                if (!string.IsNullOrEmpty(item.photo))
                {
                    // The photo field is only checked for being non-empty. The file name is built
                    // from the ids, so camera 3, point 5 gives "3-5.jpg".
                    string url = $"http://{win?.station?.IP}:{Config.StationHttpPort}/image/points/{item.camera_id}-{item.point_id}.jpg";
                    
                    imgPhoto.Source = new BitmapImage(new System.Uri(url));

                    imgPhoto.Visibility = Visibility.Visible;
                }
            }
        }
    }
}

using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace MManager.Pages.Home.UserControls
{
    /// <summary>
    /// CameraPTZControl.xaml에 대한 상호 작용 논리
    /// </summary>
    public partial class CameraPTZControl : UserControl
    {
        MainWindow win => Application.Current.MainWindow as MainWindow;
        public int  CID { get; set; }
        public CameraPTZControl()
        {
            InitializeComponent();
            UIHelper.FindAllChild<Button>(grdButtons).ForEach(
                btn =>
                {
                    btn.PreviewMouseDown += btnPTZ_MouseDown;
                    btn.PreviewMouseUp   += btnPTZ_MouseUp;
                    btn.MouseLeave       += btnPTZ_MouseLeave;
                });
        }
        public void DisableButtons() =>
            UIHelper.FindAllChild<Button>(grdButtons).ForEach(
                btn => btn.IsEnabled = false);
        public void EnableButtons() =>
            UIHelper.FindAllChild<Button>(grdButtons).ForEach(
                btn => btn.IsEnabled = true);
        bool pressing = false;
        Task<bool> starting = Task.FromResult(false);
        private void btnPTZ_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // Each button's CommandParameter is the movement code sent to the camera; a missing
            // sender yields an empty code.
            var code = (sender as Button)?.CommandParameter.ToString() ?? "";
            // Set while held; a release before the start call returns, or a failed start, clears it.
            pressing = true;
            Dispatcher.BeginInvoke(async () =>
                pressing = await (starting = win.Intf<Remote.StationInterfaces.PTZCameraInterface>().ControlStart(this.CID, code)) && pressing);
        }
        private void btnPTZ_MouseUp(object sender, MouseButtonEventArgs e)
        {
            var code = (sender as Button)?.CommandParameter.ToString() ?? "";
            // Cleared before the stop call so a following MouseLeave does not send a second stop.
            // The stop waits for the start call, so it never reaches the camera first.
            pressing = false;
            Dispatcher.BeginInvoke(async () => {
                await starting;
                await win.Intf<Remote.StationInterfaces.PTZCameraInterface>().ControlStop(this.CID, code);
            });
        }
        private void btnPTZ_MouseLeave(object sender, MouseEventArgs e)
        {
            // Leaving the button while held counts as a release; without a start in effect no stop
            // is sent.
            if(pressing)
            {
                btnPTZ_MouseUp(sender, null);
            }
        }
    }

}

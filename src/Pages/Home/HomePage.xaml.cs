/*
 * Hosts the home page's panels and a rolling system log. LoadAll and UnloadAll pass Load or Unload
 * to each panel in turn. AddSysMsg can be called from any thread and keeps the newest 40
 * timestamped entries in the list shown by lvLog.
 */
using System;
using System.Collections.ObjectModel;
using System.Net.Http;
using System.Net.Sockets;
using System.Windows;
using System.Windows.Controls;

namespace MManager.Pages.Home
{
    /// <summary>
    /// Interaction logic for HomePage.xaml
    /// </summary>
    public partial class HomePage : Page, IPage
    {
        public record struct SysMsg(string Time, string Msg);

        ObservableCollection<SysMsg> msgs = new ObservableCollection<SysMsg>();
        public HomePage()
        {
            InitializeComponent();
            lvLog.ItemsSource = msgs;
            AddSysMsg($"++ {Config.Name} Startup. ++");
        }
        public void LoadAll()
        {
            ucPlanImage.Load();
            ucCameraVideo.Load();
            ucLightControl.Load();
            ucElevator.Load();
            ucEnvironment.Load();
        }

        public void UnloadAll()
        {
            ucPlanImage.Unload();
            ucCameraVideo.Unload();
            ucLightControl.Unload();
            ucElevator.Unload();
            ucEnvironment.Unload();
        }

        public void AddSysMsg(string msg)
        {
            // The bound collection must change on the UI thread, so the update is queued there and
            // runs later.
            Dispatcher.BeginInvoke(() =>
            {
                // At 40 entries the oldest is removed before the add, so the count stays at 40.
                if (msgs.Count >= 40)
                {
                    msgs.RemoveAt(0);
                }
                msgs.Add(new SysMsg(DateTime.Now.ToString("HH:mm:ss"), msg));
            });
        }
    }
}

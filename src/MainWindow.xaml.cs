/*
 * The main window connects the client to one station at a time. On load it starts the TCP
 * listener, which hands received data to receiver, and fills the station list; selecting a station
 * runs ChangeStation. ChangeStation points every loaded HTTP interface at that station, builds a
 * new set of pages, reports the station's version on the home page, reloads the cameras and shows
 * the page last chosen. The navigation buttons and ShowRealtimeVideoWindow work only once a
 * station has been chosen.
 */
using System.Windows;
using System.Windows.Controls;
using MManager.Common;
using MManager.Pages;
using MManager.Pages.AccessManagement;
using MManager.Pages.CableEnderDetection;
using MManager.Pages.DynamicEnvironment;
using MManager.Pages.Home;
using MManager.Pages.Manual;
using MManager.Pages.Surveillance;
using MManager.Pages.SystemSetting;
using MManager.Pages.TaskManagement;
using MManager.Remote;
using MManager.Remote.ServerInterfaces;
using MManager.Remote.StationInterfaces;
using MManager.Windows;
using MShared.Common;

namespace MManager
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Index of each page in pages, in the order of the navigation buttons.
        /// </summary>
        public enum NavigPage { Home, Surveillance, TaskManagement, SystemSetting, DynamicEnvironment, CableEnderDetection, AccessManagement, Manual }

        /// <summary>
        /// Loaded once by namespace; Intf&lt;T&gt; returns the first instance of type T and throws
        /// if none was loaded.
        /// </summary>
        private readonly List<BaseHttpInterface> interfaces = InterfaceLoader.Load("MManager.Remote.StationInterfaces");
        internal readonly CameraCollectionDisplayer displayer;
        public readonly CruiseStateReceiver receiver = new();
        private readonly NetListener listener;

        public StationInterface.NameIP? station;
        /// <summary>
        /// Created anew for each chosen station, so no page keeps the previous station's cameras.
        /// </summary>
        public List<IPage> pages = new();
        private NavigPage current = NavigPage.Home;
        private IPage? shown;

        public MainWindow()
        {
            InitializeComponent();
            // The displayer keeps the same CameraInterface object that ChangeStation later
            // repoints with SetBaseUrl, so it follows each station change without being rebuilt.
            displayer = new CameraCollectionDisplayer(Intf<CameraInterface>());
            listener = new NetListener(Config.TcpListenerPort, receiver.Receive);
        }

        internal T Intf<T>() where T : BaseHttpInterface => interfaces.OfType<T>().First();

        private async void Window_Loaded(object sender, RoutedEventArgs e)
        {
            listener.Start();
            cmbStation.ItemsSource = await new StationInterface().List();
            // Selecting index 0 raises SelectionChanged, which starts the change to the first
            // station.
            cmbStation.SelectedIndex = 0;
        }

        private void Window_Closed(object sender, EventArgs e)
        {
            // The displayers' capture threads are foreground threads and would keep the process alive.
            listener.Stop();
            displayer.Dispose();
        }

        private void cmbStation_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (cmbStation.SelectedItem is StationInterface.NameIP s)
            {
                // The station change is queued on the dispatcher instead of running inside the
                // selection event.
                Dispatcher.BeginInvoke(async () => await ChangeStation(s));
            }
        }

        private void btnNavig_Click(object sender, RoutedEventArgs e)
        {
            // Clicks are ignored until the first station has built the pages. The parameter must
            // parse as a NavigPage, e.g. "Surveillance" gives 1; Enum.TryParse also accepts a
            // number such as "3".
            if (pages.Count > 0 && Enum.TryParse((sender as Button)?.CommandParameter?.ToString(), out NavigPage page))
            {
                ShowPage(page);
            }
        }

        private async Task ChangeStation(StationInterface.NameIP s)
        {
            // The shown page is unloaded before pages is replaced, because afterwards it is no
            // longer in the list.
            shown?.UnloadAll();
            shown = null;
            station = s;
            interfaces.ForEach(i => i.SetBaseUrl($"http://{s.IP}:{Config.StationHttpPort}"));
            // The list order must match NavigPage, since pages are indexed by (int)NavigPage.
            pages = new List<IPage> {
                new HomePage(), new SurveillancePage(), new TaskManagementPage(), new SystemSettingPage(),
                new DynamicEnvironmentPage(), new CableEnderDetectionPage(), new AccessManagementPage(), new ManualPage() };

            // A failed version call only adds a message; the cameras and page still load.
            var version = await Intf<ConfigInterface>().Version();
            (pages[(int)NavigPage.Home] as HomePage)?.AddSysMsg(version.Succeed ?
                $"站点 {s.Name} 版本 {version.Data}" : $"连接站点 {s.Name} 失败: {version.Data}");

            // The cameras must be in before any page loads: RealtimeVideoPage builds one panel per
            // camera, and the home camera box binds displayer.Cameras.
            displayer.Clear();
            await displayer.Reload(s);
            // The page the user was on stays chosen across stations; on the first station it is
            // Home.
            ShowPage(current);
        }

        private void ShowPage(NavigPage page)
        {
            shown?.UnloadAll();
            current = page;
            // shown is set before LoadAll so the next change unloads this page.
            shown = pages[(int)page];
            frmPage.Navigate(shown);
            shown.LoadAll();
        }

        /// <summary>
        /// Shows one camera's main stream in its own window, and goes back to the sub stream when
        /// that window closes.
        /// </summary>
        public async Task ShowRealtimeVideoWindow(int cid)
        {
            var cam = displayer.Cameras.FirstOrDefault(c => c.id == cid);
            // An unknown camera id, or no station yet, returns without opening a window.
            if (cam == null || station == null)
            {
                return;
            }
            // The result of the request is only logged; the window opens either way.
            bool allowed = await CameraCollectionDisplayer.Request(Intf<CameraInterface>(), station.Value, cam, CameraDisplayer.StreamType.Main);
            var wnd = new RealtimeVideoWindow { Owner = this, Title = cam.name };
            displayer.Attach(cid, wnd.imgVideo);
            bool playing = displayer.Display(cid, CameraDisplayer.StreamType.Main);
            Logger.Info(this, $"ShowRealtimeVideoWindow({cid}), allowed={allowed}, playing={playing}");
            // ShowDialog blocks until the window closes, so the detach and the stream change below
            // run only then.
            wnd.ShowDialog();
            displayer.Detach(wnd.imgVideo);
            // Passing None after detaching tells the displayer this camera no longer needs the
            // main stream.
            displayer.Display(cid, CameraDisplayer.StreamType.None);
        }
    }
}

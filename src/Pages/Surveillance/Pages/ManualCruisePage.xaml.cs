/*
 * Lets the user pick a stored cruise task, run it, and follow its progress by showing the matching
 * camera's video in one image. Load fills the combo box from the database interface. Clicking Run
 * registers CruiseStateHandler with the main window's receiver under a fresh id, then asks the
 * station to start the task. Incoming messages of the form "code:text" are routed by Handle:
 * route_begin and route_end switch the shared imgVideo to or away from a camera, and task_end
 * drops the handler.
 */
using MManager.Common;
using MManager.Remote.StationInterfaces;
using MManager.Windows;
using MShared.Common;
using MStation.Entities;
using System;
using System.CodeDom;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;

namespace MManager.Pages.Surveillance.Pages
{
    /// <summary>
    /// Interaction logic for ManualCruisePage.xaml
    /// </summary>
    public partial class ManualCruisePage : Page
    {
        private MainWindow win => Application.Current.MainWindow as MainWindow;

        public ManualCruisePage()
        {
            InitializeComponent();
        }

        public async Task Load()
        {
            List<CruiseTask> lst = await win.Intf<DBInterface>().List<CruiseTask>();

            cmbCruiseTask.ItemsSource = lst;
        }

        public void Unload()
        {
        }

        private async void cmbCruiseTask_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Run stays disabled while nothing is selected, so btnRunTask_Click can read
            // SelectedItem as a CruiseTask.
            btnRunTask.IsEnabled = cmbCruiseTask.SelectedIndex >= 0;
        }

        private void btnRunTask_Click(object sender, RoutedEventArgs e)
        {
            // Environment.TickCount, the milliseconds since system start, serves as this run's
            // receiver handler id. It comes back as hid in CruiseStateHandler and is used to
            // remove the handler.
            int id = Environment.TickCount;
            // The handler is registered before Run is called, so a message sent right after the
            // task starts already has a handler to reach.
            win.receiver.AddHandler(id, CruiseStateHandler);

            int tid = Convert.ToInt32((cmbCruiseTask.SelectedItem as CruiseTask)!.id);
            bool result = false;
            // Run is awaited inside a dispatcher callback, so the click handler returns at once
            // and result is read only inside that lambda.
            Dispatcher.BeginInvoke(async () =>
            {
                result = await win.Intf<CruiseTaskInterface>().Run(tid);
                // A task that did not start sends no task_end, so its handler goes here.
                if (!result)
                    win.receiver.RemoveHandler(id);
            });
        }

        private void CruiseStateHandler(int hid, string data)
        {
            Logger.Info(this, $"hid={hid},data={data}");
            // Messages without a colon are ignored. Only the first two colon-separated pieces are
            // used: "route_begin:cid=3" gives code route_begin and text cid=3, and anything after
            // a second colon is dropped.
            if(data.Contains(':'))
            {
                string code = data.Split(':')[0];
                string text = data.Split(':')[1];
                Handle(hid,code, text);
            }
        }

        private bool Handle(int id,string code,string text)
        {
            // Unknown codes yield false. CruiseStateHandler does not look at the returned flag.
            return code switch
            {
                "task_begin" => HandleTaskBegin(),
                "task_end" => HandleTaskEnd(id),
                "route_begin" => HandleRouteBegin(text),
                "route_end" => HandleRouteEnd(text),
                _ => false
            };
        }

        private bool HandleTaskBegin()
        {
            return true;
        }
        private bool HandleTaskEnd(int id)
        {
            bool result = false;
            // Removal is queued on the dispatcher rather than done inline, and the method returns
            // without waiting for it to run.
            Dispatcher.BeginInvoke(() => result = win.receiver.RemoveHandler(id));
            return result;
        }
        private bool HandleRouteBegin(string text)
        {
            // Only text like "cid=3, pos=1" passes. The camera id is the value of the first
            // key=value pair, whatever its key, so that example yields 3.
            if (Validate(text))
            {
                int cid = int.Parse(text.Split(',')[0].Split('=')[1].Trim());
                Dispatcher.BeginInvoke(() => ShowVideo(cid));
                return true;
            }
            return false;
        }
        private bool HandleRouteEnd(string text)
        {
            if (Validate(text))
            {
                int cid = int.Parse(text.Split(',')[0].Split('=')[1].Trim());
                // Parsed the same way as in HandleRouteBegin, but HideVideo does not use the id.
                Dispatcher.BeginInvoke(() => HideVideo(cid));
                return true;
            }
            return false;
        }

        private bool Validate(string text)
        {
            // Accepts one or more key=digits pairs separated by commas, with optional whitespace
            // at the start and after each comma. A space before a comma or around '=' fails the
            // match.
            return new Regex(@"^\s*\w+=\d+(?:,\s*\w+=\d+)*$").IsMatch(text);
        }

        private bool ShowVideo(int cid)
        {
            try
            {
                // The single imgVideo is detached from whatever camera it showed before being
                // attached to cid, so a new route replaces the previous video.
                win.displayer.Detach(imgVideo);
                win.displayer.Attach(cid, imgVideo);
                bool result = win.displayer.Display(cid);
                Logger.Info(this, $"Play({cid}) {result}.");
                return result;
            }catch(Exception ex)
            {
                // Any displayer error is logged and reported as false instead of escaping the
                // dispatcher callback.
                Logger.Error(this, ex);
                return false;
            }
        }

        private void HideVideo(int cid)
        {
            // cid is not consulted; the image is detached from whichever camera it currently
            // shows.
            win.displayer.Detach(imgVideo);
        }
    }
}

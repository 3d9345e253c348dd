using System.Windows;

using MShared.Common;

namespace MManager
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : Application
    {
        protected override void OnStartup(StartupEventArgs e)
        {
            // Reading Config.Name runs all of Config's static initializers, so bad port settings
            // fail here.
            Logger.Info(this, "\t==== " + Config.Name + " Startup. ====");
        }
    }
}

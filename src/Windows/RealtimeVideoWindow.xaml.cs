using System.Windows;

namespace MManager.Windows
{
    /// <summary>
    /// One camera's main stream; MainWindow.ShowRealtimeVideoWindow attaches and detaches imgVideo.
    /// </summary>
    public partial class RealtimeVideoWindow : Window
    {
        public RealtimeVideoWindow()
        {
            InitializeComponent();
        }
    }
}

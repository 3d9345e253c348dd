/*
 * Backs the manual page that the main window can load and unload through IPage; LoadAll and
 * UnloadAll both have empty bodies and the page keeps no state.
 */
using System.Windows;
using System.Windows.Controls;

namespace MManager.Pages.Manual
{
    /// <summary>
    /// Interaction logic for ManualPage.xaml
    /// </summary>
    public partial class ManualPage : Page, IPage
    {
        private MainWindow win => Application.Current.MainWindow as MainWindow;

        public ManualPage()
        {
            InitializeComponent();
        }

        public void LoadAll()
        {
            
        }

        public void UnloadAll()
        {
        }
    }
}

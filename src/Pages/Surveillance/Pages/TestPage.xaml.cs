/*
 * Backs a test page whose only handler, btnPlay_Click, has an empty body, so the Play button does
 * nothing.
 */
using System.Windows;
using System.Windows.Controls;

namespace MManager.Pages.Surveillance.Pages
{
    /// <summary>
    /// Interaction logic for TestPage.xaml
    /// </summary>
    public partial class TestPage : Page
    {
        public TestPage()
        {
            InitializeComponent();
        }

        private void btnPlay_Click(object sender, RoutedEventArgs e)
        {
          
        }
    }
}

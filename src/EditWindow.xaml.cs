using System.Windows;
using System.Windows.Controls;


namespace MManager
{
    /// <summary>
    /// EditWindow.xaml 的互動邏輯
    /// </summary>
    public partial class EditWindow : Window
    {
        public EditWindow()
        {
            InitializeComponent();
        }

        /// <summary>
        /// DialogResult is what ShowDialog returns to the caller: true means save, false means
        /// cancel.
        /// </summary>
        private void btnSave_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = true;
            this.Close();
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
            this.Close();
        }
    }
}

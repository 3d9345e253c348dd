/*
 * Code-behind for the cruise task editing page: its constructor only loads the XAML layout, and
 * the win property casts the application's main window to MainWindow.
 */
using System.Windows;
using System.Windows.Controls;
using MStation.Entities;
using MManager.Remote.StationInterfaces;
using MManager.Models;

namespace MManager.Pages.TaskManagement.Pages
{
    /// <summary>
    /// EditCruiseTaskPage.xaml 的交互逻辑
    /// </summary>
    public partial class EditCruiseTaskPage : Page
    {
        MainWindow win => Application.Current.MainWindow as MainWindow;
        public EditCruiseTaskPage()
        {
            InitializeComponent();
        }
    }
}

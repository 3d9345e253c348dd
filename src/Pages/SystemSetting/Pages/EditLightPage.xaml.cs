/*
 * Code-behind for the light edit page; construction only loads the XAML-defined layout.
 */
using System.Windows.Controls;

namespace MManager.Pages.SystemSetting.Pages;

public partial class EditLightPage : Page
{
    private MainWindow? win => System.Windows.Application.Current.MainWindow as MainWindow;
    public EditLightPage()
    {
        InitializeComponent();
    }
}

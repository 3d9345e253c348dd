/*
 * Code-behind for the light button edit page; it only loads the XAML layout.
 */
using System.Windows.Controls;

namespace MManager.Pages.SystemSetting.Pages;

public partial class EditLightButtonPage : Page
{
    public EditLightButtonPage()
    {
        InitializeComponent();
    }
}

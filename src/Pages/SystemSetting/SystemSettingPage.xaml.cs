/*
 * Switches a settings page's content frame between sub-pages chosen by radio buttons. LoadAll
 * checks the Ethernet device button, and the Checked handler maps the sender's CommandParameter
 * text to a newly built page and navigates the frame to it.
 */
using System.Windows;
using System.Windows.Controls;
using MManager.Pages.SystemSetting.Pages;

namespace MManager.Pages.SystemSetting;

/// <summary>
/// SystemSettingPage.xaml 的交互逻辑
/// </summary>
public partial class SystemSettingPage : Page, IPage
{
    MainWindow win => Application.Current.MainWindow as MainWindow;
    public SystemSettingPage()
    {
        InitializeComponent();
    }

    public void LoadAll()
    {
        rbtnEthernetDevice.IsChecked = true;
    }

    public void UnloadAll()
    {
    }


    private void RadioButton_Checked(object sender, RoutedEventArgs e)
    {
        var rb = sender as RadioButton;
        // A sender that is not a RadioButton yields null, which falls through to the switch's
        // default case and a null page.
        string pageFrom = sender is RadioButton ? rb.CommandParameter.ToString() : null;
        Page page = pageFrom switch
        {
            "EthernetDevicePage" => new EthernetDevicePage(),
            "RS485DevicePage" => new RS485DevicePage(),
            "LightPage" => new LightPage(),
            "LightButtonPage" => new LightButtonPage(),
            "MapElementPage" => new MapElementPage(),
            _ => null
        };
        // Each check builds a new page instance rather than reusing the previous one.
        frmContent.Navigate(page);
    }
}

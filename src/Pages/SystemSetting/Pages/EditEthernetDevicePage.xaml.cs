/*
 * Fills the type drop-down of the Ethernet device edit form with dictionary entries fetched from
 * the station database once the page has been constructed.
 */
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using MManager.Remote.StationInterfaces;
using MStation.Entities;

namespace MManager.Pages.SystemSetting.Pages;

public partial class EditEthernetDevicePage : Page
{
    private MainWindow? win => System.Windows.Application.Current.MainWindow as MainWindow;
    public EditEthernetDevicePage()
    {
        InitializeComponent();
        // Queued on the dispatcher, so the async list load starts after the constructor has
        // returned.
        Dispatcher.BeginInvoke(Initialize);
    }
    private async Task Initialize()
    {
        ObservableCollection<IdName> types = new();
        var lst = await win!.Intf<DBInterface>().List<DictionaryV>();
        // Each entry is labelled with display_name, or with name when display_name is null.
        lst.ForEach(d => types.Add(new IdName(d.id, d.display_name ?? d.name)));
        cmbType.ItemsSource = types;
    }
}

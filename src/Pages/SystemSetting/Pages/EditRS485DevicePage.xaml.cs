/*
 * Edit form for an RS485 device that fills two drop-downs after construction. The first holds
 * device types from dictionary entries, labelled with display_name or else name. The second holds
 * Ethernet devices listed by id and name.
 */
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using System.Windows.Controls;
using MManager.Remote.StationInterfaces;
using MStation.Entities;

namespace MManager.Pages.SystemSetting.Pages;

public partial class EditRS485DevicePage : Page
{
    private MainWindow? win => System.Windows.Application.Current.MainWindow as MainWindow;
    public EditRS485DevicePage()
    {
        InitializeComponent();
        // Queued on the dispatcher so both lists load after the constructor returns.
        Dispatcher.BeginInvoke(Initialize);
    }
    private async Task Initialize()
    {
        ObservableCollection<IdName> types = new();
        var typeList = await win!.Intf<DBInterface>().List<DictionaryV>();
        typeList.ForEach(d => types.Add(new IdName(d.id, d.display_name ?? d.name)));
        cmbType.ItemsSource = types;

        // This query starts only after the type list has been fetched and bound, because the two
        // awaits run one after the other.
        ObservableCollection<IdName> devices = new();
        var deviceList = await win!.Intf<DBInterface>().List<EthernetDevice>();
        deviceList.ForEach(d => devices.Add(new IdName(d.id, d.name)));
        cmbEthernetDevice.ItemsSource = devices;
    }
}

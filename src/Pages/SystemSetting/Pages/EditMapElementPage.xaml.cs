/*
 * Edit form for one map element, bound to a MapElementVModel. The constructor fills a fixed shape
 * list and queues loading of the Ethernet device list. The collect-data button reads the chosen
 * shape. For a rectangle or ellipse it opens a dialog hosting GetMapElementDataPage and stores
 * that page's result serialized as JSON. For a background it asks the page for background data
 * directly. The model is then set back as the page's DataContext.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Text.Json;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using MManager.Models;
using MManager.Remote.StationInterfaces;
using MStation.Entities;

namespace MManager.Pages.SystemSetting.Pages;

public partial class EditMapElementPage : Page
{
    /// <summary>
    /// These shape codes are the drop-down values, and btnGetElementData_Click compares against
    /// them to choose how data is collected.
    /// </summary>
    const string BACKGROUND = "BACKGROUND";
    const string RECTANGLE = "RECTANGLE";
    const string ELLIPSE = "ELLIPSE";
    private MainWindow? win => System.Windows.Application.Current.MainWindow as MainWindow;
    public EditMapElementPage()
    {
        InitializeComponent();

        List<ShapeName> shapes = new List<ShapeName>();
        shapes.Add(new ShapeName(BACKGROUND, "背景"));
        shapes.Add(new ShapeName(RECTANGLE, "矩形"));
        shapes.Add(new ShapeName(ELLIPSE, "圆形"));
        cmbShape.ItemsSource= shapes;
        Dispatcher.BeginInvoke(Initialize);
    }
    private async Task Initialize()
    {
        ObservableCollection<IdName> devices = new();
        var lst = await win!.Intf<DBInterface>().List<EthernetDevice>();
        lst.ForEach(d => devices.Add(new IdName(d.id, d.name)));
        cmbDevice.ItemsSource = devices;
    }
    private void btnGetElementData_Click(object sender, RoutedEventArgs e)
    {
        // Falls back to an empty string when no shape is selected, so none of the branches below
        // match and the model's data is left as it was.
        string shape = cmbShape.SelectedValue?.ToString()??"";
        var page = new GetMapElementDataPage(shape);

        MapElementVModel? data = (MapElementVModel?)txtData.DataContext;
        // The dialog is shown only for a rectangle or ellipse, and data is replaced only when
        // ShowDialog returns true.
        if ((shape==RECTANGLE || shape == ELLIPSE) && ShowGetMapElementDataWindow(page) == true)
        {
            data!.data = JsonSerializer.Serialize(page.returnData);
            page.rectangle.Visibility = page.ellipse.Visibility = Visibility.Collapsed;
        }
        else
        {
            if(shape== BACKGROUND)
            {
                // For a background, the data comes straight from the page without the dialog being
                // shown.
                data!.data = page.GetBackgroundData();
            }
        }
        // The model is assigned to DataContext, and MapElementPage reads it from there after the
        // edit window closes.
        DataContext = data;
    }
    private bool? ShowGetMapElementDataWindow(GetMapElementDataPage page)
    {
        EditWindow win = new EditWindow
        {
            Title = "采集数据",
            Height = 650,
            Width = 850,
        };
        win.frmEdit.Navigate(page);
        return win.ShowDialog();
    }
    /// <summary>
    /// Pairs a shape code with its displayed label for the shape drop-down.
    /// </summary>
    private record struct ShapeName
    {
        public string shape { get; set; }
        public string name { get; set; }
        public ShapeName(string shape,string name) { this.shape = shape; this.name = name; }
    }
}

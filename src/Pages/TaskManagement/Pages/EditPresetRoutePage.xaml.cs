/*
 * Edits a preset route: after construction it fills the camera combo box with id and name pairs
 * from the Ethernet device list, then writes the chosen camera's id into the PresetRouteVModel
 * held as DataContext.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.Collections.ObjectModel;
using MStation.Entities;
using MManager.Remote.StationInterfaces;
using MManager.Models;

namespace MManager.Pages.TaskManagement.Pages;

public partial class EditPresetRoutePage : Page
{
    MainWindow win => Application.Current.MainWindow as MainWindow;
    public EditPresetRoutePage()
    {
        InitializeComponent();
        // Queued on the dispatcher, so the device list loads after the constructor returns.
        Dispatcher.BeginInvoke(Initialize);
    }

    private async Task Initialize()
    {
        var cameras = new ObservableCollection<IdName>();
        List<EthernetDevice> lst = await win.Intf<DBInterface>().List<EthernetDevice>();
        lst.ForEach(d => cameras.Add(new IdName(d.id, d.name)));
        cmbCameras.ItemsSource = cameras;
    }

    private void cmbCameras_SelectionChanged(object sender, SelectionChangedEventArgs e)
    {
        if (cmbCameras.SelectedItem != null)
        {
            // The cast throws unless DataContext is a PresetRouteVModel.
            var vm = (PresetRouteVModel)DataContext;
            vm.camera_id = (long)cmbCameras.SelectedValue;
            DataContext = vm;
        }
    }
}

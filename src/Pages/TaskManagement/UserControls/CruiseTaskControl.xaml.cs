/*
 * Shows cruise tasks loaded from the station's database interface in a list and lets the user
 * edit, delete, append or run them. Row buttons carry the task id in CommandParameter. Edit and
 * append open a modal dialog through ShowEditPage and convert between the entity and the page
 * model. Edit, delete and append call Reload on success, while failures show a message box.
 */
using MManager.Common;
using MManager.Pages.TaskManagement.Pages;
using Microsoft.Win32;
using MShared.Common;
using MStation.Entities;
using System;
using System.Collections.Generic;
using System.IO.Packaging;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

namespace MManager.Pages.TaskManagement.UserControls;

/// <summary>
/// CruiseTaskControl.xaml 的交互逻辑
/// </summary>
public partial class CruiseTaskControl : UserControl
{
	public CruiseTaskControl() => InitializeComponent();

	/// <summary>
	/// Resolved on each access, and null when the main window is not a MainWindow.
	/// </summary>
	private MainWindow win => Application.Current.MainWindow as MainWindow;

	public async Task Reload()
	{
		try
		{
			var lst = await win.Intf<Remote.StationInterfaces.DBInterface>().List<CruiseTask>();
			// btnEdit_Click casts ItemsSource back to this collection type to find the clicked
			// row.
			listView.ItemsSource = new System.Collections.ObjectModel.ObservableCollection<CruiseTask>(lst);
		}
		catch (Exception ex)
		{
			// Errors are only logged, so the list keeps its previous items.
			Logger.Error(this, ex);
		}
	}

	private async void btnEdit_Click(object sender, RoutedEventArgs e)
	{
		// "-1" is used when the sender is not a Button, and the check below rejects it.
		var id = long.Parse((sender as Button)?.CommandParameter.ToString() ?? "-1");
		if (id <= 0) return;

		var observableCollection = listView.ItemsSource as System.Collections.ObjectModel.ObservableCollection<CruiseTask>;
		CruiseTask? p = observableCollection?.FirstOrDefault(i => i.id == id);

		var data = EntityConvertor.Convert<Models.CruiseTaskModel>(p);
		var page = new EditCruiseTaskPage { DataContext = data };
		if (ShowEditPage(page, false))
		{
			// Reads back whatever DataContext the page holds once the dialog has been confirmed.
			var task = EntityConvertor.Convert<CruiseTask>(page.DataContext);
			if (await win.Intf<Remote.StationInterfaces.DBInterface>().Update<CruiseTask>(task, true))
			{
				await Reload();
			}
			else
			{
				MessageBox.Show("保存失败了.");
			}
		}
	}

	private async void btnDelete_Click(object sender, RoutedEventArgs e)
	{
		var id = long.Parse((sender as Button)?.CommandParameter.ToString() ?? "-1");
		if (id > 0 && MessageBox.Show("您确认要删除吗？", "提示", MessageBoxButton.OKCancel) == MessageBoxResult.OK)
		{
			if (await win.Intf<Remote.StationInterfaces.DBInterface>().Delete<CruiseTask>(id))
			{
				await Reload();
			}
			else
			{
				MessageBox.Show("删除失败了.");
			}
		}
	}

	private async void btnAppend_Click(object sender, RoutedEventArgs e)
	{
		var page = new EditCruiseTaskPage { DataContext = new Models.CruiseTaskModel() };
		if (ShowEditPage(page, true))
		{
			var data = EntityConvertor.Convert<CruiseTask>(page.DataContext);
			if (await win.Intf<Remote.StationInterfaces.DBInterface>().Append<CruiseTask>(data, true))
			{
				await Reload();
			}
			else
			{
				MessageBox.Show("添加失败了.");
			}
		}
	}

	private async void btnRun_Click(object sender, RoutedEventArgs e)
	{
		var id = long.Parse((sender as Button)?.CommandParameter.ToString() ?? "-1");
		// The long id is narrowed to int for Run, and no reload follows a run.
		if (id > 0 && !await win.Intf<Remote.StationInterfaces.CruiseTaskInterface>().Run(Convert.ToInt32(id)))
		{
			MessageBox.Show("执行失败了.");
		}
	}

	private bool ShowEditPage(EditCruiseTaskPage page, bool append)
	{
		// The id field is hidden for a new task.
		page.txtId.Visibility = append ? Visibility.Collapsed : Visibility.Visible;
		var win = new EditWindow { Title = (append ? "添加" : "编辑") + "巡检任务", Height = 450 };
		win.frmEdit.Navigate(page);
		// ShowDialog returns a nullable bool, so a closed or cancelled dialog counts as false.
		return win.ShowDialog() == true;
	}
}

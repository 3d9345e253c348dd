/*
 * Lists elevators and sends ascend, descend and stop commands to them through ElevatorInterface.
 * Load defers TryLoadElevators, which disables the buttons under pnlElevators, binds the fetched
 * list and returns a status line that is posted to the Home page. Each row's buttons carry the
 * elevator id in CommandParameter. After a command succeeds, ChangeButtonState updates the Ascend
 * and Descend buttons in the same Grid.
 */
using MManager.Remote.StationInterfaces;

using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;

namespace MManager.Pages.Home.UserControls;

public partial class ElevatorControl : UserControl {
    MainWindow win => Application.Current.MainWindow as MainWindow;
    #region lifecycle
    public ElevatorControl() {
        InitializeComponent();
    }
    public void Load() {
        Dispatcher.BeginInvoke(async () => {
            var home = win.pages[(int)MainWindow.NavigPage.Home] as HomePage;
            if (home != null) {
                // The load message is only posted when the Home slot holds a HomePage.
                string msg = await TryLoadElevators();
                home.AddSysMsg(msg);
            }
        });
        Visibility = Visibility.Visible;
    }
    public void Unload() {
        listView.ItemsSource = null;
        Visibility = Visibility.Collapsed;
    }
    #endregion

    #region event handlers
    private void btnAscend_Click(object sender, RoutedEventArgs e) => ElevatorButtonCommand(sender as Button, "Ascend");

    private void btnDescend_Click(object sender, RoutedEventArgs e) => ElevatorButtonCommand(sender as Button, "Descend");

    private void btnStop_Click(object sender, RoutedEventArgs e) => ElevatorButtonCommand(sender as Button, "Stop");

    private void ElevatorButtonCommand(Button btn, string cmd) {
        // A CommandParameter that does not parse as an integer sends nothing; for example "3"
        // targets elevator 3.
        bool succ = int.TryParse(btn.CommandParameter.ToString(), out int id);
        if (succ) { // 控制电梯
            // The && short-circuits, so the buttons change only when Command returns true.
            Dispatcher.BeginInvoke(async () =>
                await win.Intf<ElevatorInterface>().Command(id, cmd) && ChangeButtonState(btn.Parent as Grid, cmd));
        }
    }
    #endregion

    private async Task<string> TryLoadElevators() {
        var lstBtn = UIHelper.FindAllChild<Button>(pnlElevators);
        // Every button found under pnlElevators is disabled before the list is fetched.
        lstBtn.ForEach(btn => btn.IsEnabled = false);
        var lst = await win.Intf<ElevatorInterface>().List();
        listView.ItemsSource = lst;
        return $"加载升降机 {win.Intf<ElevatorInterface>().message}.";
    }

    /// <summary>
    /// Ascend disables Ascend and enables Descend, Descend does the reverse, and any other command
    /// such as Stop enables both; a button not found by name is skipped by ?.
    /// </summary>
    private bool ChangeButtonState(Grid parent, string cmd) {
        if (parent != null) {
            var ascend = parent.FindName("btnAscend") as Button;
            var descend = parent.FindName("btnDescend") as Button;
            switch (cmd) {
                case "Ascend": // 已上升
                    ascend?.SetValue(Button.IsEnabledProperty, false);
                    descend?.SetValue(Button.IsEnabledProperty, true);
                    break;
                case "Descend": // 已下降
                    ascend?.SetValue(Button.IsEnabledProperty, true);
                    descend?.SetValue(Button.IsEnabledProperty, false);
                    break;
                default: // 已升降
                    ascend?.SetValue(Button.IsEnabledProperty, true);
                    descend?.SetValue(Button.IsEnabledProperty, true);
                    break;
            }
        }
        // Returns true for every input, a null parent included.
        return true;
    }
}

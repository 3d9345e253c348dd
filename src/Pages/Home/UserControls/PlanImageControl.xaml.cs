/*
 * Shows a station's floor plan image that the user can pan by dragging and zoom with the mouse
 * wheel, then outlines map elements over it in red. Load queues LoadPlanImage on the dispatcher,
 * which fetches Plan.jpg from the central server or else from the station, falls back to a saved
 * copy, and then draws the elements read through the database interface. Panning and zooming
 * change ccPlan's RenderTransform, which the code expects to be a TransformGroup with a
 * TranslateTransform first and a ScaleTransform second; any other layout makes both do nothing.
 */
using MManager.Remote;
using MManager.Remote.ServerInterfaces;
using MManager.Remote.StationInterfaces;
using MManager.Common;
using MManager.Pages.SystemSetting.Pages;
using MShared;
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Text.Json;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;
using static MStation.Entities.MapElementV;

namespace MManager.Pages.Home.UserControls;
/// <summary>
/// Interaction logic for PlanImageControl.xaml
/// </summary>
public partial class PlanImageControl : UserControl
{
    /// <summary>
    /// Null when the application's main window is not a MainWindow; the station name and IP then
    /// drop out of the built paths and URLs.
    /// </summary>
    private MainWindow? win => Application.Current.MainWindow as MainWindow;

    bool dragging = false;
    /// <summary>
    /// Press point in ccPlan's own coordinates; because the control moves with its translation, the
    /// cursor returns to this point after each applied move, so it never needs updating.
    /// </summary>
    Point startPos;
    List<MStation.Entities.MapElementV> elements = new();
    public PlanImageControl()
    {
        InitializeComponent();
    }
    public void Load()
    {
        Visibility = Visibility.Visible;
        IsEnabled = true;
        Dispatcher.BeginInvoke(LoadPlanImage);
    }
    public void Unload()
    {
        IsEnabled = false;
        Visibility = Visibility.Hidden;
    }
    private void ccPlan_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
    {
        if (sender is ContentControl c)
        {
            // Dragging starts only if mouse capture succeeds, so moves outside the control still
            // reach it.
            dragging = c?.CaptureMouse() ?? false;
            startPos = e.GetPosition(c);
        }
    }

    private void ccPlan_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
    {
        if (sender is ContentControl c)
        {
            c.ReleaseMouseCapture();
            if (dragging)
            {
                dragging = false;
            }
        }
    }
    private void ccPlan_MouseMove(object sender, MouseEventArgs e)
    {
        ShowDebugText(e);

        if (sender is ContentControl c)
        {
            if (dragging && e.LeftButton == MouseButtonState.Pressed)
            {
                Move(c, startPos, e.GetPosition(c));
            }
        }
    }

    private void ShowDebugText(MouseEventArgs e)
    {
        var pos = e.GetPosition(cvsMap);
        var offset = new Point(Canvas.GetLeft(ccPlan), Canvas.GetTop(ccPlan));
        txtMsg.Text = $"({Math.Round(pos.X, 1)}, {Math.Round(pos.Y, 1)}), " + "\r\n    " + $"({Math.Round(offset.X, 1)}, {Math.Round(offset.Y, 1)})";
    }

    private void ccPlan_MouseWheel(object sender, MouseWheelEventArgs e)
    {
        if (sender is ContentControl c)
        {
            // Only wheel deltas of 100 or more either way zoom, each by a fixed 0.05 step.
            if (e.Delta >= 100 || -e.Delta >= 100)
            {
                Zoom(e.Delta > 0 ? 0.05 : -0.05);
            }
        }
    }
    private static void Move(ContentControl cc, Point from, Point to)
    {
        if (cc.RenderTransform is TransformGroup transformGroup &&
            transformGroup.Children[0] is TranslateTransform translateTransform)
        {
            translateTransform.X += to.X - from.X;
            translateTransform.Y += to.Y - from.Y;
        }
    }
    private void Zoom(double scale)
    {
        if (ccPlan.RenderTransform is TransformGroup transformGroup &&
            transformGroup.Children[1] is ScaleTransform scaleTransform)
        {
            // The check runs before the step, so the scale can reach about 4.05 (from 4.0) and
            // about 0.15 (from 0.2) before it stops.
            if ((scale > 0 && scaleTransform.ScaleX <= 4) ||
                (scale < 0 && scaleTransform.ScaleX >= 0.2))
            {
                scaleTransform.ScaleX += scale;
                scaleTransform.ScaleY += scale;
            }
        }
    }
    private void CorrectPosition(Point offset)
    {
    }
    private async Task LoadPlanImage()
    {
        // Stays disabled until ChangePlanImage sets an image, so no pan or zoom happens on an
        // empty plan.
        ccPlan.IsEnabled = false;
        var path = System.IO.Path.GetFullPath($"{Config.ReceivedDataDir}/{win?.station?.Name}/Plan.jpg");
        var centralServerUrl = $"{Config.CentralServerURL}/Data/{win?.station?.Name}/Plan.jpg";
        var stationUrl = $"http://{win?.station?.IP}:{Config.StationHttpPort}/Data/Plan.jpg";
        // The short-circuit tries the station itself only when the central server download fails;
        // both write to the same local path.
        var downloaded = await DownloadPlanImage(centralServerUrl, path) || await DownloadPlanImage(stationUrl, path);

        // A copy saved by an earlier load is still shown when both downloads fail.
        if (downloaded || File.Exists(path))
        {
            ChangePlanImage(path);
        }
        elements = await win?.Intf<DBInterface>()?.List<MStation.Entities.MapElementV>();
        DrawElements();
    }
    /// <summary>
    /// Draws each rectangle and ellipse element from its {x, y, w, h} data, in place of what the
    /// previous load drew; background elements draw nothing.
    /// </summary>
    private void DrawElements()
    {
        // Removes only Path children, leaving any other canvas content in place.
        cvsElements.Children.OfType<System.Windows.Shapes.Path>().ToList().ForEach(cvsElements.Children.Remove);
        foreach (var element in elements.Where(e => e.shape is "RECTANGLE" or "ELLIPSE" && !string.IsNullOrEmpty(e.data)))
        {
            var d = JsonSerializer.Deserialize<GetMapElementDataPage.MapElementData>(element.data!);
            var path = new System.Windows.Shapes.Path { Stroke = Brushes.Red, StrokeThickness = 2 };
            cvsElements.Children.Add(path);
            // Data x=10, y=20, w=30, h=40 gives corners (10,20) and (40,60).
            new UIShapePaintor(path).Draw(element.shape == "RECTANGLE" ? UIShapePaintor.Shape.Rectangle : UIShapePaintor.Shape.Ellipse,
                new Point(d.x, d.y), new Point(d.x + d.w, d.y + d.h));
        }
    }
    private async Task<bool> DownloadPlanImage(string url, string localPath)
    {
        //폴더가 없으면 생성한다.
        var dir = System.IO.Path.GetDirectoryName(localPath);
        // The download target's folder must exist before HttpDownloader writes the file.
        if (dir != null && !Directory.Exists(dir)) Directory.CreateDirectory(dir);

        return await HttpDownloader.Download(url, localPath);

    }

    private void ChangePlanImage(string path)
    {
        var bmp = UIHelper.LoadImage(path);
        imgPlan.Source = bmp;

        // Alpha 240 makes the background colour slightly see-through.
        var bg = GetOnePixel(bmp, 240);
        cvsMap.Background = new SolidColorBrush(bg);

        //상황판
        if (win?.pages[(int)MainWindow.NavigPage.Home] is HomePage homePage)
            homePage.ucCameraVideo.pnlVideo.Background = new SolidColorBrush(bg);

        // Re-enables the plan that LoadPlanImage disabled.
        ccPlan.IsEnabled = true;
    }
    /// <summary>첫픽셀 색상 취득하여 투명도 지정하여 반환</summary>
    /// <param name="alpha">투명도, 0~255</param>
    private static Color GetOnePixel(BitmapImage bmp, byte alpha = 255)
    {
        int stride = bmp.PixelWidth * 4;
        byte[] data = new byte[4];
        bmp.CopyPixels(new Int32Rect(0, 0, 1, 1), data, stride, 0);
        // Pixel bytes are read as blue, green, red; the image's own alpha byte is replaced by the
        // given value.
        return Color.FromArgb(alpha, data[2], data[1], data[0]);
    }
}

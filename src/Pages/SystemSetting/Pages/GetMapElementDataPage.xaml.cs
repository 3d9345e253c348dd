/*
 * Shows the station's floor-plan image and lets the user drag out a rectangle or ellipse over it,
 * storing the dragged area in whole pixels in returnData. The constructor picks which XAML shape
 * the drag previews; with an unknown kind the shape stays null and every mouse handler does
 * nothing. A drag runs through three handlers in order: button-down captures the mouse and fixes
 * the start point, move resizes the preview, and button-up or leaving the image releases capture
 * and records the area. GetBackgroundData separately reports the plan image's pixel size as JSON.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;

namespace MManager.Pages.SystemSetting.Pages
{
    /// <summary>
    /// GetMapElementDataPage.xaml 的交互逻辑
    /// </summary>
    public partial class GetMapElementDataPage : Page
    {
        private Shape shape;
        private MainWindow win => Application.Current.MainWindow as MainWindow;
        public GetMapElementDataPage(string shape)
        {
            InitializeComponent();
            // Any text other than the two listed kinds leaves shape null, which turns off drawing.
            this.shape = shape switch
            {
                "RECTANGLE" => rectangle,
                "ELLIPSE" => ellipse,
                _ => null
            }; 
            imgPlan.Source = GetBackgroundImage();
        }
        /// <summary>
        /// 取背景图数据
        /// </summary>
        /// <returns>{w: 0, h: 0}</returns>
        public string GetBackgroundData()
        {
            // With no plan image both values stay 0, giving {"w":0, "h":0}.
            GetBackgroundData(out int w, out int h);
            return $"{{\"w\":{w}, \"h\":{h}}}";
        }
        /// <summary>
        /// 取背景图的宽高
        /// </summary>
        /// <param name="width"></param>
        /// <param name="height"></param>
        /// <returns></returns>
        private bool GetBackgroundData(out int width, out int height)
        {
            width = height = 0;
            var img = GetBackgroundImage();
            if (img is not null)
            {
                width = img.PixelWidth;
                height = img.PixelHeight;
            }
            return width > 0 && height > 0;
        }
        /// <summary>
        /// 取图区平面布置图背景图
        /// </summary>
        /// <returns></returns>
        private BitmapImage GetBackgroundImage()
        {
            // The plan image sits in a folder named after the current station inside the
            // received-data directory; a missing file yields null rather than an exception.
            string url = Config.ReceivedDataDir + "/" + win?.station?.Name + "/Plan.jpg";
            return File.Exists(url) ? UIHelper.LoadImage(url) : null;
        }

        #region Mouse

        /// <summary>
        /// True only between a successful mouse capture and the end of the drag; it stops a second
        /// press from restarting a drag already under way.
        /// </summary>
        private bool drawing = false;
        private Point beginPos;

        private void cvBackground_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (sender is Canvas && !drawing && shape is not null)
            {
                // drawing takes CaptureMouse's result, so if capture fails no drag starts and the
                // move and end handlers stay inactive.
                drawing = cvBackground.CaptureMouse();
                beginPos = e.GetPosition(cvBackground);
                shape.Visibility = Visibility.Visible;
                Canvas.SetLeft(shape, beginPos.X);
                Canvas.SetTop(shape, beginPos.Y);
            }
        }
        /// <summary>
        /// Stays all zeros until a drag finishes, and each finished drag overwrites it.
        /// </summary>
        internal MapElementData returnData = default;
        private void cvBackground_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Passes imgPlan as sender so the Image check in imgPlan_MouseLeave passes, which
            // makes releasing the button and leaving the image end the drag the same way.
            imgPlan_MouseLeave(imgPlan, e);
        }

        private void imgPlan_MouseLeave(object sender, MouseEventArgs e)
        {
            if (sender is Image && drawing && shape is not null)
            {
                cvBackground.ReleaseMouseCapture();
                drawing = false;
                Rect rect = GetRect(beginPos, e.GetPosition(cvBackground));
                // Convert.ToInt32 rounds each double to the nearest integer, with ties to even, so
                // 12.5 becomes 12 and 13.5 becomes 14.
                returnData = new MapElementData(
                    Convert.ToInt32(rect.X), Convert.ToInt32(rect.Y), Convert.ToInt32(rect.Width), Convert.ToInt32(rect.Height)
                );
            }
        }

        private void cvBackground_MouseMove(object sender, MouseEventArgs e)
        {
            if (sender is Canvas && drawing && shape is not null && e.LeftButton == MouseButtonState.Pressed)
            {
                Point endPos = e.GetPosition(cvBackground);
                // The preview covers the rectangle that GetRect captures, whichever way the drag goes.
                Canvas.SetLeft(shape, Math.Min(endPos.X, beginPos.X));
                Canvas.SetTop(shape, Math.Min(endPos.Y, beginPos.Y));
                shape?.SetValue(WidthProperty, Math.Abs(endPos.X - beginPos.X));
                shape?.SetValue(HeightProperty, Math.Abs(endPos.Y - beginPos.Y));
            }
        }

        internal record struct MapElementData(int x, int y, int w, int h);

        /// <summary>
        /// Normalises a drag made in any direction. For example, from (50,40) to (10,90) the
        /// top-left is (10,40) and the size is 40 by 50.
        /// </summary>
        public static Rect GetRect(Point from, Point to)
        {
            Point topLeft = new Point(Math.Min(from.X, to.X), Math.Min(from.Y, to.Y));
            return new Rect(topLeft.X, topLeft.Y, Math.Abs(to.X - from.X), Math.Abs(to.Y - from.Y));
        }
        #endregion
    }
}

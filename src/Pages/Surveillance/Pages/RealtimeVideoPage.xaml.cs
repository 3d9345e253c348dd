/*
 * Shows every camera known to the main window's displayer in a paged grid of video tiles. The
 * constructor builds one named panel, button and image per camera and attaches each image to its
 * camera. After that, layout and page changes only alter sizes and visibility. The grid shape
 * comes from the checked radio button ("cols x rows"), and the current page index is kept in the
 * pagination panel's Tag so a layout change can stay on the same page. ChangeToPage drives each
 * switch: it rebuilds the page buttons, resizes all tiles, pauses every camera and then displays
 * only the cameras on the page, with a frame rate shared among them.
 */
using MManager.Common;
using MManager.Windows;
using MShared.Common;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace MManager.Pages.Surveillance.Pages
{
    /// <summary>
    /// Interaction logic for RealtimeVideoPage.xaml
    /// </summary>
    public partial class RealtimeVideoPage : Page
    {
        private MainWindow win => Application.Current.MainWindow as MainWindow;

        public RealtimeVideoPage()
        {
            Logger.Info(this, "ctor() begin.");

            InitializeComponent();

            Logger.Info(this, "Create displayer begin.");
            // Tiles are created only here, one for each entry in Cameras at construction time.
            win.displayer.Cameras.ForEach(c => CreateOneDisplayer(c));
            Logger.Info(this, "Create displayer end.");

            // Before layout, pnlVideos has an ActualWidth of 0, which MinValue discards, so this
            // first size comes from the main window.
            ChangeAllVideoSize();

            // Handlers are attached after InitializeComponent, so a radio button checked in XAML
            // fires no Checked event during construction.
            UIHelper.FindAllChild<RadioButton>(pnlRadioButtons).ForEach(rb => rb.Checked += RadioButton_Checked);

            Logger.Info(this, "ctor() end.");
        }

        public void Load()
        {
            Logger.Info(this, "Load() begin.");

            GetRowColumn(out int row, out int col);
            ChangeToPage(row, col, 0);

            Logger.Info(this, "Load() end.");
        }

        public void Unload()
        {
            // Only the page buttons are removed; tiles and camera attachments stay in place for
            // the next Load.
            pnlPagination.Children.Clear();
        }

        /// <summary>
        /// 改变所有视频大小
        /// </summary>
        public void ChangeAllVideoSize()
        {
            GetRowColumn(out int row, out int col);
            GetVideoWidthHeight(row, col, out int width, out int height);
            ChangeAllVideoSize(width, height);
        }

        /// <summary>
        /// 媒体流打开时候回调
        /// </summary>
        /// <param name="cid"></param>
        public void OnMediaStreamOpened(int cid)
        {
            // Tiles not on the current page stay collapsed, so a stream opened for them is not
            // displayed until its page is shown.
            Image? img = UIHelper.FindOneChild<Image>(pnlVideos, $"img_{cid}");
            if (img != null && img.Visibility == Visibility.Visible)
            {
                win.displayer.Display(cid);
            }
        }
        #region 事件处理函数
        private void RadioButton_Checked(object sender, RoutedEventArgs e)
        {
            // Content such as "4x3" gives 4 columns and 3 rows. The fallback here is 3x3, while
            // GetRowColumn() falls back to 2x2.
            string strRowCol = (sender as RadioButton)?.Content.ToString() ?? "3x3";
            GetRowColumn(strRowCol, out int row, out int col);

            // The Tag written by RecreatePagination keeps the current page, and ChangeToPage
            // clamps it if the new layout has fewer pages.
            bool parsed = int.TryParse(pnlPagination.Tag?.ToString(), out int pageIndex);
            ChangeToPage(row, col, parsed ? pageIndex : 0);
        }

        private void PageNumberButton_Click(object sender, RoutedEventArgs e)
        {
            // Page buttons show 1-based numbers, hence the -1 below. The "-1" fallback becomes -2
            // and is clamped to page 0.
            string str = (sender as Button)?.Content?.ToString() ?? "-1";
            int pageIndex = int.Parse(str);

            GetRowColumn(out int row, out int col);

            ChangeToPage(row, col, pageIndex - 1);
        }

        private void Video_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // The camera id is recovered from the button name "btn_{id}" set in CreateOneDisplayer.
            if(int.TryParse((sender as Button)?.Name.Replace("btn_", ""),out int cid))
            {
                // Opening the single-camera window is queued so the double-click handler returns
                // first.
                Dispatcher.BeginInvoke(async () => await win.ShowRealtimeVideoWindow(cid));
            }
        }

        #endregion
        #region 自有函数
        private void ChangeToPage(int row, int col, int pageIndex)
        {
            //  (1) 获取总页数，更改分页条
            int camCount = win.displayer.Cameras.Count;
            int pageSize = row * col;
            // Ceiling division: 10 cameras in a 3x3 grid give pageSize 9 and pageCount 2.
            int pageCount = camCount / pageSize + (camCount % pageSize == 0 ? 0 : 1);
            // Clamps into 0..pageCount-1. With no cameras, pageCount is 0, so the index becomes -1
            // and no page buttons are made.
            pageIndex = pageIndex < 0 ? 0 : pageIndex >= pageCount - 1 ? pageCount - 1 : pageIndex;

            // The window is disabled and shows a wait cursor while tiles are rebuilt, then is
            // re-enabled.
            win.Cursor = System.Windows.Input.Cursors.Wait;
            win.IsEnabled = false;
            RecreatePagination(pageCount, pageIndex);
            ChangeImagesLayout(row, col);
            ChangeVisibleCameras(pageSize, pageIndex);
            win.IsEnabled = true;
            win.Cursor = System.Windows.Input.Cursors.Arrow;
        }

        private void ChangeVisibleCameras(int pageSize, int pageIndex)
        {
            Logger.Info(this, $"ChangeVisibleCameras() begin");

            // Every camera is paused first; those on the new page are displayed again by
            // ShowOneCamera.
            win.displayer.Cameras.ForEach(c => win.displayer.Pause(c.id));

            //  (1) 先设置所有视频和区域框不可见
            UIHelper.FindAllChild<StackPanel>(pnlVideos).ForEach(pnl => pnl.Visibility = Visibility.Collapsed);
            UIHelper.FindAllChild<Image>(pnlVideos).ForEach(img => img.Visibility = Visibility.Collapsed);

            //  (2) 等一会儿
            Thread.Sleep(200);

            //  (3) 最后显示指定的视频和区域框
            List<Camera> cams = win.displayer.Cameras.Skip(pageSize * pageIndex).Take(pageSize).ToList();

            // Fewer than 16 cameras share 26 frames: 4 cameras on a 2x2 page get 26/4 = 6 fps, and
            // one camera gets 26. An empty page divides by 1 instead of 0. With 16 or more
            // cameras, each gets 1 fps.
            int fps = cams.Count >= 16 ? 1 : 26 / Math.Min(pageSize, cams.Count == 0 ? 1 : cams.Count);
            // Each ShowOneCamera call is queued, so it runs after this method and ChangeToPage
            // have returned and the window is enabled again.
            cams.ForEach(c => Dispatcher.BeginInvoke(() => ShowOneCamera(c, fps)));

            Logger.Info(this, $"ChangeVisibleCameras() end");
        }

        private void ShowOneCamera(Camera cam, int fps)
        {
            Logger.Info(this, $"ShowOneCamera({cam.id}) begin");

            // Tiles are looked up by the names given in CreateOneDisplayer. If the panel or image
            // is not found, Display is skipped for that camera.
            StackPanel? pnlVideo = UIHelper.FindOneChild<StackPanel>(pnlVideos, $"pnl_{cam.id}");
            pnlVideo?.SetValue(UIElement.VisibilityProperty, Visibility.Visible);

            Button? btnVideo = pnlVideo == null ? null : UIHelper.FindOneChild<Button>(pnlVideo, $"btn_{cam.id}");
            // The button's content is the Image created in CreateOneDisplayer.
            Image? imgVideo = btnVideo == null ? null : (Image?)btnVideo.Content;
            imgVideo?.SetValue(UIElement.VisibilityProperty, Visibility.Visible);

            bool b = pnlVideo != null && imgVideo != null && win.displayer.Display(cam.id, fps);

            Logger.Info(this, $"ShowOneCamera({cam.id}) end");
        }

        /// <summary>
        /// Builds tile pnl_{id}, a name text over button btn_{id} that holds image img_{id}. It
        /// stays hidden at 480x360 until a page shows and resizes it, and its image is bound to the
        /// camera in the displayer.
        /// </summary>
        private void CreateOneDisplayer(Camera cam)
        {
            StackPanel pnl = new StackPanel()
            {
                Name = $"pnl_{cam.id}",
                Visibility = Visibility.Collapsed
            };

            TextBlock cam_name = new TextBlock()
            {
                Text = cam.name
            };

            Button btn = new Button() { Name = $"btn_{cam.id}" };

            Image img = new Image()
            {
                Name = $"img_{cam.id}",
                Width = 480d,
                Height = 360d,
                Visibility = Visibility.Collapsed
            };
            btn.MouseDoubleClick += Video_MouseDoubleClick;
            btn.Content = img;

            pnl.Children.Add(cam_name);
            pnl.Children.Add(btn);
            pnlVideos.Children.Add(pnl);

            win.displayer.Attach(cam.id, img);
        }

        private void RecreatePagination(int pageCount, int pageIndex)
        {
            pnlPagination.Children.Clear();
            // The current index is stored as an int in Tag; RadioButton_Checked reads it back
            // through ToString.
            pnlPagination.Tag = pageIndex;
            for (int i = 0; i < pageCount; i++)
            {
                // Buttons are numbered from 1, with the current page drawn in red and the others
                // in white.
                Button btn = new Button()
                {
                    Content = i + 1,
                    Foreground = new SolidColorBrush(pageIndex == i ? Colors.Red : Colors.White)
                };
                btn.Click += PageNumberButton_Click;
                pnlPagination.Children.Add(btn);
            }
        }

        private void GetRowColumn(out int row, out int col)
        {
            // (1) 获取行列数
            RadioButton? rb = UIHelper.FindAllChild<RadioButton>(pnlRadioButtons).FirstOrDefault(btn => btn.IsChecked == true);
            // With no radio button checked, the layout defaults to 2x2.
            string str = rb?.Content.ToString() ?? "2x2";
            GetRowColumn(str, out row, out col);
        }

        private void GetRowColumn(string str, out int row, out int col)
        {
            // (1) 获取行列数
            string[] pair = str.Split('x');
            // The first number is the column count: "4x3" gives col 4 and row 3. Text not of the
            // form NxM makes int.Parse throw.
            col = int.Parse(pair[0]);
            row = int.Parse(pair[1]);
        }

        private double MinValue(params double[] values)
        {
            List<double> lst = values.ToList();
            // Drops values at or below 0.1, such as the zero ActualWidth of an element not yet
            // laid out or a window size that is negative after the margin. If none are left, Min
            // throws InvalidOperationException.
            lst.RemoveAll(v => v <= 0.1d);
            return lst.Min();
        }

        private void GetVideoWidthHeight(int row, int col, out int width, out int height)
        {
            double w = MinValue(pnlVideos?.ActualWidth ?? 1000d, win.ActualWidth - 20);
            double h = MinValue(pnlVideos?.ActualHeight ?? 800d, win.ActualHeight - 20);
            // Subtracts 6 px for each of the col+1 gaps plus a 20 px margin: w=1000 and col=3 give
            // (1000-20-24)/3 = 318.67, rounded to 319. Height loses a further 20 px: h=800 and
            // row=3 give 252-20 = 232.
            width = Convert.ToInt32((w - 20 - (col + 1) * 6) / col);
            height = Convert.ToInt32((h - 20 - (row + 1) * 6) / row) - 20;
        }

        private void ChangeImagesLayout(int row, int col)
        {
            //  (1)算出宽度和高度
            GetVideoWidthHeight(row, col, out int width, out int height);

            //  (2) 修改视频图像大小
            ChangeAllVideoSize(width, height);
        }

        private void ChangeAllVideoSize(int width, int height)
        {
            Logger.Info(this, $"ChangeAllVideoSize({width}, {height})");
            // Every tile is resized, hidden or not, so tiles keep one size across pages. If WPF
            // rejects a value, such as a negative size in a small window, it is logged and the
            // other tiles are still sized.
            UIHelper.FindAllChild<Image>(pnlVideos).ForEach(img =>
            {
                try
                {
                    img.SetValue(FrameworkElement.WidthProperty, 1d * width);
                    img.SetValue(FrameworkElement.HeightProperty, 1d * height);
                }
                catch (Exception ex) { Logger.Error(this, ex); }
            });
            // Each button gets the same size as its image, so the double-click area matches the
            // video.
            UIHelper.FindAllChild<Button>(pnlVideos).ForEach(btn =>
            {
                try
                {
                    btn.SetValue(FrameworkElement.WidthProperty, 1d * width);
                    btn.SetValue(FrameworkElement.HeightProperty, 1d * height);
                }
                catch (Exception ex) { Logger.Error(this, ex); }
            });
        }
        #endregion
    }
}

using MShared.Common;
using OpenCvSharp;
using OpenCvSharp.Extensions;
using Point = System.Drawing.Point;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
namespace MManager.Common
{
    /// <summary>
    /// 媒体显示器类
    /// 负责从媒体源（如视频、摄像头等）获取图像帧并显示在 WPF Image 控件上
    /// 特性: 支持克隆和多 Image 控件同时显示同一媒体流
    /// </summary>
    internal class MediaDisplayer
    {
        /// <summary>缓冲区大小，决定队列中最多保存的帧数</summary>
        private const short BUFFER_SIZE = 48;

        /// <summary>默认帧率</summary>
        private const int DEFAULT_FPS = 25;

        /// <summary>显示器的唯一标识符</summary>
        private readonly int id;

        /// <summary>OpenCV 视频捕获对象，用于读取视频流</summary>
        private VideoCapture capture;

        /// <summary>视频元数据信息（可空结构体）</summary>
        private VideoInfo? info;

        /// <summary>检索帧的工作线程，从视频源读取数据到队列</summary>
        private Thread retrievingThread;

        /// <summary>显示的工作线程，从队列取出帧并更新到 UI 控件</summary>
        private Thread displayingThread;

        /// <summary>关联的 WPF Image 控件列表，支持一个显示器同时显示多路图像</summary>
        private readonly List<Image> images = new List<Image>();

        /// <summary>当前加载的媒体源 URL</summary>
        protected string url = "";

        /// <summary>当前的帧率，每秒显示的帧数</summary>
        protected int fps = DEFAULT_FPS;

        /// <summary>帧数据的缓冲队列，用于线程间数据交换</summary>
        Queue<Mat> queue = new Queue<Mat>();

        /// <summary>线程同步锁，保护队列的并发访问</summary>
        object locker = new object();

        /// <summary>关闭标志，true 表示正准备关闭或已关闭</summary>
        private bool closing = true;

        /// <summary>显示开关标志，控制是否实际执行显示操作</summary>
        private bool display = false;

        /// <summary>
        /// 构造函数，初始化媒体显示器
        /// </summary>
        public MediaDisplayer(int id, int fps = 24)
        {
            this.id = id;
            this.fps = fps;
        }

        /// <summary>
        /// Copies only the id, fps, attached images, url and OnOpened handlers. The capture, queue
        /// and threads are not shared, so the clone starts closed and needs Open before it shows
        /// anything.
        /// </summary>
        public static MediaDisplayer Clone(MediaDisplayer dsplr)
        {
            var displayer = new MediaDisplayer(dsplr.ID, dsplr.FPS);
            dsplr.images.ForEach(img => displayer.images.Add(img));
            displayer.url = dsplr.url;
            displayer.OnOpened = dsplr.OnOpened;
            return displayer;
        }

        /// <summary>
        /// 打开指定的媒体源
        /// </summary>
        public bool Open(string url)
        {
            // Only a closed displayer opens a source, which includes a new one. Calling Open on an
            // open displayer does nothing and just reports its state.
            if (this.closing)
            {
                // 创建视频捕获对象
                this.capture = new VideoCapture(url);
                if (this.capture?.IsOpened() ?? false)
                {
                    this.url = url;
                    Logger.Info(this, $"dsplr_{id} url: {url}");

                    // 获取视频基本信息
                    info = new VideoInfo(url, this.capture.FrameWidth, this.capture.FrameHeight, Convert.ToInt32(this.capture.Fps));
                    
                    // 保证显示器fps小于视频本身fps
                    fps = Math.Min(fps, info?.fps ?? 24);
                    Logger.Info(this, $"dsplr_{id} info: {info?.width}x{info?.height}, {info?.fps} fps, {fps} fps.");

                    // 更新状态标志
                    closing = false;
                    display = false;

                    // 通知显示器已打开
                    this.TryInvokeOnOpened();

                    // 启动工作线程
                    retrievingThread = new Thread(StartRetrieving);
                    retrievingThread.Start();

                    displayingThread = new Thread(StartDisplaying);
                    displayingThread.Start();
                }
                else
                {
                    this.capture?.Dispose();  // 打开失败，释放捕获对象
                }
            }

            // This is true when the displayer is already open on the same url, even if this call
            // opened nothing.
            return this.capture != null && this.url==url && !closing;
        }

        public void Attach(Image img)
        {
            if (!images.Contains(img))
            {
                images.Add(img);
            }
        }

        public void Detach(Image img)
        {
            if (images.Contains(img)) 
                images.Remove(img);
        }

        public void DetachAll() => images.Clear();

        public bool Pause() => display = false;

        /// <summary>
        /// 开始显示媒体内容
        /// </summary>
        public bool Display(int? fps = null)
        {
            // The display rate never goes above the source rate. It falls back to 24 when no
            // source has been opened.
            this.fps = Math.Min(fps ?? this.fps, info?.fps ?? 24);
            Logger.Info(this, $"Display(id={id}, fps={this.fps})");
            if (!closing)
            {
                display = true;
                return true;
            }

            return false;
        }

        /// <summary>
        /// 关闭显示器并释放资源
        /// </summary>
        public void Close()
        {
            // This only raises the flag. Both worker threads see it at their next loop check, and
            // the retrieval thread then releases the capture.
            closing = true;
        }

        public int ID => this.id;
        public int FPS => this.fps;

        /// <summary>
        /// A single buffered frame does not count as displaying, matching the more-than-one-frame
        /// rule in the display loop.
        /// </summary>
        public bool Displaying => !closing && display && queue.Count > 1;

        // 事件定义
        /// <summary>
        /// 当媒体显示器打开时触发的事件
        /// </summary>
        public event Action<int> OnOpened;

        /// <summary>
        /// 显示线程方法
        /// 按照指定的 FPS 定期从队列中取出帧并更新到 Image 控件
        /// </summary>
        private void StartDisplaying()
        {
            int errCount = 0;

            // 只在满足以下条件时显示：
            // 1. 未正在关闭
            // 2. 显示标志为 true
            // 3. 有至少一个关联的 Image 控件
            // 4. 队列中有多于 1 帧
            while (!closing && errCount < 15)
            {
                // The interval is taken on each pass, so a later Display(fps) changes the pace of
                // this loop. fps must be positive; 25 gives 40 ms.
                int period = 1000 / fps;  // 计算帧间隔时间（毫秒）
                if (display)
                {
                    // Frames are pushed only while some image is attached and more than one frame
                    // is buffered; Visibility belongs to the UI thread, so TryRefreshImage picks
                    // the visible images there.
                    if (images.Count > 0 && queue.Count > 1)
                    {
                        // The Image controls belong to the UI thread, so the refresh runs through
                        // the dispatcher. Each failed refresh adds one, and 15 failures end this
                        // loop.
                        Application.Current?.Dispatcher.Invoke(() => errCount += TryRefreshImage() ? 0 : 1);
                    }

                    Thread.Sleep(period);  // 控制显示帧率
                }
                else
                {
                    Thread.Sleep(period);
                }
            }

            Logger.Info(this, $"Displaying() dsplr_{id} closed, errCount={errCount}");
        }

        /// <summary>
        /// 检索帧的线程方法
        /// 从视频源持续读取帧数据到队列中，保持队列大小不超过 BUFFER_SIZE
        /// </summary>
        private void StartRetrieving()
        {
            int errCount = 0;
            int lateFrames=0, interval;
            int startTick = Environment.TickCount;
            // The pace follows the source rate, not the display rate. For example, a 30 fps source
            // gives 33 ms.
            int period = 1000 / (info?.fps ?? DEFAULT_FPS);  // 根据视频帧率计算检索间隔

            while (!closing && errCount < 15)
            {
                bool state = TryPollOneFrame();
                errCount += state ? 0 : 1;

                // 计算实际耗时
                interval = Environment.TickCount - startTick;
                
                // 动态调整帧率
                if (interval <= period)
                    Thread.Sleep(Math.Abs(period - interval - 10) + 1);
                else
                {
                    // 耗时过长，按照新的帧率读取相应的帧数
                    lateFrames = interval / period;
                    // This catches up on frames after a slow poll. lateFrames is post-decremented,
                    // so it runs quotient+1 times. With period 40 and interval 95, lateFrames is 2
                    // and 3 frames are read.
                    while (!closing && lateFrames-- >= 0)
                    {
                        state = TryPollOneFrame();
                        errCount += state ? 0 : 1;
                        Thread.Sleep(1);
                    }
                }

                // The timestamp is taken after the sleep, so the next interval measures only the
                // polling work.
                startTick = Environment.TickCount;
            }

            // 关闭视频捕获对象
            capture?.Release();
            lock (locker)
            {
                while (queue.Count > 0)
                    queue.Dequeue().Dispose();  // 释放队列中剩余的帧
            }
            Logger.Info(this, $"Retrieving() dsplr_{id} closed. errCount={errCount}");
        }

        /// <summary>
        /// 尝试读取并缓存一帧
        /// 将读取到的帧加入队列，若队列超过限制则移除最旧的帧
        /// </summary>
        private bool TryPollOneFrame()
        {
            try
            {
                return this.PollOneFrame();
            }
            catch (Exception ex)
            {
                Logger.Error(this, ex);
                return false;
            }
        }

        private bool PollOneFrame()
        {
            Mat? frm = capture?.RetrieveMat();
            if (frm != null && !frm.Empty())
            {
                lock (locker)
                {
                    queue.Enqueue(frm);
                    
                    // 队列已满，移除最旧的帧
                    if (queue.Count > BUFFER_SIZE)
                    {
                        queue.Dequeue().Dispose(); // throw away the oldest one
                    }
                }
                return true;
            }
            frm?.Dispose();
            return false;
        }

        /// <summary>
        /// 尝试触发事件打开时候的回调函数
        /// </summary>
        private void TryInvokeOnOpened()
        {
            try
            {
                OnOpened?.Invoke(id);
            }
            catch (Exception ex)
            {
                Logger.Error(this, ex);
            }
        }

        /// <summary>
        /// 尝试从队列中获取最新帧并更新到所有可见的 Image 控件
        /// </summary>
        /// <returns>更新成功返回 true，否则返回 false</returns>
        private bool TryRefreshImage()
        {
            Mat frm;
            try
            {
                lock (locker)
                {
                    // The newest frame is copied under the lock so the retrieval thread cannot
                    // drop it mid-read. An empty queue makes Last throw, which is counted as a
                    // failure.
                    frm = queue.Last().Clone();
                }
                // Each visible image gets its own bitmap converted from the same cloned frame.
                images.FindAll(img => img.Visibility == Visibility.Visible) // 可见的摄像头才显示画面
                .ForEach(img => img.Source = ToBitmapImage(ref frm)); // 刷新摄像头画面
                frm.Dispose();
                return true;
            }
            catch (Exception ex)
            {
                Logger.Error(this, ex);
                return false;
            }
        }

        /// <summary>
        /// 将 OpenCV Mat 格式的帧转换为 WPF BitmapImage 格式
        /// </summary>
        /// <param name="frm">OpenCV 帧数据</param>
        /// <returns>WPF 兼容的位图图像</returns>
        private static BitmapImage ToBitmapImage(ref Mat frm)
        {
            using var img = BitmapConverter.ToBitmap(frm);

            using (var ms = new MemoryStream())
            {
                img.Save(ms, System.Drawing.Imaging.ImageFormat.Png);

                var bitmap = new BitmapImage();
                bitmap.BeginInit();
                // OnLoad decodes the whole stream during EndInit, so the bitmap stays valid after
                // the using block disposes the MemoryStream.
                bitmap.CacheOption = BitmapCacheOption.OnLoad;
                ms.Position = 0;
                bitmap.StreamSource = ms;
                bitmap.EndInit();
                return bitmap;
            }
        }

        /// <summary>
        /// 视频元数据结构体
        /// 存储视频的基本信息：URL、分辨率（宽度x高度）、帧率
        /// </summary>
        private record struct VideoInfo(string url, int width, int height, int fps);
    }
}

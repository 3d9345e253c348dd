using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace MManager
{
    /// <summary>
    /// HistoryVideoWindow.xaml 的互動邏輯
    /// </summary>
    public partial class HistoryVideoWindow : Window
    {
        System.Windows.Threading.DispatcherTimer timer;

        /// <summary>True while the timer moves the slider, so that move seeks nothing.</summary>
        bool ticking = false;

        public HistoryVideoWindow()
        {
            InitializeComponent();
            // Starts playback at once and switches the button to the stop glyph. Play works only
            // because LoadedBehavior is Manual.
            button_Click(this, null);
        }

        private void Window_KeyDown(object sender, KeyEventArgs e)
        {
            // 當按下 Esc 鍵
            if (e.Key == Key.Escape)
            {
                this.Close();
            }
        }

        private void Window_Closed(object sender, EventArgs e)
        {
            // Clearing Source releases the media file when the window closes; the timer stops with it.
            timer?.Stop();
            media.Source = null;
        }

        private void button_Click(object sender, RoutedEventArgs e)
        {
            // The button's glyph is the only record of whether the media is playing.
            if (button.Content.ToString() == "▶")
            {
                button.Content = "◼";
                media.Play();
            }
            else
            {
                button.Content = "▶";
                media.Pause();
            }
        }

        private void media_MediaOpened(object sender, RoutedEventArgs e)
        {
            // NaturalDuration is only known after opening, so the slider range is set here in
            // seconds, e.g. 0 to 90 for a 90-second clip.
            sldPosition.Maximum = media.NaturalDuration.TimeSpan.TotalSeconds;

            timer?.Stop();  // one timer for the media that opened last
            timer = new System.Windows.Threading.DispatcherTimer();
            // The slider follows the playback position at one-second steps.
            timer.Interval = TimeSpan.FromSeconds(1);
            timer.Tick += timer_Tick;
            timer.Start();

        }

        private void timer_Tick(object sender, EventArgs e)
        {
            ticking = true;
            sldPosition.Value = media.Position.TotalSeconds;
            ticking = false;
        }

        private void sldPosition_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            if (!ticking)
                media.Position = TimeSpan.FromSeconds(sldPosition.Value);
        }
    }
}

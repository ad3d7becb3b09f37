/*
 * A draggable rack-by-rack scoring window with a BackgroundOpacity dependency property that
 * SetOpacity sets as a fraction of 100. Resizing follows the same path as the other boards:
 * SizeChanged shows a label and stamps the time. A background loop polls about every half second
 * and, after 0.5 s with no further change, collapses the label and raises
 * ScreenshotUpdateRequested on the UI thread. The loop runs until the Closed handler sets the
 * volatile flag.
 */
using System;
using System.Threading;
using System.Windows;
using System.Windows.Input;
using System.Threading.Tasks;

namespace FourteenOneEngine.ScoreBoards
{
    [ScoreboardClass(BoardType = ScoreboardType.RackByRackScoring, Identifier = "JCRR")]
    public partial class JaggedCornersRackByRack : Window, IScoreboard
    {
        public event Action ScreenshotUpdateRequested;

        /// <summary>
        /// The dependency property lets XAML bind the background's opacity and receive change
        /// notifications.
        /// </summary>
        public static readonly DependencyProperty BackgroundOpacityProperty =
            DependencyProperty.Register("BackgroundOpacity", typeof(double), typeof(JaggedCornersRackByRack));
        public double BackgroundOpacity
        {
            get { return (double)GetValue(BackgroundOpacityProperty); }
            set { SetValue(BackgroundOpacityProperty, value); }
        }

        private DateTime creationTime = DateTime.Now;
        private DateTime lastResizeTime = DateTime.Now;
        /// <summary>
        /// The flag is volatile so the background loop sees the value written by the Closed handler
        /// on the UI thread.
        /// </summary>
        private volatile bool closed;

        public JaggedCornersRackByRack()
        {
            this.InitializeComponent();
            Closed += (sender, e) => closed = true;
            Task.Factory.StartNew(() =>
            {
                while (!closed)
                {
                    Thread.Sleep(500);

                    // A blocking dispatcher call reads the label, because WPF controls cannot be
                    // read from a worker thread.
                    if (this.Dispatcher.Invoke(() => ResizingLabel.Visibility == Visibility.Visible))
                    {
                        if (DateTime.Now - lastResizeTime > TimeSpan.FromSeconds(0.5))
                        {
                            // The hide-and-notify step is queued asynchronously on the UI thread,
                            // so event subscribers run there.
                            this.Dispatcher.BeginInvoke((Action)(() =>
                            {
                                ResizingLabel.Visibility = Visibility.Collapsed;
                                ScreenshotUpdateRequested?.Invoke();
                            }));
                        }
                    }
                }
            });
        }

        public void SetOpacity(int opacity)
        {
            // The value is divided by 100, so 40 becomes 0.4.
            BackgroundOpacity = Convert.ToDouble(opacity) / 100.0;
        }

        private void Window_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (e.ChangedButton == MouseButton.Left)
                DragMove();
        }

        private void Window_MouseUp(object sender, MouseButtonEventArgs e)
        {
        }

        private void Window_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // The label stays hidden during the first second, so initial layout passes do not
            // trigger it.
            if (DateTime.Now - creationTime > TimeSpan.FromSeconds(1.0))
            {
                ResizingLabel.Visibility = Visibility.Visible;
            }

            lastResizeTime = DateTime.Now;
        }
    }
}

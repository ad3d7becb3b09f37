/*
 * A draggable scoreboard window that hides a "resizing" label once the user has stopped resizing
 * it, then raises ScreenshotUpdateRequested. SizeChanged shows the label and records the time of
 * the latest size change. A background task wakes about every half second, reads the label's
 * visibility through the dispatcher, and once more than 0.5 s has passed since the last change it
 * collapses the label and raises the event on the UI thread. The Closed handler sets the volatile
 * flag that ends the polling loop.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using System.Threading;
using System.Threading.Tasks;

namespace FourteenOneEngine.ScoreBoards
{
    [ScoreboardClass(BoardType = ScoreboardType.FullScreen, Identifier = "FS")]
    public partial class FullScreenBoard : Window, IScoreboard
    {
        public event Action ScreenshotUpdateRequested;

        /// <summary>
        /// Size changes in the first second after construction, such as the window's initial
        /// layout, do not show the label.
        /// </summary>
        private DateTime creationTime = DateTime.Now;
        private DateTime lastResizeTime = DateTime.Now;
        /// <summary>
        /// The flag is volatile because the UI thread writes it and the background loop reads it.
        /// </summary>
        private volatile bool closed;

        public FullScreenBoard()
        {
            this.InitializeComponent();
            // The loop notices this flag only after its next sleep, so it can keep running for up
            // to half a second after the window closes.
            Closed += (sender, e) => closed = true;
            Task.Factory.StartNew(() =>
            {
                while (!closed)
                {
                    Thread.Sleep(500);

                    // Invoke blocks this background thread until the UI thread reads the label,
                    // because WPF elements may only be touched on their own thread.
                    if (this.Dispatcher.Invoke(() => ResizingLabel.Visibility == Visibility.Visible))
                    {
                        // For example, with the last resize at 10.0 s, a poll at 10.3 s waits,
                        // while a poll at 10.6 s (0.6 > 0.5) hides the label and requests a
                        // screenshot.
                        if (DateTime.Now - lastResizeTime > TimeSpan.FromSeconds(0.5))
                        {
                            // BeginInvoke queues the work and returns without waiting, so the
                            // event handlers run on the UI thread.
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
        }

        private void Window_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (e.ChangedButton == MouseButton.Left)
                DragMove();
        }

        private void Window_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // The one-second grace period keeps startup sizing from flashing the label, while the
            // timestamp below is still updated.
            if (DateTime.Now - creationTime > TimeSpan.FromSeconds(1.0))
            {
                ResizingLabel.Visibility = Visibility.Visible;
            }

            lastResizeTime = DateTime.Now;
        }

        private void Maximize_Click(object sender, RoutedEventArgs e)
        {
            if (WindowState == WindowState.Normal)
            {
                WindowState = WindowState.Maximized;
            }
            else
            {
                // Going back from maximized sets a fixed 840 x 525 size at (50, 50) before
                // switching the state to Normal.
                this.Width = 840.0;
                this.Height = 525.0;
                this.Top = 50.0;
                this.Left = 50.0;
                WindowState = WindowState.Normal;
            }
        }

        private void Minimize_Click(object sender, RoutedEventArgs e)
        {
            this.WindowState = WindowState.Minimized;
        }
    }
}

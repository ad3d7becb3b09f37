using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;

namespace FourteenOneEngine
{
    /// <summary>
    /// What every scoreboard window does, as the first boards have it: the background opacity that
    /// SetOpacity sets, drag to move, and a request for a new screenshot half a second after a
    /// resize ends. It lives outside FourteenOneEngine.ScoreBoards, where every IScoreboard class
    /// must carry a ScoreboardClassAttribute.
    /// </summary>
    public class BoardWindow : Window, IScoreboard
    {
        public event Action ScreenshotUpdateRequested;

        public static readonly DependencyProperty BackgroundOpacityProperty =
            DependencyProperty.Register("BackgroundOpacity", typeof(double), typeof(BoardWindow));
        public double BackgroundOpacity
        {
            get { return (double)GetValue(BackgroundOpacityProperty); }
            set { SetValue(BackgroundOpacityProperty, value); }
        }

        private DateTime creationTime = DateTime.Now;
        private DateTime lastResizeTime = DateTime.Now;
        private bool resizing;

        public BoardWindow()
        {
            MouseDown += (sender, e) =>
            {
                if (e.ChangedButton == MouseButton.Left)
                    DragMove();
            };
            SizeChanged += (sender, e) =>
            {
                if (DateTime.Now - creationTime > TimeSpan.FromSeconds(1.0))
                    resizing = true;
                lastResizeTime = DateTime.Now;
            };
            var resizeWatch = new DispatcherTimer { Interval = TimeSpan.FromSeconds(0.5) };
            resizeWatch.Tick += (sender, e) =>
            {
                if (resizing && DateTime.Now - lastResizeTime > TimeSpan.FromSeconds(0.5))
                {
                    resizing = false;
                    ScreenshotUpdateRequested?.Invoke();
                }
            };
            resizeWatch.Start();
            Closed += (sender, e) => resizeWatch.Stop();
        }

        public void SetOpacity(int opacity)
        {
            BackgroundOpacity = Convert.ToDouble(opacity) / 100.0;
        }
    }
}

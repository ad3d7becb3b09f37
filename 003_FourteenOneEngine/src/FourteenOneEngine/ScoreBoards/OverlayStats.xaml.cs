/*
 * A draggable statistics overlay window. SetOpacity stores the given value divided by 100 in the
 * BackgroundOpacity dependency property for XAML to bind. Unlike the other boards, it has no
 * resize polling.
 */
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Controls;
using System.Windows.Media.Animation;

namespace FourteenOneEngine.ScoreBoards
{
    [ScoreboardClass(BoardType = ScoreboardType.Stats, Identifier = "IS")]
    public partial class OverlayStats : Window, IScoreboard
    {
        /// <summary>
        /// The event starts with an empty delegate, so invoking it never meets a null field.
        /// </summary>
        public event Action ScreenshotUpdateRequested = delegate { };

        public static readonly DependencyProperty BackgroundOpacityProperty =
            DependencyProperty.Register("BackgroundOpacity", typeof(double), typeof(OverlayStats));
        public double BackgroundOpacity
        {
            get { return (double)GetValue(BackgroundOpacityProperty); }
            set { SetValue(BackgroundOpacityProperty, value); }
        }

        public OverlayStats()
        {
            this.InitializeComponent();
        }

        public void SetOpacity(int opacity)
        {
            BackgroundOpacity = Convert.ToDouble(opacity) / 100.0;
        }

        private void Window_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (e.ChangedButton == MouseButton.Left)
                DragMove();
        }
    }
}

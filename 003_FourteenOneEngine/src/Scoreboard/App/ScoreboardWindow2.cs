using ca.veltania.wpf.mvvm;
using System;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Scoreboard.App
{
    [ScoreboardAttribute(ast = FourteenOneEngine.ScoreboardType.LiveScoring, ass = "SB")]
    public sealed class ScoreboardWindow2 : Window, FourteenOneEngine.IScoreboard, System.Windows.Markup.IComponentConnector
    {
        public static readonly DependencyProperty BackgroundOpacityProperty = DependencyProperty.Register(ResourceStrings.ach(544100734), typeof(double), typeof(ScoreboardWindow2));

        internal Grid ScoreGrid;

        internal Grid OverlayGrid;

        private DateTime createdAt = DateTime.Now;

        private DateTime lastResizeAt = DateTime.Now;

        private bool contentLoaded;

        private volatile bool closed;

        public ScoreboardWindow2()
        {
            InitializeComponent();
            Closed += (sender, e) => closed = true;
            Task.Factory.StartNew(new Action(WatchForResizeEnd));
        }

        public double BackgroundOpacity
        {
            get
            {
                return (double)GetValue(BackgroundOpacityProperty);
            }
            set
            {
                SetValue(BackgroundOpacityProperty, value);
            }
        }

        public event Action ScreenshotUpdateRequested;

        public void SetOpacity(int percent)
        {
            BackgroundOpacity = Convert.ToDouble(percent) / 100.0;
        }

        private void OnWindowMouseDown(object sender, MouseButtonEventArgs e)
        {
            if (e.ChangedButton == MouseButton.Left)
            {
                this.DragMove();
            }
        }

        private void OnWindowSizeChanged(object sender, SizeChangedEventArgs e)
        {
            if (DateTime.Now - createdAt > TimeSpan.FromSeconds(1.0))
            {
                OverlayGrid.Visibility = Visibility.Visible;
            }
            lastResizeAt = DateTime.Now;
        }

        private void WatchForResizeEnd()
        {
            while (!closed)
            {
                Thread.Sleep(500);
                bool overlayVisible = Dispatcher.Invoke(() => OverlayGrid.Visibility == Visibility.Visible);
                if (overlayVisible && !(DateTime.Now - lastResizeAt <= TimeSpan.FromSeconds(0.5)))
                {
                    base.Dispatcher.BeginInvoke((Action)HideOverlay);
                }
            }
        }

        private void HideOverlay()
        {
            OverlayGrid.Visibility = Visibility.Collapsed;
            Action action = ScreenshotUpdateRequested;
            if (action != null)
            {
                action();
            }
        }

        [DebuggerNonUserCode]
        [GeneratedCode("PresentationBuildTasks", "4.0.0.0")]
        public void InitializeComponent()
        {
            if (!contentLoaded)
            {
                contentLoaded = true;
                Uri uri = new Uri(ResourceStrings.ach(544102212), UriKind.Relative);
                Application.LoadComponent(this, uri);
            }
        }

        [DebuggerNonUserCode]
        [GeneratedCode("PresentationBuildTasks", "4.0.0.0")]
        internal Delegate CreateEventDelegate(Type delegateType, string handler)
        {
            return Delegate.CreateDelegate(delegateType, this, handler);
        }

        [GeneratedCode("PresentationBuildTasks", "4.0.0.0")]
        [DebuggerNonUserCode]
        [EditorBrowsable(EditorBrowsableState.Never)]
        void global::System.Windows.Markup.IComponentConnector.Connect(int connectionId, object target)
        {
            switch (connectionId)
            {
                case 1:
                    ((ScoreboardWindow2)target).MouseDown += OnWindowMouseDown;
                    ((ScoreboardWindow2)target).SizeChanged += OnWindowSizeChanged;
                    break;
                case 2:
                    ScoreGrid = (Grid)target;
                    break;
                case 3:
                    OverlayGrid = (Grid)target;
                    break;
                default:
                    contentLoaded = true;
                    break;
            }
        }
    }
}

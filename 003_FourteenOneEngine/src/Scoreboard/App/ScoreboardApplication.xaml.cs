using ca.veltania.wpf.mvvm;
using System;
using System.CodeDom.Compiler;
using System.Diagnostics;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;

namespace Scoreboard.App
{
    public sealed partial class ScoreboardApplication : Application
    {
        private string licenseeName;

        private DateTime licensedUntil;

        private bool contentLoaded;

        public DateTime LicenseExpiry = new DateTime(2021, 12, 31);

        public string DefaultLicenseeName = ResourceStrings.ach(544107033);

        public ScoreboardApplication()
        {
            licenseeName = DefaultLicenseeName;
            licensedUntil = LicenseExpiry;
        }

        public string LicenseeName
        {
            get
            {
                return licenseeName;
            }
        }

        public DateTime LicensedUntil
        {
            get
            {
                return licensedUntil;
            }
        }

        protected override void OnStartup(StartupEventArgs e)
        {
            StartupState state = new StartupState();
            state.Application = this;
            base.OnStartup(e);
            state.MainWindow = new MainWindow();
            state.AboutWindow = new AboutWindow();
            state.AboutWindow.Show();
            EventManager.RegisterClassHandler(typeof(Window), UIElement.KeyDownEvent, new KeyEventHandler(OnWindowKeyDown));
            EventManager.RegisterClassHandler(typeof(Window), UIElement.PreviewKeyDownEvent, new KeyEventHandler(OnWindowPreviewKeyDown));
            EventManager.RegisterClassHandler(typeof(Window), UIElement.GotFocusEvent, new RoutedEventHandler(OnWindowGotFocus));
            Task.Factory.StartNew(new Action(state.anm));
        }

        private void OnWindowKeyDown(object sender, KeyEventArgs e)
        {
            DependencyObject dependencyObject = sender as DependencyObject;
            object dataContext;
            if (dependencyObject != null && Window.GetWindow(dependencyObject) is MainWindow mainWindow)
            {
                dataContext = mainWindow.DataContext;
            }
        }

        private void OnWindowPreviewKeyDown(object sender, KeyEventArgs e)
        {
            DependencyObject dependencyObject = sender as DependencyObject;
            if (dependencyObject == null)
            {
                return;
            }
            Window window = Window.GetWindow(dependencyObject);
            MainWindow mainWindow = (window is MainWindow) ? (window as MainWindow) : (window is InkMarkerWindow ? (window.Owner as MainWindow) : null);
            InkMarkerWindow markerWindow = null;
            if (mainWindow == null || e.Key == Key.RightCtrl || e.Key == Key.LeftCtrl || e.Key == Key.RightShift || e.Key == Key.LeftShift)
            {
                return;
            }
            ScoreboardViewModel viewModel = mainWindow.DataContext as ScoreboardViewModel;
            markerWindow = viewModel.PointerCanvasWindow;
            if (e.Key == Key.Insert || e.Key == Key.NumPad0)
            {
                if (viewModel.TimerCmd.CanExecute(null))
                {
                    viewModel.TimerCmd.Execute(null);
                }
                e.Handled = true;
            }
            else if (e.Key == Key.Add || Keyboard.Modifiers == ModifierKeys.Control && (e.Key == Key.NumPad1 || e.Key == Key.End))
            {
                if (!viewModel.IntentMakeSelected && viewModel.IntentMakeCmd.CanExecute(null))
                {
                    viewModel.IntentMakeCmd.Execute(null);
                }
                if (viewModel.Makes1BallCmd.CanExecute(null))
                {
                    viewModel.Makes1BallCmd.Execute(null);
                }
                else
                {
                    mainWindow.ajk();
                }
                e.Handled = true;
            }
            else if (Keyboard.Modifiers == ModifierKeys.Control && (e.Key == Key.NumPad2 || e.Key == Key.Down))
            {
                if (!viewModel.IntentMakeSelected && viewModel.IntentMakeCmd.CanExecute(null))
                {
                    viewModel.IntentMakeCmd.Execute(null);
                }
                if (viewModel.Makes2BallsCmd.CanExecute(null))
                {
                    viewModel.Makes2BallsCmd.Execute(null);
                }
                else
                {
                    mainWindow.ajk();
                }
                e.Handled = true;
            }
            else if (Keyboard.Modifiers == ModifierKeys.Control && (e.Key == Key.NumPad3 || e.Key == Key.Next))
            {
                if (!viewModel.IntentMakeSelected && viewModel.IntentMakeCmd.CanExecute(null))
                {
                    viewModel.IntentMakeCmd.Execute(null);
                }
                if (viewModel.Makes3BallsCmd.CanExecute(null))
                {
                    viewModel.Makes3BallsCmd.Execute(null);
                }
                else
                {
                    mainWindow.ajk();
                }
                e.Handled = true;
            }
            else if (Keyboard.Modifiers == ModifierKeys.Control && (e.Key == Key.NumPad4 || e.Key == Key.Left))
            {
                if (!viewModel.IntentMakeSelected && viewModel.IntentMakeCmd.CanExecute(null))
                {
                    viewModel.IntentMakeCmd.Execute(null);
                }
                if (viewModel.Makes4BallsCmd.CanExecute(null))
                {
                    viewModel.Makes4BallsCmd.Execute(null);
                }
                else
                {
                    mainWindow.ajk();
                }
                e.Handled = true;
            }
            else if (Keyboard.Modifiers == ModifierKeys.Control && (e.Key == Key.NumPad5 || e.Key == Key.Clear))
            {
                if (!viewModel.IntentMakeSelected && viewModel.IntentMakeCmd.CanExecute(null))
                {
                    viewModel.IntentMakeCmd.Execute(null);
                }
                if (viewModel.Makes5BallsCmd.CanExecute(null))
                {
                    viewModel.Makes5BallsCmd.Execute(null);
                }
                else
                {
                    mainWindow.ajk();
                }
                e.Handled = true;
            }
            else if (e.Key == Key.Multiply && Keyboard.Modifiers == ModifierKeys.Shift)
            {
                if (!viewModel.IntentSafeSelected && viewModel.IntentSafeCmd.CanExecute(null))
                {
                    viewModel.IntentSafeCmd.Execute(null);
                }
                if (viewModel.LegalSafeCmd.CanExecute(null))
                {
                    viewModel.LegalSafeCmd.Execute(null);
                }
                else
                {
                    mainWindow.ajk();
                }
                e.Handled = true;
            }
            else if (e.Key == Key.Multiply)
            {
                if (!viewModel.IntentMakeSelected && viewModel.IntentMakeCmd.CanExecute(null))
                {
                    viewModel.IntentMakeCmd.Execute(null);
                }
                if (viewModel.NoBallCmd.CanExecute(null))
                {
                    viewModel.NoBallCmd.Execute(null);
                }
                else
                {
                    mainWindow.ajk();
                }
                e.Handled = true;
            }
            else if (e.Key == Key.Subtract && Keyboard.Modifiers == ModifierKeys.Control)
            {
                if (!viewModel.IntentTakeFoulSelected && viewModel.IntentTakeFoulCmd.CanExecute(null))
                {
                    viewModel.IntentTakeFoulCmd.Execute(null);
                }
                if (viewModel.FoulIntentionalCmd.CanExecute(null))
                {
                    viewModel.FoulIntentionalCmd.Execute(null);
                }
                else
                {
                    mainWindow.ajk();
                }
                e.Handled = true;
            }
            else if (e.Key == Key.Subtract && Keyboard.Modifiers == ModifierKeys.Shift)
            {
                if (!viewModel.IntentSafeSelected && viewModel.IntentSafeCmd.CanExecute(null))
                {
                    viewModel.IntentSafeCmd.Execute(null);
                }
                if (viewModel.FoulOnSafeCmd.CanExecute(null))
                {
                    viewModel.FoulOnSafeCmd.Execute(null);
                }
                else
                {
                    mainWindow.ajk();
                }
                e.Handled = true;
            }
            else if (e.Key == Key.Subtract)
            {
                if (!viewModel.IntentMakeSelected && viewModel.IntentMakeCmd.CanExecute(null))
                {
                    viewModel.IntentMakeCmd.Execute(null);
                }
                if (viewModel.FoulCmd.CanExecute(null))
                {
                    viewModel.FoulCmd.Execute(null);
                }
                else
                {
                    mainWindow.ajk();
                }
                e.Handled = true;
            }
            else if (e.Key == Key.Divide)
            {
                if (viewModel.NextRackCmd.CanExecute(null))
                {
                    viewModel.NextRackCmd.Execute(null);
                }
                else
                {
                    mainWindow.ajk();
                }
                e.Handled = true;
            }
            else if (e.Key == Key.Escape)
            {
                if (viewModel.PlayerVm_1.IsCountryPopupShowing || viewModel.PlayerVm_2.IsCountryPopupShowing)
                {
                    viewModel.PlayerVm_1.CloseCountryPopupCmd.Execute(null);
                    viewModel.PlayerVm_2.CloseCountryPopupCmd.Execute(null);
                    e.Handled = true;
                }
            }
            else if (e.Key == Key.Prior)
            {
                if (viewModel.IntentMakeSelected)
                {
                    if (viewModel.IntentTakeFoulCmd.CanExecute(null))
                    {
                        viewModel.IntentTakeFoulCmd.Execute(null);
                    }
                }
                else if (viewModel.IntentSafeSelected)
                {
                    if (viewModel.IntentMakeCmd.CanExecute(null))
                    {
                        viewModel.IntentMakeCmd.Execute(null);
                    }
                }
                else if (viewModel.IntentTakeFoulSelected && viewModel.IntentSafeCmd.CanExecute(null))
                {
                    viewModel.IntentSafeCmd.Execute(null);
                }
                e.Handled = true;
            }
            else if (e.Key == Key.Next)
            {
                if (viewModel.IntentMakeSelected)
                {
                    if (viewModel.IntentSafeCmd.CanExecute(null))
                    {
                        viewModel.IntentSafeCmd.Execute(null);
                    }
                }
                else if (viewModel.IntentSafeSelected)
                {
                    if (viewModel.IntentTakeFoulCmd.CanExecute(null))
                    {
                        viewModel.IntentTakeFoulCmd.Execute(null);
                    }
                }
                else if (viewModel.IntentTakeFoulSelected && viewModel.IntentMakeCmd.CanExecute(null))
                {
                    viewModel.IntentMakeCmd.Execute(null);
                }
                e.Handled = true;
            }
            else if (e.Key == Key.F1)
            {
                if (!viewModel.IntentMakeSelected && viewModel.IntentMakeCmd.CanExecute(null))
                {
                    viewModel.IntentMakeCmd.Execute(null);
                }
            }
            else if (e.Key == Key.F2)
            {
                if (!viewModel.IntentSafeSelected && viewModel.IntentSafeCmd.CanExecute(null))
                {
                    viewModel.IntentSafeCmd.Execute(null);
                }
            }
            else if (e.Key == Key.F3)
            {
                if (!viewModel.IntentTakeFoulSelected && viewModel.IntentTakeFoulCmd.CanExecute(null))
                {
                    viewModel.IntentTakeFoulCmd.Execute(null);
                }
            }
            else if (Keyboard.Modifiers == ModifierKeys.Control && e.Key == Key.O)
            {
                if (viewModel.GlimpseOpiCmd.CanExecute(null))
                {
                    viewModel.GlimpseOpiCmd.Execute(null);
                }
                e.Handled = true;
            }
            else if (Keyboard.Modifiers == ModifierKeys.Control && e.Key == Key.P)
            {
                if (viewModel.GlimpsePpasiCmd.CanExecute(null))
                {
                    viewModel.GlimpsePpasiCmd.Execute(null);
                }
                e.Handled = true;
            }
            else if (Keyboard.Modifiers == ModifierKeys.Control && e.Key == Key.M)
            {
                if (viewModel.GlimpseMissesCmd.CanExecute(null))
                {
                    viewModel.GlimpseMissesCmd.Execute(null);
                }
                e.Handled = true;
            }
            else if (Keyboard.Modifiers == ModifierKeys.Control && e.Key == Key.L)
            {
                if (viewModel.GlimpseLuckyOnMissCmd.CanExecute(null))
                {
                    viewModel.GlimpseLuckyOnMissCmd.Execute(null);
                }
                e.Handled = true;
            }
            else if (Keyboard.Modifiers == ModifierKeys.Control && e.Key == Key.E)
            {
                if (viewModel.GlimpseSmoothEndOfRunCmd.CanExecute(null))
                {
                    viewModel.GlimpseSmoothEndOfRunCmd.Execute(null);
                }
                e.Handled = true;
            }
            else if (Keyboard.Modifiers == ModifierKeys.Control && e.Key == Key.S)
            {
                if (viewModel.GlimpseSafetiesCmd.CanExecute(null))
                {
                    viewModel.GlimpseSafetiesCmd.Execute(null);
                }
                e.Handled = true;
            }
            else if (Keyboard.Modifiers == ModifierKeys.Control && e.Key == Key.K)
            {
                if (viewModel.GlimpsePocketingFoulsCmd.CanExecute(null))
                {
                    viewModel.GlimpsePocketingFoulsCmd.Execute(null);
                }
                e.Handled = true;
            }
            else if (Keyboard.Modifiers == ModifierKeys.Control && e.Key == Key.A)
            {
                if (viewModel.GlimpseSafetyFoulsCmd.CanExecute(null))
                {
                    viewModel.GlimpseSafetyFoulsCmd.Execute(null);
                }
                e.Handled = true;
            }
            else if (Keyboard.Modifiers == ModifierKeys.Control && e.Key == Key.I)
            {
                if (viewModel.GlimpseIntentionalFoulsCmd.CanExecute(null))
                {
                    viewModel.GlimpseIntentionalFoulsCmd.Execute(null);
                }
                e.Handled = true;
            }
            else if (Keyboard.Modifiers == ModifierKeys.Control && e.Key == Key.T)
            {
                if (viewModel.GlimpseTotalFoulsCmd.CanExecute(null))
                {
                    viewModel.GlimpseTotalFoulsCmd.Execute(null);
                }
                e.Handled = true;
            }
            if (markerWindow != null && Keyboard.Modifiers == ModifierKeys.Control && e.Key == Key.Space)
            {
                markerWindow.ClearMarks();
            }
        }

        private void OnWindowGotFocus(object sender, RoutedEventArgs e)
        {
        }

        [DebuggerNonUserCode]
        [GeneratedCode("PresentationBuildTasks", "4.0.0.0")]
        public void InitializeComponent()
        {
            if (!contentLoaded)
            {
                contentLoaded = true;
                Uri uri = new Uri(ResourceStrings.ach(544107022), UriKind.Relative);
                LoadComponent(this, uri);
            }
        }

        [STAThread]
        [GeneratedCode("PresentationBuildTasks", "4.0.0.0")]
        [DebuggerNonUserCode]
        public static void Main()
        {
            ScoreboardApplication application = new ScoreboardApplication();
            application.InitializeComponent();
            application.Run();
        }

        private sealed partial class StartupState
        {
            public AboutWindow AboutWindow;

            public MainWindow MainWindow;

            public ScoreboardApplication Application;

            public RoutedEventHandler CachedFocusHandler;

            public Action CachedAction;

            public StartupState()
            {
            }
        }
    }
}

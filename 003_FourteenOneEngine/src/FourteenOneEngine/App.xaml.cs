/*
 * Starts the application by showing a splash window and then, after a delay, opening the control
 * board. It also turns numeric-keypad and Ctrl shortcut keys pressed in the control board into
 * commands on its view model. OnStartup builds the board and the splash on the UI thread, waits on
 * a worker thread, then goes back through the Dispatcher to initialize and show the board. Key
 * handling is a class handler on every Window's PreviewKeyDown, so it sees each key before the
 * focused control does, and it acts only when the key is pressed inside a ControlBoard. The
 * licensee name and the licensed-until value are fixed in the constructor from two public instance
 * fields.
 */
using System;
using System.Diagnostics;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;

namespace FourteenOneEngine
{
    public partial class App : Application
    {
        public const string APP_NAME = "Fourteen-One Engine";
        public const string APP_ID = "FourteenOneEngine";
        /// <summary>
        /// These are instance fields, not constants. The constructor copies this one and the
        /// default licensee name into the private backing fields, which the getter-only properties
        /// below then expose.
        /// </summary>
        public DateTime APP_EXPIRATION_DATE = new DateTime(2025, 12, 31);
        public string APP_DEFAULT_LICENSEE_NAME = "Freeware";
        private string _licenseeName;

        /// <summary>
        /// Getter only, so outside code can read the value but only this class can change it.
        /// </summary>
        public string LicenseeName
        {
            get { return _licenseeName; }
        }

        private DateTime _licenseUntil;

        public DateTime LicensedUntil
        {
            get { return _licenseUntil; }
        }

        public App()
        {
            _licenseeName = APP_DEFAULT_LICENSEE_NAME;
            _licenseUntil = APP_EXPIRATION_DATE;
        }

        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);

            // The board is constructed here on the UI thread, before the splash appears, so its
            // view model and country list already exist while the splash is up. It stays hidden
            // until the dispatched block below shows it.
            var ctrlBoard = new ControlBoard();
            var splashWindow = new FourteenOneSplashWindow();
            splashWindow.Show();            
            // Class handlers fire for every Window instance, the splash included, so each handler
            // must decide for itself whether the window it is called for matters.
            EventManager.RegisterClassHandler(typeof(Window), Window.KeyDownEvent, new KeyEventHandler(Window_KeyDown));
            EventManager.RegisterClassHandler(typeof(Window), Window.PreviewKeyDownEvent, new KeyEventHandler(Window_PreviewKeyDown));
            EventManager.RegisterClassHandler(typeof(Window), Window.GotFocusEvent, new RoutedEventHandler(Window_GotFocusEvent));


            TaskFactory taskFactory = new TaskFactory();
            // The wait runs on a thread-pool task, which leaves the UI thread free to render the
            // splash. The task must not touch either window directly, hence the Dispatcher call
            // below.
            taskFactory.StartNew(() =>
            {
                //###t'll take a loooong time to load the whole GLIMPSE Data
                //###so we want to give it a headstart to begin fetching the data ;)
                if (!Debugger.IsAttached)
                {
                    // The delay is skipped when a debugger is attached, so debugging sessions
                    // reach the board at once.
                    Thread.Sleep(5000);
                }

                // BeginInvoke queues the block on the UI thread that owns both windows. Changing
                // or showing them from the worker thread would throw.
                Dispatcher.BeginInvoke(new Action(() =>
                {
                    // The splash is hidden at once but closed only when the board raises Loaded.
                    // That happens after Initialize has returned and Show has started laying out
                    // the board.
                    splashWindow.Visibility = Visibility.Collapsed;
                    ctrlBoard.Loaded += (s, ev) =>
                    {
                        splashWindow.Close();
                    };

                    // Called before Show, so the board's view model is initialized before the
                    // window first loads.
                    ctrlBoard.Initialize();

                    ctrlBoard.Show();
                }));
            });
        }

        private void Window_KeyDown(object sender, KeyEventArgs e)
        {
        }

        private void Window_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // The sender is the Window the class handler runs for, and GetWindow resolves it to
            // its window. Only keys pressed inside a ControlBoard are mapped; in any other window
            // they pass through untouched.
            var depObj = sender as DependencyObject;
            if (depObj != null)
            {
                var w = Window.GetWindow(depObj);
                ControlBoard ctrlBoard = null;
                if (w is ControlBoard)
                    ctrlBoard = w as ControlBoard;

                if (ctrlBoard != null)
                {
                    // Bare Ctrl and Shift presses are let through. A chord is recognised when its
                    // second key arrives, by reading Keyboard.Modifiers at that moment.
                    if (e.Key != Key.RightCtrl &&
                        e.Key != Key.LeftCtrl &&
                        e.Key != Key.RightShift &&
                        e.Key != Key.LeftShift)
                    {
                        // Each mapped key sets Handled. In the tunneling preview stage this keeps
                        // the focused control, such as a text box, from also receiving the key.
                        var cbVm = ctrlBoard.DataContext as ControlBoardViewModel;
                        // With Num Lock off, keypad 0 sends Insert, and keypad 1 to 5 send End,
                        // Down, PageDown (Key.Next), Left and Clear. Each branch accepts both
                        // forms, so the shortcuts work whatever the Num Lock state.
                        if (e.Key == Key.NumPad0 || e.Key == Key.Insert)
                        {
                            if (cbVm.TimerCmd.CanExecute(null))
                            {
                                cbVm.TimerCmd.Execute(null);
                            }

                            // A timer key whose command cannot run is still swallowed, but with no
                            // flash, unlike the scoring keys below.
                            e.Handled = true;
                        }
                        else if (e.Key == Key.Add || (Keyboard.Modifiers == ModifierKeys.Control && (e.Key == Key.NumPad1 || e.Key == Key.End)))
                        {
                            if (cbVm.Makes1BallCmd.CanExecute(null))
                            {
                                cbVm.Makes1BallCmd.Execute(null);
                            }
                            else
                            {
                                // A scoring key whose command is disabled flashes the whole board
                                // as a warning instead of running.
                                ctrlBoard.FlashWindowBackground();
                            }

                            e.Handled = true;
                        }
                        else if (Keyboard.Modifiers == ModifierKeys.Control && (e.Key == Key.NumPad2 || e.Key == Key.Down))
                        {
                            if (cbVm.Makes2BallsCmd.CanExecute(null))
                            {
                                cbVm.Makes2BallsCmd.Execute(null);
                            }
                            else
                            {
                                ctrlBoard.FlashWindowBackground();
                            }

                            e.Handled = true;
                        }
                        else if (Keyboard.Modifiers == ModifierKeys.Control && (e.Key == Key.NumPad3 || e.Key == Key.Next))
                        {
                            if (cbVm.Makes3BallsCmd.CanExecute(null))
                            {
                                cbVm.Makes3BallsCmd.Execute(null);
                            }
                            else
                            {
                                ctrlBoard.FlashWindowBackground();
                            }

                            e.Handled = true;
                        }
                        else if (Keyboard.Modifiers == ModifierKeys.Control && (e.Key == Key.NumPad4 || e.Key == Key.Left))
                        {
                            if (cbVm.Makes4BallsCmd.CanExecute(null))
                            {
                                cbVm.Makes4BallsCmd.Execute(null);
                            }
                            else
                            {
                                ctrlBoard.FlashWindowBackground();
                            }

                            e.Handled = true;
                        }
                        else if (Keyboard.Modifiers == ModifierKeys.Control && (e.Key == Key.NumPad5 || e.Key == Key.Clear))
                        {
                            if (cbVm.Makes5BallsCmd.CanExecute(null))
                            {
                                cbVm.Makes5BallsCmd.Execute(null);
                            }
                            else
                            {
                                ctrlBoard.FlashWindowBackground();
                            }

                            e.Handled = true;
                        }
                        else if (e.Key == Key.Multiply && Keyboard.Modifiers == ModifierKeys.Shift)
                        {
                            if (cbVm.LegalSafeCmd.CanExecute(null))
                            {
                                cbVm.LegalSafeCmd.Execute(null);
                            }
                            else
                            {
                                ctrlBoard.FlashWindowBackground();
                            }

                            e.Handled = true;
                        }
                        else if (e.Key == Key.Multiply)
                        {
                            if (cbVm.NoBallCmd.CanExecute(null))
                            {
                                cbVm.NoBallCmd.Execute(null);
                            }
                            else
                            {
                                ctrlBoard.FlashWindowBackground();
                            }

                            e.Handled = true;
                        }
                        else if (e.Key == Key.Subtract && Keyboard.Modifiers == ModifierKeys.Control)
                        {
                            if (cbVm.FoulIntentionalCmd.CanExecute(null))
                            {
                                cbVm.FoulIntentionalCmd.Execute(null);
                            }
                            else
                            {
                                ctrlBoard.FlashWindowBackground();
                            }

                            e.Handled = true;
                        }
                        else if (e.Key == Key.Subtract && Keyboard.Modifiers == ModifierKeys.Shift)
                        {
                            if (cbVm.FoulOnSafeCmd.CanExecute(null))
                            {
                                cbVm.FoulOnSafeCmd.Execute(null);
                            }
                            else
                            {
                                ctrlBoard.FlashWindowBackground();
                            }

                            e.Handled = true;
                        }
                        else if (e.Key == Key.Subtract)
                        {
                            if (cbVm.FoulCmd.CanExecute(null))
                            {
                                cbVm.FoulCmd.Execute(null);
                            }
                            else
                            {
                                ctrlBoard.FlashWindowBackground();
                            }

                            e.Handled = true;
                        }
                        else if (e.Key == Key.Divide)
                        {
                            if (cbVm.NextRackCmd.CanExecute(null))
                            {
                                cbVm.NextRackCmd.Execute(null);
                            }
                            else
                            {
                                ctrlBoard.FlashWindowBackground();
                            }

                            e.Handled = true;
                        }
                        else if (e.Key == Key.Escape)
                        {
                            // Escape is marked handled only when a country popup is open, and then
                            // both players' close commands run, whichever popup was showing.
                            // Otherwise Escape goes on to the focused control.
                            if (cbVm.PlayerVm_1.IsCountryPopupShowing || cbVm.PlayerVm_2.IsCountryPopupShowing)
                            {
                                cbVm.PlayerVm_1.CloseCountryPopupCmd.Execute(null);
                                cbVm.PlayerVm_2.CloseCountryPopupCmd.Execute(null);
                                e.Handled = true;
                            }
                        }
                        else if (Keyboard.Modifiers == ModifierKeys.Control && e.Key == Key.O)
                        {
                            if (cbVm.GlimpseOpiCmd.CanExecute(null))
                            {
                                cbVm.GlimpseOpiCmd.Execute(null);
                            }
                            e.Handled = true;
                        }
                        else if (Keyboard.Modifiers == ModifierKeys.Control && e.Key == Key.P)
                        {
                            if (cbVm.GlimpsePpasiCmd.CanExecute(null))
                            {
                                cbVm.GlimpsePpasiCmd.Execute(null);
                            }
                            e.Handled = true;
                        }

                        else if (Keyboard.Modifiers == ModifierKeys.Control && e.Key == Key.M)
                        {
                            if (cbVm.GlimpseMissesCmd.CanExecute(null))
                            {
                                cbVm.GlimpseMissesCmd.Execute(null);
                            }
                            e.Handled = true;
                        }
                        else if (Keyboard.Modifiers == ModifierKeys.Control && e.Key == Key.L)
                        {
                            if (cbVm.GlimpseLuckyOnMissCmd.CanExecute(null))
                            {
                                cbVm.GlimpseLuckyOnMissCmd.Execute(null);
                            }
                            e.Handled = true;
                        }
                        else if (Keyboard.Modifiers == ModifierKeys.Control && e.Key == Key.E)
                        {
                            if (cbVm.GlimpseSmoothEndOfRunCmd.CanExecute(null))
                            {
                                cbVm.GlimpseSmoothEndOfRunCmd.Execute(null);
                            }
                            e.Handled = true;
                        }
                        else if (Keyboard.Modifiers == ModifierKeys.Control && e.Key == Key.S)
                        {
                            if (cbVm.GlimpseSafetiesCmd.CanExecute(null))
                            {
                                cbVm.GlimpseSafetiesCmd.Execute(null);
                            }
                            e.Handled = true;
                        }
                        else if (Keyboard.Modifiers == ModifierKeys.Control && e.Key == Key.K)
                        {
                            if (cbVm.GlimpsePocketingFoulsCmd.CanExecute(null))
                            {
                                cbVm.GlimpsePocketingFoulsCmd.Execute(null);
                            }
                            e.Handled = true;
                        }
                        else if (Keyboard.Modifiers == ModifierKeys.Control && e.Key == Key.A)
                        {
                            if (cbVm.GlimpseSafetyFoulsCmd.CanExecute(null))
                            {
                                cbVm.GlimpseSafetyFoulsCmd.Execute(null);
                            }
                            e.Handled = true;
                        }
                        else if (Keyboard.Modifiers == ModifierKeys.Control && e.Key == Key.I)
                        {
                            if (cbVm.GlimpseIntentionalFoulsCmd.CanExecute(null))
                            {
                                cbVm.GlimpseIntentionalFoulsCmd.Execute(null);
                            }
                            e.Handled = true;
                        }
                        else if (Keyboard.Modifiers == ModifierKeys.Control && e.Key == Key.T)
                        {
                            if (cbVm.GlimpseTotalFoulsCmd.CanExecute(null))
                            {
                                cbVm.GlimpseTotalFoulsCmd.Execute(null);
                            }
                            e.Handled = true;
                        }
                    }
                }
            }
        }

        void Window_GotFocusEvent(object sender, RoutedEventArgs e)
        {
        }
    }
}

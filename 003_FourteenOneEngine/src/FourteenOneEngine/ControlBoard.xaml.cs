/*
 * Code-behind for the control board window. It creates the ControlBoardViewModel, sets it as
 * DataContext, fills its country list, and does the work that needs the visual controls
 * themselves. Text-box edits are checked here before being passed on as commands, and bad input is
 * restored and flashed. Country popups for the two players are closed, navigated and refocused
 * from here, with the player picked by comparing a control's DataContext with PlayerVm_1 or
 * PlayerVm_2. Ball-count radio buttons register themselves on Loaded, so a view-model request can
 * uncheck them all, and each uncheck goes back to the view model as an erase.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using FourteenOneEngine.Resources;

namespace FourteenOneEngine
{
    public partial class ControlBoard : Window
    {
        /// <summary>
        /// Filled by BallsScoreRadioButton_Loaded. It is a HashSet, so a button whose Loaded fires
        /// more than once is still kept only once.
        /// </summary>
        private HashSet<RadioButton> _ballsScoreButtonToUnselect = null;

        public ControlBoard()
        {
            InitializeComponent();

            var countryInfos = new Flags();
            // The view model is given this window itself and then becomes the DataContext that
            // every binding and the ViewModel property read from.
            var vm = new ControlBoardViewModel(this);

            DataContext = vm;

            foreach (var countryInfo in countryInfos.CountryInfos)
            {
                vm.CountryFlagsCollection.Add(countryInfo);
            }

            vm.UnselectAllBallsScoreButtonRequested += new Action(Vm_UnselectAllBallsScoreButtonRequested);

            // The set is created in the constructor, and radio buttons raise Loaded only after the
            // window is shown, so it exists before the first Add.
            _ballsScoreButtonToUnselect = new HashSet<RadioButton>();
        }

        private ControlBoardViewModel ViewModel
        {
            get
            {
                // Returns null if DataContext is ever set to something other than a
                // ControlBoardViewModel.
                return this.DataContext as ControlBoardViewModel;
            }
        }

        public void Initialize()
        {
            // App calls this after constructing the board and before showing it.
            ViewModel.Initialize();
        }

        /// <summary>
        /// Saves the current background, shows the warning brush for 700 ms, then restores the
        /// saved one. A box that is already flashing keeps the flash it has.
        /// </summary>
        private void FlashErrorTextBox(TextBox txt)
        {
            // The background is compared by reference with the shared resource brush, which is how
            // a box already mid-flash is recognised. FindResource throws if the key is missing.
            var warningBrush = FindResource("lightWarningColor") as SolidColorBrush;
            if (txt.Background == warningBrush)
                return;

            var bkgrdBrush = txt.Background;
            txt.Background = warningBrush;

            // The delay runs on a pool thread, and the restore goes back through the Dispatcher
            // because the TextBox belongs to the UI thread. Any background set during the 700 ms
            // is replaced by the saved one.
            TaskFactory taskFactory = new TaskFactory();
            taskFactory.StartNew(() =>
            {
                Thread.Sleep(700);

                Dispatcher.BeginInvoke(new Action(() =>
                {
                    txt.Background = bkgrdBrush;
                }));
            });
        }

        public void FlashWindowBackground()
        {
            // There is no guard here, unlike FlashErrorTextBox. A second call within 700 ms shows
            // the layer again, but the first call's timer still collapses it, so the flash ends
            // 700 ms after the first call.
            warningLayer.Visibility = Visibility.Visible;

            TaskFactory taskFactory = new TaskFactory();
            taskFactory.StartNew(() =>
            {
                Thread.Sleep(700);

                Dispatcher.BeginInvoke(new Action(() =>
                {
                    warningLayer.Visibility = Visibility.Collapsed;
                }));
            });
        }

        private void Vm_UnselectAllBallsScoreButtonRequested()
        {
            // Setting IsChecked to false raises Unchecked only on buttons that were checked, so
            // each chosen ball count is also erased through BallsScoreRadioButton_Unchecked.
            _ballsScoreButtonToUnselect.ToList().ForEach(rbtn =>
            {
                rbtn.IsChecked = false;
            });
        }

        private void PlayerDataTextBox_LostFocus(object sender, RoutedEventArgs e)
        {
            // Runs with no parameter and no CanExecute check whenever any player data box loses
            // focus.
            ViewModel.PlayerDataChangedCmd.Execute(null);
        }

        private void GoingToTextBox_LostFocus(object sender, RoutedEventArgs e)
        {
            var txtBox = sender as TextBox;
            if (txtBox != null)
            {
                // The player is found by comparing the box's DataContext with each player view
                // model by reference. A box bound to neither player is left alone.
                if (txtBox.DataContext == ViewModel.PlayerVm_1)
                {
                    var goingToValue = 0;
                    if (Int32.TryParse(txtBox.Text, out goingToValue))
                    {
                        // The target must be strictly above the current score. With a score of 40,
                        // typing 40 or 35 is rejected, while typing 100 sends the tuple (player,
                        // 100). A rejected or unparsable entry is replaced by the player's current
                        // GoingTo.
                        if (goingToValue > ViewModel.PlayerVm_1.CurrentScore)
                        {
                            ViewModel.GoingToValueChangedCmd.Execute(Tuple.Create<PlayerViewModel, Int32>(ViewModel.PlayerVm_1, goingToValue));
                        }
                        else
                        {
                            //###Invalid, can't target a value lower than your current score
                            txtBox.Text = ViewModel.PlayerVm_1.GoingTo.ToString();
                            FlashErrorTextBox(txtBox);
                        }
                    }
                    else
                    {
                        //###Bad value, restore old one, and alert user
                        txtBox.Text = ViewModel.PlayerVm_1.GoingTo.ToString();
                        FlashErrorTextBox(txtBox);
                    }
                }

                if (txtBox.DataContext == ViewModel.PlayerVm_2)
                {
                    var goingToValue = 0;
                    if (Int32.TryParse(txtBox.Text, out goingToValue))
                    {
                        if (goingToValue > ViewModel.PlayerVm_2.CurrentScore)
                        {
                            ViewModel.GoingToValueChangedCmd.Execute(Tuple.Create<PlayerViewModel, Int32>(ViewModel.PlayerVm_2, goingToValue));
                        }
                        else
                        {
                            //###Invalid, can't target a value lower than your current score
                            txtBox.Text = ViewModel.PlayerVm_2.GoingTo.ToString();
                            FlashErrorTextBox(txtBox);
                        }
                    }
                    else
                    {
                        //###Bad value, restore old one, and alert user
                        txtBox.Text = ViewModel.PlayerVm_2.GoingTo.ToString();
                        FlashErrorTextBox(txtBox);
                    }
                }
            }
        }

        private void txtEmailLink_MouseDown(object sender, MouseButtonEventArgs e)
        {
            TextBlock txt = (TextBlock)sender;
            Process.Start("mailto:" + txt.Text);
        }

        private void txtBrowserLink_MouseDown(object sender, MouseButtonEventArgs e)
        {
            TextBlock txt = (TextBlock)sender;
            // If starting the text itself throws, it is retried as an argument to IExplore.exe. An
            // exception from that second start is not caught.
            try
            {
                Process.Start(txt.Text);
            }
            catch (Exception)
            {
                Process.Start("IExplore.exe", txt.Text);
            }
        }

        /// <summary>
        /// The ListBox's DataContext must be a PlayerViewModel, or the cast throws.
        /// </summary>
        private void CountryPopup_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            ((PlayerViewModel)((ListBox)sender).DataContext).CloseCountryPopupCmd.Execute(null);
        }

        private void CountryPopup_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                ((PlayerViewModel)((ListBox)sender).DataContext).CloseCountryPopupCmd.Execute(null);
            }
        }

        private void CountryFlag_IsKeyboardFocusWithinChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Closes the popup once keyboard focus has left it and all of its children.
            if (e.NewValue is bool && (bool)e.NewValue == false)
            {
                ((PlayerViewModel)((Popup)sender).DataContext).CloseCountryPopupCmd.Execute(null);
            }
        }

        private void ListBox_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // When the country list becomes visible, it scrolls to the player's SelectedCountry so
            // the current choice is on screen.
            if (e.NewValue is bool && (bool)e.NewValue == true)
            {
                ((ListBox)sender).ScrollIntoView(((PlayerViewModel)((ListBox)sender).DataContext).SelectedCountry);
            }
        }

        private void CountryTextBox_KeyDown(object sender, KeyEventArgs e)
        {
            // Up and Down move the selection in the player's country list while focus stays in the
            // text box. Handled keeps the key from going any further.
            if (e.Key == Key.Down || e.Key == Key.Up)
            {
                if (((TextBox)sender).DataContext == ViewModel.PlayerVm_1)
                {
                    e.Handled = false;

                    // The list lives inside the content template, so it is looked up by name
                    // through the ContentControl's first visual child, the ContentPresenter the
                    // template is applied to.
                    ContentPresenter cp1 = VisualTreeHelper.GetChild(player1InfoContentControl, 0) as ContentPresenter;
                    ListBox myList = (ListBox)player1InfoContentControl.ContentTemplate.FindName("countryListBox", cp1);
                    if (e.Key == Key.Down)
                    {
                        // The selection stays in bounds. Down at the last item and Up at index 0
                        // do nothing. With no selection (-1), Down picks item 0 and Up does
                        // nothing.
                        if (myList.SelectedIndex + 1 < myList.Items.Count)
                        {
                            myList.SelectedIndex += 1;
                        }
                    }
                    else
                    {
                        if (myList.SelectedIndex - 1 >= 0)
                        {
                            myList.SelectedIndex -= 1;
                        }
                    }

                    e.Handled = true;
                }
                else if (((TextBox)sender).DataContext == ViewModel.PlayerVm_2)
                {
                    e.Handled = false;

                    ContentPresenter cp2 = VisualTreeHelper.GetChild(player2InfoContentControl, 0) as ContentPresenter;
                    ListBox myList = (ListBox)player2InfoContentControl.ContentTemplate.FindName("countryListBox", cp2);
                    if (e.Key == Key.Down)
                    {
                        if (myList.SelectedIndex + 1 < myList.Items.Count)
                        {
                            myList.SelectedIndex += 1;
                        }
                    }
                    else
                    {
                        if (myList.SelectedIndex - 1 >= 0)
                        {
                            myList.SelectedIndex -= 1;
                        }
                    }

                    e.Handled = true;
                }
                else
                {
                    e.Handled = false;
                }
            }
            else if (e.Key == Key.Return)
            {
                // Return closes this player's country popup and is marked handled.
                if (e.Key == Key.Return)
                {
                    ((PlayerViewModel)((TextBox)sender).DataContext).CloseCountryPopupCmd.Execute(null);
                }

                e.Handled = true;
            }
            else
            {
                e.Handled = false;
            }
        }

        /// <summary>
        /// When a country popup closes, focus goes back to the same player's nickname text box,
        /// found by name in its content template in the same way as the country list above.
        /// </summary>
        private void CountryFlagPopup_Closed(object sender, EventArgs e)
        {
            //###handle restoring focus to newc/editName
            if (((Popup)sender).DataContext == ViewModel.PlayerVm_1)
            {
                ContentPresenter cp1 = VisualTreeHelper.GetChild(player1InfoContentControl, 0) as ContentPresenter;
                TextBox editNameTxt = (TextBox)player1InfoContentControl.ContentTemplate.FindName("nicknameTextBox", cp1);
                editNameTxt.Focus();
            }
            if (((Popup)sender).DataContext == ViewModel.PlayerVm_2)
            {
                ContentPresenter cp2 = VisualTreeHelper.GetChild(player2InfoContentControl, 0) as ContentPresenter;
                TextBox editNameTxt = (TextBox)player2InfoContentControl.ContentTemplate.FindName("nicknameTextBox", cp2);
                editNameTxt.Focus();
            }
        }

        /// <summary>
        /// Any mouse press on the window runs both players' close commands, whether a popup is open
        /// or not.
        /// </summary>
        private void Window_MouseDown(object sender, MouseButtonEventArgs e)
        {
            //###Close country flag selector, if showing...
            ((ControlBoardViewModel)DataContext).PlayerVm_1.CloseCountryPopupCmd.Execute(null);
            ((ControlBoardViewModel)DataContext).PlayerVm_2.CloseCountryPopupCmd.Execute(null);
        }

        /// <summary>
        /// Closing the board saves the state.
        /// </summary>
        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // The close is not cancelled here; the command runs while the window is closing.
            ViewModel.AppClosingCmd.Execute(null);
        }

        /// <summary>
        /// Choosing a board in a scoreboard row opens it in place of that row's previous board.
        /// A row's box, when first shown, selects the board already open in that row: the window
        /// stays as it is.
        /// </summary>
        private void BoardComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var scoreboardVm = (ScoreboardViewModel)((ComboBox)sender).DataContext;
            // ScoreboardWindow being null means no board is open yet for this row, so even a first
            // selection goes through. ChangeBoardCmd receives the whole event args.
            if (e.RemovedItems.Count == 0 && scoreboardVm.ScoreboardWindow != null)
            {
                return;
            }
            scoreboardVm.ChangeBoardCmd.Execute(e);
        }

        /// <summary>
        /// Each ball-count radio button is registered, so UnselectAllBallsScoreButtonRequested
        /// clears it.
        /// </summary>
        private void BallsScoreRadioButton_Loaded(object sender, RoutedEventArgs e)
        {
            _ballsScoreButtonToUnselect.Add((RadioButton)sender);
        }

        /// <summary>
        /// A ball count that is no longer chosen is taken back out of the rack input.
        /// </summary>
        private void BallsScoreRadioButton_Unchecked(object sender, RoutedEventArgs e)
        {
            // Content must be a boxed int, or the unboxing throws. This also runs for each checked
            // button that Vm_UnselectAllBallsScoreButtonRequested clears.
            ViewModel.BallsCountEraseInputCmd.Execute((int)((RadioButton)sender).Content);
        }

        /// <summary>
        /// A WPF Popup keeps its screen position when its owner window moves, so moving the board
        /// closes both players' country popups.
        /// </summary>
        private void Window_LocationChanged(object sender, EventArgs e)
        {
            //###Close country flag selector, if showing...
            ((ControlBoardViewModel)DataContext).PlayerVm_1.CloseCountryPopupCmd.Execute(null);
            ((ControlBoardViewModel)DataContext).PlayerVm_2.CloseCountryPopupCmd.Execute(null);
        }
    }
}

/*
 * Builds, in code, a modal window that asks for a whole-number score change for each of the two
 * players and a free-text reason. OK parses both boxes; only when both parse does it store them in
 * Player1Change and Player2Change and close with DialogResult true. So the caller should read
 * those two properties only after ShowDialog returns true.
 */
using System.Windows;
using System.Windows.Controls;

namespace FourteenOneEngine
{
    /// <summary>
    /// Asks for a score change for each player and the reason for it.
    /// </summary>
    public class AdjustmentDialog : Window
    {
        /// <summary>
        /// Both change boxes start at "0", so pressing OK without edits gives a change of zero for
        /// each player.
        /// </summary>
        private readonly TextBox _player1Change = new TextBox { Text = "0" };
        private readonly TextBox _player2Change = new TextBox { Text = "0" };
        private readonly TextBox _explanation = new TextBox();

        /// <summary>
        /// Set only by Ok_Click after both boxes parse, so after Cancel this stays 0.
        /// </summary>
        public int Player1Change { get; private set; }
        public int Player2Change { get; private set; }
        /// <summary>
        /// Read live from the text box, so it holds whatever was typed even after Cancel.
        /// </summary>
        public string Explanation => _explanation.Text;

        public AdjustmentDialog()
        {
            Title = "Score adjustment";
            SizeToContent = SizeToContent.WidthAndHeight;
            WindowStartupLocation = WindowStartupLocation.CenterOwner;
            var panel = new StackPanel { Width = 280, Margin = new Thickness(8) };
            panel.Children.Add(new TextBlock { Text = "Change for player ONE" });
            panel.Children.Add(_player1Change);
            panel.Children.Add(new TextBlock { Text = "Change for player TWO" });
            panel.Children.Add(_player2Change);
            panel.Children.Add(new TextBlock { Text = "Explanation" });
            panel.Children.Add(_explanation);
            // IsDefault lets Enter press OK, and IsCancel on the next button lets Esc close the
            // window with a false result.
            var ok = new Button { Content = "OK", IsDefault = true, Margin = new Thickness(0, 8, 0, 0) };
            ok.Click += Ok_Click;
            panel.Children.Add(ok);
            panel.Children.Add(new Button { Content = "Cancel", IsCancel = true });
            Content = panel;
        }

        /// <summary>
        /// Both changes must be whole numbers; the dialog stays open otherwise.
        /// </summary>
        private void Ok_Click(object sender, RoutedEventArgs e)
        {
            // The && stops at the first failure. Empty text, "1.5" or a number beyond the Int32
            // range fails the parse, and then neither property changes.
            if (int.TryParse(_player1Change.Text, out int player1Change) && int.TryParse(_player2Change.Text, out int player2Change))
            {
                Player1Change = player1Change;
                Player2Change = player2Change;
                // Setting DialogResult closes a window that was opened with ShowDialog.
                DialogResult = true;
            }
            else
            {
                // The window stays open so the user can correct the entry.
                MessageBox.Show("Enter a whole number for each player.", "Score adjustment", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }
    }
}

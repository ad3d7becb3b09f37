/*
 * A user control that pairs a text box with a list of suggestions filtered from a supplied pool of
 * strings. When the text changes, it is split into words, and the pool items that contain every
 * word, ignoring case, are shown, up to a maximum count. Clicking a suggestion label copies its
 * text into the input and hides the list. The Down arrow moves a tracked index over the shown
 * suggestions. In every branch, the list's visibility and ItemsSource are set together, so a
 * collapsed list has no items.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace ca.veltania.wpf.Controls
{
    /// <summary>
    /// Interaction logic for AutoCompleteTextBox.xaml
    /// </summary>
    public partial class AutoCompleteTextBox : UserControl
    {
        public static DependencyProperty InputTextBoxStyleProperty = DependencyProperty.Register("InputTextBoxStyle", typeof(Style), typeof(AutoCompleteTextBox));
        public static DependencyProperty SuggestionItemLabelStyleProperty = DependencyProperty.Register("SuggestionItemLabelStyle", typeof(Style), typeof(AutoCompleteTextBox));
        /// <summary>
        /// This is the pool searched on each text change; while it is null, no suggestions appear.
        /// </summary>
        public static DependencyProperty SuggestionItemsProperty = DependencyProperty.Register("SuggestionItems", typeof(List<string>), typeof(AutoCompleteTextBox));
        /// <summary>
        /// The default is 10. Because the value goes to Take, zero or a negative number yields no
        /// matches, so the list stays collapsed.
        /// </summary>
        public static DependencyProperty MaxSuggestionsCountProperty = DependencyProperty.Register("MaxSuggestionsCount", typeof(int), typeof(AutoCompleteTextBox), new PropertyMetadata(10));

        /// <summary>
        /// Set only by the Down arrow. Null means nothing is selected yet, and it returns to null
        /// when a key press finds the list empty.
        /// </summary>
        private int? selectedSuggestionIndex;

        // Constructor
        public AutoCompleteTextBox()
        {
            InitializeComponent();
        }

        // Properties
        public Style InputTextBoxStyle
        {
            get { return (Style)GetValue(InputTextBoxStyleProperty); }
            set { SetValue(InputTextBoxStyleProperty, value); }
        }

        public Style SuggestionItemLabelStyle
        {
            get { return (Style)GetValue(SuggestionItemLabelStyleProperty); }
            set { SetValue(SuggestionItemLabelStyleProperty, value); }
        }

        public List<string> SuggestionItems
        {
            get { return (List<string>)GetValue(SuggestionItemsProperty); }
            set { SetValue(SuggestionItemsProperty, value); }
        }

        public int MaxSuggestionsCount
        {
            get { return (int)GetValue(MaxSuggestionsCountProperty); }
            set { SetValue(MaxSuggestionsCountProperty, value); }
        }

        // Event Handlers
        private void TextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            TextBox currentTextBox = sender as TextBox;
            // Splitting on spaces with RemoveEmptyEntries turns "  red  apple " into ["red",
            // "apple"].
            string[] words = currentTextBox.Text.Trim().Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);

            // Filtering starts only when the untrimmed text is longer than two characters, so "ab"
            // collapses the list.
            if (currentTextBox.Text != null && currentTextBox.Text.Length > 2 && words != null && words.Length > 0 && SuggestionItems != null)
            {
                // An item matches only if every word is a case-insensitive substring of it. With
                // ["red", "ap"], "Red Apple" matches but "Red Pear" does not. Matches keep the
                // pool's order, and only the first MaxSuggestionsCount are kept.
                IEnumerable<string> suggestionResults = SuggestionItems.FindAll(item =>
                {
                    bool result = true;
                    foreach (string word in words)
                    {
                        if (!item.ToLower().Contains(word.ToLower()))
                        {
                            result = false;
                            break;
                        }
                    }

                    return result;
                }).Take(MaxSuggestionsCount);

                // Count() runs the filter once here, and ItemsSource then receives the same
                // deferred query.
                if (suggestionResults.Count() > 0)
                {
                    this.suggestionList.Visibility = Visibility.Visible;
                    this.suggestionList.ItemsSource = suggestionResults;
                }
                else
                {
                    this.suggestionList.Visibility = Visibility.Collapsed;
                    this.suggestionList.ItemsSource = null;
                }
            }
            else
            {
                this.suggestionList.Visibility = Visibility.Collapsed;
                this.suggestionList.ItemsSource = null;
            }
        }

        private void SuggestionLabel_MouseDown(object sender, MouseButtonEventArgs e)
        {
            Label currentSuggestionLabel = sender as Label;
            // The chosen suggestion replaces the whole input. Setting Text raises TextChanged
            // synchronously, so a list that the refilter shows again is collapsed by the next two
            // lines.
            this.inputTextBox.Text = currentSuggestionLabel.Content.ToString();
            this.suggestionList.Visibility = Visibility.Collapsed;
            this.suggestionList.ItemsSource = null;
        }

        private void AutoCompleteTextBoxUserControl_KeyDown(object sender, KeyEventArgs e)
        {
        }

        /// <summary>
        /// The preview event tunnels to the control before the inner text box sees the key. The key
        /// is not marked handled, so the text box still receives it.
        /// </summary>
        private void AutoCompleteTextBoxUserControl_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Only the Down arrow moves the selection.
            if (e.Key == Key.Down)
                HandleDownArrowKeyPressed();

        }

        /// <summary>
        /// With three items, presses move the index from null to 0, then 1, then 2, and further
        /// presses stay at 2.
        /// </summary>
        private void HandleDownArrowKeyPressed()
        {
            int totalItems = this.suggestionList.Items.Count;
            if (totalItems > 0)
            {
                if (!this.selectedSuggestionIndex.HasValue)
                {
                    this.selectedSuggestionIndex = 0;
                }
                else if ((this.selectedSuggestionIndex.Value + 1) < totalItems)
                {
                    this.selectedSuggestionIndex = this.selectedSuggestionIndex.Value + 1;
                }
            }
            else
            {
                this.selectedSuggestionIndex = null;
            }
        }
    }
}

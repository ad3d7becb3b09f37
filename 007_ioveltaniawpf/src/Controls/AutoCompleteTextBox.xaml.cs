/*
 * Shows a filtered suggestion list under a text box as the user types, and lets a click copy a
 * suggestion back into the box. Each text change splits the trimmed input into space-separated
 * words. It keeps the SuggestionItems entries that contain every word, ignoring case, up to
 * MaxSuggestionsCount. The Down arrow steps a highlight index through the shown suggestions.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace io.veltania.wpf.Controls;
/// <summary>
/// Interaction logic for AutoCompleteTextBox.xaml
/// </summary>
public partial class AutoCompleteTextBox : UserControl
{
    public AutoCompleteTextBox()
    {
        InitializeComponent();
    }


    public static DependencyProperty InputTextBoxStyleProperty     = DependencyProperty.Register("InputTextBoxStyle", typeof(Style), typeof(AutoCompleteTextBox));
    public Style InputTextBoxStyle
    {
        get { return (Style)GetValue(InputTextBoxStyleProperty); }
        set { SetValue(InputTextBoxStyleProperty, value); }
    }


    public static DependencyProperty SuggestionItemLabelStyleProperty = DependencyProperty.Register("SuggestionItemLabelStyle", typeof(Style), typeof(AutoCompleteTextBox));
    public Style SuggestionItemLabelStyle
    {
        get { return (Style)GetValue(SuggestionItemLabelStyleProperty); }
        set { SetValue(SuggestionItemLabelStyleProperty, value); }
    }

    public static DependencyProperty SuggestionItemsProperty           = DependencyProperty.Register("SuggestionItems", typeof(List<string>), typeof(AutoCompleteTextBox));
    public List<string> SuggestionItems
    {
        get { return (List<string>)GetValue(SuggestionItemsProperty); }
        set { SetValue(SuggestionItemsProperty, value); }
    }

    /// <summary>
    /// Defaults to 10. Take caps the matches at this number in SuggestionItems order, so later
    /// matches are dropped.
    /// </summary>
    public static DependencyProperty MaxSuggestionsCountProperty       = DependencyProperty.Register("MaxSuggestionsCount", typeof(int), typeof(AutoCompleteTextBox), new PropertyMetadata(10));
    public int MaxSuggestionsCount
    {
        get { return (int)GetValue(MaxSuggestionsCountProperty); }
        set { SetValue(MaxSuggestionsCountProperty, value); }
    }



    /// <summary>
    /// Null means no suggestion is highlighted; otherwise it is a zero-based position in the shown
    /// suggestions.
    /// </summary>
    private int? HighlightedIndex
    {
        get;
        set;
    }

    [System.Diagnostics.CodeAnalysis.SuppressMessage("", "IDE0051")]
    private void txtInput_TextChanged(object sender, TextChangedEventArgs e)
    {
        TextBox textBox = sender as TextBox;

        var text = textBox.Text.Trim();

        string[] words = text.Split(new string[] { " " }, StringSplitOptions.RemoveEmptyEntries);

        // The length test is on the raw, untrimmed text, so "ab" shows nothing while "ab c"
        // searches for "ab" and "c". With a null SuggestionItems the list stays hidden.
        if (textBox.Text != null && textBox.Text.Length > 2 && words != null && words.Length > 0 && SuggestionItems != null)
        {
            // An item matches only if it contains every word, so "new yo" matches "New York" but
            // not "Newark".
            var suggestions = SuggestionItems.FindAll(
                item => words.All(w => item.ToLower().Contains(w.ToLower()))
            ).Take(MaxSuggestionsCount);

            if (suggestions.Count() > 0)
            {
                itemCtrlSuggestions.Visibility = System.Windows.Visibility.Visible;
                itemCtrlSuggestions.ItemsSource = suggestions;
            }
            else
            {
                itemCtrlSuggestions.Visibility = System.Windows.Visibility.Collapsed;
                itemCtrlSuggestions.ItemsSource = null;
            }
        }
        else
        {
            itemCtrlSuggestions.Visibility = System.Windows.Visibility.Collapsed;
            itemCtrlSuggestions.ItemsSource = null;
        }

    }

    [System.Diagnostics.CodeAnalysis.SuppressMessage("", "IDE0051")]
    private void SuggestionLabel_MouseDown(object sender, MouseButtonEventArgs e)
    {
        var label = sender as Label;

        txtInput.Text = label.Content.ToString();

        // Setting Text above raises TextChanged, which can reopen the list showing the chosen item
        // itself, so hiding it after the assignment keeps the list closed.
        itemCtrlSuggestions.Visibility = System.Windows.Visibility.Collapsed;
        itemCtrlSuggestions.ItemsSource = null;
    }


    [System.Diagnostics.CodeAnalysis.SuppressMessage("", "IDE0051")]
    private void autoTextControl_KeyDown(object sender, KeyEventArgs e)
    {
    }

    private void autoTextControl_PreviewKeyDown(object sender, KeyEventArgs e)
    {
        // Only the Down arrow moves the highlight.
        if (e.Key == Key.Down)
        {
            this.MoveHighlightDown();
        }
    }

    /// <summary>
    /// Moves the index forward by one and stops at the last item, so with three suggestions it goes
    /// null, 0, 1, 2, 2. With no suggestions it resets to null.
    /// </summary>
    private void MoveHighlightDown()
    {
        int itemCount = itemCtrlSuggestions.Items.Count;

        if (itemCount > 0)
        {
            if (!this.HighlightedIndex.HasValue)
            {
                this.HighlightedIndex = 0;
            }
            else
            {
                if (this.HighlightedIndex.Value + 1 < itemCount)
                {
                    this.HighlightedIndex = this.HighlightedIndex.Value + 1;
                }
            }
        }
        else
        {
            this.HighlightedIndex = null;
        }
    }
}

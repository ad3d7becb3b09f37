/*
 * Filters a list of labelled items by the words typed in a text box. It shows either the matches,
 * a too-many message or a no-item message. Text changes and replacement of UnfilteredItems both
 * lead to RefreshList, which rebuilds the item source, the message label and the count label
 * together. A match must contain every space-separated word of the trimmed filter text in its
 * LabelText, ignoring case. An empty filter shows the whole list under the same limit and
 * empty-list rules.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace io.veltania.wpf.Controls;
/// <summary>
/// Interaction logic for AutoFilteringListBox.xaml
/// </summary>
public partial class AutoFilteringListBox : UserControl
{
    public AutoFilteringListBox()
    {
        // InitializeComponent has to run before the list is set below. Assigning a new list fires
        // ItemsChanged, which reads txtInput and writes the labels and item control created here.
        InitializeComponent();
        // Each control gets its own list, so items added to one never show in another.
        SetCurrentValue(UnfilteredItemsProperty, new List<AutoFilteringListBoxItem>());
    }

    public static DependencyProperty InputTextBoxStyleProperty     = DependencyProperty.Register("InputTextBoxStyle", typeof(Style), typeof(AutoFilteringListBox));
    public Style InputTextBoxStyle
    {
        get { return (Style)GetValue(InputTextBoxStyleProperty); }
        set { SetValue(InputTextBoxStyleProperty, value); }
    }

    public static DependencyProperty ItemLabelStyleProperty        = DependencyProperty.Register("ItemLabelStyle", typeof(Style), typeof(AutoFilteringListBox));
    public Style ItemLabelStyle
    {
        get { return (Style)GetValue(ItemLabelStyleProperty); }
        set { SetValue(ItemLabelStyleProperty, value); }
    }

    public static DependencyProperty SpecialMessageStyleProperty   = DependencyProperty.Register("SpecialMessageStyle", typeof(Style), typeof(AutoFilteringListBox));
    public Style SpecialMessageStyle
    {
        get { return (Style)GetValue(SpecialMessageStyleProperty); }
        set { SetValue(SpecialMessageStyleProperty, value); }
    }

    public static DependencyProperty ItemsCountTextStyleProperty   = DependencyProperty.Register("ItemsCountTextStyle", typeof(Style), typeof(AutoFilteringListBox));
    public Style ItemsCountTextStyle
    {
        get { return (Style)GetValue(ItemsCountTextStyleProperty); }
        set { SetValue(ItemsCountTextStyleProperty, value); }
    }

    /// <summary>
    /// The default list instance is replaced by a list of the control's own in the constructor.
    /// </summary>
    public static DependencyProperty UnfilteredItemsProperty       = DependencyProperty.Register("UnfilteredItems", typeof(List<AutoFilteringListBoxItem>), typeof(AutoFilteringListBox), new PropertyMetadata(new List<AutoFilteringListBoxItem>(), ItemsChanged));
    /// <summary>
    /// Runs only when a different list object is assigned. Adding to or removing from the current
    /// list in place does not call it, so the view changes only on the next text change or list
    /// replacement. The ItemsSource set here is replaced again by RefreshList.
    /// </summary>
    private static void ItemsChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        var c = d as AutoFilteringListBox;

        c.itemCtrlSuggestions.ItemsSource = e.NewValue as List<AutoFilteringListBoxItem>;

        c.RefreshList();
    }
    public List<AutoFilteringListBoxItem> UnfilteredItems
    {
        get { return (List<AutoFilteringListBoxItem>)GetValue(UnfilteredItemsProperty); }
        set { SetValue(UnfilteredItemsProperty, value); }
    }

    /// <summary>
    /// Null means no limit. When set, a count above it hides the items and shows
    /// TooManyItemsMessage instead.
    /// </summary>
    public static DependencyProperty MaximumShownItemCountProperty = DependencyProperty.Register("MaximumShownItemCount", typeof(int?), typeof(AutoFilteringListBox));
    public int? MaximumShownItemCount
    {
        get { return (int?)GetValue(MaximumShownItemCountProperty); }
        set { SetValue(MaximumShownItemCountProperty, value); }
    }

    /// <summary>
    /// Format string whose {0} receives the number of matching items, e.g. "{0} results, type more"
    /// with 250 matches shows "250 results, type more".
    /// </summary>
    public static DependencyProperty TooManyItemsMessageProperty   = DependencyProperty.Register("TooManyItemsMessage", typeof(string), typeof(AutoFilteringListBox));
    public string TooManyItemsMessage
    {
        get { return (string)GetValue(TooManyItemsMessageProperty); }
        set { SetValue(TooManyItemsMessageProperty, value); }
    }

    public static DependencyProperty NoItemMessageProperty         = DependencyProperty.Register("NoItemMessage", typeof(string), typeof(AutoFilteringListBox));
    public string NoItemMessage
    {
        get { return (string)GetValue(NoItemMessageProperty); }
        set { SetValue(NoItemMessageProperty, value); }
    }

    /// <summary>
    /// The callback shows the count label for true and collapses it for false. It fires only when
    /// the value changes.
    /// </summary>
    public static DependencyProperty ShowItemsCountProperty        = DependencyProperty.Register("ShowItemsCount", typeof(bool), typeof(AutoFilteringListBox), new PropertyMetadata(ShowItemsCountChanged));
    private static void ShowItemsCountChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        (d as AutoFilteringListBox).lblItemsCount.Visibility = (bool)e.NewValue ? Visibility.Visible : Visibility.Collapsed;
    }
    public bool ShowItemsCount
    {
        get { return (bool)GetValue(ShowItemsCountProperty); }
        set { SetValue(ShowItemsCountProperty, value); }
    }

    public static DependencyProperty ItemsCountTextProperty        = DependencyProperty.Register("ItemsCountText", typeof(string), typeof(AutoFilteringListBox));
    public string ItemsCountText
    {
        get { return (string)GetValue(ItemsCountTextProperty); }
        set { SetValue(ItemsCountTextProperty, value); }
    }

    [System.Diagnostics.CodeAnalysis.SuppressMessage("", "IDE0051")]
    private void txtInput_TextChanged(object sender, TextChangedEventArgs e)
    {
        RefreshList();
    }

    private void RefreshList()
    {
        var filterText = txtInput.Text.Trim();
        string[] words = filterText.Split(new string[] { " " }, StringSplitOptions.RemoveEmptyEntries);

        // After trimming, a filter made only of spaces is empty and falls to the unfiltered branch
        // below.
        if (filterText.Length > 0 && words != null && words.Length > 0)
        {
            // FindAll keeps the original order and returns a new list, so UnfilteredItems itself
            // is never changed by filtering. For example, the filter "red ap" keeps "Red Apple"
            // and drops "Apple".
            var shownItems = UnfilteredItems.FindAll(
                item => words.All(w => item.LabelText.ToLower().Contains(w.ToLower()))
            );

            int shownItemsCount = shownItems.Count();
            // ItemsCountText is a format string taking {0} as the count and {1} as a plural
            // suffix, e.g. 3 items gives "s", 1 or 0 gives "". A null ItemsCountText gives an
            // empty label.
            lblItemsCount.Content = string.Format(ItemsCountText ?? string.Empty, shownItemsCount, shownItemsCount > 1 ? "s" : "");

            // The limit is checked before the empty case. With a limit of 100, 150 matches show
            // the too-many message, 0 matches show NoItemMessage, and 40 matches show the list.
            if (MaximumShownItemCount != null && shownItems.Count() > MaximumShownItemCount)
            {
                itemCtrlSuggestions.Visibility = System.Windows.Visibility.Collapsed;
                itemCtrlSuggestions.ItemsSource = new List<AutoFilteringListBoxItem>();

                lblMessage.Visibility = Visibility.Visible;
                lblMessage.Content = string.Format(TooManyItemsMessage ?? string.Empty, shownItems.Count());
            }
            else
            {
                if (shownItems.Count() == 0)
                {
                    itemCtrlSuggestions.Visibility = System.Windows.Visibility.Collapsed;
                    itemCtrlSuggestions.ItemsSource = new List<AutoFilteringListBoxItem>();

                    lblMessage.Visibility = Visibility.Visible;
                    // NoItemMessage is shown as is, without any formatting.
                    lblMessage.Content = NoItemMessage;
                }
                else
                {
                    itemCtrlSuggestions.Visibility = System.Windows.Visibility.Visible;
                    itemCtrlSuggestions.ItemsSource = shownItems;

                    lblMessage.Visibility = Visibility.Collapsed;
                }
            }
        }
        else
        {
            // With no filter, the count and the limit apply to the whole list. A long list
            // therefore stays replaced by the too-many message until the user types a narrowing
            // filter.
            int allItemsCount = UnfilteredItems.Count();
            lblItemsCount.Content = string.Format(ItemsCountText ?? string.Empty, allItemsCount, allItemsCount > 1 ? "s" : "");

            if (MaximumShownItemCount != null && UnfilteredItems.Count() > MaximumShownItemCount)
            {
                itemCtrlSuggestions.Visibility = System.Windows.Visibility.Collapsed;
                itemCtrlSuggestions.ItemsSource = new List<AutoFilteringListBoxItem>();

                lblMessage.Visibility = Visibility.Visible;
                lblMessage.Content = string.Format(TooManyItemsMessage ?? string.Empty, UnfilteredItems.Count());
            }
            else
            {
                if (UnfilteredItems.Count() == 0)
                {
                    itemCtrlSuggestions.Visibility = System.Windows.Visibility.Collapsed;
                    itemCtrlSuggestions.ItemsSource = new List<AutoFilteringListBoxItem>();

                    lblMessage.Visibility = Visibility.Visible;
                    lblMessage.Content = NoItemMessage;
                }
                else
                {
                    itemCtrlSuggestions.Visibility = System.Windows.Visibility.Visible;
                    // The item control is given the same list object held in UnfilteredItems, not
                    // a copy.
                    itemCtrlSuggestions.ItemsSource = UnfilteredItems;

                    lblMessage.Visibility = Visibility.Collapsed;
                }
            }
        }
    }

    [System.Diagnostics.CodeAnalysis.SuppressMessage("", "IDE0051")]
    private void autoFilterControl_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
    {
    }

    private void autoFilterControl_PreviewKeyDown(object sender, System.Windows.Input.KeyEventArgs e)
    {
        if (e.IsDown)
        {
            this.MoveHighlightDown();
        }
    }

    private void MoveHighlightDown()
    {
    }

}

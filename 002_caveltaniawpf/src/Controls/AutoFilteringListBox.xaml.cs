/*
 * A search box filters a list of labelled items. Each edit of the search text reruns
 * InitializeItems, which keeps the items whose LabelText contains every space-separated word
 * typed. It then either shows those items in ItemsList, or hides the list and shows MessageLabel
 * when the matches exceed MaximumShownItemCount or there are none. UnfilteredItems is the source
 * of truth and filtering never changes it, while ItemsList.ItemsSource is replaced on every pass.
 * The style and message properties are plain dependency properties, and UnfilteredItems and
 * ShowItemsCount have change callbacks that act at once on the named parts of the control.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Key = System.Windows.Input.Key;

namespace ca.veltania.wpf.Controls
{
   /// <summary>
   /// Interaction logic for AutoFilteringListBox.xaml
   /// </summary>
   public partial class AutoFilteringListBox : UserControl
   {
      /// <summary>
      /// Registers every dependency property for the type, so the static fields used by the
      /// instance wrappers are set before any control is built.
      /// </summary>
      static AutoFilteringListBox()
      {
         InputTextBoxStyleProperty = DependencyProperty.Register("InputTextBoxStyle", typeof(Style), typeof(AutoFilteringListBox));
         ItemLabelStyleProperty = DependencyProperty.Register("ItemLabelStyle", typeof(Style), typeof(AutoFilteringListBox));
         SpecialMessageStyleProperty = DependencyProperty.Register("SpecialMessageStyle", typeof(Style), typeof(AutoFilteringListBox));
         ItemsCountTextStyleProperty = DependencyProperty.Register("ItemsCountTextStyle", typeof(Style), typeof(AutoFilteringListBox));

         // Only assigning a new list runs this callback. A List raises no change events, so adding
         // to the current list changes nothing on screen until the search text changes or a new
         // list is set. The callback sets ItemsSource, and InitializeItems then overwrites it with
         // the result for the current search text.
         UnfilteredItemsProperty = DependencyProperty.Register(
                 "UnfilteredItems", typeof(List<AutoFilteringListBoxItem>), typeof(AutoFilteringListBox),
                 new PropertyMetadata(new List<AutoFilteringListBoxItem>(), (
                         (e, arguments) =>
                         {
                            var control = e as AutoFilteringListBox;
                            control.ItemsList.ItemsSource = (List<AutoFilteringListBoxItem>)arguments.NewValue;
                            control.InitializeItems();
                         })));

         // Null means there is no limit. Because the check uses greater-than, a count equal to the
         // limit still shows the list.
         MaximumShownItemCountProperty = DependencyProperty.Register("MaximumShownItemCount", typeof(int?), typeof(AutoFilteringListBox));
         // Format string whose {0} receives the match count when the limit is exceeded.
         TooManyItemsMessageProperty = DependencyProperty.Register("TooManyItemsMessage", typeof(string), typeof(AutoFilteringListBox));
         // Shown as is, without formatting, when nothing matches or the list is empty.
         NoItemMessageProperty = DependencyProperty.Register("NoItemMessage", typeof(string), typeof(AutoFilteringListBox));

         // Switches the count label between Visible and Collapsed. The label's text is still
         // computed on every pass either way.
         ShowItemsCountProperty = DependencyProperty.Register("ShowItemsCount", typeof(bool), typeof(AutoFilteringListBox),
                 new PropertyMetadata((e, arguments) => (e as AutoFilteringListBox).ItemsCountLabel.Visibility =
                        (bool)arguments.NewValue ? Visibility.Visible : Visibility.Collapsed));
         ItemsCountTextProperty = DependencyProperty.Register("ItemsCountText", typeof(string), typeof(AutoFilteringListBox));
      }

      public AutoFilteringListBox()
      {
         // Must run before the SetCurrentValue below, because that call triggers the
         // UnfilteredItems callback, which reads SearchTextBox and writes ItemsList, both created
         // here.
         InitializeComponent();
         // Each control gets its own list, so items added to one never show in another.
         SetCurrentValue(UnfilteredItemsProperty, new List<AutoFilteringListBoxItem>());
      }

      public static DependencyProperty InputTextBoxStyleProperty;

      public Style InputTextBoxStyle
      {
         get => (Style)GetValue(InputTextBoxStyleProperty);
         set => SetValue(InputTextBoxStyleProperty, value);
      }

      public static DependencyProperty ItemLabelStyleProperty;

      public Style ItemLabelStyle
      {
         get => (Style)GetValue(ItemLabelStyleProperty);
         set => SetValue(ItemLabelStyleProperty, value);
      }

      public static DependencyProperty SpecialMessageStyleProperty;

      public Style SpecialMessageStyle
      {
         get => (Style)GetValue(SpecialMessageStyleProperty);
         set => SetValue(SpecialMessageStyleProperty, value);
      }

      public static DependencyProperty ItemsCountTextStyleProperty;

      public Style ItemsCountTextStyle
      {
         get => (Style)GetValue(ItemsCountTextStyleProperty);
         set => SetValue(ItemsCountTextStyleProperty, value);
      }

      public static DependencyProperty UnfilteredItemsProperty;

      public List<AutoFilteringListBoxItem> UnfilteredItems
      {
         get => (List<AutoFilteringListBoxItem>)GetValue(UnfilteredItemsProperty);
         set => SetValue(UnfilteredItemsProperty, value);
      }

      public static DependencyProperty MaximumShownItemCountProperty;

      public int? MaximumShownItemCount
      {
         get => (int?)GetValue(MaximumShownItemCountProperty);
         set => SetValue(MaximumShownItemCountProperty, value);
      }

      public static DependencyProperty TooManyItemsMessageProperty;

      public string TooManyItemsMessage
      {
         get => (string)GetValue(TooManyItemsMessageProperty);
         set => SetValue(TooManyItemsMessageProperty, value);
      }

      public static DependencyProperty NoItemMessageProperty;

      public string NoItemMessage
      {
         get => (string)GetValue(NoItemMessageProperty);
         set => SetValue(NoItemMessageProperty, value);
      }

      public static DependencyProperty ShowItemsCountProperty;

      public bool ShowItemsCount
      {
         get => (bool)GetValue(ShowItemsCountProperty);
         set => SetValue(ShowItemsCountProperty, value);
      }

      public static DependencyProperty ItemsCountTextProperty;

      public string ItemsCountText
      {
         get => (string)GetValue(ItemsCountTextProperty);
         set => SetValue(ItemsCountTextProperty, value);
      }

      private void InputTextBox_TextChanged(object sender, TextChangedEventArgs e)
      {
         InitializeItems();
      }

      private void InitializeItems()
      {
         string[] textPieces;

         // Trimming first makes a search of only spaces count as empty, so the else branch shows
         // every item.
         var searchText = SearchTextBox.Text.Trim();
         // RemoveEmptyEntries drops the gaps left by repeated spaces, so "a  b" gives two pieces,
         // not three.
         textPieces = searchText.Split(new char[] { ' ' }, System.StringSplitOptions.RemoveEmptyEntries);

         if (searchText.Length > 0 && textPieces != null && textPieces.Length > 0)
         {
            // Every piece must appear somewhere in LabelText, in any order, so "ab cd" matches
            // "cd ab". IndexOf with a string argument compares case-sensitively using the current
            // culture. FindAll returns a new list and leaves UnfilteredItems unchanged.
            var filteredList = UnfilteredItems.FindAll(item => textPieces.All(piece => item.LabelText.IndexOf(piece) >= 0));
            var filteredCount = filteredList.Count();

            // ItemsCountText is a format string. {0} gets the count, and {1} gets "s" only when
            // the count is above one, so "{0} item{1}" gives "1 item", "3 items" and "0 item". A
            // null format gives an empty label. The label is set before the limit check, so it
            // shows the true count even when the list is hidden.
            ItemsCountLabel.Content = string.Format(ItemsCountText ?? string.Empty, filteredCount, filteredCount > 1 ? "s" : string.Empty);
            // Example: with a limit of 50 and 51 matches, the list is emptied and hidden and the
            // message receives 51.
            if (MaximumShownItemCount != null && filteredList.Count() > MaximumShownItemCount)
            {
               ItemsList.Visibility = Visibility.Collapsed;
               // ItemsSource is emptied as well as hidden, so items from the previous pass are no
               // longer bound.
               ItemsList.ItemsSource = new List<AutoFilteringListBoxItem>();
               MessageLabel.Visibility = Visibility.Visible;
               MessageLabel.Content = string.Format(TooManyItemsMessage ?? string.Empty, filteredList.Count());
               return;
            }

            // With zero matches, the limit test above fails for any limit of zero or more, so this
            // branch is where NoItemMessage appears.
            if (filteredList.Count() == 0)
            {
               ItemsList.Visibility = Visibility.Collapsed;
               ItemsList.ItemsSource = new List<AutoFilteringListBoxItem>();
               MessageLabel.Visibility = Visibility.Visible;
               MessageLabel.Content = NoItemMessage;
               return;
            }

            ItemsList.Visibility = Visibility.Visible;
            // The filtered list is a separate list from FindAll, so later edits to UnfilteredItems
            // don't reach what is shown.
            ItemsList.ItemsSource = filteredList;
            MessageLabel.Visibility = Visibility.Collapsed;
         }
         else
         {
            // Same steps as the filtered branch applied to the whole list: count label, limit
            // check, empty check, then show.
            var totalItemCount = UnfilteredItems.Count();

            ItemsCountLabel.Content = string.Format(ItemsCountText ?? string.Empty, totalItemCount, totalItemCount > 1 ? "s" : string.Empty);

            if (MaximumShownItemCount != null && UnfilteredItems.Count() > MaximumShownItemCount)
            {
               ItemsList.Visibility = Visibility.Collapsed;
               ItemsList.ItemsSource = new List<AutoFilteringListBoxItem>();
               MessageLabel.Visibility = Visibility.Visible;
               MessageLabel.Content = string.Format(TooManyItemsMessage ?? string.Empty, UnfilteredItems.Count());
               return;
            }

            if (UnfilteredItems.Count() == 0)
            {
               ItemsList.Visibility = Visibility.Collapsed;
               ItemsList.ItemsSource = new List<AutoFilteringListBoxItem>();
               MessageLabel.Visibility = Visibility.Visible;
               MessageLabel.Content = NoItemMessage;
               return;
            }

            ItemsList.Visibility = Visibility.Visible;
            // Binds the source list itself rather than a copy.
            ItemsList.ItemsSource = UnfilteredItems;
            MessageLabel.Visibility = Visibility.Collapsed;
         }
      }

      private void This_KeyDown(object sender, KeyEventArgs e)
      {
      }

      private void This_PreviewKeyDown(object sender, KeyEventArgs e)
      {
         if (e.IsDown)
         {
            ProcessKeyDown();
         }
      }

      private void ProcessKeyDown()
      {
      }
   }
}

/*
 * Shows a bindable collection of log entries, keeping Count equal to the collection's size and
 * scrolling to the newest entry after each change. OnLogEntriesChanged moves the CollectionChanged
 * subscription from the old collection to the new one. OnLogEntriesCollectionChanged then updates
 * Count and scrolls the ScrollViewer that was captured when its Loaded event reached
 * OnScrollViewerLoaded.
 */
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Windows;
using System.Windows.Controls;

namespace ca.veltania.wpf.Controls
{
   public partial class LogViewer : UserControl
   {
      /// <summary>
      /// Null until OnScrollViewerLoaded runs, so changes before then update Count but do not
      /// scroll.
      /// </summary>
      private ScrollViewer _scrollViewer;

      public LogViewer()
      {
         InitializeComponent();
      }

      /// <summary>
      /// Kept in step with LogEntries.Count by the handlers below, so a value set from outside is
      /// overwritten on the next collection change.
      /// </summary>
      public static readonly DependencyProperty CountProperty =
          DependencyProperty.Register(nameof(Count), typeof(int), typeof(LogViewer), new PropertyMetadata(0));

      public static readonly DependencyProperty LogEntriesProperty =
         DependencyProperty.Register(nameof(LogEntries), typeof(ObservableCollection<LogEntry>), typeof(LogViewer), new PropertyMetadata(OnLogEntriesChanged));

      public static readonly DependencyProperty ShowItemsCountProperty =
         DependencyProperty.Register(nameof(ShowItemsCount), typeof(bool), typeof(LogViewer), new PropertyMetadata(true));

      public int Count
      {
         get => (int)GetValue(CountProperty);
         set => SetValue(CountProperty, value);
      }

      public ObservableCollection<LogEntry> LogEntries
      {
         get => (ObservableCollection<LogEntry>)GetValue(LogEntriesProperty);
         set => SetValue(LogEntriesProperty, value);
      }

      public bool ShowItemsCount
      {
         get => (bool)GetValue(ShowItemsCountProperty);
         set => SetValue(ShowItemsCountProperty, value);
      }

      /// <summary>
      /// Detaching the old collection stops its changes from driving this viewer. Count takes the
      /// new collection's count at once.
      /// </summary>
      private static void OnLogEntriesChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
      {
         var logViewer = d as LogViewer;
         if (e.OldValue != null)
         {
            var oldCollection = (ObservableCollection<LogEntry>)e.OldValue;
            oldCollection.CollectionChanged -= logViewer.OnLogEntriesCollectionChanged;
         }

         // Setting LogEntries to null detaches the old collection but leaves Count at its last
         // value.
         if (e.NewValue != null)
         {
            var newCollection = (ObservableCollection<LogEntry>)e.NewValue;
            newCollection.CollectionChanged += logViewer.OnLogEntriesCollectionChanged;
            logViewer.Count = newCollection.Count;
         }
      }

      /// <summary>
      /// Reads LogEntries rather than sender, so it counts whichever collection is currently bound.
      /// </summary>
      private void OnLogEntriesCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
      {
         // Update the Count property whenever items are added or removed
         Count = LogEntries.Count;
         
         // Auto-scroll to bottom whenever the collection changes
         _scrollViewer?.ScrollToEnd();
      }

      private void OnScrollViewerLoaded(object sender, RoutedEventArgs e)
      {
         // If sender is not a ScrollViewer, the cast yields null and scrolling stays off.
         _scrollViewer = sender as ScrollViewer;
      }
   }
}

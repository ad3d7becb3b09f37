/*
 * Log entry types and the code-behind of a log viewer control. Each entry carries a time, an index
 * and a message, and a collapsible entry also holds a nested list of entries. The viewer exposes
 * its collection as a dependency property. Each time that property is assigned, the viewer
 * subscribes to the collection's change notifications, so later changes update Count and scroll to
 * the end. The ScrollViewer reference comes from a Loaded handler, so changes before it loads
 * update Count but do not scroll.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Windows;
using System.Windows.Controls;

namespace io.veltania.wpf.Controls {
    public abstract class LogEntry {
        public DateTime LogTime { get; set; }
        public int Index { get; set; } = 0;
        public string Message { get; set; } = string.Empty;
    }

    public class RegularLogEntry : LogEntry {
        /// <summary>
        /// Stamps the entry with the local clock when it is constructed.
        /// </summary>
        public RegularLogEntry(string message) {
            LogTime = DateTime.Now;
            Index = 0;
            Message = message;
        }

        public RegularLogEntry(int index, string message) {
            LogTime = DateTime.Now;
            Index = index;
            Message = message;
        }

        /// <summary>
        /// Uses the given time instead of DateTime.Now.
        /// </summary>
        public RegularLogEntry(DateTime logTime, int index, string message) {
            LogTime = logTime;
            Index = index;
            Message = message;
        }
    }

    public class CollapsibleLogEntry : LogEntry {
        /// <summary>
        /// Null until assigned; no constructor fills it.
        /// </summary>
        public List<LogEntry>? Contents { get; set; } 
    }

    public partial class LogViewer : UserControl {
        /// <summary>
        /// Kept equal to LogEntries.Count by the change handlers below; default 0.
        /// </summary>
        public static readonly DependencyProperty CountProperty
            = DependencyProperty.Register(nameof(Count), typeof(int), typeof(LogViewer), new PropertyMetadata(0));

        /// <summary>
        /// No default value, so LogEntries is null until first assigned, and the callback first
        /// runs on that assignment.
        /// </summary>
        public static readonly DependencyProperty LogEntriesProperty
            = DependencyProperty.Register(nameof(LogEntries), typeof(ObservableCollection<LogEntry>), typeof(LogViewer),
                new PropertyMetadata(OnLogEntriesChanged));

        public static readonly DependencyProperty ShowItemsCountProperty
            = DependencyProperty.Register(nameof(ShowItemsCount), typeof(bool), typeof(LogViewer), new PropertyMetadata(true));

        public int Count {
            set => SetValue(CountProperty, value);
            get => (int)GetValue(CountProperty);
        }

        public ObservableCollection<LogEntry> LogEntries {
            set => SetValue(LogEntriesProperty, value);
            get => (ObservableCollection<LogEntry>)GetValue(LogEntriesProperty);
        }
 
        public bool ShowItemsCount {
            set => SetValue(ShowItemsCountProperty, value);
            get => (bool)GetValue(ShowItemsCountProperty);
        }

        /// <summary>
        /// Moves the CollectionChanged handler from the old collection to the new one, so a
        /// replaced collection no longer updates Count or scrolls this viewer. Count takes the new
        /// collection's count at once.
        /// </summary>
        private static void OnLogEntriesChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            var owner = obj as LogViewer;
            if (args.OldValue != null) {
                ((ObservableCollection<LogEntry>)args.OldValue).CollectionChanged
                    -= owner!.LogViewer_CollectionChanged;
            }

            if (args.NewValue != null) {
                ((ObservableCollection<LogEntry>)args.NewValue).CollectionChanged
                    += owner!.LogViewer_CollectionChanged;
                owner.Count = ((ObservableCollection<LogEntry>)args.NewValue).Count;
            }
        } 

        public LogViewer()
        {
            InitializeComponent();
        }

        private void LogViewer_CollectionChanged(object? sender, NotifyCollectionChangedEventArgs e)
        {
            // Count is refreshed on every kind of change, including Remove and Reset.
            Count = LogEntries.Count;
            // Null-conditional because the ScrollViewer may not have loaded yet; until then,
            // entries are counted but the view is not scrolled.
            _scrollViewer?.ScrollToEnd();
        }

        /// <summary>
        /// Assigned in ScrollViewer_Loaded; stays null if that sender is not a ScrollViewer.
        /// </summary>
        private ScrollViewer? _scrollViewer = null; 
        private void ScrollViewer_Loaded(object sender, RoutedEventArgs e)
        {
            _scrollViewer = sender as ScrollViewer;
        }
    }
}

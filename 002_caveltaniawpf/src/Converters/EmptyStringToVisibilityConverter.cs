/*
 * Maps a bound string to one of two Visibility values by whether it is empty. Unlike the
 * collection version, it tests the input first, so a null or non-string value gives UnsetValue
 * even when the two Visibility properties are unset; only a string input makes a missing property
 * throw.
 */
using System;
using System.Windows;
using System.Windows.Data;

namespace ca.veltania.wpf.Converters
{
    public class EmptyStringToVisibilityConverter : System.Windows.Data.IValueConverter
    {
        private Visibility? _visibilityForEmpty = null;
        private Visibility? _visibilityForNotEmpty = null;

        public EmptyStringToVisibilityConverter()
        {
        }

        public Visibility? VisibilityForEmpty
        {
            get { return _visibilityForEmpty; }
            set { _visibilityForEmpty = value; }
        }

        public Visibility? VisibilityForNotEmpty
        {
            get { return _visibilityForNotEmpty; }
            set { _visibilityForNotEmpty = value; }
        }

        public object Convert(Object value, Type targetType, Object parameter, System.Globalization.CultureInfo culture)
        {
            if (value == null || !(value is String))
                return DependencyProperty.UnsetValue;

            if (!VisibilityForEmpty.HasValue || !VisibilityForNotEmpty.HasValue)
                throw new InvalidOperationException("This converter requires that you set both VisibilityForEmpty and VisibilityForNotEmpty");

            // Null already returned UnsetValue, so only "" reaches VisibilityForEmpty; whitespace
            // such as " " counts as not empty.
            return String.IsNullOrEmpty((String)value) ? VisibilityForEmpty : VisibilityForNotEmpty;
        }

        public object ConvertBack(Object value, Type targetType, Object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}

/*
 * Maps a bound collection to one of two Visibility values by whether its Count is zero. Both
 * VisibilityForEmpty and VisibilityForNotEmpty must be set or every call throws; that check runs
 * before the input test, so it throws even for null input. Values that are not a non-generic
 * ICollection give UnsetValue.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Data;

namespace ca.veltania.wpf.Converters
{
    public class EmptyCollectionToVisibilityConverter : System.Windows.Data.IValueConverter
    {
        private Visibility? _visibilityForEmpty = null;
        private Visibility? _visibilityForNotEmpty = null;

        public EmptyCollectionToVisibilityConverter()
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

            if (!VisibilityForEmpty.HasValue || !VisibilityForNotEmpty.HasValue)
                throw new InvalidOperationException("This converter requires that you set both VisibilityForEmpty and VisibilityForNotEmpty");

            // Only System.Collections.ICollection is recognised; a type implementing just
            // IEnumerable or the generic ICollection<T> gets UnsetValue.
            if (value == null || !(value is System.Collections.ICollection))
                return DependencyProperty.UnsetValue;

            // The nullable is boxed as a plain Visibility, since HasValue was checked above.
            return ((System.Collections.ICollection)value).Count == 0 ? VisibilityForEmpty : VisibilityForNotEmpty;
        }

        public object ConvertBack(Object value, Type targetType, Object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}

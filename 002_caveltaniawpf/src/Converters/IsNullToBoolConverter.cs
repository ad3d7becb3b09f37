/*
 * Returns ValueForNull when the bound value is null and ValueForNotNull otherwise; both default to
 * false until set. ConvertBack returns null.
 */
using System;
using System.Windows;
using System.Windows.Data;

namespace ca.veltania.wpf.Converters
{
    public class IsNullToBoolConverter : System.Windows.Data.IValueConverter
    {
        private Boolean _valueForNull;
        private Boolean _valueForNotNull;

        public IsNullToBoolConverter()
        {
        }

        public bool ValueForNull
        {
            get { return _valueForNull; }
            set { _valueForNull = value; }
        }

        public bool ValueForNotNull
        {
            get { return _valueForNotNull; }
            set { _valueForNotNull = value; }
        }

        public object Convert(Object value, Type targetType, Object parameter, System.Globalization.CultureInfo culture)
        {
            // Only a null reference counts as null; DependencyProperty.UnsetValue or an empty
            // string gives ValueForNotNull.
            return value == null ? ValueForNull : ValueForNotNull;
        }

        public object ConvertBack(Object value, Type targetType, Object parameter, System.Globalization.CultureInfo culture)
        {
            return null;
        }
    }

}

/*
 * Compares all bound values and returns ValueForEqual when they are all equal and ValueForNotEqual
 * otherwise. A null array or fewer than two values gives UnsetValue.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Data;

namespace ca.veltania.wpf.Converters
{
    public class EqualityToValuesMultiConverter : System.Windows.Data.IMultiValueConverter
    {
        private object _valueForEqual;
        private object _valueForNotEqual;

        public EqualityToValuesMultiConverter()
        {
        }

        public object ValueForEqual
        {
            get { return _valueForEqual; }
            set { _valueForEqual = value; }
        }

        public object ValueForNotEqual
        {
            get { return _valueForNotEqual; }
            set { _valueForNotEqual = value; }
        }

        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (values == null || values.Length < 2)
                return DependencyProperty.UnsetValue;

            // All-null counts as equal and a mix of null and non-null as unequal; this also keeps
            // the Equals call below from running on a null first value.
            if (values.All(v => v == null))
                return ValueForEqual;

            if (values.Any(v => v == null))
                return ValueForNotEqual;

            // Uses values[0].Equals, so the first value's type decides: a boxed int 1 and a double
            // 1.0 are not equal.
            if (!values.All(v => values[0].Equals(v)))
                return ValueForNotEqual;

            return ValueForEqual;
        }

        public object[] ConvertBack(Object value, Type[] targetTypes, Object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}

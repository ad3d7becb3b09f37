/*
 * Returns ValueForEqual when all bound values are equal, and ValueForNotEqual otherwise. It needs
 * at least two values; fewer give DependencyProperty.UnsetValue. Nulls are handled before Equals
 * is called.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Data;

namespace io.veltania.wpf.Converters
{
    /// <summary>
    /// Converter which makes comparison of multiple values and returns one value if they are equal
    /// and other if values differ
    /// </summary>
    public class EqualityToValuesMultiConverter : IMultiValueConverter
    {
        public object ValueForEqual { get; set; }
        public object ValueForNotEqual { get; set; }

        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (values == null || values.Length < 2)
                return DependencyProperty.UnsetValue;
            // Values that are all null count as equal.
            if (values.All(v => v == null))
                return ValueForEqual;
            // A mix of null and non-null values counts as not equal, which also keeps v.Equals
            // below from running on null.
            if (values.Any(v => v == null))
                return ValueForNotEqual;
            // Each value is compared with the first using Equals, without any numeric conversion.
            // So boxed int 1 and double 1.0 are not equal, while 1 and 1 are.
            if (!values.All(v => v.Equals(values[0])))
                return ValueForNotEqual;
            else
                return ValueForEqual;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }

}

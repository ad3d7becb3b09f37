/*
 * Multiplies all bound values together as doubles. If any input is unset or is not a boxed double,
 * it returns 0.0. Only a double target type is accepted, and ConvertBack throws.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Data;

namespace io.veltania.wpf.Converters
{
    public class MultiplyConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Both of these guards run before the target type check, so a wrong target type throws
            // only when every input is a valid double.
            if (values.Any(v => v == DependencyProperty.UnsetValue))
                return 0.0;
            // Boxed ints and strings count as invalid, so an int 2 gives 0.0 rather than being
            // multiplied in.
            if (values.Any(v => !(v is Double)))
                return 0.0;           
            if (targetType != typeof(Double))
            {
                throw new Exception(String.Format("Converter {0} supports only target type 'Double'", GetType().FullName));
            }
            // Starting from 1 means an empty array returns 1. For example, 2.0, 0.5 and 3.0 give
            // 3.0.
            double toReturn = 1;
            for (int i = 0; i < values.Length; ++i)
            {
                toReturn *= (double)values[i];
            }
            return toReturn;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new Exception("Not implemented");
        }
    }

}

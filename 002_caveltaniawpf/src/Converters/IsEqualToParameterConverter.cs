/*
 * Returns true when the bound value equals the ConverterParameter, treating two nulls as equal and
 * a single null as unequal.
 */
using System;
using System.Windows;
using System.Windows.Data;

namespace ca.veltania.wpf.Converters
{
    public class IsEqualToParameterConverter : System.Windows.Data.IValueConverter
    {
        public IsEqualToParameterConverter()
        {
        }

        public object Convert(Object value, Type targetType, Object parameter, System.Globalization.CultureInfo culture)
        {
            if (value == null && parameter == null)
                return true;

            if (value == null || parameter == null)
                return false;

            // A ConverterParameter written as XAML text is a string, so an int value is compared
            // with the parsed parameter: 5 against "5" gives true. If parsing fails, Equals
            // returns false, since a boxed int never equals a string.
            if (value is int && parameter is string)
            {
                if (int.TryParse(parameter as string, out int parameterValue))
                    return (int)value == parameterValue;

                return value.Equals(parameter);
            }

            return value.Equals(parameter);
        }

        public object ConvertBack(Object value, Type targetType, Object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}

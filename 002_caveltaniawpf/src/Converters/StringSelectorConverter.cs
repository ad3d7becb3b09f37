/*
 * Selects one of two strings from a Boolean, reading both from a ConverterParameter of the form
 * "<valueIfTrue>:<valueIfFalse>". The target type must be String, the value a bool and the
 * parameter a string, or Convert throws.
 */
using System;
using System.Windows;
using System.Windows.Data;

namespace ca.veltania.wpf.Converters
{
    public class StringSelectorConverter : IValueConverter
    {
        public StringSelectorConverter()
        {
        }

        public object Convert(Object value, Type targetType, Object parameter, System.Globalization.CultureInfo culture)
        {
            if (targetType != typeof(String))
                throw new Exception(String.Format("The {0} does not support the target type {1}", GetType().FullName, typeof(String).FullName));

            if (!(value is Boolean))
                throw new Exception(String.Format("The {0} does not support the value type as its not an instance of {1}", GetType().FullName, typeof(Boolean)));

            if (parameter == null || !(parameter is String))
                throw new Exception(String.Format("The {0} requires parameter in format {1}", GetType().FullName, "<valueIfTrue>:<valueIfFalse>"));

            bool boolValue = (bool)value;
            string paramString = parameter as string;
            // Split on ':' keeps the first two parts: "Yes:No" gives "Yes" for true and "No" for
            // false, and "a:b:c" drops "c". A parameter with no colon makes the read at index 1
            // throw IndexOutOfRangeException.
            String trueValue = paramString.Split(':')[0];
            String falseValue = paramString.Split(':')[1];

            if (!boolValue)
                return falseValue;

            return trueValue;
        }

        public object ConvertBack(Object value, Type targetType, Object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}

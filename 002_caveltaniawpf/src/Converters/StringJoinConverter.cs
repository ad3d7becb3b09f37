/*
 * Joins a bound sequence of strings into one string, with the ConverterParameter as separator. A
 * null value gives null; otherwise the target type must be String and the value an
 * IEnumerable<String>, or Convert throws.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Data;

namespace ca.veltania.wpf.Converters
{
    public class StringJoinConverter : System.Windows.Data.IValueConverter // IEnumerable<String> --> String
    {
        public StringJoinConverter()
        {
        }

        public object Convert(Object value, Type targetType, Object parameter, System.Globalization.CultureInfo culture)
        {
            if (value != null)
            {
                if (targetType != typeof(String))
                    throw new Exception(String.Format("The {0} does not support the target type {1}", GetType().FullName, typeof(String).FullName));

                // IEnumerable<T> is covariant, so any sequence of strings such as a List<string>
                // passes, but a List<object> holding strings does not.
                if (!(value is IEnumerable<String>))
                    throw new Exception(String.Format("The {0} does not support the value type as its not an instance of {1}", GetType().FullName, typeof(IEnumerable<String>)));

                IEnumerable<String> stringsValues = value as IEnumerable<String>;
                // A null or non-string parameter becomes a null separator, which String.Join
                // treats as empty: {"a", "b"} joins to "ab".
                return String.Join(parameter as String, stringsValues.ToArray());
            }

            return null;
        }

        public object ConvertBack(Object value, Type targetType, Object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}

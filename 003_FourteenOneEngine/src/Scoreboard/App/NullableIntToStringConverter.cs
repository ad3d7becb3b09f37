/*
 * Converts between a nullable int source and its text. A null or non-int value shows as an empty
 * string, and text that fails to parse goes back as FallbackValue.
 */
using System;
using System.Windows.Data;

namespace Scoreboard.App
{
    public sealed class NullableIntToStringConverter : IValueConverter
    {
        private int fallbackValue;

        public NullableIntToStringConverter()
        {
        }

        public int FallbackValue
        {
            get
            {
                return fallbackValue;
            }
            set
            {
                fallbackValue = value;
            }
        }

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // A boxed int? with a value is just a boxed int, so this test also matches plain ints.
            // A null value fails the test and falls through to the empty string.
            if (value is int?)
            {
                int? num = (int?)value;
                if (num.HasValue)
                {
                    return num.Value.ToString();
                }
            }
            return string.Empty;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            int result;
            string text = value as string;
            if (text != null)
            {
                if (int.TryParse(text, out result))
                {
                    return result;
                }
            }
            return FallbackValue;
        }
    }
}

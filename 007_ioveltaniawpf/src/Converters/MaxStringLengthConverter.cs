using System;
using System.Windows.Data;

namespace io.veltania.wpf.Converters
{
    /// <summary>
    /// Converter which can cut off string on specified length
    /// </summary>
    public class MaxStringLengthConverter : IValueConverter
    {
        public string TrailingString { get; set; }
        public int MaxLength { get; set; }

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Only string targets are supported; binding to another type throws.
            if (targetType != typeof(string))
            {
                throw new Exception(String.Format("Converter {0} supports only target type {1}", GetType().FullName, typeof(string).FullName));
            }
            string val = value as string;
            // Null or non-string input throws instead of passing through.
            if (val != null)
            {
                // Result is MaxLength characters long: MaxLength 10 with "..." keeps 7
                // characters plus "...". TrailingString must be set, and MaxLength must be at
                // least its length, or Substring throws.
                if (val.Length > MaxLength)
                    return String.Format("{0}{1}", val.Substring(0, MaxLength - TrailingString.Length), TrailingString);
                else
                    return val;
            }
            else
                throw new Exception(String.Format("Error in values passed to converter {0}", GetType().FullName));
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }

}

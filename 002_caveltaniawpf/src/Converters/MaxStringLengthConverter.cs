using System;
using System.Windows;
using System.Windows.Data;

namespace ca.veltania.wpf.Converters
{
    /// <summary>
    /// Truncates a string longer than MaxLength and appends TrailingString.
    /// </summary>
    public class MaxStringLengthConverter : System.Windows.Data.IValueConverter
    {
        private String _trailingString;
        private int _maxLength;

        public MaxStringLengthConverter()
        {
        }

        public String TrailingString
        {
            get { return _trailingString; }
            set { _trailingString = value; }
        }

        public int MaxLength
        {
            get { return _maxLength; }
            set { _maxLength = value; }
        }
        
        public object Convert(Object value, Type targetType, Object parameter, System.Globalization.CultureInfo culture)
        {
            // Null is rejected along with other non-strings, so bound text must never be null.
            if (targetType != typeof(String))
                throw new Exception(String.Format("The {0} does not support the target type {1}", GetType().FullName, typeof(String).FullName));

            if (!(value is String))
                throw new Exception(String.Format("The {0} does not support the value type as it has to be a String", GetType().FullName));

            String s = value as String;

            // The kept prefix has MaxLength - TrailingString.Length characters, so the result is
            // MaxLength long. For example, MaxLength 10 with "..." keeps 7 characters plus "...".
            // TrailingString must be set, and MaxLength must be at least its length, or Substring
            // throws.
            if (s.Length > MaxLength)
                return String.Format("{0}{1}", s.Substring(0, MaxLength - TrailingString.Length), TrailingString);

            return s;
        }

        public object ConvertBack(Object value, Type targetType, Object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}

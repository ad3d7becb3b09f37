using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace ca.veltania.wpf.Converters
{
    public class BooleanToFontStyleConverter : IValueConverter
    {
        /// <summary>
        /// Converts a boolean value to a FontStyle, choosing between the two styles
        /// named in the 'True:False' parameter.
        /// </summary>
        /// <param name="value">Value from WPF binding</param>
        /// <param name="targetType">Type WPF wants</param>
        /// <param name="parameter">Our parameter</param>
        /// <param name="culture">Culture</param>
        /// <returns>Type requested with value assigned based on the parameter</returns>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Only FontStyle is produced, so binding this to a property of any other type fails at
            // once.
            if (targetType != typeof(FontStyle))
            {
                throw new Exception(String.Format("Converter {0} supports only target type {1}",
                    GetType().FullName, typeof(FontStyle).FullName));
            }

            // A null or non-bool value is rejected rather than treated as false.
            if (!(value is bool ))
            {
                throw new Exception(String.Format("Error in values passed to converter {0}, parameter {1}",
                   GetType().FullName, parameter));
            }

            // The (string) cast throws InvalidCastException when the parameter is a non-string; a
            // null parameter casts fine and falls through to the final throw.
            if (((string) parameter) == "Normal:Italic")
            {
                // The text before the colon is the style for true, the text after it for false, so
                // "Normal:Italic" maps false to Italic.
                return (bool)value ? FontStyles.Normal : FontStyles.Italic;
            }

            if (((string) parameter) == "Normal:Oblique")
            {
                return (bool)value ? FontStyles.Normal : FontStyles.Oblique;
            }

            if (((string) parameter) == "Italic:Normal")
            {
                return (bool)value ? FontStyles.Italic : FontStyles.Normal;
            }

            if (((string) parameter) == "Oblique:Normal")
            {
                return (bool)value ? FontStyles.Oblique : FontStyles.Normal;
            }

            // Matching is exact and case-sensitive, so "normal:italic" or added spaces end here.
            throw new Exception( String.Format("Unrecognized parameter for {0}: '{1}'", GetType().FullName,
                (parameter as string) ));
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return null;
        }
    }
}

/*
 * Turns one string, or several strings in a multi-binding, into a Visibility chosen by a
 * "blank:nonblank" parameter. Blank means null, empty or whitespace only. Both Convert methods
 * require Visibility as the target type and throw on an unknown parameter. Neither converts back.
 */
using System;
using System.Linq;
using System.Windows.Data;

namespace io.veltania.wpf.Converters;

/// <summary>
/// This class converts a string to a visibility value based on the value of the string.  If
/// the string is null, empty or whitespace, the visibility is set to Hidden or Collapsed (NOT Visible...)
/// </summary>
public class StringIsNullOrWhitespaceToVisibility : IValueConverter, IMultiValueConverter
{
    public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
        // The target type is checked before the value, so a binding to a non-Visibility property
        // fails even for valid input.
        if (targetType != typeof(System.Windows.Visibility))
        {
            throw new Exception($"Converter {GetType().FullName} supports only target type {typeof(System.Windows.Visibility).FullName}");
        }

        // Null counts as blank text; any other non-string value falls through to the final throw.
        if (value == null || value is string)
        {
            string stringValue = value as string;

            // The part before the colon is returned for blank text and the part after it for other
            // text. With "Visible:Collapsed", "  " gives Visible and "abc" gives Collapsed.
            if ((string)parameter == "Visible:Collapsed")
            {
                return string.IsNullOrWhiteSpace(stringValue)
                    ? System.Windows.Visibility.Visible
                    : System.Windows.Visibility.Collapsed;
            }

            if ((string)parameter == "Visible:Hidden")
            {
                return string.IsNullOrWhiteSpace(stringValue)
                    ? System.Windows.Visibility.Visible
                    : System.Windows.Visibility.Hidden;
            }

            if ((string)parameter == "Collapsed:Visible")
            {
                return string.IsNullOrWhiteSpace(stringValue)
                    ? System.Windows.Visibility.Collapsed
                    : System.Windows.Visibility.Visible;
            }

            if ((string)parameter == "Hidden:Visible")
            {
                return string.IsNullOrWhiteSpace(stringValue)
                    ? System.Windows.Visibility.Hidden
                    : System.Windows.Visibility.Visible;
            }

            // Reached for a null parameter or any spelling other than the four listed, since the
            // comparisons are exact and case-sensitive.
            throw new Exception($"Unrecognized parameter for {GetType().FullName}: '{parameter as string}'");
        }


        // Reached only for non-null values that are not strings, such as a number.
        throw new Exception($"Error in values passed to converter {GetType().FullName}, parameter {parameter}");
    }
    public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
        throw new NotImplementedException();
    }

    /// <summary>
    /// Returns the blank option only if every value is blank. Values that are not strings count as
    /// blank because the as cast yields null. With "Collapsed:Visible", ["", "x"] gives Visible,
    /// and an empty values array gives Collapsed.
    /// </summary>
    public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
        if (targetType != typeof(System.Windows.Visibility))
        {
            throw new Exception($"Converter {GetType().FullName} supports only target type {typeof(System.Windows.Visibility).FullName}");
        }

        //string format1:format2, i.e., Visible:Collapsed, Visible:Hidden, Collapsed:Visible, Hidden:Visible
        if ((string)parameter == "Visible:Collapsed")
        {
            return values.All(v => string.IsNullOrWhiteSpace(v as string))
                ? System.Windows.Visibility.Visible
                : System.Windows.Visibility.Collapsed;
        }

        if ((string)parameter == "Visible:Hidden")
        {
            return values.All(v => string.IsNullOrWhiteSpace(v as string))
                ? System.Windows.Visibility.Visible
                : System.Windows.Visibility.Hidden;
        }

        if ((string)parameter == "Collapsed:Visible")
        {
            return values.All(v => string.IsNullOrWhiteSpace(v as string))
                ? System.Windows.Visibility.Collapsed
                : System.Windows.Visibility.Visible;
        }

        if ((string)parameter == "Hidden:Visible")
        {
            return values.All(v => string.IsNullOrWhiteSpace(v as string))
                ? System.Windows.Visibility.Hidden
                : System.Windows.Visibility.Visible;
        }

        throw new Exception($"Unrecognized parameter for {GetType().FullName}: '{parameter as string}'");
    }

    public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
    {
        throw new NotImplementedException();
    }

}

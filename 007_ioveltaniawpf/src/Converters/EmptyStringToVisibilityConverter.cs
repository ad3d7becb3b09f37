/*
 * Maps a string to one of two configured Visibility values, one for null or empty text and one for
 * any other text.
 */
using System;
using System.Windows;
using System.Windows.Data;

namespace io.veltania.wpf.Converters;

public class EmptyStringToVisibilityConverter : IValueConverter
{
    public Visibility? VisibilityForEmpty { get; set; }
    public Visibility? VisibilityForNotEmpty { get; set; }

    public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
        // Null is not a string here, so a null value returns UnsetValue like any other non-string,
        // and only "" reaches VisibilityForEmpty. Both properties must be set, or any string input
        // throws.
        if (value is string strValue)
        {
            if (!VisibilityForEmpty.HasValue || !VisibilityForNotEmpty.HasValue)
            {
                throw new InvalidOperationException("Must specify VisibilityForEmpty, VisibilityForNotEmpty");
            }

            return string.IsNullOrEmpty(strValue) ? VisibilityForEmpty : VisibilityForNotEmpty;
        }
        else
        {
            return DependencyProperty.UnsetValue;
        }
    }

    public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
        throw new NotImplementedException();
    }
}

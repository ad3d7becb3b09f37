/*
 * Joins a sequence of strings with the converter parameter as the separator, e.g. ["a","b","c"]
 * with ", " gives "a, b, c".
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Data;

namespace io.veltania.wpf.Converters;

/// <summary>
/// This class joins a sequence of strings into a single string, using the converter
/// parameter as the separator.
/// </summary>
public class StringJoinConverter : IValueConverter
{
    public object Convert(object? value, Type targetType, object? parameter, System.Globalization.CultureInfo culture)
    {
        // A null value returns null before the target type is checked. Otherwise the target must
        // be string and the value an IEnumerable<string>, or it throws. A non-string parameter
        // becomes a null separator, which string.Join treats as empty, so the example gives "abc".
        if (value != null)
        {
            if (targetType != typeof(string))
            {
                throw new Exception($"Converter {GetType().FullName} supports only target type {typeof(string).FullName}");
            }

            if (value is IEnumerable<string> selectedValues)
            {
                return string.Join(parameter as string, selectedValues.ToArray());
            }

            throw new Exception($"Value passed to converter {GetType().FullName} must be of type {typeof(IEnumerable<string>)}");
        }

        return null;
    }

    public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
        throw new NotImplementedException();
    }
}

/*
 * Picks one of two strings by a bool value, with both strings taken from a colon-separated
 * converter parameter.
 */
using System;
using System.Windows.Data;

namespace io.veltania.wpf.Converters;

/// <summary>
/// This class selects one of two strings based on a bool value.  The strings are passed
/// in the converter parameter with the format '&lt;valueIfTrue&gt;:&lt;valueIfFalse&gt;'
/// </summary>
public class StringSelectorConverter : IValueConverter
{
    public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
        if (targetType != typeof(string))
        {
            throw new Exception($"Converter {GetType().FullName} supports only target type {typeof(string).FullName}");
        }

        if (value is bool boolValue)
        {
            string stringValue = parameter as string;
            if (stringValue != null)
            {
                // Only the first two colon-separated parts are used: "On:Off" gives "On" for true
                // and "Off" for false, and "A:B:C" gives "A" or "B". An empty part yields an empty
                // string, so ":Off" gives "" for true.
                string valueIfTrue = stringValue.Split(':')[0];
                string valueIfFalse = stringValue.Split(':')[1];

                return boolValue ? valueIfTrue : valueIfFalse;
            }

            throw new Exception($"A string with the format '<string1>:<string2>' must be passed to the 'ConverterParameter' of use the {GetType().FullName} converter to use it.");
        }

        // Null and other non-bool values reach this throw, after the target type check has passed.
        throw new Exception($"Value passed to converter {GetType().FullName} must be of type {typeof(bool)}");
    }
    public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
        throw new NotImplementedException();
    }


}

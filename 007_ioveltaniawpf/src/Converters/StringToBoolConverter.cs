/*
 * Converts a string to a bool by one of four null, empty or whitespace tests chosen through the
 * Operator property. It does not convert back.
 */
using System;
using System.Windows;
using System.Windows.Data;

namespace io.veltania.wpf.Converters;

public class StringToBoolConverter : IValueConverter
{
    /// <summary>
    /// Must be set before Convert receives a string or null, because reading Operator.Value while
    /// it is null throws InvalidOperationException.
    /// </summary>
    public StringOperator? Operator { get; set; }

    public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
        // Null is tested as a null string; other non-string values return UnsetValue.
        if (value == null || value is string)
        {
            string stringValue = value as string;
            // For "  ", IS_NULL_OR_EMPTY gives false while IS_NULL_OR_WHITESPACE gives true. The
            // NOT variants return the opposite of each.
            if (Operator.Value == StringOperator.IS_NULL_OR_EMPTY)
            {
                return string.IsNullOrEmpty(stringValue);
            }
            else if (Operator.Value == StringOperator.IS_NULL_OR_WHITESPACE)
            {
                return string.IsNullOrWhiteSpace(stringValue);
            }
            else if (Operator.Value == StringOperator.IS_NOT_NULL_OR_EMPTY)
            {
                return !string.IsNullOrEmpty(stringValue);
            }
            else if (Operator.Value == StringOperator.IS_NOT_NULL_OR_WHITESPACE)
            {
                return !string.IsNullOrWhiteSpace(stringValue);
            }
            else
            {
                // Reached only for an enum value outside the four declared members, such as one
                // produced by a cast.
                return DependencyProperty.UnsetValue;
            }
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

    public enum StringOperator
    {
        IS_NULL_OR_EMPTY,
        IS_NULL_OR_WHITESPACE,
        IS_NOT_NULL_OR_EMPTY,
        IS_NOT_NULL_OR_WHITESPACE
    }
}

/*
 * Maps a boolean, or a set of booleans combined with AND or OR, to one of two configured
 * Visibility values. TrueVisibility and FalseVisibility must be set for both paths, and Operator
 * is needed only by the multi-value Convert. Input that is not a bool gives
 * DependencyProperty.UnsetValue, and ConvertBack throws.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Data;

namespace io.veltania.wpf.Converters
{
    /// <summary>
    /// Converter from bool value to visibility
    /// </summary>
    public class BoolToVisibilityConverter : IValueConverter, IMultiValueConverter
    {
        public Visibility? TrueVisibility { get; set; }
        public Visibility? FalseVisibility { get; set; }
        public enum BoolOperator
        {
            AND,
            OR
        }
        public BoolOperator? Operator { get; set; }

        /// <summary>
        /// Operator is not checked here, so the single-value path works without it even though the
        /// message names it. A null or non-bool value gives UnsetValue.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (!TrueVisibility.HasValue || !FalseVisibility.HasValue)
                throw new InvalidOperationException("Must specify TrueVisibility, FalseVisibility and Operator");
            if (value is bool)
            {
                bool val = (bool)value;
                return val ? TrueVisibility.Value : FalseVisibility.Value;
            }
            else
                return DependencyProperty.UnsetValue;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }


        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (!TrueVisibility.HasValue || !FalseVisibility.HasValue || !Operator.HasValue)
                throw new InvalidOperationException("Must specify TrueVisibility, FalseVisibility and Operator");
            // A single null or non-bool element, such as an unset binding, makes the whole result
            // UnsetValue instead of being treated as false.
            if (values == null || values.Length == 0 || values.Any(v => !(v is bool)))
                return DependencyProperty.UnsetValue;
            // Any Operator other than AND is treated as OR. For example, true and false give
            // FalseVisibility under AND and TrueVisibility under OR.
            if (Operator == BoolOperator.AND)
            {
                return values.All(v => (bool)v) ? TrueVisibility.Value : FalseVisibility.Value;
            }
            else
            {
                return values.Any(v => (bool)v) ? TrueVisibility.Value : FalseVisibility.Value;
            }
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }

}

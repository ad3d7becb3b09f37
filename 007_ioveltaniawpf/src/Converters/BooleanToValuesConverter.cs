/*
 * Returns ValueForTrue or ValueForFalse depending on a boolean input, or on several boolean inputs
 * combined with AND or OR. Both values can be any object, including null, and are returned
 * unchanged. Operator is required only by the multi-value Convert, and input that is not a bool
 * yields DependencyProperty.UnsetValue.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Data;

namespace io.veltania.wpf.Converters
{
    /// <summary>
    /// Converter which returns one value when input is true, and other if input is false
    /// </summary>
    public class BooleanToValuesConverter : IValueConverter, IMultiValueConverter
    {
        public enum BoolOperator
        {
            AND,
            OR
        }
        public object ValueForTrue { get; set; }
        public object ValueForFalse { get; set; }

        public BoolOperator? Operator { get; set; }

        /// <summary>
        /// No Operator is needed here. A null or non-bool value gives UnsetValue, not
        /// ValueForFalse.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value is bool)
            {
                bool val = (bool)value;
                if (!val)
                    return ValueForFalse;
                else
                    return ValueForTrue;
            }

            return DependencyProperty.UnsetValue;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }


        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (!Operator.HasValue)
                throw new InvalidOperationException("Must specify Operator");
            // A null array, an empty array or any non-bool element gives UnsetValue, so an unset
            // binding never picks ValueForFalse.
            if (values == null || values.Length == 0 || values.Any(v => !(v is bool)))
                return DependencyProperty.UnsetValue;
            // Any Operator other than AND takes the OR branch. For example, true, true and false
            // give ValueForFalse under AND and ValueForTrue under OR.
            if (Operator == BoolOperator.AND)
            {
                bool b = values.All(v => (bool)v);
                if (!b)
                    return ValueForFalse;
                else
                    return ValueForTrue;
            }
            else
            {
                var result = values.Any(v => (bool)v);
                if (result)
                    return ValueForTrue;
                else
                    return ValueForFalse;
            }
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }

}

using System;
using System.Windows;
using System.Windows.Data;

namespace io.veltania.wpf.Converters
{
    /// <summary>
    /// Converter comparing numbers
    /// input: two numbers
    /// output: true/false
    /// </summary>
    public class InequationConverter : IMultiValueConverter, IValueConverter
    {
        public enum InequationType
        {
            Less,
            Greater,
            LessOrEqual,
            GreaterOrEqual
        }
        /// <summary>
        /// If Type is unset, both Convert methods return UnsetValue rather than throwing.
        /// </summary>
        public InequationType? Type { get; set; }
        /// <summary>
        /// Used only by the single-value Convert. When set, it takes precedence over
        /// ConverterParameter.
        /// </summary>
        public Double? DoubleValueToCompareTo { get; set; }

        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Exactly two values are required: the first is the left operand and the second the
            // right.
            if (values == null || values.Length != 2 || !Type.HasValue)
                return DependencyProperty.UnsetValue;
            Double left = System.Convert.ToDouble(values[0]);
            Double right = System.Convert.ToDouble(values[1]);
            // For example, 3 and 5 give true for Less and LessOrEqual, and false for Greater and
            // GreaterOrEqual.
            if (Type.Value == InequationType.Less)
                return (left < right);
            if (Type.Value == InequationType.LessOrEqual)
                return (left <= right);
            if (Type.Value == InequationType.Greater)
                return (left > right);
            if (Type.Value == InequationType.GreaterOrEqual)
                return (left >= right);
            return DependencyProperty.UnsetValue;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Needs a non-null value, a Type, and a right operand from either
            // DoubleValueToCompareTo or the parameter.
            if (value == null || !Type.HasValue || (parameter == null && !DoubleValueToCompareTo.HasValue))
                return DependencyProperty.UnsetValue;
            double left = System.Convert.ToDouble(value);
            // For example, with DoubleValueToCompareTo set to 10 and ConverterParameter "5", a
            // value of 7 is compared with 10, so Less gives true.
            double right = DoubleValueToCompareTo ?? System.Convert.ToDouble(parameter);
            if (Type.Value == InequationType.Less)
                return (left < right);
            if (Type.Value == InequationType.LessOrEqual)
                return (left <= right);
            if (Type.Value == InequationType.Greater)
                return (left > right);
            if (Type.Value == InequationType.GreaterOrEqual)
                return (left >= right);

            return DependencyProperty.UnsetValue;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }

}

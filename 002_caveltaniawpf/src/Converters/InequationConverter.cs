using System;
using System.Windows;
using System.Windows.Data;

namespace ca.veltania.wpf.Converters
{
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
        /// Null until set; both Convert methods return UnsetValue while it stays null.
        /// </summary>
        private InequationType? _type = null;
        /// <summary>
        /// Takes precedence over the ConverterParameter in the single-value Convert.
        /// </summary>
        private double? _doubleValueToCompareTo = null;

        public InequationConverter()
        {
        }

        public InequationType? Type
        {
            get { return _type; }
            set { _type = value; }
        }

        public double? DoubleValueToCompareTo
        {
            get { return _doubleValueToCompareTo; }
            set { _doubleValueToCompareTo = value; }
        }

        public object Convert(Object[] values, Type targetType, Object parameter, System.Globalization.CultureInfo culture)
        {
            // Anything other than exactly two values, a value not yet resolved, or an unset Type,
            // gives UnsetValue.
            if (values == null || values.Length != 2 || !_type.HasValue || values[0] == DependencyProperty.UnsetValue || values[1] == DependencyProperty.UnsetValue)
                return DependencyProperty.UnsetValue;

            double value = System.Convert.ToDouble(values[0]);
            double equalValue = System.Convert.ToDouble(values[1]);

            // For example Less with values {3, 5} returns true, and GreaterOrEqual with {5, 5}
            // returns true.
            if (Type == InequationType.Less)
                return value < equalValue;
            if (Type == InequationType.LessOrEqual)
                return value <= equalValue;
            if (Type == InequationType.Greater)
                return value > equalValue;
            if (Type == InequationType.GreaterOrEqual)
                return value >= equalValue;

            // Reached only if Type holds a value outside the four named members.
            return DependencyProperty.UnsetValue;
        }

        public object[] ConvertBack(Object value, Type[] targetTypes, Object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }

        public object Convert(Object value, Type targetType, Object parameter, System.Globalization.CultureInfo culture)
        {
            // The parameter is needed only when DoubleValueToCompareTo is unset; for example
            // parameter "10" with Type Greater and value 12 gives true.
            if (value == null || !_type.HasValue || (parameter == null && !DoubleValueToCompareTo.HasValue))
                return DependencyProperty.UnsetValue;

            double elementValue = System.Convert.ToDouble(value);
            double equalValue = DoubleValueToCompareTo.HasValue ? DoubleValueToCompareTo.Value : System.Convert.ToDouble(parameter);

            if (Type == InequationType.Less)
                return elementValue < equalValue;
            if (Type == InequationType.LessOrEqual)
                return elementValue <= equalValue;
            if (Type == InequationType.Greater)
                return elementValue > equalValue;
            if (Type == InequationType.GreaterOrEqual)
                return elementValue >= equalValue;

            return DependencyProperty.UnsetValue;
        }

        public object ConvertBack(Object value, Type targetType, Object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}

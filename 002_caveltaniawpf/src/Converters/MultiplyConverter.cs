/*
 * Multiplies all bound values together into a double. Any zero or negative value short-circuits to
 * 0.0 before the target type is checked; otherwise targetType must be Double. Each value must be a
 * boxed double, since the unboxing casts throw for other types, null included.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Data;

namespace ca.veltania.wpf.Converters
{
    public class MultiplyConverter : IMultiValueConverter
    {
        public MultiplyConverter()
        {
        }

        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // For example {2.0, 3.5} gives 7.0, while {2.0, -1.0} gives 0.0 rather than -2.0.
            if (values.Any(v => (Double)v == 0))
                return 0.0;

            if (values.Any(v => (Double)v < 0))
                return 0.0;

            if (targetType != typeof(Double))
                throw new Exception(String.Format("The {0} does nto support the target type {1}", GetType().FullName, targetType.FullName));

            Double result = 1;

            for (int i = 0; i < values.Length; i++)
                result *= (Double)values[i];

            return result;
        }

        public object[] ConvertBack(Object value, Type[] targetTypes, Object parameter, System.Globalization.CultureInfo culture)
        {
            throw new Exception("The method or operation is not implemented.");
        }
    }
}

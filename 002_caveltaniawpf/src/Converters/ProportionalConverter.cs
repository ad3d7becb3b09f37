/*
 * Interpolates linearly: values[0] is the start, values[1] the end and values[2] the fraction,
 * giving start + (end - start) * fraction. For example {10.0, 20.0, 0.25} gives 12.5. Any null or
 * negative value gives 0.0, and each value must be a boxed double.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Data;

namespace ca.veltania.wpf.Converters
{
    public class ProportionalConverter : IMultiValueConverter
    {
        public ProportionalConverter()
        {
        }

        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (values.Any(v => v == null))
                return 0.0;

            if (values.Any(v => (Double)v < 0))
                return 0.0;

            Double fromValue = (Double)values[0];
            Double fromToValue = ((Double)values[1] - fromValue);

            Double percentValue = (Double)values[2];

            return fromValue + (fromToValue * percentValue);
        }

        public object[] ConvertBack(Object value, Type[] targetTypes, Object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}

/*
 * Interpolates between two doubles, returning values[0] + (values[1] - values[0]) * values[2]. If
 * any input is unset or not a boxed double, it returns 0.0.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Data;

namespace io.veltania.wpf.Converters
{
    /// <summary>
    /// Converts 2 values and one factor (LeftValue + (RightValue - LeftValue) * Factor)
    /// </summary>
    public class ProportionalConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // At least three values are required, and extra values are ignored. With fewer than
            // three valid doubles, the index reads below throw IndexOutOfRangeException.
            if (values.Any(v => v == DependencyProperty.UnsetValue))
                return 0.0;
            if (values.Any(v => !(v is Double)))
                return 0.0;                
            double minVal = (double)values[0];
            double maxVal = (double)values[1];
            double factor = (double)values[2];
            // For example, 10, 20 and 0.25 give 12.5. A factor outside 0 to 1 extrapolates, so 1.5
            // gives 25.
            return minVal + (maxVal - minVal) * factor;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }

}

/*
 * Picks one of two bound brushes by whether the first bound value is null: values[1] for null,
 * values[2] otherwise. The binding must target Brush and supply exactly three values with brushes
 * in the last two positions, or Convert throws.
 */
using System;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media;

namespace ca.veltania.wpf.Converters
{
    public class IsNullToBrushConverter : System.Windows.Data.IMultiValueConverter
    {
        public IsNullToBrushConverter()
        {
        }

        public Object Convert(object[] values, Type targetType, Object parameter, System.Globalization.CultureInfo culture)
        {
            // The type is compared exactly, so a target property typed as a Brush subclass such as
            // SolidColorBrush throws here.
            if (targetType != typeof(System.Windows.Media.Brush))
                throw new Exception(String.Format("The {0} does nto support the target type {1}", GetType().FullName, typeof(System.Windows.Media.Brush).FullName));

            // An unresolved brush binding passes UnsetValue, which is not a Brush, so it throws
            // rather than falling back.
            if ( values.Length != 3 || !(values[1] is System.Windows.Media.Brush) ||  !(values[2] is System.Windows.Media.Brush))
                throw new Exception(String.Format("The {0} does nto support the target type {1}", GetType().FullName, typeof(System.Windows.Media.Brush).FullName));

            if (values[0] == null)
                return values[1] as System.Windows.Media.Brush;

            return values[2] as System.Windows.Media.Brush;
        }

        public object[] ConvertBack(Object value, Type[] targetTypes, Object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}

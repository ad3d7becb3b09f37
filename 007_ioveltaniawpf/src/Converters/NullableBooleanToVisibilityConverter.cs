/*
 * Maps a nullable boolean to one of three Visibility values: true, false or null. All three
 * properties must be set, and any other non-null value yields DependencyProperty.UnsetValue.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Data;

namespace io.veltania.wpf.Converters
{
    /// <summary>
    /// Converter from nullable bool value to visibility
    /// </summary>
    public class NullableBooleanToVisibilityConverter : IValueConverter
    {
        public Visibility? TrueVisibility { get; set; }
        public Visibility? FalseVisibility { get; set; }
        public Visibility? NullVisibility { get; set; }

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // All three are checked on every call, so even a plain bool input throws if
            // NullVisibility is unset.
            if (!TrueVisibility.HasValue || !FalseVisibility.HasValue || !NullVisibility.HasValue)
                throw new Exception("Must specify TrueVisibility and FalseVisibility and NullVisibility");
            if (value is bool)
            {
                bool val = (bool)value;
                return val ? TrueVisibility.Value : FalseVisibility.Value;
            }
            else if (value == null)
            {
                // A nullable bool with no value arrives as null, so it lands here rather than in
                // the bool branch.
                return NullVisibility.Value;
            }
            else
                return DependencyProperty.UnsetValue;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }

}

/*
 * Maps a bool binding value to one of two configurable Visibility values for one-way WPF bindings.
 * Any non-bool input yields DependencyProperty.UnsetValue, so the binding falls back to its
 * FallbackValue or the target property's default.
 */
using System;
using System.Windows;
using System.Windows.Data;

namespace Scoreboard.App
{
    public sealed class BoolToVisibilityConverter : IValueConverter
    {
        /// <summary>
        /// Both fields start as Visible, the enum's zero value, until they are set from markup or
        /// code.
        /// </summary>
        private Visibility trueVisibility;

        private Visibility falseVisibility;

        public BoolToVisibilityConverter()
        {
        }

        public Visibility TrueVisibility
        {
            get
            {
                return trueVisibility;
            }
            set
            {
                trueVisibility = value;
            }
        }

        public Visibility FalseVisibility
        {
            get
            {
                return falseVisibility;
            }
            set
            {
                falseVisibility = value;
            }
        }

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value is bool)
            {
                if ((bool)value)
                {
                    return this.TrueVisibility;
                }
                return this.FalseVisibility;
            }
            return DependencyProperty.UnsetValue;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Conversion back is not supported, so a two-way binding through this converter
            // throws.
            throw new NotSupportedException();
        }
    }
}

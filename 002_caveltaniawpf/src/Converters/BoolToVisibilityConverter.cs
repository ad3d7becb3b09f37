/*
 * Maps bound booleans to the Visibility values chosen through TrueVisibility and FalseVisibility,
 * both of which must be set. A single binding maps one bool directly, while a multi-binding
 * combines several with AND or OR before mapping. Any non-bool input produces UnsetValue so the
 * binding uses its fallback, and conversion back always throws.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Data;

namespace ca.veltania.wpf.Converters
{
    public class BoolToVisibilityConverter : IMultiValueConverter, IValueConverter     
    {
        public enum BoolOperator { AND, OR}
        
        private Visibility? _trueVisibility;
        private Visibility? _falseVisibility;
        private BoolOperator? _operator;

        public BoolToVisibilityConverter()
        {
        }

        public Visibility? TrueVisibility
        {
            get { return this._trueVisibility; }
            set { this._trueVisibility = value; }
        }

        public Visibility? FalseVisibility
        {
            get { return this._falseVisibility; }
            set { this._falseVisibility = value; }
        }

        public BoolOperator? Operator
        {
            get { return this._operator; }
            set { this._operator = value; }
        }

        /// <summary>
        /// Operator is not needed here; only the two visibilities are required.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (this.TrueVisibility == null || this.FalseVisibility == null)
                throw new InvalidOperationException("You must assigned TrueVisibility and/or FalseVisibility.");
            
            if (value == null || !(value is bool))
                return DependencyProperty.UnsetValue;

            // E.g. with TrueVisibility Visible and FalseVisibility Collapsed, true maps to Visible
            // and false to Collapsed.
            return (bool)(value) ? this.TrueVisibility.Value : this.FalseVisibility.Value;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }

        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            // The multi-value form also needs Operator and throws when it is missing.
            if (this.TrueVisibility == null || this.FalseVisibility == null || this.Operator == null)
                throw new InvalidOperationException("You must assigned TrueVisibility and/or FalseVisibility.");

            // A single non-bool entry, such as UnsetValue from a binding that has not resolved
            // yet, makes the whole result UnsetValue.
            if (values == null || values.Length == 0 || values.Any(x => !(x is bool)))
                return DependencyProperty.UnsetValue;

            if (this.Operator == BoolOperator.AND)
            {
                return values.All(x => (bool)(x)) ? this.TrueVisibility.Value : this.FalseVisibility.Value;
            }
            // Any Operator other than AND is treated as OR; e.g. true and false give
            // FalseVisibility under AND but TrueVisibility under OR.
            return values.Any(x => (bool)(x)) ? this.TrueVisibility.Value : this.FalseVisibility.Value;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }

    }//eof

}//eons

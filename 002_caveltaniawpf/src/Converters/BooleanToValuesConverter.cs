/*
 * Maps bound Booleans to one of two arbitrary objects, ValueForTrue or ValueForFalse, set as
 * properties, typically in XAML. The single-value Convert picks by one bool; the multi-value
 * Convert first reduces several values with the operator in Operator, which must be set before a
 * multi binding is evaluated or it throws. Null, missing or non-bool single input gives
 * DependencyProperty.UnsetValue rather than either configured value. Both ConvertBack methods
 * throw, so the bindings are one-way.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Data;

namespace ca.veltania.wpf.Converters
{
    public class BooleanToValuesConverter : System.Windows.Data.IMultiValueConverter, System.Windows.Data.IValueConverter
    {
        #region enums

        public enum BoolOperator
        {
            AND,
            OR
        }

        #endregion

        /// <summary>
        /// Returned as-is with no conversion to targetType, so the object set here must already
        /// suit the bound property.
        /// </summary>
        private object _valueForTrue;
        private object _valueForFalse;
        private BoolOperator? _operator = null;

        public BooleanToValuesConverter()
        {
        }

        public object ValueForTrue
        {
            get
            {
                return _valueForTrue;
            }
            set
            {
                _valueForTrue = value;
            }
        }

        public object ValueForFalse
        {
            get
            {
                return _valueForFalse;
            }
            set
            {
                _valueForFalse = value;
            }
        }

        public BoolOperator? Operator
        {
            get
            {
                return _operator;
            }
            set
            {
                _operator = value;
            }
        }

        public object Convert(Object value, Type targetType, Object parameter, System.Globalization.CultureInfo culture)
        {
            // The null test is also covered by the type test, since null is never a bool.
            if (value == null || !(value is bool))
                return DependencyProperty.UnsetValue;

            if (!((bool)value))
                return ValueForFalse;
            else
                return ValueForTrue;
        }

        public object ConvertBack(Object value, Type targetType, Object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }

        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (!Operator.HasValue)
                throw new InvalidOperationException("You should set the Operator property of this converter");

            // An empty array gives UnsetValue here rather than the ValueForTrue that All over no
            // items would give.
            if (values == null || values.Length == 0 || values.Any(v => v == null))
                return DependencyProperty.UnsetValue;

            if (Operator == BoolOperator.AND)
            {
                // If all are true, return the correct value
                if (!values.All(v => v is bool && (bool)v))
                    return ValueForFalse;
                return ValueForTrue;
            }
            else
            {
                // All must be false to return the correct value
                if (!values.Any(v => v is bool && (bool)v))
                    return ValueForFalse;
                return ValueForTrue;
            }
        }

        public object[] ConvertBack(Object value, Type[] targetTypes, Object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}

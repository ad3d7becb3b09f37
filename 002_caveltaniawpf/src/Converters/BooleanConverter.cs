/*
 * Turns bound Boolean values into a Boolean result for WPF bindings: the single-value Convert
 * negates one value, and the multi-value Convert combines several with AND or OR. Operator selects
 * the single-value operation and OperatorMulti the multi-value one, and each Convert throws when
 * its own property is unset. Input the single form cannot read as a bool, or a null in the multi
 * form, gives DependencyProperty.UnsetValue rather than a Boolean. Neither direction converts
 * back.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Data;

namespace ca.veltania.wpf.Converters
{
    public class BooleanConverter : IMultiValueConverter, IValueConverter
    {
        public enum BoolOperator
        {
            NOT
        }

        public enum MultiBoolOperator
        {
            AND,
            OR
        }

        /// <summary>
        /// Null until set from XAML; Convert checks it on each call rather than at construction.
        /// </summary>
        private BoolOperator? _operator = null;
        private MultiBoolOperator? _OperatorMulti = null;

        public BooleanConverter()
        {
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

        public MultiBoolOperator? OperatorMulti
        {
            get
            {
                return _OperatorMulti;
            }
            set
            {
                _OperatorMulti = value;
            }
        }

        public Object Convert(Object value, Type targetType, Object parameter, System.Globalization.CultureInfo culture)
        {
            // NOT is the only BoolOperator member, so this check mainly catches an Operator that
            // was never set.
            if (!Operator.HasValue || Operator.Value != BoolOperator.NOT)
                throw new Exception("You should specify an operator for the convert bool converter");

            if (!(value is Boolean))
                return DependencyProperty.UnsetValue;

            return !(Boolean)value;
        }

        public Object ConvertBack(Object value, Type targetType, Object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }

        public Object Convert(Object[] values, Type targetType, Object parameter, System.Globalization.CultureInfo culture)
        {
            if (!OperatorMulti.HasValue ||
                (OperatorMulti != MultiBoolOperator.AND && OperatorMulti != MultiBoolOperator.OR))
                throw new Exception("You should specify an operator for the multi value converter");

            // Don't allow null values.  But values could default to null 
            if (values.Any(v => v == null))  return DependencyProperty.UnsetValue;

            // Nulls were filtered out above, but a non-null value that is not a bool makes this
            // cast throw InvalidCastException.
            bool[] bools = values.Select(v => (bool)v).ToArray();

            // For example {true, false} gives false under AND and true under OR; an empty array
            // gives true under AND and false under OR.
            if (OperatorMulti == MultiBoolOperator.AND)
                return bools.All(v => v);

            return bools.Any(v => v);
        }

        public Object[] ConvertBack(Object value, Type[] targetTypes, Object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}

/*
 * Negates one boolean with NOT, or combines several booleans with AND or OR, returning a boxed
 * bool. Operator drives only the single-value Convert and OperatorMulti only the multi-value one,
 * and each Convert throws if its own property is unset. Input that is not a bool yields
 * DependencyProperty.UnsetValue.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Data;

namespace io.veltania.wpf.Converters
{
    public class BooleanConverter : IValueConverter, IMultiValueConverter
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

        public BoolOperator? Operator { get; set; }
        public MultiBoolOperator? OperatorMulti { get; set; }

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // NOT is the only member of BoolOperator, so this check throws only when Operator is
            // unset.
            if (!Operator.HasValue || Operator.Value != BoolOperator.NOT)
                throw new Exception("Must specify Operator. Possible values: NOT");
            if (value is bool)
            {
                bool val = (bool)value;
                return !val;
            }

            // A null or non-bool value gives UnsetValue rather than false.
            return DependencyProperty.UnsetValue;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }

        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (!OperatorMulti.HasValue || (OperatorMulti.Value != MultiBoolOperator.AND && OperatorMulti.Value != MultiBoolOperator.OR))
                throw new Exception("Must specify OperatorMulti. Possible values: AND, OR");
            // A boxed nullable bool arrives either as a plain bool or as null, so in effect every
            // element must be a bool; one null gives UnsetValue. For an empty array, AND returns
            // true and OR returns false.
            if (values.Any(v => !(v is bool || (v is bool? && ((bool?)v).HasValue))))
                return DependencyProperty.UnsetValue;
            // After the check above, every element unboxes as bool, so the cast cannot fail here.
            var vals = values.Select(v => v is bool ? (bool)v : ((bool?)v).Value).ToArray();
            if (OperatorMulti == MultiBoolOperator.AND)
            {
                return vals.All(v => v);
            }
            else
            {
                return vals.Any(v => v);
            }
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }

}

/*
 * Computes one arithmetic operation over the values of a WPF binding and returns the result as a
 * number or a string. It is configured through its properties: DataType picks int, long or double,
 * Operator picks the operation, and ConvertToString plus Format control the output. The
 * multi-value Convert does all the work by branching first on Operator, then on DataType. The
 * single-value Convert wraps its input in a one-element array and calls the multi-value one. Any
 * case that matches no branch yields DependencyProperty.UnsetValue, and both ConvertBack methods
 * throw, so bindings can only be one-way.
 */
using System;
using System.Linq;
using System.Windows.Data;
using System.Windows;
using System.Globalization;

namespace io.veltania.wpf.Converters
{
    /// <summary>
    /// Converter for arithmetic operations (+,-,*,/ on numbers)
    /// </summary>
    public class ArithmeticConverter : IMultiValueConverter, IValueConverter
    {
        /// <summary>
        /// Sets the CLR type that every input is converted to with System.Convert, and the type of
        /// the boxed result: INTEGER gives int, LONG gives long and FLOAT gives double.
        /// </summary>
        public enum ArithmeticDataType
        {
            INTEGER,
            LONG,
            FLOAT
        }
        /// <summary>
        /// ADDITION uses every value. SUBSTRATION and MULTIPLICATION read only the first two
        /// values. DIVISION needs exactly two values and INVERSE_SIGN exactly one.
        /// </summary>
        public enum ArithmeticOperator
        {
            ADDITION,
            SUBSTRATION,
            MULTIPLICATION,
            DIVISION,
            INVERSE_SIGN
        }
        /// <summary>
        /// Both are nullable so Convert can tell when they are unset; it throws until both are
        /// given.
        /// </summary>
        public ArithmeticDataType? DataType { get; set; }
        public ArithmeticOperator? Operator { get; set; }
        /// <summary>
        /// When true, the result is returned as a string, formatted with Format if Format is
        /// non-null. When false, the boxed number is returned and Format is ignored.
        /// </summary>
        public bool ConvertToString { get; set; }
        public String Format { get; set; }

        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // The configuration check runs before the input check, so a converter missing DataType
            // or Operator throws even when the binding supplies no values.
            if (!DataType.HasValue || !Operator.HasValue)
                throw new Exception("DataType and Operator must be specified.");
            if (values == null || values.Length == 0)
                return DependencyProperty.UnsetValue;
            if (Operator.Value == ArithmeticOperator.ADDITION)
            {
                if (DataType.Value == ArithmeticDataType.INTEGER)
                {
                    // Each value goes through Convert.ToInt32, which rounds a double to the
                    // nearest even number (2.5 becomes 2, 3.5 becomes 4). Enumerable.Sum over ints
                    // is checked and throws OverflowException when the total leaves the int range.
                    // For example, "2", 3.0 and 4 sum to 9.
                    int r = values.Select(v => System.Convert.ToInt32(v)).Sum();
                    if (ConvertToString)
                    {
                        if (Format != null)
                            return r.ToString(Format);

                        return r.ToString();
                    }
                    else
                        return r;
                }
                else if (DataType.Value == ArithmeticDataType.LONG)
                {
                    long r = values.Select(v => System.Convert.ToInt64(v)).Sum();
                    if (ConvertToString)
                    {
                        if (Format != null)
                            return r.ToString(Format);

                        return r.ToString();
                    }
                    else
                        return r;
                }
                else if (DataType.Value == ArithmeticDataType.FLOAT)
                {
                    // A double sum keeps fractions: 1.5 and 2 give 3.5.
                    double r = values.Select(v => System.Convert.ToDouble(v)).Sum();
                    if (ConvertToString)
                    {
                        if (Format != null)
                            return r.ToString(Format);

                        return r.ToString();
                    }
                    else
                        return r;
                }
            }
            else if (Operator.Value == ArithmeticOperator.SUBSTRATION)
            {
                if (DataType.Value == ArithmeticDataType.INTEGER)
                {
                    // At least two values are required, and anything after the second is ignored.
                    // For example, 10, 4 and 99 give 6. With a single value, reading values[1]
                    // throws IndexOutOfRangeException.
                    int start = System.Convert.ToInt32(values[0]);
                    int toSubtract = System.Convert.ToInt32(values[1]);
                    int r = start - toSubtract;
                    if (ConvertToString)
                    {
                        if (Format != null)
                            return r.ToString(Format);

                        return r.ToString();
                    }
                    else
                        return r;
                }
                else if (DataType.Value == ArithmeticDataType.LONG)
                {
                    long start = System.Convert.ToInt64(values[0]);
                    long toSubtract = System.Convert.ToInt64(values[1]);
                    long r = start - toSubtract;
                    if (ConvertToString)
                    {
                        if (Format != null)
                            return r.ToString(Format);

                        return r.ToString();
                    }
                    else
                        return r;
                }
                else if (DataType.Value == ArithmeticDataType.FLOAT)
                {
                    double start = System.Convert.ToDouble(values[0]);
                    double toSubtract = System.Convert.ToDouble(values[1]);
                    double r = start - toSubtract;
                    if (ConvertToString)
                    {
                        if (Format != null)
                            return r.ToString(Format);

                        return r.ToString();
                    }
                    else
                        return r;
                }
            }
            else if (Operator.Value == ArithmeticOperator.MULTIPLICATION)
            {
                if (DataType.Value == ArithmeticDataType.INTEGER)
                {
                    // The same two-value rule as subtraction applies: 3 and 4 give 12, and a third
                    // value is not multiplied in.
                    int multiplicand = System.Convert.ToInt32(values[0]);
                    int multiplier = System.Convert.ToInt32(values[1]);
                    int r = multiplicand * multiplier;
                    if (ConvertToString)
                    {
                        if (Format != null)
                            return r.ToString(Format);

                        return r.ToString();
                    }
                    else
                        return r;
                }
                else if (DataType.Value == ArithmeticDataType.LONG)
                {
                    long multiplicand = System.Convert.ToInt64(values[0]);
                    long multiplier = System.Convert.ToInt64(values[1]);
                    long r = multiplicand * multiplier;
                    if (ConvertToString)
                    {
                        if (Format != null)
                            return r.ToString(Format);

                        return r.ToString();
                    }
                    else
                        return r;
                }
                else if (DataType.Value == ArithmeticDataType.FLOAT)
                {
                    double multiplicand = System.Convert.ToDouble(values[0]);
                    double multiplier = System.Convert.ToDouble(values[1]);
                    double r = multiplicand * multiplier;
                    if (ConvertToString)
                    {
                        if (Format != null)
                            return r.ToString(Format);

                        return r.ToString();
                    }
                    else
                        return r;
                }
            }
            else if (Operator.Value == ArithmeticOperator.DIVISION)
            {
                // With any count other than two, no branch runs and the method falls through to
                // UnsetValue.
                if (values.Length == 2)
                {
                    if (DataType.Value == ArithmeticDataType.INTEGER)
                    {
                        int dividend = System.Convert.ToInt32(values[0]);
                        int divisor = System.Convert.ToInt32(values[1]);
                        // Integer division truncates toward zero: 7 / 2 gives 3 and -7 / 2 gives
                        // -3. A divisor of 0 throws DivideByZeroException, for both int and long.
                        int r = dividend / divisor;
                        if (ConvertToString)
                        {
                            if (Format != null)
                                return r.ToString(Format);

                            return r.ToString();
                        }
                        else
                            return r;
                    }
                    else if (DataType.Value == ArithmeticDataType.LONG)
                    {
                        long dividend = System.Convert.ToInt64(values[0]);
                        long divisor = System.Convert.ToInt64(values[1]);
                        long r = dividend / divisor;
                        if (ConvertToString)
                        {
                            if (Format != null)
                                return r.ToString(Format);

                            return r.ToString();
                        }
                        else
                            return r;
                    }
                    else if (DataType.Value == ArithmeticDataType.FLOAT)
                    {
                        double dividend = System.Convert.ToDouble(values[0]);
                        double divisor = System.Convert.ToDouble(values[1]);
                        // Double division does not throw on a zero divisor: 1 / 0 gives Infinity
                        // and 0 / 0 gives NaN.
                        double r = dividend / divisor;
                        if (ConvertToString)
                        {
                            if (Format != null)
                                return r.ToString(Format);

                            return r.ToString();
                        }
                        else
                            return r;
                    }
                }
            }
            else if (Operator.Value == ArithmeticOperator.INVERSE_SIGN)
            {
                // Negation applies only to a single bound value; two or more values return
                // UnsetValue.
                if (values.Length == 1)
                {
                    if (DataType.Value == ArithmeticDataType.INTEGER)
                    {
                        // For example, 5 gives -5 and -3.7 with INTEGER is first rounded to -4,
                        // then gives 4.
                        int r = -System.Convert.ToInt32(values[0]);
                        if (ConvertToString)
                        {
                            if (Format != null)
                                return r.ToString(Format);

                            return r.ToString();
                        }
                        else
                            return r;
                    }
                    else if (DataType.Value == ArithmeticDataType.LONG)
                    {
                        long r = -System.Convert.ToInt64(values[0]);
                        if (ConvertToString)
                        {
                            if (Format != null)
                                return r.ToString(Format);

                            return r.ToString();
                        }
                        else
                            return r;
                    }
                    else if (DataType.Value == ArithmeticDataType.FLOAT)
                    {
                        double r = -System.Convert.ToDouble(values[0]);
                        if (ConvertToString)
                        {
                            if (Format != null)
                                return r.ToString(Format);

                            return r.ToString();
                        }
                        else
                            return r;
                    }
                }
            }
            // Reached when DIVISION or INVERSE_SIGN gets the wrong number of values. UnsetValue
            // makes the binding fall back to its FallbackValue or the property's default.
            return DependencyProperty.UnsetValue;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }


        /// <summary>
        /// Because the input is wrapped as a one-element array, ADDITION returns the value itself
        /// converted to DataType and INVERSE_SIGN negates it. DIVISION returns UnsetValue, while
        /// SUBSTRATION and MULTIPLICATION throw because they read values[1].
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return Convert(new object[] { value }, targetType, parameter, culture);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}

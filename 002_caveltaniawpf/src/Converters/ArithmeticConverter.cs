/*
 * Computes arithmetic on values from a binding and returns the result as a number, or as a
 * formatted string when ConvertToString is set. DataType picks int, long or double arithmetic, and
 * Operator picks the operation; both must be set before any conversion. The single-value Convert
 * wraps its value in a one-element array and goes through the multi-value path, so only addition
 * and sign inversion produce a result there. Conversion back is not supported, so the converter
 * suits one-way bindings only.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Windows.Data;
using System.Windows;

namespace ca.veltania.wpf.Converters {
    public class ArithmeticConverter : IMultiValueConverter, IValueConverter {
        /// <summary>
        /// Selects the arithmetic type: int, long or double.
        /// </summary>
        public enum ArithmeticDataType {INTEGER, LONG, FLOAT}
        /// <summary>
        /// SUBSTRATION makes Convert compute the first value minus the second; INVERSE_SIGN negates
        /// a single value.
        /// </summary>
        public enum ArithmeticOperator {ADDITION,  SUBSTRATION, MULTIPLICATION, DIVISION, INVERSE_SIGN}

        /// <summary>
        /// Nullable so an unset DataType or Operator can be detected; Convert throws instead of
        /// falling back to a default.
        /// </summary>
        private ArithmeticDataType? _dataType;
        private ArithmeticOperator? _operator;
        private bool _convertToString;
        /// <summary>
        /// Standard .NET numeric format string, used only when ConvertToString is true; null gives
        /// the plain ToString output.
        /// </summary>
        private string _format;

        public ArithmeticConverter() {
        }
        public ArithmeticDataType? DataType {
            get { return this._dataType; }
            set { this._dataType = value; }
        }

        public ArithmeticOperator? Operator {
            get { return this._operator; }
            set { this._operator = value; }
        }

        public bool ConvertToString {
            get { return this._convertToString; }
            set { this._convertToString = value; }
        }
        public string Format {
            get { return this._format; }
            set { this._format = value; }
        }
        
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture) {
            // Checked before the values, so a missing DataType or Operator throws even for empty
            // input.
            if (DataType == null || Operator == null)
                throw new Exception("You must specify data type and operator.");

            // No values yields UnsetValue, which makes the binding use its fallback value.
            if (values == null || values.Length == 0)
                return DependencyProperty.UnsetValue;

            if (this.Operator == ArithmeticOperator.ADDITION) {
                if(this.DataType == ArithmeticDataType.INTEGER) {
                    // Addition sums every value, not just two, and unboxes each one directly, so
                    // each must already be boxed as the chosen type. E.g. with INTEGER, ints 2, 3
                    // and 4 give 9, but a boxed long throws InvalidCastException. Enumerable.Sum
                    // over int or long is checked and throws OverflowException past the type's
                    // range.
                    int sum = values.Select(x => (int)x).Sum();
                    if (this.ConvertToString) {
                        // E.g. a sum of 1234 with Format "N0" gives "1,234" under an en-US current
                        // culture; with Format null it gives "1234".
                        return this.Format != null ? sum.ToString(this.Format) : sum.ToString();
                    }
                    return sum;
                }
                if (this.DataType == ArithmeticDataType.LONG) {
                    long sum = values.Select(x => (long)x).Sum();
                    if (this.ConvertToString) {
                        return this.Format != null ? sum.ToString(this.Format) : sum.ToString();
                    }
                    return sum;
                }
                if (this.DataType == ArithmeticDataType.FLOAT) {
                    double sum = values.Select(x => (double)x).Sum();
                    if (this.ConvertToString) {
                        return this.Format != null ? sum.ToString(this.Format) : sum.ToString();
                    }
                    return sum;
                }
            }
            else if (this.Operator == ArithmeticOperator.SUBSTRATION) {
                if (this.DataType == ArithmeticDataType.INTEGER) {
                    // Subtraction and multiplication go through System.Convert, so any
                    // IConvertible value, such as a numeric string or a boxed long, is accepted.
                    // Only the first two values are used; e.g. 10 and 4 give 6 here.
                    int value1 = System.Convert.ToInt32(values[0]);
                    int value2 = System.Convert.ToInt32(values[1]);
                    int result = value1 - value2;
                    if (this.ConvertToString) {
                        return this.Format != null ? result.ToString(this.Format) : result.ToString();
                    }
                    return result;
                }
                if (this.DataType == ArithmeticDataType.LONG) {
                    long value1 = System.Convert.ToInt64(values[0]);
                    long value2 = System.Convert.ToInt64(values[1]);
                    long result = value1 - value2;
                    if (this.ConvertToString) {
                        return this.Format != null ? result.ToString(this.Format) : result.ToString();
                    }
                    return result;
                }
                if (this.DataType == ArithmeticDataType.FLOAT) {
                    double value1 = System.Convert.ToDouble(values[0]);
                    double value2 = System.Convert.ToDouble(values[1]);
                    double result = value1 - value2;
                    if (this.ConvertToString) {
                        return this.Format != null ? result.ToString(this.Format) : result.ToString();
                    }
                    return result;
                }
            }
            else if (this.Operator == ArithmeticOperator.MULTIPLICATION) {
                if (this.DataType == ArithmeticDataType.INTEGER) {
                    int value1 = System.Convert.ToInt32(values[0]);
                    int value2 = System.Convert.ToInt32(values[1]);
                    int result = value1 * value2;
                    if (this.ConvertToString) {
                        return this.Format != null ? result.ToString(this.Format) : result.ToString();
                    }
                    return result;
                }
                if (this.DataType == ArithmeticDataType.LONG) {
                    long value1 = System.Convert.ToInt64(values[0]);
                    long value2 = System.Convert.ToInt64(values[1]);
                    long result = value1 * value2;
                    if (this.ConvertToString) {
                        return this.Format != null ? result.ToString(this.Format) : result.ToString();
                    }
                    return result;
                }
                if (this.DataType == ArithmeticDataType.FLOAT) {
                    double value1 = System.Convert.ToDouble(values[0]);
                    double value2 = System.Convert.ToDouble(values[1]);
                    double result = value1 * value2;
                    if (this.ConvertToString) {
                        return this.Format != null ? result.ToString(this.Format) : result.ToString();
                    }
                    return result;
                }
            }
            else if (this.Operator == ArithmeticOperator.DIVISION) {
                // Division needs exactly two values; any other count falls through to UnsetValue.
                if (values.Length == 2) {
                    if (this.DataType == ArithmeticDataType.INTEGER) {
                        int value1 = System.Convert.ToInt32(values[0]);
                        int value2 = System.Convert.ToInt32(values[1]);
                        // Integer and long division truncate toward zero, e.g. 7 / 2 gives 3, and
                        // a zero divisor throws DivideByZeroException.
                        int result = value1 / value2;
                        if (this.ConvertToString) {
                            return this.Format != null ? result.ToString(this.Format) : result.ToString();
                        }
                        return result;
                    }
                    if (this.DataType == ArithmeticDataType.LONG) {
                        long value1 = System.Convert.ToInt64(values[0]);
                        long value2 = System.Convert.ToInt64(values[1]);
                        long result = value1 / value2;
                        if (this.ConvertToString) {
                            return this.Format != null ? result.ToString(this.Format) : result.ToString();
                        }
                        return result;
                    }
                    if (this.DataType == ArithmeticDataType.FLOAT) {
                        double value1 = System.Convert.ToDouble(values[0]);
                        double value2 = System.Convert.ToDouble(values[1]);
                        // Double division follows IEEE rules, so 1 / 0 gives positive infinity
                        // instead of throwing.
                        double result = value1 / value2;
                        if (this.ConvertToString) {
                            return this.Format != null ? result.ToString(this.Format) : result.ToString();
                        }
                        return result;
                    }
                }
            }
            else if (this.Operator == ArithmeticOperator.INVERSE_SIGN && values.Length == 1) {
                if (this.DataType == ArithmeticDataType.INTEGER) {
                    int result = -System.Convert.ToInt32(values[0]);
                    if (this.ConvertToString) {
                        return this.Format != null ? result.ToString(this.Format) : result.ToString();
                    }
                    return result;
                }
                 if (this.DataType == ArithmeticDataType.LONG) {
                    long result = -System.Convert.ToInt64(values[0]);
                    if (this.ConvertToString) {
                        return this.Format != null ? result.ToString(this.Format) : result.ToString();
                    }
                    return result;
                }
                 if (this.DataType == ArithmeticDataType.FLOAT) {
                    double result = -System.Convert.ToDouble(values[0]);
                    if (this.ConvertToString) {
                        return this.Format != null ? result.ToString(this.Format) : result.ToString();
                    }
                    return result;
                }
            }
            // Reached when division or sign inversion gets the wrong number of values, so the
            // binding falls back just as it does for empty input.
            return DependencyProperty.UnsetValue;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture) {
            throw new NotSupportedException();
        }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture) {
            // Lets the same instance serve a single-value binding; e.g. with INVERSE_SIGN and
            // LONG, 5 becomes -5.
            return this.Convert(new object[] { value }, targetType, parameter, culture);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) {
            throw new NotSupportedException();
        }
    }
}

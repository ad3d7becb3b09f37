/*
 * Turns blank text into a Visibility, with the ConverterParameter picking the pair of results. The
 * parameter names one of four modes, such as "CollapsedIsVisibleOtherwise", where the first state
 * applies to blank text and the second to anything else; any other string parameter throws. The
 * single form tests one value; the multi form counts the set as blank only when every value is.
 * Both forms require the target type to be exactly Visibility, and neither converts back.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Data;

namespace ca.veltania.wpf.Converters
{
    public class StringIsNullOrWhitespaceToVisibility : IMultiValueConverter, IValueConverter
    {
        public StringIsNullOrWhitespaceToVisibility()
        {
        }

        public Object Convert(Object value, Type targetType, Object parameter, System.Globalization.CultureInfo culture)
        {
            // The exact-type test means a binding whose target property is typed object rather
            // than Visibility throws here.
            if (targetType != typeof(Visibility))
                throw new Exception(String.Format("The {0} does not support the target type {1}", GetType().FullName, typeof(Visibility).FullName));

            // Null counts as blank text; any other non-string throws.
            if (value != null && !(value is String))
                throw new Exception(String.Format("The {0} does not support the value type {1}", GetType().FullName, parameter));

            // as String leaves null for null input, and String.IsNullOrWhiteSpace treats null as
            // blank.
            String s = value as String;

            // With "CollapsedIsVisibleOtherwise", "  " gives Collapsed and "a" gives Visible. A
            // non-string parameter makes this cast throw InvalidCastException before any mode
            // matches; a null parameter falls through to the final throw.
            if (((String)parameter) == "CollapsedIsVisibleOtherwise")
                return String.IsNullOrWhiteSpace(s) ? Visibility.Collapsed : Visibility.Visible;

            if (((String)parameter) == "HiddenIsVisibleOtherwise")
                return String.IsNullOrWhiteSpace(s) ? Visibility.Hidden : Visibility.Visible;

            if (((String)parameter) == "VisibleIsCollapsedOtherwise")
                return String.IsNullOrWhiteSpace(s) ? Visibility.Visible : Visibility.Collapsed;

            if (((String)parameter) == "VisibleIsHiddenOtherwise")
                return String.IsNullOrWhiteSpace(s) ? Visibility.Visible : Visibility.Hidden;

            throw new Exception(String.Format("The {0} does not support the conversion parameter {1}", GetType().FullName, parameter as String));
        }

        public object ConvertBack(Object value, Type targetType, Object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }


        /// <summary>
        /// The multi form treats the values as blank only if every one is null or a string that is
        /// whitespace. Any other non-string, including UnsetValue, makes them count as not blank.
        /// With no values, they count as blank.
        /// </summary>
        public Object Convert(object[] values, Type targetType, Object parameter, System.Globalization.CultureInfo culture)
        {
            if (targetType != typeof(Visibility))
                throw new Exception(String.Format("The {0} does not support the target type {1}", GetType().FullName, typeof(Visibility).FullName));

            // Mode names are matched by exact, case-sensitive comparison, so
            // "collapsedIsVisibleOtherwise" reaches the final throw.
            if (((String)parameter) == "CollapsedIsVisibleOtherwise")
                return (values.All(v => (v == null || v is String) && String.IsNullOrWhiteSpace(v as String)) ? Visibility.Collapsed : Visibility.Visible);

            if (((String)parameter) == "HiddenIsVisibleOtherwise")
                return (values.All(v => (v == null || v is String) && String.IsNullOrWhiteSpace(v as String)) ? Visibility.Hidden : Visibility.Visible);

            if (((String)parameter) == "VisibleIsCollapsedOtherwise")
                return (values.All(v => (v == null || v is String) && String.IsNullOrWhiteSpace(v as String)) ? Visibility.Visible : Visibility.Collapsed);

            if (((String)parameter) == "VisibleIsHiddenOtherwise")
                return (values.All(v => (v == null || v is String) && String.IsNullOrWhiteSpace(v as String)) ? Visibility.Visible : Visibility.Hidden);

            throw new Exception(String.Format("The {0} does not support the conversion parameter {1}", GetType().FullName, parameter as String));
        }

        public object[] ConvertBack(Object value, Type[] targetTypes, Object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}

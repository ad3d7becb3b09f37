using System;
using System.Windows;
using System.Windows.Data;

namespace ca.veltania.wpf.Converters
{
    /// <summary>
    /// Maps null or non-null to one of two visibilities.
    /// </summary>
    public class IsNullToVisibilityConverter : System.Windows.Data.IValueConverter
    {
        private Visibility _visibilityForNull;
        private Visibility _visibilityForNotNull;

        /// <summary>
        /// Both visibilities default to Visible, the enum's zero value, so leaving one unset means
        /// that case stays visible.
        /// </summary>
        public IsNullToVisibilityConverter()
        {
        }

        /// <summary>
        /// Visibility for the UI when a binding value is null
        /// </summary>
        public Visibility VisibilityForNull
        {
            get { return _visibilityForNull; }
            set { _visibilityForNull = value; }
        }

        /// <summary>
        /// Visibility for the UI when a binding value is not null
        /// </summary>
        public Visibility VisibilityForNotNull
        {
            get { return _visibilityForNotNull; }
            set { _visibilityForNotNull = value; }
        }

        public object Convert(Object value, Type targetType, Object parameter, System.Globalization.CultureInfo culture)
        {
            return value == null ? VisibilityForNull : VisibilityForNotNull;
        }

        public object ConvertBack(Object value, Type targetType, Object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}

/*
 * Maps a nullable bool to one of three Visibility values, so null can get its own visibility
 * separate from false. All three properties must be set before any conversion succeeds.
 */
using System;
using System.Windows;
using System.Windows.Data;

namespace Scoreboard.App
{
    public sealed class TriStateVisibilityConverter : IValueConverter
    {
        private Visibility? trueVisibility;

        private Visibility? falseVisibility;

        private Visibility? nullVisibility;

        public TriStateVisibilityConverter()
        {
        }

        public Visibility? TrueVisibility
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

        public Visibility? FalseVisibility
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

        public Visibility? NullVisibility
        {
            get
            {
                return nullVisibility;
            }
            set
            {
                nullVisibility = value;
            }
        }

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // The check runs on every call rather than in the setters. A converter missing any of
            // the three settings therefore throws on its first conversion, not when it is
            // configured.
            if (!TrueVisibility.HasValue || !FalseVisibility.HasValue || !NullVisibility.HasValue)
            {
                throw new Exception(ResourceStrings.ach(544099000));
            }
            // Any bool matches here. A null value fails this type test and is handled by the null
            // check below.
            if (value is bool?)
            {
                bool? flag = value as bool?;
                if (flag.HasValue)
                {
                    if (flag.Value)
                    {
                        return TrueVisibility.Value;
                    }
                    return FalseVisibility.Value;
                }
                return NullVisibility.Value;
            }
            if (value == null)
            {
                return NullVisibility.Value;
            }
            // Values of any other type yield UnsetValue, so the binding uses its fallback or
            // default value.
            return DependencyProperty.UnsetValue;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Mapping back is not supported, so a two-way binding through this converter throws
            // here.
            throw new NotSupportedException();
        }
    }
}

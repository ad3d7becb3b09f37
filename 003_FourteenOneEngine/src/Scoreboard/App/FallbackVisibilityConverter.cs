/*
 * Multi-binding converter that shows an element when it is forced on, or when a positive count is
 * within a limit; in every other case it returns the configurable FallbackVisibility.
 */
using System;
using System.Windows;
using System.Windows.Data;

namespace Scoreboard.App
{
	public sealed class FallbackVisibilityConverter : IMultiValueConverter
	{
		public FallbackVisibilityConverter()
		{

		}

		public Visibility FallbackVisibility { get; set; }

		public object Convert( object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture )
		{

			// All four values must have these exact types (bool, bool, int, long) in this order.
			// Any mismatch, such as a binding that has not resolved yet, falls through to the
			// fallback.
			if ( values.Length == 4 && values[0] is Boolean && values[1] is Boolean && values[2] is Int32 && values[3] is Int64 )
			{

				Boolean alwaysShow = (Boolean)values[0];
				Boolean showWithinLimit = (Boolean)values[1];
				Int32 count = (Int32)values[2];
				Int64 limit = (Int64)values[3];

				// Example: alwaysShow false, showWithinLimit true, count 3 and limit 5 give
				// Visible, while count 0 or count 6 gives the fallback.
				if ( alwaysShow || ( showWithinLimit && count <= limit && count > 0 ))
					return Visibility.Visible;

			}

			return FallbackVisibility;
		}

		public object[] ConvertBack( object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture )
		{

			throw new NotSupportedException();
		}
	}
}

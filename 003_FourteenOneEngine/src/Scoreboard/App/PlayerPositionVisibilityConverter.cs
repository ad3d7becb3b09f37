/*
 * Shows a per-player element only for the position that equals the active position. The element
 * must also be forced on, or the elapsed time must have reached the limit, and it must not be
 * suppressed. Every other case, including wrong value types, yields FalseVisibility.
 */
using System;
using System.Windows.Data;
using System.Windows;
using FourteenOneEngine;

namespace Scoreboard.App
{
	public sealed class PlayerPositionVisibilityConverter : IMultiValueConverter
	{
		public PlayerPositionVisibilityConverter()
		{

		}

		public Visibility FalseVisibility { get; set; }

		public object Convert( object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture )
		{

			// A null active position fails the "is PlayerPositionTag?" test, because "is" is false
			// for null, so a null there already leads to FalseVisibility.
			if ( values.Length == 7 && values[0] is Boolean && values[1] is Boolean && values[2] is TimeSpan && values[3] is Int64 && values[4] is PlayerPositionTag && values[5] is PlayerPositionTag? && values[6] is Boolean )
			{

				Boolean alwaysShow = (Boolean)values[0];
				Boolean showAfterLimit = (Boolean)values[1];
				TimeSpan elapsed = (TimeSpan)values[2];
				Int64 limitSeconds = (Int64)values[3];

				PlayerPositionTag position = (PlayerPositionTag)values[4];
				PlayerPositionTag? activePosition = (PlayerPositionTag? )values[5];

				Boolean suppressed = (Boolean)values[6];
				
				// Example: limit 60, elapsed 1:00, showAfterLimit true, matching positions and not
				// suppressed give Visible. Elapsed 0:59 gives FalseVisibility unless alwaysShow is
				// set.
				if ( activePosition != null && position == activePosition && ( alwaysShow || ( showAfterLimit && elapsed.TotalSeconds >= limitSeconds ) ) && !suppressed )
					return Visibility.Visible;
			}

		    return FalseVisibility;
			
		}

		public object[] ConvertBack( object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture )
		{

			throw new NotSupportedException();
		}
	}
}

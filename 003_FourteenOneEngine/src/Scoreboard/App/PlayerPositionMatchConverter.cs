/*
 * Returns whether a bound player position equals the PlayerPositionTag passed as the converter
 * parameter. It yields false for a null value and UnsetValue when the parameter is not a tag.
 */
using System;
using System.Windows;
using System.Windows.Data;
using FourteenOneEngine;

namespace Scoreboard.App
{
	public sealed class PlayerPositionMatchConverter : IValueConverter
	{
		public PlayerPositionMatchConverter()
		{

		}

		public object Convert( object value, Type targetType, object parameter, System.Globalization.CultureInfo culture )
		{

			// A boxed PlayerPositionTag? is either null or a plain boxed tag, so this branch
			// handles null and every tag value. The null check before the comparison makes a null
			// value give false.
			if( value == null || value is PlayerPositionTag? )
			{

				if ( parameter is PlayerPositionTag )
					return (PlayerPositionTag?)value != null && (PlayerPositionTag?)value == (PlayerPositionTag)parameter;
			}
			else if( value is PlayerPositionTag && parameter is PlayerPositionTag )
				return (PlayerPositionTag)value == (PlayerPositionTag)parameter;

			return DependencyProperty.UnsetValue;
		}

		public object ConvertBack( object value, Type targetType, object parameter, System.Globalization.CultureInfo culture )
		{

			throw new NotSupportedException();
		}
	}
}

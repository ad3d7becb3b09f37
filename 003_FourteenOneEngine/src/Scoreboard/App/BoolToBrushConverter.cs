/*
 * Maps a Boolean binding value to one of two brushes that are set in XAML, and supports one-way
 * binding only.
 */
using System;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media;
using System.Globalization;

namespace Scoreboard.App
{
	public sealed class BoolToBrushConverter : IValueConverter
	{
		public BoolToBrushConverter()
		{

		}

		public Brush TrueBrush { get; set; }

		public Brush FalseBrush { get; set; }

		public object Convert( object value, Type targetType, object parameter, CultureInfo culture )
		{

			// Input that is not a Boolean, including null, yields UnsetValue, so the binding falls
			// back to its fallback or default value rather than taking either brush.
			return value is Boolean
				? (Boolean)value
				? TrueBrush
				: FalseBrush
				: DependencyProperty.UnsetValue;
		}

		public object ConvertBack( object value, Type targetType, object parameter, CultureInfo culture )
		{

			throw new NotSupportedException();
		}
	}
}

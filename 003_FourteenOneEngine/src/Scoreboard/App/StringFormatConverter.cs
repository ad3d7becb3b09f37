/*
 * Inserts a non-blank string into a format pattern read from resources. Null, non-string and
 * whitespace-only values become an empty string, so nothing is shown for them.
 */
using System;
using System.Windows.Data;
using System.Globalization;

namespace Scoreboard.App
{
	public sealed class StringFormatConverter : IValueConverter
	{
		public StringFormatConverter()
		{

		}

		public object Convert( object value, Type targetType, object parameter, CultureInfo culture )
		{

			if ( value != null && value is String && !String.IsNullOrWhiteSpace((String)value ))
				return String.Format(ResourceStrings.ach(544105746), (String)value );

			return String.Empty;
		}

		public object ConvertBack( object value, Type targetType, object parameter, CultureInfo culture )
		{

			throw new NotSupportedException();
		}
	}
}

/*
 * Chains converters in list order: the input goes to the first converter and each result feeds the
 * next. All receive the same target type and parameter, and an empty group returns the input
 * unchanged.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Data;

namespace io.veltania.wpf.Converters;

public class ValueConverterGroup : List<IValueConverter>, IValueConverter
{
    public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
        return this.Aggregate(value, (current, converter) => converter.Convert(current, targetType, parameter, culture));
    }

    public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
        throw new NotImplementedException();
    }

}

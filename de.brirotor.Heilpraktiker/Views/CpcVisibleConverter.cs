/*
 * Reduces a flag and a time span to one visibility boolean: the multi-value Convert hands its
 * array to the single-value Convert, which checks shape and values.
 */
using System.Collections;
using System.Globalization;

namespace de.brirotor.Heilpraktiker.Views;

public class CpcVisibleConverter : IValueConverter, IMultiValueConverter
{
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        // Anything other than exactly two items of these types, null included, yields false.
        if (value is IList { Count: 2 } lst &&
            lst[0] is bool flag &&
            lst[1] is TimeSpan oMinTime)
        {
            // Example: true and 00:00:30 give true, but true and zero give false.
            return flag && oMinTime > TimeSpan.Zero;
        }
        return false;
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
        throw new NotImplementedException();
    }

    public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        => Convert((object)values, targetType, parameter, culture);

    public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
    {
        throw new NotImplementedException();
    }
}

using System.Globalization;

namespace de.brirotor.Heilpraktiker.Views;

/// <summary>
/// Turns true into false and back, e.g. to hide the question while the answer is shown.
/// </summary>
public class BoolNegationConverter : IValueConverter
{
    public object? Convert(object? value, Type targetType, object? parameter, CultureInfo culture)
        => value is bool b ? !b : value;

    public object? ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture)
        => value is bool b ? !b : value;
}

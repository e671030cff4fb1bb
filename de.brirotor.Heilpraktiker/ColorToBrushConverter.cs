using System.Globalization;

namespace de.brirotor.Heilpraktiker;

/// <summary>
/// Turns a bound colour into a solid brush, for shapes whose Stroke or Fill take a brush.
/// </summary>
public class ColorToBrushConverter : IValueConverter
{
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        => value is Color color ? new SolidColorBrush(color) : null;

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        => (value as SolidColorBrush)?.Color;
}

using System.ComponentModel;
using System.Globalization;

namespace de.brirotor.Heilpraktiker.Views;

/// <summary>
/// One entry of an ObjectToObjectConverter: a bound value and what it is shown as.
/// </summary>
public class MapItem
{
    public object? Source { get; set; }
    public object? Target { get; set; }
}

/// <summary>
/// Maps a bound value to the Target of the MapItem whose Source equals it; a Target written as a
/// string, such as "true", is converted to the bound property's type.
/// </summary>
public class ObjectToObjectConverter : IValueConverter
{
    public IList<MapItem> Map { get; } = new List<MapItem>();

    public object? Convert(object? value, Type targetType, object? parameter, CultureInfo culture)
    {
        var target = Map.FirstOrDefault(m => Equals(m.Source, value))?.Target;
        return target is string s && targetType != typeof(string) && targetType != typeof(object)
            ? TypeDescriptor.GetConverter(targetType).ConvertFromInvariantString(s)
            : target;
    }

    public object? ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture)
        => throw new NotSupportedException();
}

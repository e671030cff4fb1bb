using Microsoft.Maui.Graphics;

namespace de.brirotor.Heilpraktiker.Extensions
{
    /// <summary>
    /// The exam frame's rectangle for portrait and for landscape.
    /// </summary>
    public record RectConverter(Rect Portrait, Rect Landscape);
}

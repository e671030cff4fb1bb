/*
 * Turns a color into a string by dropping the first three characters of ToHex's result and putting
 * "#" in front.
 */
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;

namespace de.brirotor.Heilpraktiker.ViewModels
{
    public static class ColorExtensions
    {
        public static string ToRgbHex(this Color color)
        {
            var hex = color.ToHex();
            return "#" + hex.Substring(3);
        }
    }
}

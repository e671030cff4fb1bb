using System.Globalization;
using de.brirotor.Heilpraktiker.Collections;
using de.brirotor.Heilpraktiker.Shared.Models;

namespace de.brirotor.Heilpraktiker.Model.Formatters.OverlayString
{
    /// <summary>
    /// Gibt das gleichnamige Feld der ersten Frage als Text aus (mit Format, wenn angegeben).
    /// </summary>
    public class OverlayStringFormatter(QuestionCollection questions)
    {
        public string Format(string key, string? format = null)
        {
            var value = typeof(Question).GetProperty(key)?.GetValue(questions.FirstOrDefault());
            return value is IFormattable formattable ? formattable.ToString(format, CultureInfo.GetCultureInfo("de-DE")) : value?.ToString() ?? "";
        }
    }

    /// <summary>
    /// Beschriftungen der App nach Schlüssel; ein unbekannter Schlüssel wird selbst ausgegeben.
    /// </summary>
    public class LabelFormatter
    {
        static readonly Dictionary<string, string> labels = new() { ["APP_NAME"] = "Heilpraktiker Fragenkatalog" };

        public string Format(string key) => labels.TryGetValue(key, out var label) ? label : key;
    }

    public class InAppPurchaseFormatter
    {
    }
}

/*
 * Holds the shared date pattern: day, month and four-digit year, separated by dots.
 */
namespace de.brirotor.Heilpraktiker.Model.Format
{
    public static class Format
    {
        public const string DateFormat = "dd.MM.yyyy";
    }
}

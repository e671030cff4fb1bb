/*
 * Immutable header and value pair for one line of an evaluation display.
 */
namespace de.brirotor.Heilpraktiker.ViewModels
{
    public class AuswertungItem
    {
        public string Header { get; }
        public string Value { get; }

        public AuswertungItem(string header, string value)
        {
            Header = header;
            Value = value;
        }
    }
}

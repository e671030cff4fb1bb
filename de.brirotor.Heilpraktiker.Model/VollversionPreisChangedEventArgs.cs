/*
 * Carries the new full-version price string to the handlers of a change event.
 */
namespace de.brirotor.Heilpraktiker.Model;

public class VollversionPreisChangedEventArgs : EventArgs
{
    public VollversionPreisChangedEventArgs(string preis)
    {
        Preis = preis;
    }

    public string Preis { get; }
}

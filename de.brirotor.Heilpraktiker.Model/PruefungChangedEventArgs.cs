/*
 * Carries the exam that changed to the handlers of a change event.
 */
namespace de.brirotor.Heilpraktiker.Model;

public class PruefungChangedEventArgs : EventArgs
{
    public PruefungChangedEventArgs(Pruefung pruefung)
    {
        Pruefung = pruefung;
    }

    public Pruefung Pruefung { get; }
}

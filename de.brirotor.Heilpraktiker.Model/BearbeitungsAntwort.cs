/*
 * Wraps an answer for editing: text and correctness are read through unchanged, and each real
 * change to the chosen state is saved to the database at once.
 */
namespace de.brirotor.Heilpraktiker.Model;

internal class BearbeitungsAntwort : IAntwort
{
    private readonly IAntwort antwort;

    internal BearbeitungsAntwort(IAntwort antwort)
    {
        this.antwort = antwort;
    }

    public string Text => antwort.Text;
    public bool IsRichtig => antwort.IsRichtig;

    public bool IsGewaehlt
    {
        get => antwort.IsGewaehlt;
        set
        {
            // The save runs only when the value actually changes, so setting the same state again
            // causes no database write.
            if (antwort.IsGewaehlt != value)
            {
                antwort.IsGewaehlt = value;
                DataService.Database.SaveItem(antwort as IDBType);
            }
        }
    }
}

/*
 * Wraps an exam for editing: its questions are exposed as saving question wrappers, and every
 * change to Modus, CurrentFrageId or the run state is written straight to the database.
 */
namespace de.brirotor.Heilpraktiker.Model;

internal class BearbeitungsPruefung(IPruefung pruefung) : IPruefung
{
    public int Id => pruefung.Id;
    public string Titel => pruefung.Titel;
    /// <summary>
    /// Built once when the object is created; later changes to the wrapped exam's question list are
    /// not reflected here.
    /// </summary>
    public IReadOnlyList<IFrage> Fragen { get; } = pruefung.Fragen.Select(f => new BearbeitungsFrage(f)).ToList();

    public Modus Modus
    {
        get => pruefung.Modus;
        set
        {
            // Saves only on an actual change, so setting the current Modus again causes no write;
            // CurrentFrageId below follows the same rule.
            if (value != pruefung.Modus)
            {
                pruefung.Modus = value;
                DataService.Database.SaveItem(pruefung as IDBType);
            }
        }
    }

    public int CurrentFrageId
    {
        get => pruefung.CurrentFrageId;
        set
        {
            if (value != pruefung.CurrentFrageId)
            {
                pruefung.CurrentFrageId = value;
                DataService.Database.SaveItem(pruefung as IDBType);
            }
        }
    }

    public TimeSpan Dauer => pruefung.Dauer;
    public TimeSpan CurrentDauer => pruefung.CurrentDauer;

    /// <summary>
    /// Unlike the setters, Reset, Stop and Resume save every time, without checking whether
    /// anything changed.
    /// </summary>
    public void Reset()
    {
        pruefung.Reset();
        DataService.Database.SaveItem(pruefung as IDBType);
    }

    public void Stop()
    {
        pruefung.Stop();
        DataService.Database.SaveItem(pruefung as IDBType);
    }

    public void Resume()
    {
        pruefung.Resume();
        DataService.Database.SaveItem(pruefung as IDBType);
    }
}

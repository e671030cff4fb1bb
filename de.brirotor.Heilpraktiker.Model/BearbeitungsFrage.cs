/*
 * Wraps a question for editing: its answers are exposed as saving wrappers, and all other members
 * and Beantworten pass straight to the wrapped question.
 */
namespace de.brirotor.Heilpraktiker.Model;

internal class BearbeitungsFrage : IFrage
{
    private readonly IFrage frage;

    internal BearbeitungsFrage(IFrage frage)
    {
        this.frage = frage;
        // Wraps each answer once, here in the constructor. ToList makes this a fixed snapshot, so
        // answers added to the wrapped question later do not appear in it.
        Antworten = frage.Antworten.Select(a => new BearbeitungsAntwort(a)).ToList();
    }

    public int Id => frage.Id;
    public string FrageText => frage.FrageText;
    public string AntwortText => frage.AntwortText;
    public IReadOnlyList<IAntwort> Antworten { get; }
    public bool IsRichtigBeantwortet => frage.IsRichtigBeantwortet;
    public bool IsBeantwortet => frage.IsBeantwortet;


    public void Beantworten()
    {
        frage.Beantworten();
    }
}

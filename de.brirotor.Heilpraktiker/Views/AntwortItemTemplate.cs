namespace de.brirotor.Heilpraktiker.Views;

public partial class PruefungView
{
    /// <summary>
    /// Builds one answer row of the answer list (LoadAntwortTemplate) for the page in root.
    /// </summary>
    private sealed class AntwortItemTemplate
    {
        public PruefungView root = null!;

        public object LoadDataTemplate() => root.LoadAntwortTemplate();
    }
}

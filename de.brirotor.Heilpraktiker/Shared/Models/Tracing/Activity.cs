namespace de.brirotor.Heilpraktiker.Shared.Models.Tracing
{
    /// <summary>
    /// One traced step (such as a database command) of a named source.
    /// </summary>
    public record Activity(string Source, string Name);
}

namespace de.brirotor.Heilpraktiker.Model.Repository.Latest
{
    /// <summary>
    /// The latest message: when it was requested, its text, title, formatted date and address.
    /// </summary>
    public record LatestItem(DateTime Requested, string Value, string Title, string Date, string Url);
}

namespace de.brirotor.Heilpraktiker.Model.AccessLayer
{
    /// <summary>Messenger message: cached question counts are to be dropped.</summary>
    public interface IClearCache
    {
    }
}

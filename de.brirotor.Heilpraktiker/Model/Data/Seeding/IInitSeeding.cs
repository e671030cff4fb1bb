namespace de.brirotor.Heilpraktiker.Model.Data.Seeding
{
    /// <summary>Messenger message: the question bank was (re)seeded.</summary>
    public interface IInitSeeding
    {
    }
}

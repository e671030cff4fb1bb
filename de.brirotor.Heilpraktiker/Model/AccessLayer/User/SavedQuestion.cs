using SQLite;

namespace de.brirotor.Heilpraktiker.Model.AccessLayer.User
{
    /// <summary>
    /// A question the user answered wrong and kept, with the session it was saved in.
    /// </summary>
    [Table("SAVE_QUESTION")]
    public class SavedQuestion
    {
        [PrimaryKey, AutoIncrement]
        public int Id { get; set; }
        [Indexed]
        public string QuestionRefId { get; set; }
        public string Session { get; set; }
    }
}

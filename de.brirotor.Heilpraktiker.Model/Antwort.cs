/*
 * Holds one answer option of a question as a SQLite row, with its text, whether it is correct and
 * whether it was chosen.
 */
using SQLite;

namespace de.brirotor.Heilpraktiker.Model;

public class Antwort : IDBType, IAntwort
{
    [PrimaryKey] public int Id { get; set; }
    /// <summary>
    /// Together with FrageId, this forms the unique AnwortIdx index (FrageId first, then Nr), so
    /// each Nr can occur only once per question.
    /// </summary>
    [Indexed("AnwortIdx", 2, Unique = true)] public int Nr { get; set; }
    public string Text { get; set; }

    public bool IsRichtig { get; set; }
    [Indexed("AnwortIdx", 1, Unique = true)] public int FrageId { get; set; }
    public bool IsGewaehlt { get; set; }

    public Antwort()
    {
    }
}

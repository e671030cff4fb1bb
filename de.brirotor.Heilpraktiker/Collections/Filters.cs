namespace de.brirotor.Heilpraktiker.Collections
{
    public class SubjectFilter : List<string> { }
    public class LeitungsreferenzFilter : List<string> { }
    public class YearFilter : List<int> { }
    public class StateFilter : List<string> { }

    /// <summary>
    /// Die Leitungsreferenz, unter der die neueste Nachricht gespeichert ist.
    /// </summary>
    public class LatestMessageCategoryKeyClass
    {
        public const string Key = "LATEST_MESSAGE";

        public static implicit operator string(LatestMessageCategoryKeyClass _) => Key;
    }

    public interface IPickFilterCollection
    {
        LeitungsreferenzFilter LeitungsreferenzFilter { get; }
    }

    /// <summary>
    /// Eine Zufallsauswahl: so viele Fragen (QuestionCount) aus den gewählten Leitungsreferenzen.
    /// </summary>
    public class RandomPick : IPickFilterCollection
    {
        public LeitungsreferenzFilter LeitungsreferenzFilter { get; init; } = new();
        public int QuestionCount { get; init; }
    }
}

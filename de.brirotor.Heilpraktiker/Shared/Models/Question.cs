using SQLite;

namespace de.brirotor.Heilpraktiker.Shared.Models
{
    /// <summary>
    /// Eine Frage des Fragenkatalogs (auch die neueste Nachricht ist als Frage gespeichert).
    /// </summary>
    [Table("QUESTION")]
    public class Question
    {
        [PrimaryKey]
        public string QuestionRefId { get; set; }
        [Indexed]
        public string Leitungsreferenz { get; set; }
        /// <summary>Name des ExamType, zu dem die Frage gehört.</summary>
        public string Exam { get; set; }
        public string Subject { get; set; }
        public int Year { get; set; }
        public string State { get; set; }
        /// <summary>Fragewahl-Version: "04" oder "05".</summary>
        public string Fragewahl { get; set; } = "04";
        public string Title { get; set; }
        public string Messages { get; set; }
        public DateTime TitleTimeStamp { get; set; }
        public string URL { get; set; }
        /// <summary>Antworten, getrennt durch '|'.</summary>
        public string Answers { get; set; }
        public int RightAnswer { get; set; }
        public int Corrects { get; set; }

        public string[] AnswerTexts => Answers?.Split('|') ?? [];
        public string RightAnswerText => AnswerTexts[RightAnswer];
    }
}

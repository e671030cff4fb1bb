/*
 * Builds the starting rows of the question bank as a lazy sequence: one Question per entry of
 * fragen, then one message row. Each entry's Leitungsreferenz picks its exam type from exams and
 * becomes the prefix of its id. A counter running over the whole array numbers the ids. Connection
 * inserts the sequence only into an empty QUESTION table, so these rows appear once per database
 * file.
 */
using de.brirotor.Heilpraktiker.Collections;
using de.brirotor.Heilpraktiker.Shared.Models;

namespace de.brirotor.Heilpraktiker.Model.Data.Seeding
{
    /// <summary>
    /// Der Grundbestand des Fragenkatalogs: einige Fragen je Leitungsreferenz und eine Nachricht.
    /// </summary>
    static class Seed
    {
        /// <summary>
        /// Maps each of the nine Leitungsreferenzen used in fragen to its exam type. Questions
        /// looks keys up with the indexer, so an entry in fragen whose key is missing here throws
        /// KeyNotFoundException while seeding.
        /// </summary>
        static readonly Dictionary<string, ExamType> exams = new()
        {
            ["VITALFUNKTIONEN"] = ExamType.Fair_HP_Heilpraktiker,
            ["ORGANE"] = ExamType.Fair_HP_Heilpraktiker,
            ["ZAEHLFRAGEN"] = ExamType.Fair_HP_Heilpraktiker,
            ["RECHTSKUNDE_P1"] = ExamType.Fair_HP_Praxis,
            ["RECHTSKUNDE_P2"] = ExamType.Fair_HP_Praxis,
            ["ARZNEIMITTEL"] = ExamType.Fair_HP_AnatomieUndArzneimittel,
            ["SONSTIGENSTOFFE"] = ExamType.Fair_HP_AnatomieUndArzneimittel,
            ["INFEKTK"] = ExamType.Fair_HP_Infektionskrankheiten,
            ["UAW"] = ExamType.Fair_HP_UAW,
        };

        // Leitungsreferenz, Frage, Index der richtigen Antwort, Antworten
        static readonly (string, string, int, string)[] fragen =
        [
            ("VITALFUNKTIONEN", "Wie hoch ist die normale Ruhe-Herzfrequenz eines Erwachsenen?", 1, "30–40 Schläge/min|60–80 Schläge/min|120–140 Schläge/min|10–20 Schläge/min"),
            ("VITALFUNKTIONEN", "Wie viele Atemzüge pro Minute macht ein gesunder Erwachsener in Ruhe?", 2, "4–6|30–40|12–18|50–60"),
            ("VITALFUNKTIONEN", "Welcher Blutdruck gilt beim Erwachsenen als optimal?", 0, "unter 120/80 mmHg|150/95 mmHg|180/110 mmHg|200/120 mmHg"),
            ("ORGANE", "Welches Organ bildet die Galle?", 3, "Gallenblase|Milz|Pankreas|Leber"),
            ("ORGANE", "Wo wird Insulin gebildet?", 0, "In den B-Zellen der Langerhans-Inseln|In der Nebennierenrinde|In der Schilddrüse|In der Milz"),
            ("ORGANE", "Welches Organ filtert das Blut und bildet den Primärharn?", 1, "Leber|Niere|Lunge|Herz"),
            ("ZAEHLFRAGEN", "Wie viele Halswirbel hat der Mensch?", 2, "5|12|7|3"),
            ("ZAEHLFRAGEN", "Wie viele Herzklappen hat das Herz?", 1, "2|4|3|6"),
            ("ZAEHLFRAGEN", "Wie viele Lappen hat die rechte Lunge?", 0, "3|2|4|5"),
            ("RECHTSKUNDE_P1", "Welches Gesetz regelt die Erlaubnis zur Ausübung der Heilkunde ohne Approbation?", 0, "Heilpraktikergesetz|Infektionsschutzgesetz|Arzneimittelgesetz|Betäubungsmittelgesetz"),
            ("RECHTSKUNDE_P1", "Wer erteilt die Erlaubnis nach dem Heilpraktikergesetz?", 2, "Die Ärztekammer|Die Krankenkasse|Die zuständige untere Verwaltungsbehörde|Das Bundesgesundheitsministerium"),
            ("RECHTSKUNDE_P1", "Darf ein Heilpraktiker verschreibungspflichtige Arzneimittel verordnen?", 3, "Ja, ohne Einschränkung|Ja, aber nur für Kinder|Ja, nach Rücksprache mit der Apotheke|Nein"),
            ("RECHTSKUNDE_P2", "Welches Gesetz enthält Behandlungsverbote für Heilpraktiker bei bestimmten Infektionskrankheiten?", 1, "Heilmittelwerbegesetz|Infektionsschutzgesetz|Medizinproduktegesetz|Transfusionsgesetz"),
            ("RECHTSKUNDE_P2", "Wie lange ist die Patientenakte nach dem BGB aufzubewahren?", 0, "10 Jahre nach Abschluss der Behandlung|1 Jahr|3 Monate|50 Jahre"),
            ("RECHTSKUNDE_P2", "Welches Gesetz regelt die Werbung auf dem Gebiet des Heilwesens?", 2, "Heilpraktikergesetz|Sozialgesetzbuch V|Heilmittelwerbegesetz|Transfusionsgesetz"),
            ("ARZNEIMITTEL", "Zu welcher Wirkstoffgruppe gehört Ibuprofen?", 0, "Nichtsteroidale Antirheumatika|Antibiotika|Betablocker|Antikoagulanzien"),
            ("ARZNEIMITTEL", "Wofür wird Metformin vor allem eingesetzt?", 3, "Bluthochdruck|Asthma bronchiale|Epilepsie|Diabetes mellitus Typ 2"),
            ("ARZNEIMITTEL", "Was hemmt Acetylsalicylsäure in niedriger Dosis?", 1, "Die Magensäurebildung|Die Thrombozytenaggregation|Die Insulinausschüttung|Die Harnbildung"),
            ("INFEKTK", "Welcher Erreger verursacht die Tuberkulose?", 2, "Treponema pallidum|Borrelia burgdorferi|Mycobacterium tuberculosis|Herpes-simplex-Virus"),
            ("INFEKTK", "Wie wird Hepatitis A überwiegend übertragen?", 0, "Fäkal-oral|Durch Zeckenstich|Durch Blutprodukte|Über die Plazenta"),
            ("INFEKTK", "Welche Krankheit wird durch Zecken übertragen?", 3, "Masern|Cholera|Keuchhusten|Lyme-Borreliose"),
            ("SONSTIGENSTOFFE", "Welches Vitamin wird unter Sonnenlicht in der Haut gebildet?", 1, "Vitamin C|Vitamin D|Vitamin B12|Vitamin K"),
            ("SONSTIGENSTOFFE", "Welches Spurenelement ist Bestandteil des Hämoglobins?", 0, "Eisen|Jod|Zink|Fluor"),
            ("SONSTIGENSTOFFE", "Ein Mangel an welchem Spurenelement kann zu einer Struma führen?", 2, "Eisen|Kalium|Jod|Natrium"),
            ("UAW", "Welche unerwünschte Wirkung ist typisch für ACE-Hemmer?", 0, "Trockener Reizhusten|Haarwuchs|Hörverbesserung|Blutdruckanstieg"),
            ("UAW", "Welche unerwünschte Wirkung kann unter Antikoagulanzien auftreten?", 1, "Erhöhter Augeninnendruck|Blutungen|Zahnverfärbung|Nagelwachstum"),
            ("UAW", "Welche unerwünschte Wirkung haben Glukokortikoide bei Langzeitanwendung?", 3, "Hypoglykämie|Gewichtsabnahme|Sinkender Augeninnendruck|Osteoporose"),
        ];

        /// <summary>
        /// Iterated lazily, so nothing is built until the caller enumerates. RightAnswer is a
        /// zero-based index into the answers split at '|'. The first entry has index 1, so its
        /// right answer is "60–80 Schläge/min". Fragewahl keeps the Question default "04", and
        /// Corrects starts at 0.
        /// </summary>
        public static IEnumerable<Question> Questions()
        {
            // The counter is shared by all entries and not reset per Leitungsreferenz, so ids stay
            // unique. The three VITALFUNKTIONEN entries get 001 to 003, and the first ORGANE entry
            // gets ORGANE_004. The pre-increment makes the first number 1, and d3 pads it to three
            // digits.
            var nummer = 0;
            foreach (var (leitungsreferenz, frage, richtig, antworten) in fragen)
            {
                // Exam stores the enum name as text, such as "Fair_HP_Praxis" for RECHTSKUNDE_P1,
                // and that text is what exam-based queries compare against.
                yield return new Question
                {
                    QuestionRefId = $"{leitungsreferenz}_{++nummer:d3}",
                    Leitungsreferenz = leitungsreferenz,
                    Exam = exams[leitungsreferenz].ToString(),
                    Title = frage,
                    Answers = antworten,
                    RightAnswer = richtig,
                };
            }

            // The message is stored as a Question whose id and Leitungsreferenz are both the
            // LATEST_MESSAGE key, with Messages and TitleTimeStamp filled and no Answers, so its
            // AnswerTexts is empty. Its Leitungsreferenz is counted like any other, which gives
            // LATEST_MESSAGE a count of 1 in COUNT_QUESTIONS_INTO_KATEGORIE.
            yield return new Question
            {
                QuestionRefId = LatestMessageCategoryKeyClass.Key,
                Leitungsreferenz = LatestMessageCategoryKeyClass.Key,
                Exam = ExamType.Fair_HP_Heilpraktiker.ToString(),
                Title = "Neue Fragen im Katalog",
                Messages = "Zu jeder Leitungsreferenz stehen jetzt Übungsfragen bereit.",
                TitleTimeStamp = new DateTime(2025, 1, 15),
                URL = "",
            };
        }
    }
}

// Stand-in for the exam-content server that DataService names: its own data, i.e. the product
// list, the update timestamps and three small exam sets (the first product is the free entry set).
namespace Heilpraktiker.Stubs;

public sealed partial class ContentServer
{
	public const string Pruefung1 = "de.jalrera.hppsych.pruefung_001";
	public const string Pruefung2 = "de.jalrera.hppsych.pruefung_002";
	public const string Pruefung3 = "de.jalrera.hppsych.pruefung_003";

	/// <summary>The product list; the first id is the free entry set.</summary>
	public List<string> ProduktIds { get; } = new() { Pruefung1, Pruefung2, Pruefung3 };

	/// <summary>Timestamp per shop id as answered by getUpdateTimes; ids missing here are left out.</summary>
	public Dictionary<string, long> UpdateTimes { get; } = new()
	{
		[Pruefung1] = 1700000000,
		[Pruefung2] = 1700000000,
		[Pruefung3] = 1700000000,
	};

	/// <summary>The exam sets by shop id as answered by getPruefung.</summary>
	public Dictionary<string, PruefungsDaten> Pruefungen { get; } = new()
	{
		[Pruefung1] = new() { Titel = "Prüfung 1 – Grundlagen der Psychopathologie", Fragen = new()
		{
			F(101, "Welche Störung wird in der ICD-10 unter <b>F20</b> verschlüsselt?", 0b1,
				"F20 ist die Schizophrenie. F31: bipolare affektive Störung, F42: Zwangsstörung, F50.0: Anorexia nervosa. Zum Nachschlagen: <a href='https://www.bfarm.de/DE/Kodiersysteme/Klassifikationen/ICD/ICD-10-GM/_node.html'>ICD-10-GM beim BfArM</a>.",
				"Schizophrenie", "Bipolare affektive Störung", "Zwangsstörung", "Anorexia nervosa"),
			F(102, "Welche der folgenden gehören zu den <b>formalen</b> Denkstörungen? Wählen Sie zwei Antworten.", 0b0101,
				"Gedankenabreißen und Ideenflucht sind formale Denkstörungen; Wahnwahrnehmung ist eine inhaltliche Denkstörung, Zönästhesien sind Leibhalluzinationen.",
				"Gedankenabreißen", "Wahnwahrnehmung", "Ideenflucht", "Zönästhesien"),
			F(103, "Welche Aussagen zum Delir treffen zu?", 0b010,
				"Das Delir beginnt meist akut, schwankt im Tagesverlauf und geht mit einer Bewusstseinsstörung einher; eine körperliche Ursache ist immer abzuklären. Fragen zu dieser Aufgabe: <a href='mailto:fragen@trainer.example'>Schreiben Sie uns</a>.",
				new[] { "Es beginnt meist akut.", "Die Symptomatik schwankt typischerweise im Tagesverlauf.", "Das Bewusstsein ist klar.", "Eine körperliche Ursache muss abgeklärt werden." },
				"nur 1 und 2 sind richtig", "nur 1, 2 und 4 sind richtig", "nur 3 und 4 sind richtig", "alle Aussagen sind richtig"),
		} },
		[Pruefung2] = new() { Titel = "Prüfung 2 – Affektive Störungen", Fragen = new()
		{
			F(201, "Was versteht man unter <i>Anhedonie</i>?", 0b1,
				"Anhedonie ist der Verlust der Fähigkeit, Freude zu empfinden. Die Unfähigkeit, Gefühle in Worte zu fassen, heißt Alexithymie.",
				"Verlust der Fähigkeit, Freude zu empfinden", "Unfähigkeit, Gefühle in Worte zu fassen", "Krankhaft gehobene Stimmung"),
			F(202, "Welche sind Hauptsymptome einer depressiven Episode nach ICD-10?", 0b01011,
				"Hauptsymptome sind gedrückte Stimmung, Interessen- und Freudverlust sowie Antriebsminderung mit erhöhter Ermüdbarkeit.",
				"Gedrückte Stimmung", "Interessen- und Freudverlust", "Halluzinationen", "Antriebsminderung, erhöhte Ermüdbarkeit", "Logorrhoe"),
			F(203, "Welche Aussagen zur Suizidalität treffen zu?", 0b010,
				"Frühere Suizidversuche erhöhen das Risiko; die direkte Frage nach Suizidgedanken ist angezeigt; eine plötzliche Ruhe nach einer Krise kann ein Warnzeichen sein. Auch wer über Suizid spricht, ist gefährdet.",
				new[] { "Frühere Suizidversuche erhöhen das Risiko.", "Wer über Suizid spricht, tut es nicht.", "Nach Suizidgedanken direkt zu fragen, ist angezeigt.", "Plötzliche Ruhe nach einer Krise kann ein Warnzeichen sein." },
				"nur 1 und 3 sind richtig", "nur 1, 3 und 4 sind richtig", "nur 2 und 4 sind richtig", "alle Aussagen sind richtig"),
		} },
		[Pruefung3] = new() { Titel = "Prüfung 3 – Recht, Sucht und Zwang", Fragen = new()
		{
			F(301, "Welches Gesetz regelt die Erlaubnis zur Ausübung der Heilkunde ohne Approbation?", 0b1,
				"Das Heilpraktikergesetz regelt die Erlaubnis; das Psychotherapeutengesetz betrifft die approbierten Psychotherapeuten.",
				"Heilpraktikergesetz", "Psychotherapeutengesetz", "Infektionsschutzgesetz", "Betreuungsgesetz"),
			F(302, "Welche Merkmale gehören zum Abhängigkeitssyndrom nach ICD-10?", 0b0111,
				"Zu den Kriterien zählen u. a. starker Wunsch zu konsumieren, Toleranzentwicklung und körperliches Entzugssyndrom. Ein Konsummuster allein am Wochenende ist kein Kriterium.",
				"Starker Wunsch oder Zwang, die Substanz zu konsumieren", "Toleranzentwicklung", "Körperliches Entzugssyndrom", "Konsum ausschließlich am Wochenende"),
			F(303, "Welche Aussagen zur Zwangsstörung treffen zu?", 0b010,
				"Zwangsgedanken werden als eigene Gedanken erkannt und meist als unsinnig erlebt; Exposition mit Reaktionsverhinderung gilt als wirksame Behandlung.",
				new[] { "Zwangsgedanken werden als eigene Gedanken erkannt.", "Betroffene halten ihre Zwänge meist für sinnvoll.", "Exposition mit Reaktionsverhinderung gilt als wirksame Behandlung." },
				"nur 1 ist richtig", "nur 1 und 3 sind richtig", "nur 2 und 3 sind richtig", "alle Aussagen sind richtig"),
		} },
	};

	private static FrageDaten F(int id, string text, int richtig, string kommentar, params string[] antworten) =>
		F(id, text, richtig, kommentar, Array.Empty<string>(), antworten);

	private static FrageDaten F(int id, string text, int richtig, string kommentar, string[] kombi, params string[] antworten) =>
		new() { Id = id, Fragetext = text, RichtigeAntwort = richtig, KommentierteAntwort = kommentar, KombiAntworten = kombi.ToList(), Antworten = antworten.ToList() };
}

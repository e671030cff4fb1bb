using de.brirotor.Heilpraktiker.Shared.Models;

namespace de.brirotor.HeilpraktikerTests.Heilpraktiker;

/// <summary>Test double of a question bank question, named by its id.</summary>
public class SimulatedQuestion : Question
{
    public SimulatedQuestion(string name)
    {
        QuestionRefId = name;
        Leitungsreferenz = "TESTVALUE";
        Title = name;
        Answers = "richtig|falsch 1|falsch 2|falsch 3";
    }
}

/*
 * Runs the question bank's HeilpraktikerAccess against the app's seeded SQLite file. The seed
 * holds three questions in each of nine categories plus one message row stored under
 * LatestMessageCategoryKeyClass.Key. Tests draw random questions, save wrong answers, and count,
 * erase and reset them. TearDown wipes the saved wrongs, so each test counts from zero. Tests that
 * change seed rows or a question's Fragewahl version restore them in finally.
 */
using de.brirotor.Heilpraktiker.Collections;
using de.brirotor.Heilpraktiker.Model.AccessLayer;
using de.brirotor.Heilpraktiker.Model.AccessLayer.CommandBased;
using de.brirotor.Heilpraktiker.Model.Data;
using de.brirotor.Heilpraktiker.Model.Repository.Latest;
using de.brirotor.Heilpraktiker.Model.Util;
using de.brirotor.Heilpraktiker.Shared.Models;
using Moq;

namespace Heilpraktiker.Tests.QuestionBank;

/// <summary>
/// The question bank's access layer and latest message over the app's seeded SQLite file (in the
/// tests' temporary folder), created as the app's start creates them.
/// </summary>
[NonParallelizable]
public class QuestionBankAccessTest
{
    /// <summary>
    /// The nine categories the seed fills; the first test expects exactly these keys plus the
    /// message's key.
    /// </summary>
    private static readonly string[] Kategorien =
        ["VITALFUNKTIONEN", "ORGANE", "ZAEHLFRAGEN", "RECHTSKUNDE_P1", "RECHTSKUNDE_P2", "ARZNEIMITTEL", "INFEKTK", "SONSTIGENSTOFFE", "UAW"];

    private readonly HeilpraktikerAccess access = new(new TraceExtender("Heilpraktiker"), new Connection());

    /// <summary>
    /// Builds a category filter with a question count; counting saved questions passes a count of
    /// 0, since there only the categories matter.
    /// </summary>
    private static RandomPick Pick(int count, params string[] kategorien) => new() { LeitungsreferenzFilter = [.. kategorien], QuestionCount = count };

    /// <summary>Awaits run on the pool, not on the app's main loop of an earlier test.</summary>
    [SetUp]
    public void Setup() => SynchronizationContext.SetSynchronizationContext(null);

    [TearDown]
    public void Reset() => access.ResetFairHpWrongsAsync().Wait();

    [Test]
    public async Task TheSeedHasQuestionsInEveryCategoryAndOneMessage()
    {
        // The message row counts as a category of its own, so ten keys are expected.
        var kategorien = await access.COUNT_QUESTIONS_INTO_KATEGORIE();

        Assert.That(kategorien.Keys, Is.EquivalentTo(Kategorien.Append(LatestMessageCategoryKeyClass.Key)));
        foreach (var kategorie in Kategorien)
            Assert.That(await access.COUNT_QUESTIONS_INTO_LEITUNGSREFERENZ(kategorie), Is.EqualTo(3), kategorie);
        Assert.That(kategorien[LatestMessageCategoryKeyClass.Key], Is.EqualTo(1));
    }

    [Test]
    public async Task ARandomPickTakesOnlyTheChosenCategoriesUpToTheCount()
    {
        // Asks for four of the six questions in the two chosen categories (three each).
        var fragen = await access.RandomizeQuestionsAsync(Pick(4, "ORGANE", "UAW"));

        Assert.That(fragen, Has.Count.EqualTo(4));
        Assert.That(fragen.Select(f => f.Leitungsreferenz), Is.All.AnyOf("ORGANE", "UAW"));
        // Unique ids show that the pick does not repeat a question.
        Assert.That(fragen.Select(f => f.QuestionRefId), Is.Unique);
        Assert.That(fragen.Select(f => f.RightAnswerText), Is.All.Not.Empty);
    }

    [Test]
    public async Task SavedWrongQuestionsAreCountedAndErased()
    {
        var frage = (await access.RandomizeQuestionsAsync(Pick(1, "INFEKTK")))[0].QuestionRefId;

        await access.SaveQuestionAsync(frage);
        // Saving the same question twice raises its wrong count to 2, but it still counts as one
        // saved question.
        await access.SaveQuestionAsync(frage);

        Assert.That(await access.GetWrongsOfFairHpQuestion(frage), Is.EqualTo(2));
        Assert.That(await access.GetSavedQuestionCountAsync(Pick(0, "INFEKTK"), false), Is.EqualTo(1));
        Assert.That(await access.GetSavedQuestionCountAsync(Pick(0, "ORGANE"), false), Is.EqualTo(0));
        // The erase reports 2 here, matching the two saves, and the wrong count then drops to 0.
        Assert.That(await access.EraseSaveQuestionInCurrentSessionAsync(frage), Is.EqualTo(2));
        Assert.That(await access.GetWrongsOfFairHpQuestion(frage), Is.EqualTo(0));
    }

    [Test]
    public async Task ResettingAnExamErasesOnlyItsSavedQuestions()
    {
        var uaw = (await access.RandomizeQuestionsAsync(Pick(1, "UAW")))[0].QuestionRefId;
        var organ = (await access.RandomizeQuestionsAsync(Pick(1, "ORGANE")))[0].QuestionRefId;
        await access.SaveQuestionAsync(uaw);
        await access.SaveQuestionAsync(organ);

        // Only the Fair_HP_UAW data is reset, so the ORGANE question keeps its one wrong.
        await access.ResetAllFairHpDataAsync("Fair_HP_UAW");

        Assert.That(await access.GetWrongsOfFairHpQuestion(uaw), Is.EqualTo(0));
        Assert.That(await access.GetWrongsOfFairHpQuestion(organ), Is.EqualTo(1));
    }

    [Test]
    public async Task CleanUpDropsSavedQuestionsThatNoLongerExist()
    {
        // A saved id that matches no question in the bank.
        await access.SaveQuestionAsync("GIBT_ES_NICHT");

        await access.CleanUpSAVE_QUESTIONAsync();

        Assert.That(await access.GetWrongsOfFairHpQuestion("GIBT_ES_NICHT"), Is.EqualTo(0));
    }

    [Test]
    public async Task TheFragewahlVersionSelectsThePool()
    {
        var frage = (await access.RandomizeQuestionsAsync(Pick(1, "ZAEHLFRAGEN")))[0].QuestionRefId;
        var kategorie = new LeitungsreferenzFilter { "ZAEHLFRAGEN" };
        try
        {
            // Switches the drawn question to the Fragewahl5 version; the finally block switches it
            // back to Fragewahl4, leaving the seed as it was found.
            Assert.That(await access.ResetFairHpFragewahl5VersionAsync(frage), Is.True);

            var fuenfer = await access.CreateQuestionPoolAsync(false, new(), kategorie, new(), new(), "05");
            var alle = await access.CreateQuestionPoolAsync(false, new(), kategorie, new(), new(), "00");
            // With "05" the pool holds only the switched question; with "00" it holds all three
            // ZAEHLFRAGEN questions.
            Assert.That(fuenfer.Select(f => f.QuestionRefId), Is.EqualTo(new[] { frage }));
            Assert.That(alle, Has.Count.EqualTo(3));
        }
        finally
        {
            await access.ResetFairHpFragewahl4VersionAsync(frage);
        }
    }

    [Test]
    public async Task TheLatestMessageIsReadThroughAHeilpraktikerAccess()
    {
        var andereZugriff = new Mock<IDbAccess>();
        // Only CurrentExamType is set up on the mock, and the message is still read from the
        // seeded file.
        andereZugriff.Setup(a => a.CurrentExamType).Returns(de.brirotor.Heilpraktiker.Common.ExamType.Fair_HP_UAW);

        var nachricht = await new LatestAccess(andereZugriff.Object).GetApcInfosAsync();

        Assert.That(nachricht.Title, Is.EqualTo("Neue Fragen im Katalog"));
        Assert.That(nachricht.Value, Does.StartWith("Zu jeder Leitungsreferenz"));
        Assert.That(nachricht.Date, Is.EqualTo("15.01.2025"));
        Assert.That(nachricht.Url, Is.EqualTo(""));
    }

    [Test]
    public async Task WithoutAMessageTheLatestMessageIsNull()
    {
        // A separate connection deletes the message row directly, without the access layer.
        var database = await new Connection().OpenAsync();
        var message = await database.GetAsync<Question>(LatestMessageCategoryKeyClass.Key);
        await database.DeleteAsync(message);
        try
        {
            Assert.That(await new LatestAccess(access).GetApcInfosAsync(), Is.Null);
        }
        finally
        {
            // The same row is inserted back, so later tests still find the message.
            await database.InsertAsync(message);
        }
    }
}

/*
 * Drives the started app's question bank through its UI. Each test starts the app, goes to the
 * fragenkatalog route, shows the page and waits for the loop to idle. Taps are sent as button
 * clicks, each followed by another idle, and then the view models and the database are checked.
 * Awaited calls run through UiLoop, so work posted back to the main loop can finish. Exam reads
 * the current page's BindingContext, so it works only once OpenExam has shown the exam page.
 */
using de.brirotor.Heilpraktiker.Common;
using de.brirotor.Heilpraktiker.Model;
using de.brirotor.Heilpraktiker.Model.AccessLayer;
using CommunityToolkit.Mvvm.Messaging;
using de.brirotor.Heilpraktiker.Model.Data.Seeding;
using de.brirotor.Heilpraktiker.Model.Licensing;
using de.brirotor.Heilpraktiker.View;
using de.brirotor.Heilpraktiker.ViewModel;
using Heilpraktiker.Stubs;
using Heilpraktiker.Tests.App;
using Moq;
using Plugin.InAppBilling;

namespace Heilpraktiker.Tests.QuestionBank;

/// <summary>
/// The question bank in the started app: the shell's view model, the main page and the exam page,
/// all from the app's services.
/// </summary>
[NonParallelizable]
public class QuestionBankAppTest
{
    private static IServiceProvider Services => IPlatformApplication.Current!.Services;
    private static AppShellViewModel ShellViewModel => Services.GetRequiredService<AppShellViewModel>();
    /// <summary>
    /// The cast throws unless the current page is the exam page.
    /// </summary>
    private static HeilpraktikerExamPageViewModel Exam => (HeilpraktikerExamPageViewModel)Shell.Current.CurrentPage.BindingContext;
    private static IDbAccess Access => Services.GetRequiredService<IDbAccess>();

    [SetUp]
    public void Setup()
    {
        AppStartTest.StartApp();
        AppStartTest.Go("//fragenkatalog");
        HostPlatform.Show(Shell.Current.CurrentItem.CurrentItem);
        AppStartTest.Idle();
    }

    [TearDown]
    public void Reset() => UiLoop.Current.Run(Access.ResetFairHpWrongsAsync());

    private static T Wait<T>(Task<T> task)
    {
        // UiLoop.Current.Run drives the task before Result is read.
        UiLoop.Current.Run(task);
        return task.Result;
    }

    private static List<Button> Buttons(Layout layout) => layout.OfType<Button>().ToList();

    /// <summary>
    /// Takes the first answer button whose text equals the shown question's right answer when right
    /// is true, or differs from it when right is false.
    /// </summary>
    private static Button Answer(bool right) =>
        Buttons(Shell.Current.CurrentPage.FindByName<Layout>("AnswerSelectionGrid")).First(b => (b.Text == Exam.ShownQuestion!.RightAnswerText) == right);

    private static void Tap(Button button)
    {
        ((IButtonController)button).SendClicked();
        // The idle after each click lets the commands and bindings it starts settle before any
        // assertion.
        AppStartTest.Idle();
    }

    /// <summary>
    /// The page's buttons sit in a layout inside a ScrollView that is the ContentPage's content; a
    /// different page structure breaks this chain of casts.
    /// </summary>
    private static List<Button> PageButtons => Buttons((Layout)((ScrollView)((ContentPage)Shell.Current.CurrentPage).Content).Content);

    /// <summary>
    /// Category buttons carry their category as CommandParameter; Single fails if no button or two
    /// buttons match.
    /// </summary>
    private static void OpenExam(string kategorie) => Tap(PageButtons.Single(b => b.CommandParameter as string == kategorie));

    [Test]
    public void TheShellCountsEveryCategoryAndRecountsAfterSeeding()
    {
        var viewModel = ShellViewModel;
        // Runs the shell's initialisation command and waits for it on the UI loop.
        UiLoop.Current.Run(viewModel.InitializedCommand.ExecuteAsync(null));

        Assert.That(viewModel.Title, Is.EqualTo("Heilpraktiker Fragenkatalog"));
        Assert.That(viewModel.IsInitialized, Is.True);
        Assert.That(AppViewModel.SelectableReferences.Select(r => viewModel.CategoryQuestionCount[r]), Is.All.EqualTo(3));

        // An IClearCache message empties the counts; an IInitSeeding message fills all nine again
        // once the loop is idle.
        WeakReferenceMessenger.Default.Send(Mock.Of<IClearCache>());
        Assert.That(viewModel.CategoryQuestionCount, Is.Empty);
        WeakReferenceMessenger.Default.Send(Mock.Of<IInitSeeding>());
        AppStartTest.Idle();
        Assert.That(viewModel.CategoryQuestionCount, Has.Count.EqualTo(9));
    }

    [Test]
    public void NoLicenceIsHeldWithoutAPurchase()
    {
        var viewModel = ShellViewModel;
        ILicense[] getters = [viewModel.HPLicence, viewModel.PraxisLicence, viewModel.AnatomieArzneimittelLicence, viewModel.InfektionskrankheitenLicence, viewModel.UAWLicence];

        // LicenceFor, taken in ExamType's order, yields the same exam types as the five licence
        // properties in the order listed.
        Assert.That(Enum.GetValues<ExamType>().Select(t => viewModel.LicenceFor(t).ExamType), Is.EqualTo(getters.Select(l => l.ExamType)));
        Assert.That(getters.Select(l => l.IsLicensed), Is.All.False);
        // Buying with no recorded purchase fails and leaves the licence unheld.
        Assert.That(Wait(viewModel.UAWLicence.KaufenAsync()), Is.False);
        Assert.That(viewModel.UAWLicence.IsLicensed, Is.False);

        // Recording the Praxis product first lets KaufenAsync succeed, and the licence becomes
        // held.
        CrossInAppBilling.Current.RecordPurchase(AppStoreService.ProductIdFor(ExamType.Fair_HP_Praxis));
        Assert.That(Wait(viewModel.PraxisLicence.KaufenAsync()), Is.True);
        Assert.That(viewModel.PraxisLicence.IsLicensed, Is.True);
    }

    [Test]
    public void TheMainPageShowsTheCountsAndOpensAnExamOfTheChosenCategory()
    {
        Assert.That(Shell.Current.CurrentPage, Is.TypeOf<MainPage>());
        // The first button shows its category with the three seeded questions in brackets.
        Assert.That(PageButtons[0].Text, Is.EqualTo("Vitalfunktionen (3)"));

        OpenExam("ORGANE");

        Assert.That(Shell.Current.CurrentPage, Is.TypeOf<HeilpraktikerExamPage>());
        Assert.That(Exam.ShownQuestion!.Leitungsreferenz, Is.EqualTo("ORGANE"));
        // The exam opened from the main page asks for 10 questions.
        Assert.That(Exam.Filter.QuestionCount, Is.EqualTo(10));
        Assert.That(Buttons(Shell.Current.CurrentPage.FindByName<Layout>("AnswerSelectionGrid")).Select(b => b.Text),
            Is.EqualTo(Exam.ShownQuestion.AnswerTexts));
        AppStartTest.Go("..");
    }

    [Test]
    public void AnsweringCountsTheSessionAndStoresWrongAnswers()
    {
        OpenExam("UAW");
        var erste = Exam.ShownQuestion!;

        var richtig = Answer(right: true);
        Tap(richtig);
        // The tapped right answer is disabled afterwards.
        Assert.That(richtig.IsEnabled, Is.False);
        Assert.That(Exam.RightAnsweredInCurrentSession, Is.EqualTo(1));
        Assert.That(Exam.StatisticViewWithTotalCount, Is.EqualTo("Richtig: 1  Falsch: 0 (10)"));
        Assert.That(Wait(Exam.WRONG_HANDLEREXECUTE()), Is.False, "answered once only");

        // Weiter shows a different question with every answer button enabled again.
        Tap(PageButtons.Single(b => b.Text == "Weiter"));
        var zweite = Exam.ShownQuestion!;
        Assert.That(zweite.QuestionRefId, Is.Not.EqualTo(erste.QuestionRefId));
        Assert.That(Buttons(Shell.Current.CurrentPage.FindByName<Layout>("AnswerSelectionGrid")).Select(b => b.IsEnabled), Is.All.True);
        Tap(Answer(right: false));

        Assert.That(Exam.WrongAnsweredInCurrentSession, Is.EqualTo(1));
        // The second statistic shows the same counts with ✓ and ✗, and the total of 10 in
        // brackets.
        Assert.That(Exam.StatisticViewWithTotalCountAndroid, Is.EqualTo("✓ 1  ✗ 1 (10)"));
        // The wrong answer is stored as one saved wrong for that question.
        Assert.That(Wait(Access.GetWrongsOfFairHpQuestion(zweite.QuestionRefId)), Is.EqualTo(1));
        AppStartTest.Go("..");
    }

    [Test]
    public void ThePageRatesAnAnswerWrongAndTakesTheRatingBack()
    {
        OpenExam("INFEKTK");
        var frage = Exam.ShownQuestion!.QuestionRefId;
        Button AlsFalsch() => PageButtons.Single(b => b.Text == "Als falsch werten");
        Button Zurueck() => PageButtons.Single(b => b.Text == "Wertung zurücknehmen");
        // Both rating buttons stay hidden until the question is answered.
        Assert.That((AlsFalsch().IsVisible, Zurueck().IsVisible), Is.EqualTo((false, false)));
        Tap(Answer(right: true));

        Tap(AlsFalsch());
        // Rating a right answer as wrong adds a wrong and keeps the right, giving 1 and 1, and
        // stores the wrong in the database.
        Assert.That(Exam.StatisticViewString, Is.EqualTo("Richtig: 1  Falsch: 1"));
        Assert.That(Wait(Access.GetWrongsOfFairHpQuestion(frage)), Is.EqualTo(1));

        Tap(Zurueck());
        // Taking the rating back undoes both counts and the stored wrong, and hides the rate
        // button again.
        Assert.That((Exam.StatisticViewString, Exam.StatisticViewAndroidString), Is.EqualTo(("Richtig: 0  Falsch: 0", "✓ 0  ✗ 0")));
        Assert.That(Wait(Access.GetWrongsOfFairHpQuestion(frage)), Is.EqualTo(0));
        Assert.That(AlsFalsch().IsVisible, Is.False);

        Tap(Answer(right: false));
        Assert.That(Exam.StatisticViewString, Is.EqualTo("Richtig: 0  Falsch: 1"));

        // Taking back a wrong answer or a right one takes back only what it counted.
        Tap(Zurueck());
        Assert.That(Exam.StatisticViewString, Is.EqualTo("Richtig: 0  Falsch: 0"));
        Wait(Exam.RIGHT_HANDLEREXECUTE());
        Tap(Zurueck());
        Assert.That(Exam.StatisticViewString, Is.EqualTo("Richtig: 0  Falsch: 0"));
        AppStartTest.Go("..");
    }
}

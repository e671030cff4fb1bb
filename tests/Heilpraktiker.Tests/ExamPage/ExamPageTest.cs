/*
 * Drives the exam page of the started app through taps, clicks and toolbar items, checking
 * answers, navigation, the clock, colours, the question list, the evaluation and link handling.
 * Setup starts the app through AppStartTest, goes back to the exam list, looks up the free set's
 * id and resets its progress in exam mode, so each test starts from an untouched set. Oeffnen sets
 * the mode and taps the first row; the helpers read the current page's visual tree afresh on every
 * use, so they follow navigation. Each gesture is followed by AppStartTest.Idle, so posted work
 * has run before asserting.
 */
using System.Reflection;
using de.brirotor.Heilpraktiker.Model;
using de.brirotor.Heilpraktiker.ViewModels;
using de.brirotor.Heilpraktiker.Views;
using Heilpraktiker.Stubs;
using Heilpraktiker.Tests.App;
using WebView = de.brirotor.Heilpraktiker.Controls.WebView;

namespace Heilpraktiker.Tests.ExamPage;

/// <summary>
/// The exam page, the question list and the evaluation, opened from the exam list of the started
/// app with the free set (question 1: A right, 2: A and C right, 3: B right).
/// </summary>
[NonParallelizable]
public class ExamPageTest
{
    /// <summary>
    /// Id of the free set, set in Setup; static because the helpers that use it are static.
    /// </summary>
    private static int id;

    [SetUp]
    public void Setup()
    {
        AppStartTest.StartApp();
        AppStartTest.Go("//pruefungen");
        // Single throws unless the free set is listed exactly once.
        id = DataService.Instance.GetPruefungen().Single(p => p.ShopId == ContentServer.Pruefung1).Id;
        var pruefung = DataService.Instance.GetBearbeitungsPruefung(id)!;
        // Clears answers left by earlier tests so each test begins at question 1 with nothing
        // chosen.
        pruefung.Reset();
        pruefung.Modus = Modus.Pruefung;
    }

    private static void Oeffnen(Modus modus)
    {
        DataService.Instance.GetBearbeitungsPruefung(id)!.Modus = modus;
        // The first row of the first group is the bought free set.
        Shell.Current.CurrentPage.FindByName<ListView>("PruefungenListView").NotifyRowTapped(0, 0, null);
        AppStartTest.Idle();
    }

    private static Page Seite => Shell.Current.CurrentPage;
    private static PruefungViewModel Vm => (PruefungViewModel)Seite.BindingContext;
    private static List<Element> Alle => Seite.GetVisualTreeDescendants().OfType<Element>().ToList();
    private static List<RadioButton> Radios => Alle.OfType<RadioButton>().ToList();
    private static Button Knopf(string text) => Alle.OfType<Button>().Single(b => b.Text == text);
    /// <summary>
    /// True only if the element and every VisualElement above it are visible; the recursion stops
    /// at the first parent that is not a VisualElement.
    /// </summary>
    private static bool Sichtbar(VisualElement e) => e.IsVisible && (e.Parent is not VisualElement p || Sichtbar(p));
    /// <summary>
    /// Single throws unless exactly one WebView is visible, the question text or the comment.
    /// </summary>
    private static string Html() => Alle.OfType<WebView>().Single(w => w.IsVisible).Html;
    /// <summary>
    /// In tree order, so { false, true, false, false } means answer B is chosen.
    /// </summary>
    private static bool[] Gewaehlt => Radios.Select(r => r.IsChecked).ToArray();
    /// <summary>
    /// The last Label in the radio's grid is the answer text, whose colour marks right and wrong.
    /// </summary>
    private static Label AntwortLabel(int nr) => ((Grid)Radios[nr].Parent).Children.OfType<Label>().Last();

    private static void Klick(Button button)
    {
        ((IButtonController)button).SendClicked();
        AppStartTest.Idle();
    }

    private static void Tippe(View view)
    {
        // SendTapped is not public, so it is called by reflection on each tap recognizer of the
        // view; a view without one gets no tap.
        foreach (var tap in view.GestureRecognizers.OfType<TapGestureRecognizer>())
            typeof(TapGestureRecognizer).GetMethod("SendTapped", BindingFlags.NonPublic | BindingFlags.Instance)!.Invoke(tap, [view, null]);
        AppStartTest.Idle();
    }

    /// <summary>
    /// The cast throws if the resource is missing or not a Color.
    /// </summary>
    private static Color Farbe(string key) => (Color)Application.Current!.Resources[key];

    [Test]
    public void ExamShowsAnswersMovesAndKeepsEverythingAfterLeaving()
    {
        Oeffnen(Modus.Pruefung);

        Assert.That(Seite, Is.TypeOf<PruefungView>());
        // The page title is the set title's last two words: a title "A B C D" gives "C D".
        Assert.That(Seite.Title, Is.EqualTo(string.Join(" ", DataService.Instance.GetBearbeitungsPruefung(id)!.Titel.Split(' ').TakeLast(2))));
        Assert.That(Html(), Does.Contain("<b>F20</b>"));
        // Labels ending in ") " are the answer letters, one for each answer.
        Assert.That(Alle.OfType<Label>().Where(l => l.Text?.EndsWith(") ") == true).Select(l => l.Text), Is.EqualTo(new[] { "A) ", "B) ", "C) ", "D) " }));
        Assert.That(Knopf("1/3"), Is.Not.Null);

        // Single choice: a second answer replaces the first.
        Tippe(Radios[0]);
        // Tapping the grid around answer B, not its radio, also chooses it and replaces A.
        Tippe((View)AntwortLabel(1).Parent);
        Assert.That(Gewaehlt, Is.EqualTo(new[] { false, true, false, false }));

        // Multiple choice: both stay chosen.
        Klick(Knopf("Weiter"));
        Tippe(Radios[0]);
        Tippe(Radios[2]);
        Assert.That(Gewaehlt, Is.EqualTo(new[] { true, false, true, false }));
        Assert.That(Knopf("2/3"), Is.Not.Null);

        // In an exam the time runs in place of the answer button.
        var zeit = (Label)((Layout)Alle.OfType<Label>().Single(l => l.Text == "🕑").Parent).Children[1];
        var vorher = zeit.Text;
        // Waiting over a second makes the shown seconds change; Idle then runs the timer tick
        // posted to the loop.
        Thread.Sleep(1100);
        AppStartTest.Idle();
        Assert.That(zeit.Text, Does.Match(@"^\d\d:\d\d:\d\d$").And.Not.EqualTo(vorher));
        Assert.That(Sichtbar(Alle.OfType<Button>().Single(b => b.Command == Vm.AntwortenCommand)), Is.False);

        AppStartTest.Go("//pruefungen");
        // Reopening must restore question 2 and its answers; Zurück then shows question 1 with B
        // still chosen.
        Oeffnen(Modus.Pruefung);
        Assert.That(Knopf("2/3"), Is.Not.Null);
        Assert.That(Gewaehlt, Is.EqualTo(new[] { true, false, true, false }));
        Klick(Knopf("Zurück"));
        Assert.That(Gewaehlt, Is.EqualTo(new[] { false, true, false, false }));
    }

    [Test]
    public void PracticeAnswerButtonScoresColoursShowsTheCommentAndGoesBack()
    {
        Oeffnen(Modus.Uebung);
        Tippe(Radios[1]);

        // In practice mode Antworten scores the question: B is wrong, A right.
        Klick(Knopf("Antworten"));

        Assert.That(Html(), Does.StartWith("F20 ist die Schizophrenie"));
        // AnyOf allows both colour keys, because the light or the dark variant may be in use.
        Assert.That(AntwortLabel(0).TextColor, Is.AnyOf(Farbe("Richtig"), Farbe("RichtigDark")));
        Assert.That(AntwortLabel(1).TextColor, Is.AnyOf(Farbe("Falsch"), Farbe("FalschDark")));
        // A scored question keeps its answers.
        Tippe(Radios[0]);
        Assert.That(Gewaehlt, Is.EqualTo(new[] { false, true, false, false }));

        // OK leaves the comment and shows the question text again.
        Klick(Knopf("OK"));
        Assert.That(Html(), Does.Contain("<b>F20</b>"));
        Assert.That(DataService.Instance.GetBearbeitungsPruefung(id)!.Fragen[0].IsBeantwortet, Is.True);
    }

    [Test]
    public void CheckButtonAppearsOnceEveryQuestionHasAnAnswer()
    {
        Oeffnen(Modus.Pruefung);
        // Answers A and goes on three times; only after the third answer are all questions
        // answered.
        for (int i = 0; i < 3; i++)
        {
            Assert.That(Sichtbar(Knopf("?")), Is.True);
            Assert.That(Sichtbar(Knopf("✓ Prüfen")), Is.False);
            Tippe(Radios[0]);
            Klick(Knopf("Weiter"));
        }
        Assert.That(Sichtbar(Knopf("?")), Is.False);
        Assert.That(Sichtbar(Knopf("✓ Prüfen")), Is.True);
    }

    [Test]
    public void QuestionListShowsTheStateAndGoesBackToTheChosenQuestion()
    {
        Oeffnen(Modus.Uebung);
        Tippe(Radios[0]);
        Klick(Knopf("Antworten"));
        // The question number button opens the question list.
        Klick(Knopf("1/3"));

        Assert.That(Seite, Is.TypeOf<FrageListeView>());
        Assert.That(Seite.Title, Is.Not.Empty);
        var knoepfe = Alle.OfType<Button>().ToList();
        Assert.That(knoepfe.Select(b => b.Text), Is.EqualTo(new[] { "1", "2", "3" }));
        // Question 1 was scored right; 2 and 3 were not answered and show the Gewaehlt colour, all
        // light or all dark.
        Assert.That(knoepfe.Select(b => b.BackgroundColor), Is.EqualTo(new[] { Farbe("Richtig"), Farbe("Gewaehlt"), Farbe("Gewaehlt") })
            .Or.EqualTo(new[] { Farbe("RichtigDark"), Farbe("GewaehltDark"), Farbe("GewaehltDark") }));

        Klick(knoepfe[2]);
        Assert.That(Seite, Is.TypeOf<PruefungView>());
        Assert.That(Vm.FrageNrText, Is.EqualTo("3/3"));
        // Choosing question 3 also stores it as the set's current question.
        Assert.That(DataService.Instance.GetBearbeitungsPruefung(id)!.CurrentFrageId, Is.EqualTo(Vm.AktuelleFrage!.Id));
    }

    [Test]
    public void EvaluationCountsAndOpensAQuestionReadOnly()
    {
        Oeffnen(Modus.Pruefung);
        Tippe(Radios[0]);                  // right
        Klick(Knopf("Weiter"));
        Tippe(Radios[0]);                  // only one of two: wrong
        ((IMenuItemController)Seite.ToolbarItems.Single(t => t.Text == "Auswertung")).Activate();
        AppStartTest.Idle();

        Assert.That(Seite, Is.TypeOf<AuswertungView>());
        var auswertung = (AuswertungViewModel)Seite.BindingContext;
        // Truncated percentages; the unanswered third question counts neither way.
        Assert.That(auswertung.AnzahlRichtig, Is.EqualTo("1 (33%)"));
        Assert.That(auswertung.AnzahlFalsch, Is.EqualTo("1 (33%)"));
        Assert.That(auswertung.Dauer, Does.Match(@"^\d\d:\d\d:\d\d$"));
        Assert.That(Alle.OfType<Button>().Select(b => b.Text), Is.EqualTo(new[] { "1", "2", "3" }));

        Klick(Knopf("2"));
        Assert.That(Seite, Is.TypeOf<PruefungView>());
        Assert.That(Vm.FrageNrText, Is.EqualTo("2/3"));
        // Anzeigen is read-only: no toolbar items, and tapping C leaves the chosen A unchanged.
        Assert.That(Vm.Modus, Is.EqualTo(Modus.Anzeigen));
        Assert.That(Seite.ToolbarItems, Is.Empty);
        Tippe(Radios[2]);
        Assert.That(Gewaehlt, Is.EqualTo(new[] { true, false, false, false }));

        // Back on the evaluation the question buttons are not doubled.
        AppStartTest.Go("..");
        // Exactly three buttons show that returning did not add the question buttons a second
        // time.
        Assert.That(Alle.OfType<Button>().Count(), Is.EqualTo(3));

        // An unknown id evaluates the empty set.
        var leer = new AuswertungViewModel(DataService.Instance);
        leer.ApplyQueryAttributes(new Dictionary<string, object> { ["id"] = "-1" });
        // An unknown id gives no questions, so both counts are 0 with 0%.
        Assert.That((leer.AnzahlRichtig, leer.AnzahlFalsch), Is.EqualTo(("0 (0%)", "0 (0%)")));
    }

    [Test]
    public void LinksInTheTextOpenOutsideTheApp()
    {
        Oeffnen(Modus.Pruefung);
        var web = Alle.OfType<WebView>().First();

        var link = new WebNavigatingEventArgs(WebNavigationEvent.NewPage, null, "https://www.example.org/icd");
        var mail = new WebNavigatingEventArgs(WebNavigationEvent.NewPage, null, "mailto:info@example.org");
        ((IWebViewController)web).SendNavigating(link);
        ((IWebViewController)web).SendNavigating(mail);
        AppStartTest.Idle();

        // Cancel on both means the page stopped the in-app navigation and handed the link and the
        // mail address to the launcher.
        Assert.That(link.Cancel && mail.Cancel, Is.True);
        Assert.That(HostPlatform.Launcher.Opened, Does.Contain("https://www.example.org/icd").And.Contain("mailto:info@example.org"));
    }
}

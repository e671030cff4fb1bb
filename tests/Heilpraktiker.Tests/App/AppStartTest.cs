using de.brirotor.Heilpraktiker;
using de.brirotor.Heilpraktiker.Model;
using de.brirotor.Heilpraktiker.ViewModels;
using de.brirotor.Heilpraktiker.Views;
using Heilpraktiker.Stubs;

namespace Heilpraktiker.Tests.App;

/// <summary>
/// The app as it starts on a new install: MauiProgram, App, AppShell, the exam list and the
/// settings, on the platform stand-in. The app is started once for all tests of the run.
/// </summary>
[NonParallelizable]
public class AppStartTest
{
    /// <summary>
    /// Messages of the alerts in the order shown; Setup clears it, so a test sees only its own
    /// alerts.
    /// </summary>
    public static readonly List<string> Alerts = new();
    /// <summary>
    /// Copy taken right after the start, so the Order(1) test can still check the start's alerts
    /// after Setup has cleared Alerts.
    /// </summary>
    private static string[] alertsAtStart = [];
    /// <summary>Answers for the next alerts; without one an alert is answered with its cancel choice.</summary>
    public static readonly Queue<bool> Answers = new();
    private static bool started;

    /// <summary>Starts the app once, on a new install where the restore question is answered with "Ja".</summary>
    public static void StartApp()
    {
        // Enter runs on every call, before the guard, so whichever thread runs the current test
        // becomes the thread the loop treats as main.
        UiLoop.Current.Enter();
        if (started) return;
        started = true;
        // Clearing the database and all settings makes the start behave as a new install, which is
        // what asks the restore question.
        DataService.Database.Clear();
        UserSettings.ClearAllData();
        // This one true answers the restore question; later alerts find the queue empty and get
        // false.
        Answers.Enqueue(true);
        HostPlatform.Start(MauiProgram.CreateMauiApp, alert =>
        {
            Alerts.Add(alert.Message);
            // With an empty queue the && short-circuits, so nothing is dequeued and the alert gets
            // its cancel choice.
            return Answers.Count > 0 && Answers.Dequeue();
        });
        // Drains the work the start posted, so both start alerts are in Alerts before the copy is
        // taken.
        Idle();
        alertsAtStart = Alerts.ToArray();
    }

    /// <summary>
    /// Returns once no work has come for 150 ms, shorter than the loop's default of 400 ms.
    /// </summary>
    public static void Idle() => UiLoop.Current.RunUntilIdle(150);

    public static void Go(string route)
    {
        // Run keeps taking queued work while the navigation task is pending; its continuations are
        // posted to this loop, so blocking on the task alone would never let them run.
        UiLoop.Current.Run(Shell.Current.GoToAsync(route));
        Idle();
    }

    private static PruefungsListeViewModel Liste => (PruefungsListeViewModel)Shell.Current.CurrentPage.BindingContext;

    [SetUp]
    public void Setup()
    {
        StartApp();
        // An absolute route, so the exam list is shown again wherever the previous test left off.
        Go("//pruefungen");
        Alerts.Clear();
    }

    [Test, Order(1)]
    public void FirstStartAsksToRestoreAndShowsTheExamList()
    {
        Assert.That(alertsAtStart, Is.EqualTo(new[]
        {
            "Sollen gekaufte Prüfungen wiederhergestellt werden?",
            "Bereits getätigte Käufe wurden wiederhergestellt"
        }));
        Assert.That(UserSettings.FirstStart, Is.False);
        Assert.That(Shell.Current.CurrentPage, Is.TypeOf<PruefungsListeView>());
        Assert.That(Liste.Pruefungen.Select(g => g.LongName), Is.EqualTo(new[] { "Gekauft", "Nicht gekauft" }));
        Assert.That(Liste.Pruefungen[0].Single().ShopId, Is.EqualTo(ContentServer.Pruefung1));
        // The catalogue price 4.99 formatted as "0.00 €" in de-DE gives "4,99 €".
        Assert.That(Liste.Pruefungen[1].Select(p => p.PreisString), Is.EqualTo(new[] { "4,99 €", "4,99 €" }));
        // Matches the catalogue's tier 120 entry: 120 − 0.01 = 119.99, shown as "119,99 €".
        Assert.That(Liste.VollversionText, Is.EqualTo("119,99 €"));
    }

    [Test]
    public void ReloadingShowsWhatTheSyncChanged()
    {
        var store = Plugin.InAppBilling.CrossInAppBilling.Current.Catalogue;
        var preis = store[ContentServer.Pruefung3];
        // Changes the store price so the refresh has something to pick up; the finally puts it
        // back, so later tests still see 4,99 €.
        store[ContentServer.Pruefung3] = (2.99m, preis.Title);
        var list = ((ContentPage)Shell.Current.CurrentPage).GetVisualTreeDescendants().OfType<ListView>().Single();
        try
        {
            // The pull gesture, as the platform passes it to the page's list.
            ((IListViewController)list).SendRefreshing();
            Idle();
        }
        finally
        {
            store[ContentServer.Pruefung3] = preis;
        }

        // False means the refresh has finished and given the list back.
        Assert.That(list.IsRefreshing, Is.False);
        Assert.That(Liste.Pruefungen[1].Single(p => p.ShopId == ContentServer.Pruefung3).PreisString, Is.EqualTo("2,99 €"));
    }

    [Test]
    public void TappingASetNotBoughtOffersItAndReleasesIt()
    {
        var pruefung = Liste.Pruefungen[1][0];

        // The check runs to its end; PurchaseAsync throws UserCancelled for this unrecorded
        // product, so the set must stay unbought.
        UiLoop.Current.Run(Liste.CheckIfPruefungCanStartAsync(pruefung));

        Assert.That(Shell.Current.CurrentPage, Is.TypeOf<PruefungsListeView>());
        Assert.That(Liste.IapOngoing, Is.False);
        Assert.That(Liste.Pruefungen[1], Does.Contain(pruefung));
        // The lock succeeding shows the check released the set; the test unlocks it at once so
        // later tests find it free.
        Assert.That(DataService.Instance.TryLockPruefungsId(pruefung.Id), Is.True);
        DataService.Instance.UnlockPruefungsId(pruefung.Id);
    }

    [Test]
    public void BuyingTheFullVersionUnpaidChangesNothing()
    {
        // Execute gives no task to wait for, so Idle drains the purchase work it posted.
        Liste.KaufeVollversionCommand.Execute(null);
        Idle();

        Assert.That(UserSettings.VollversionGekauft, Is.False);
        Assert.That(Liste.VollversionText, Is.EqualTo("119,99 €"));
        // Id -1 must also be free after the cancelled purchase; the test releases the lock it
        // takes.
        Assert.That(DataService.Instance.TryLockPruefungsId(-1), Is.True);
        DataService.Instance.UnlockPruefungsId(-1);
    }

    [Test]
    public void OpeningAndLeavingAnExamStopsTheClockAndReleasesIt()
    {
        var frei = Liste.Pruefungen[0][0];
        var liste = Shell.Current.CurrentPage.FindByName<ListView>("PruefungenListView");

        // Row 0 of group 0 is the first bought set, the same one as frei.
        liste.NotifyRowTapped(0, 0, null);
        Idle();
        Assert.That(Shell.Current.CurrentPage, Is.TypeOf<PruefungView>());
        // While the exam page is open the set is locked, so taking the lock fails.
        Assert.That(DataService.Instance.TryLockPruefungsId(frei.Id), Is.False);

        Go("..");
        Assert.That(Shell.Current.CurrentPage, Is.TypeOf<PruefungsListeView>());
        Assert.That(DataService.Instance.TryLockPruefungsId(frei.Id), Is.True);
        DataService.Instance.UnlockPruefungsId(frei.Id);
        // A positive Dauer shows the time spent on the page was recorded.
        Assert.That(frei.Dauer, Is.GreaterThan(TimeSpan.Zero));
        Assert.That(frei.FortschrittString, Is.EqualTo($"{frei.AnzahlBeantwortet} / {frei.AnzahlFragen}"));
    }

    [Test]
    public void SettingsRestorePurchasesAndOpenTheImprint()
    {
        Go("settings");
        var settings = (SettingsViewModel)Shell.Current.CurrentPage.BindingContext;

        settings.KaeufeWiederherstellenCommand.Execute(null);
        Idle();
        settings.ImpressumCommand.Execute(null);
        Idle();

        Assert.That(Alerts, Is.EqualTo(new[] { "Bereits getätigte Käufe wurden wiederhergestellt" }));
        // RecordingLauncher keeps every opened link, so the imprint link can be checked without a
        // browser.
        Assert.That(HostPlatform.Launcher.Opened, Does.Contain("https://www.trainer.example/impressum"));
    }
}

/*
 * Exercises the exam-set model through its static instances against the content server and the
 * billing catalogue. Each test starts from an empty database and cleared user settings, then calls
 * UpdatePruefungen to fetch the product list and question data and to store the sets with titles
 * and prices from the catalogue. The test then checks what the database holds. Server and Store
 * are static and shared by every test in the run, so tests that edit the server's data or the
 * catalogue put it back in a finally block. The last tests go below the model, to the SQLite
 * connection and to the id lock.
 */
using de.brirotor.Heilpraktiker.Model;
using Heilpraktiker.Stubs;
using Plugin.InAppBilling;

namespace Heilpraktiker.Tests.Model;

/// <summary>
/// The exam sets' model as the app calls it: DataService.Instance, AppStoreService.Instance and
/// UserSettings, against the billing stand-in and the content-server stand-in on 127.0.0.1.
/// </summary>
public class DataServiceTest
{
    private static DataService Data => DataService.Instance;
    private static ContentServer Server => TestPlatform.Server;
    /// <summary>
    /// The billing plugin's current instance; its Catalogue maps a product id to a price and a
    /// title, and tests read and edit it.
    /// </summary>
    private static InAppBilling Store => CrossInAppBilling.Current;

    [SetUp]
    public void Setup()
    {
        // The database and the user settings outlive a single test, so both are emptied before
        // each test's first UpdatePruefungen.
        DataService.Database.Clear();
        UserSettings.ClearAllData();
    }

    /// <summary>
    /// Reads a set straight from the database by shop id, so it also returns sets that
    /// GetPruefungen leaves out (see the hidden-set test); for an unknown id it yields null, which
    /// the failed-save test relies on.
    /// </summary>
    private static Pruefung Gespeichert(string shopId) => DataService.Database.GetPruefung(shopId);

    [Test]
    public async Task UpdatePruefungenStoresTheOfferedSets()
    {
        string? preis = null;
        // The handler keeps only the last price it is sent; it is removed in finally so it writes
        // into this local for this call only.
        EventHandler<VollversionPreisChangedEventArgs> handler = (_, e) => preis = e.Preis;
        Data.VollversionPreisChanged += handler;
        try
        {
            await Data.UpdatePruefungen();
        }
        finally
        {
            Data.VollversionPreisChanged -= handler;
        }

        var pruefungen = Data.GetPruefungen();
        // EquivalentTo fails on a missing set, on an extra set and on a duplicated set alike.
        Assert.That(pruefungen.Select(p => p.ShopId), Is.EquivalentTo(Server.ProduktIds));
        var frei = Gespeichert(ContentServer.Pruefung1);
        Assert.That(frei.IsKostenlos, Is.True);
        Assert.That(frei.IsGekauft, Is.False);
        Assert.That(frei.Titel, Is.EqualTo(Store.Catalogue[ContentServer.Pruefung1].Title));
        var zwei = Gespeichert(ContentServer.Pruefung2);
        Assert.That((zwei.IsKostenlos, zwei.Preis, zwei.LocalPreis), Is.EqualTo((false, "4,99 €", 4.99)));
        Assert.That(zwei.Fragen, Has.Count.EqualTo(Server.Pruefungen[ContentServer.Pruefung2].Fragen.Count));

        // Answers are right by the bit mask; statements of a combination question follow its text.
        foreach (var daten in Server.Pruefungen.Values.SelectMany(p => p.Fragen))
        {
            // Single also proves that question ids are unique across all sets.
            var frage = pruefungen.SelectMany(p => p.Fragen).Single(f => f.Id == daten.Id);
            // Answer n is right when bit n-1 of RichtigeAntwort is set; a mask of 5 (binary 101)
            // makes answers 1 and 3 right and answers 2 and 4 wrong.
            Assert.That(frage.Antworten.Where(a => a.IsRichtig).Select(a => a.Nr),
                Is.EquivalentTo(Enumerable.Range(1, daten.Antworten.Count).Where(nr => (daten.RichtigeAntwort & (1 << (nr - 1))) != 0)));
            // A combination question's text ends with its last statement, numbered by the count
            // and preceded by <br/>; with three statements it ends in "<br/>3) " followed by the
            // third. Any other question's text ends with the server's question text.
            Assert.That(frage.FrageText, Does.EndWith(daten.KombiAntworten.Count > 0 ? $"<br/>{daten.KombiAntworten.Count}) {daten.KombiAntworten[^1]}" : daten.Fragetext));
        }
        // Nothing bought: the highest tier below 130 is offered.
        Assert.That(preis, Is.EqualTo(Store.Catalogue["de.jalrera.hppsych.vollversion_120"].Price.ToString("0.00 €", new System.Globalization.CultureInfo("de-DE"))));
        // The property holds the same string that the event carried.
        Assert.That(Data.CurrentVollversionPreisString, Is.EqualTo(preis));
    }

    [Test]
    public async Task ASetTheStoreNoLongerListsIsHiddenUnlessBought()
    {
        await Data.UpdatePruefungen();
        // The purchase is made before the catalogue loses the set, so the set stays listed below.
        Data.PruefungGekauft(ContentServer.Pruefung2);
        // A copy of the whole catalogue, so the finally block can restore both removed entries.
        var katalog = new Dictionary<string, (decimal, string)>(Store.Catalogue);
        Store.Catalogue.Remove(ContentServer.Pruefung2);
        Store.Catalogue.Remove(ContentServer.Pruefung3);
        try
        {
            await Data.UpdatePruefungen();
        }
        finally
        {
            // Writing every key back by indexer adds the two removed entries again and overwrites
            // the others with their own values.
            foreach (var p in katalog) Store.Catalogue[p.Key] = p.Value;
        }

        var versteckt = Gespeichert(ContentServer.Pruefung3);
        // The hidden set is still stored, but with IsGekauft null and an empty price; null differs
        // from false, which marks a set that is offered but not bought.
        Assert.That((versteckt.IsGekauft, versteckt.Preis), Is.EqualTo(((bool?)null, "")));
        // Pruefung2 stays listed even though the store no longer has it, because it was bought.
        Assert.That(Data.GetPruefungen().Select(p => p.ShopId), Is.EquivalentTo(new[] { ContentServer.Pruefung1, ContentServer.Pruefung2 }));

        // Listed again, it is offered again.
        await Data.UpdatePruefungen();
        // Once the set is back in the catalogue, IsGekauft goes from null to false.
        Assert.That(Gespeichert(ContentServer.Pruefung3).IsGekauft, Is.False);
    }

    [Test]
    public async Task ANewerSetIsDownloadedAgainKeepingTheProgress()
    {
        await Data.UpdatePruefungen();
        var id = Gespeichert(ContentServer.Pruefung1).Id;
        // GetBearbeitungsPruefung returns null for an unknown id (see the -1 check in the progress
        // test), hence the null-forgiving operator.
        var pruefung = Data.GetBearbeitungsPruefung(id)!;
        pruefung.Fragen[0].Antworten[1].IsGewaehlt = true;
        pruefung.Fragen[0].Beantworten();
        pruefung.Resume();
        // Resume and Stop bracket a real wait, so Dauer is above zero before the update.
        Thread.Sleep(20);
        pruefung.Stop();
        var dauer = pruefung.Dauer;

        var daten = Server.Pruefungen[ContentServer.Pruefung1].Fragen[0];
        var text = daten.Fragetext;
        daten.Fragetext = "Neu gefasste Frage";
        // A higher update time marks the set as newer, which leads to the new download that this
        // test checks.
        Server.UpdateTimes[ContentServer.Pruefung1]++;
        try
        {
            await Data.UpdatePruefungen();
        }
        finally
        {
            // Both edits are undone so later tests see the original server data.
            daten.Fragetext = text;
            Server.UpdateTimes[ContentServer.Pruefung1]--;
        }

        var neu = Gespeichert(ContentServer.Pruefung1);
        Assert.That(neu.Fragen[0].FrageText, Is.EqualTo("Neu gefasste Frage"));
        // The new text arrives, but the answered state, the chosen second of four answers, and the
        // time spent all carry over from the stored progress.
        Assert.That(neu.Fragen[0].IsBeantwortet, Is.True);
        Assert.That(neu.Fragen[0].Antworten.Select(a => a.IsGewaehlt), Is.EqualTo(new[] { false, true, false, false }));
        Assert.That(neu.Dauer, Is.EqualTo(dauer).And.GreaterThan(TimeSpan.Zero));
    }

    [Test]
    public async Task BoughtSetsLowerTheFullVersionTier()
    {
        await Data.UpdatePruefungen();
        var preis = Store.Catalogue[ContentServer.Pruefung2];
        // The set is repriced to 25 with its title kept. The price must be in the catalogue during
        // UpdatePruefungen so that it is stored before the purchase.
        Store.Catalogue[ContentServer.Pruefung2] = (25m, preis.Title);
        try
        {
            await Data.UpdatePruefungen();
            Data.PruefungGekauft(ContentServer.Pruefung2);
        }
        finally
        {
            Store.Catalogue[ContentServer.Pruefung2] = preis;
        }

        // 130 less 25 leaves 105: the tier below it is 100.
        Assert.That(Data.CurrentVollversionPreisString, Is.EqualTo("99,99 €"));
    }

    [Test]
    public async Task PurchasesAreUnpaidAndChangeNothing()
    {
        await Data.UpdatePruefungen();

        // Neither purchase goes through: both calls return false, the full-version flag stays
        // unset and no set is marked bought.
        Assert.That(await AppStoreService.Instance.KaufePruefung(ContentServer.Pruefung2), Is.False);
        Assert.That(await Data.KaufeVollversionAsync(), Is.False);
        Assert.That(UserSettings.VollversionGekauft, Is.False);
        Assert.That(Data.GetPruefungen().Where(p => p.IsGekauft == true), Is.Empty);
    }

    [Test]
    public async Task AFullVersionPurchaseUnlocksEveryOfferedSet()
    {
        await Data.UpdatePruefungen();
        var geaendert = new List<string>();
        EventHandler<PruefungChangedEventArgs> handler = (_, e) => geaendert.Add(e.Pruefung.ShopId);
        Data.PruefungChanged += handler;
        try
        {
            // The full version's product id, rather than a set's, sets the full-version flag and
            // marks every offered set bought.
            Data.PruefungGekauft("de.jalrera.hppsych.vollversion_120");
        }
        finally
        {
            Data.PruefungChanged -= handler;
        }

        Assert.That(UserSettings.VollversionGekauft, Is.True);
        Assert.That(Data.GetPruefungen().All(p => p.IsGekauft == true), Is.True);
        // PruefungChanged fires for each set, and EquivalentTo also rules out a set being
        // announced twice.
        Assert.That(geaendert, Is.EquivalentTo(Server.ProduktIds));
    }

    [Test]
    public async Task RestoringMarksThePurchasedSetsBought()
    {
        await Data.UpdatePruefungen();
        // The store now reports Pruefung3 as owned, which is what restoring reads.
        Store.RecordPurchase(ContentServer.Pruefung3);

        Assert.That(await AppStoreService.Instance.KaeufeWiederherstellen(), Is.True);
        Assert.That(Gespeichert(ContentServer.Pruefung3).IsGekauft, Is.True);
        // Only the sets the store reports become bought.
        Assert.That(Gespeichert(ContentServer.Pruefung2).IsGekauft, Is.False);
    }

    [Test]
    public async Task ProgressIsSavedThroughTheBearbeitungsPruefung()
    {
        await Data.UpdatePruefungen();
        var id = Gespeichert(ContentServer.Pruefung2).Id;
        var pruefung = Data.GetBearbeitungsPruefung(id)!;
        // Modus and CurrentFrageId are changed so the read-back below can show that they were
        // saved.
        pruefung.Modus = Modus.Uebung;
        pruefung.CurrentFrageId = pruefung.Fragen[1].Id;
        pruefung.Fragen[1].Antworten[0].IsGewaehlt = true;
        pruefung.Fragen[1].Beantworten();
        pruefung.Resume();
        Thread.Sleep(20);
        pruefung.Stop();

        // A fresh read from the database, not the object edited above.
        var gelesen = Data.GetBearbeitungsPruefung(id)!;
        Assert.That((gelesen.Modus, gelesen.CurrentFrageId), Is.EqualTo((Modus.Uebung, pruefung.Fragen[1].Id)));
        Assert.That(gelesen.Fragen[1].IsBeantwortet && gelesen.Fragen[1].Antworten[0].IsGewaehlt, Is.True);
        Assert.That(gelesen.Dauer, Is.EqualTo(pruefung.Dauer).And.GreaterThan(TimeSpan.Zero));
        // An unknown id gives null instead of throwing.
        Assert.That(Data.GetBearbeitungsPruefung(-1), Is.Null);
    }

    [Test]
    public void AFailedSaveReportsNothingSaved()
    {
        // A question without answers fails after the set's row was written: all is undone.
        var kaputt = new Pruefung { ShopId = "kaputt", Titel = "", Preis = "", Fragen = [new Frage { Id = 99 }] };
        // SaveItem reports a failed save as 0, and the null read after it shows that the set's row
        // was undone too.
        Assert.That(DataService.Database.SaveItem(kaputt), Is.EqualTo(0));
        Assert.That(Gespeichert("kaputt"), Is.Null);

        // A transaction left open on the connection: the save fails instead of spinning.
        var connection = (SQLite.SQLiteConnection)typeof(PruefungenDatabase).GetField("database", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)!.GetValue(DataService.Database)!;
        // This transaction stays open while SaveItem runs on another thread.
        connection.BeginTransaction();
        try
        {
            // The save runs on the pool so the five-second wait below bounds it.
            var save = Task.Run(() => DataService.Database.SaveItem(new Pruefung { ShopId = "offen", Titel = "", Preis = "", Fragen = [] }));
            // Wait rethrows the save's exception wrapped in an AggregateException; a save still
            // running after five seconds would return false and fail this assertion.
            Assert.That(() => save.Wait(TimeSpan.FromSeconds(5)), Throws.InstanceOf<AggregateException>());
        }
        finally
        {
            // The rollback ends the open transaction so that later saves can run.
            connection.Rollback();
        }
    }

    [Test]
    public void UnlockingWakesAWaitingLock()
    {
        Assert.That(Data.TryLockPruefungsId(7), Is.True);
        // A second try on an id that is already held fails, even from the same thread.
        Assert.That(Data.TryLockPruefungsId(7), Is.False);

        // LockPruefungsId blocks, so it runs on the pool; the sleep gives it time to start waiting
        // before the unlock.
        var waiter = Task.Run(() => Data.LockPruefungsId(7));
        Thread.Sleep(50);
        Data.UnlockPruefungsId(7);

        // Wait returns true only if the waiter finished within five seconds, which means the
        // unlock woke it.
        Assert.That(waiter.Wait(TimeSpan.FromSeconds(5)), Is.True);
        // The waiter now holds id 7, so TryUnlock succeeds and id 7 is freed again.
        Assert.That(Data.TryUnlockPruefungsId(7), Is.True);
    }
}

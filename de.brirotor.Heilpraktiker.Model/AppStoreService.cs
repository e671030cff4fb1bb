/*
 * Wraps the in-app billing plugin in a lazily created singleton that prices store products,
 * restores earlier purchases and buys one product. Every operation outside the iOS price shortcut
 * connects to the billing service, does its work and disconnects in a finally block. Store errors
 * are swallowed and show up as an empty or partial price map or a false result. On Android,
 * product ids are lowercased for the store and mapped back to the caller's spelling. Restored
 * purchases go to DataService.PruefungGekauft, which records single sets or unlocks the full
 * version.
 */
using de.brirotor.Heilpraktiker.Common;
using Plugin.InAppBilling;

namespace de.brirotor.Heilpraktiker.Model;

public partial class AppStoreService
{
    private static AppStoreService instance;

    /// <summary>
    /// Created on first access and then reused; the constructor is protected, so other code reaches
    /// the service through this property.
    /// </summary>
    public static AppStoreService Instance => instance ?? (instance = new AppStoreService());
    /// <summary>
    /// Full-version tier ids start with this; DataService appends a three-digit tier from 010 to
    /// 120 and treats any bought product with this prefix as the full version.
    /// </summary>
    internal const string VollversionPrefix = "de.jalrera.hppsych.vollversion_";


    /// <summary>
    /// Maps each id the store knows to (price as a number, localized price text, description); ids
    /// the store does not return are absent, and an error leaves the entries added so far.
    /// </summary>
    public async Task<Dictionary<string, (double, string, string)>> GetVerfuegbarePruefungen(
        IEnumerable<string> pruefungen)
    {
        CrossInAppBilling.Current.InTestingMode = false;
        var res = new Dictionary<string, (double, string, string)>();
        // On iOS the store is not queried: every requested id gets the same fixed price and no
        // description, and no connection is opened or closed.
        if (SystemConfiguration.CurrentSystemType == SystemType.IOS)
        {
            foreach (var pruef in pruefungen)
                res.Add(pruef, (2.39, "2,39 €", null));

            return res;
        }

        try
        {
            var connected = await CrossInAppBilling.Current.ConnectAsync().ConfigureAwait(false);
            if (!connected) return res;

            List<InAppBillingProduct> produkte = null;
            // Starting at 1, the loop makes a single request; a ServiceUnavailable error only
            // reconnects and drops the count to 0, ending the loop with produkte still null.
            var retries = 1;
            while (retries > 0)
                try
                {
                    // Android is queried with lowercased ids; the loop at the end maps the answers
                    // back to the requested spelling.
                    var r = await CrossInAppBilling.Current
                        .GetProductInfoAsync(ItemType.InAppPurchase,
                            SystemConfiguration.CurrentSystemType == SystemType.Android
                                ? pruefungen.Select(s => s.ToLower()).ToArray()
                                : pruefungen.ToArray())
                        .ConfigureAwait(false);
                    produkte = r != null ? r.ToList() : null;
                    break;
                }
                catch (InAppBillingPurchaseException ex)
                {
                    if (ex.PurchaseError == PurchaseError.ServiceUnavailable)
                    {
                        await CrossInAppBilling.Current.DisconnectAsync().ConfigureAwait(false);
                        await CrossInAppBilling.Current.ConnectAsync().ConfigureAwait(false);
                        retries--;
                    }
                    else
                    {
                        break;
                    }
                }

            // A null result, or fewer products than requested, starts a second pass, e.g. asking
            // for 5 ids and getting 3 back.
            if (produkte?.Count != pruefungen.ToArray().Length)
            {
                if (SystemConfiguration.CurrentSystemType == SystemType.Android)
                {
                    // On Android each id is then requested on its own and the results are
                    // collected; an id with a null answer is skipped.
                    var ppr = pruefungen.Select(p => p.ToLower()).ToArray();
                    produkte = new List<InAppBillingProduct>();
                    foreach (var p in ppr)
                    {
                        retries = 1;
                        while (retries > 0)
                            try
                            {
                                var r = await CrossInAppBilling.Current
                                    .GetProductInfoAsync(ItemType.InAppPurchase, p).ConfigureAwait(false);
                                if (r == null) break;
                                produkte.AddRange(r);
                                break;
                            }
                            catch (InAppBillingPurchaseException ex)
                            {
                                if (ex.PurchaseError == PurchaseError.ServiceUnavailable)
                                {
                                    await CrossInAppBilling.Current.DisconnectAsync().ConfigureAwait(false);
                                    await CrossInAppBilling.Current.ConnectAsync().ConfigureAwait(false);
                                    // After a reconnect the thread is blocked for 500 ms, then the
                                    // count runs out and the next id is tried.
                                    Thread.Sleep(500);
                                    retries--;
                                }
                                else
                                {
                                    break;
                                }
                            }
                    }
                }
                else
                {
                    // Other platforms repeat the batch request once more, replacing produkte with
                    // its result.
                    retries = 1;
                    while (retries > 0)
                        try
                        {
                            var r = await CrossInAppBilling.Current
                                .GetProductInfoAsync(ItemType.InAppPurchase, pruefungen.ToArray())
                                .ConfigureAwait(false);
                            produkte = r != null ? r.ToList() : null;
                            break;
                        }
                        catch (InAppBillingPurchaseException ex)
                        {
                            if (ex.PurchaseError == PurchaseError.ServiceUnavailable)
                            {
                                await CrossInAppBilling.Current.DisconnectAsync().ConfigureAwait(false);
                                await CrossInAppBilling.Current.ConnectAsync().ConfigureAwait(false);
                                retries--;
                            }
                            else
                            {
                                break;
                            }
                        }
                }
            }

            if (produkte == null) return res;

            foreach (var produkt in produkte)
            {
                // First throws when no requested id matches the returned lowercase id; the outer
                // catch then returns the prices added before it.
                var pruefungId = SystemConfiguration.CurrentSystemType == SystemType.Android
                    ? pruefungen.First(p => p.ToLower() == produkt.ProductId)
                    : produkt.ProductId;
                // MicrosPrice is in millionths, so 2390000 becomes 2.39.
                res.Add(pruefungId, (produkt.MicrosPrice / 1000000d, produkt.LocalizedPrice, produkt.Description));
            }
        }
        catch
        {
        }
        finally
        {
            await CrossInAppBilling.Current.DisconnectAsync().ConfigureAwait(false);
        }

        return res;
    }

    public partial async Task<bool> KaeufeWiederherstellen()
    {
        var billing = CrossInAppBilling.Current;
        try
        {
            var connected = await billing.ConnectAsync().ConfigureAwait(false);
            if (!connected) return false;

            // Stays null if the query throws; the Where below then throws and the general catch
            // returns false.
            IEnumerable<InAppBillingPurchase> purchases = null;
            var retries = 3; // arbitrary value
            while (retries > 0)
                try
                {
                    purchases = await billing.GetPurchasesAsync(ItemType.InAppPurchase).ConfigureAwait(false);
                    break;
                }
                catch (InAppBillingPurchaseException purchaseEx)
                {
                    if (purchaseEx.PurchaseError == PurchaseError.ServiceUnavailable)
                    {
                        await CrossInAppBilling.Current.DisconnectAsync().ConfigureAwait(false);
                        await CrossInAppBilling.Current.ConnectAsync().ConfigureAwait(false);
                        retries--;
                    }

                    // Reached after any caught error, so at most one query is made whatever
                    // retries holds.
                    break;
                }

            // Only purchased or restored items are handed to DataService; a failure for one
            // product is swallowed so the rest are still recorded.
            foreach (var p in purchases.Where(k =>
                         k.State == PurchaseState.Purchased || k.State == PurchaseState.Restored))
                try
                {
                    DataService.Instance.PruefungGekauft(p.ProductId);
                }
                catch
                {
                }

            // True also when there was nothing to restore.
            return true;
        }
        catch (InAppBillingPurchaseException)
        {
            return false;
        }
        catch
        {
            return false;
        }
        finally
        {
            await billing.DisconnectAsync().ConfigureAwait(false);
        }
    }

    public async Task<bool> KaufePruefung(string pruefung)
    {
        var billing = CrossInAppBilling.Current;

        try
        {
            var connected = await billing.ConnectAsync().ConfigureAwait(false);
            if (!connected) return false;

            // Lowercased on Android, matching the ids used for the price lookup.
            var productId = SystemConfiguration.CurrentSystemType == SystemType.Android ? pruefung.ToLower() : pruefung;
            var purchase = await billing.PurchaseAsync(productId, ItemType.InAppPurchase).ConfigureAwait(false);

            if (purchase == null) return false;

            // Only a Purchased state is finalized; any other state ends in false.
            if (purchase.State == PurchaseState.Purchased)
            {
                // The finalize call yields (transaction id, success) pairs; if none matches,
                // FirstOrDefault gives the default pair, whose success is false.
                var transactionDetails =
                    (await CrossInAppBilling.Current.FinalizePurchaseAsync(purchase.TransactionIdentifier))
                    .FirstOrDefault(a => a.Item1 == purchase.TransactionIdentifier);
                if (transactionDetails.Item2)
                {
                    return true;
                }
            }
        }
        catch (InAppBillingPurchaseException)
        {
            return false;
        }
        catch (Exception ex)
        {
            return false;
        }
        finally
        {
            // Disconnects after every outcome, including the early returns.
            await billing.DisconnectAsync().ConfigureAwait(false);
        }

        return false;
    }
}

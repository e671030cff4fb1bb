// Stand-in for the Plugin.InAppBilling package (not served here): the store of the platform.
// It knows its own small catalogue of products and answers every purchase as unpaid; only a
// test's own call to RecordPurchase makes a product count as bought.
namespace Plugin.InAppBilling;

/// <summary>
/// Imitates the store plugin in memory: a fixed catalogue answers product queries with de-DE
/// prices, and only products put in through RecordPurchase are returned as bought; any other
/// purchase throws UserCancelled in this stub, where the real plugin opens the platform store's
/// purchase dialog.
/// </summary>
public enum ItemType { InAppPurchase, Subscription }

public enum PurchaseState { Purchased, Canceled, Refunded, PaymentPending, Restored, Unknown }

public enum PurchaseError { BillingUnavailable, DeveloperError, ItemUnavailable, GeneralError, UserCancelled, ServiceUnavailable }

public class InAppBillingPurchaseException(PurchaseError error) : Exception(error.ToString())
{
    public PurchaseError PurchaseError { get; } = error;
}

public class InAppBillingProduct
{
    public string ProductId { get; set; }
    public string Description { get; set; }
    public string LocalizedPrice { get; set; }
    public long MicrosPrice { get; set; }
}

public class InAppBillingPurchase
{
    public string ProductId { get; set; }
    public string TransactionIdentifier { get; set; }
    public PurchaseState State { get; set; }
}

public static class CrossInAppBilling
{
    public static InAppBilling Current { get; } = new();
}

public class InAppBilling
{
    private readonly Dictionary<string, InAppBillingPurchase> purchases = new();

    /// <summary>The store's products: id to (price, title).</summary>
    public Dictionary<string, (decimal Price, string Title)> Catalogue { get; } = new()
    {
        ["de.jalrera.hppsych.pruefung_001"] = (0m, "Einstiegsprüfung März 2023"),
        ["de.jalrera.hppsych.pruefung_002"] = (4.99m, "Prüfung Oktober 2023"),
        ["de.jalrera.hppsych.pruefung_003"] = (4.99m, "Prüfung März 2024"),
        ["de.jalrera.hppsych.fair_hp_heilpraktiker"] = (9.99m, "Fragenkatalog Heilpraktiker"),
    };

    public InAppBilling()
    {
        foreach (var tier in new[] { 10, 20, 30, 40, 50, 60, 70, 80, 90, 100, 110, 120 })
            Catalogue[$"de.jalrera.hppsych.vollversion_{tier:d3}"] = (tier - 0.01m, "Vollversion");
    }

    public bool InTestingMode { get; set; }

    public bool IsConnected { get; private set; }

    /// <summary>Only for tests: the store then reports this product as paid.</summary>
    public void RecordPurchase(string productId)
    {
        lock (purchases)
            purchases[productId] = new InAppBillingPurchase
                { ProductId = productId, TransactionIdentifier = Guid.NewGuid().ToString(), State = PurchaseState.Purchased };
    }

    /// <summary>
    /// Only sets IsConnected and reports true, unlike the real plugin, which connects to the
    /// platform's billing service.
    /// </summary>
    public Task<bool> ConnectAsync() => Task.FromResult(IsConnected = true);

    public Task DisconnectAsync()
    {
        IsConnected = false;
        return Task.CompletedTask;
    }

    public Task<IEnumerable<InAppBillingProduct>> GetProductInfoAsync(ItemType itemType, params string[] productIds)
    {
        var products = productIds.Where(Catalogue.ContainsKey).Select(id => new InAppBillingProduct
        {
            ProductId = id,
            Description = Catalogue[id].Title,
            MicrosPrice = (long)(Catalogue[id].Price * 1_000_000),
            LocalizedPrice = Catalogue[id].Price.ToString("0.00 €", System.Globalization.CultureInfo.GetCultureInfo("de-DE")),
        });
        return Task.FromResult(products.ToList().AsEnumerable());
    }

    public Task<IEnumerable<InAppBillingPurchase>> GetPurchasesAsync(ItemType itemType)
    {
        lock (purchases)
            return Task.FromResult(purchases.Values.ToList().AsEnumerable());
    }

    /// <summary>Unpaid unless a test recorded the product: the buyer cancels.</summary>
    public Task<InAppBillingPurchase> PurchaseAsync(string productId, ItemType itemType)
    {
        lock (purchases)
        {
            if (!purchases.TryGetValue(productId, out var purchase))
                throw new InAppBillingPurchaseException(PurchaseError.UserCancelled);
            return Task.FromResult(purchase);
        }
    }

    public Task<IEnumerable<(string Id, bool Success)>> FinalizePurchaseAsync(params string[] transactionIdentifiers)
    {
        lock (purchases)
            return Task.FromResult(transactionIdentifiers
                .Select(t => (t, purchases.Values.Any(p => p.TransactionIdentifier == t))).ToList().AsEnumerable());
    }
}

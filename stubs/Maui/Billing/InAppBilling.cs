// Stand-in for Plugin.InAppBilling: supported and connects; the store answers unpaid (no products, no purchases)
// unless a test's own call fills Products, Purchases or NextPurchase on InAppBillingImplementation.
namespace Plugin.InAppBilling;

public static class CrossInAppBilling
{
	private static readonly InAppBillingImplementation _current = new();

	public static bool IsSupported => true;

	public static IInAppBilling Current => _current;
}

public interface IInAppBilling
{
	Task<bool> ConnectAsync(bool enablePendingPurchases = true);

	Task DisconnectAsync();

	Task<IEnumerable<InAppBillingPurchase>> GetPurchasesAsync(ItemType itemType);

	Task<IEnumerable<(string Id, bool Success)>> FinalizePurchaseAsync(params string[] transactionIdentifier);

	Task<IEnumerable<InAppBillingProduct>> GetProductInfoAsync(ItemType itemType, params string[] productIds);

	Task<InAppBillingPurchase> PurchaseAsync(string productId, ItemType itemType);
}

/// <summary>The store stand-in. The app sees copies of the purchases it holds; only a test changes Products,
/// Purchases and NextPurchase.</summary>
public class InAppBillingImplementation : IInAppBilling
{
	private readonly object _lock = new();

	/// <summary>The products the store sells (GetProductInfoAsync); none by default.</summary>
	public List<InAppBillingProduct> Products { get; } = new();

	/// <summary>The purchases the store holds (GetPurchasesAsync); none by default.</summary>
	public List<InAppBillingPurchase> Purchases { get; } = new();

	/// <summary>What the next PurchaseAsync gives (then added to Purchases).</summary>
	public InAppBillingPurchase NextPurchase { get; set; }

	public void Reset()
	{
		lock (_lock)
		{
			Products.Clear();
			Purchases.Clear();
			NextPurchase = null;
		}
	}

	public Task<bool> ConnectAsync(bool enablePendingPurchases = true) => Task.FromResult(true);

	public Task DisconnectAsync() => Task.CompletedTask;

	public Task<IEnumerable<InAppBillingPurchase>> GetPurchasesAsync(ItemType itemType)
	{
		lock (_lock)
			return Task.FromResult<IEnumerable<InAppBillingPurchase>>(Purchases.Select(p => p.Copy()).ToList());
	}

	/// <summary>Acknowledges the purchases; the store answers later, as a real one does.</summary>
	public async Task<IEnumerable<(string Id, bool Success)>> FinalizePurchaseAsync(params string[] transactionIdentifier)
	{
		await Task.Yield();
		lock (_lock)
		{
			var results = new List<(string Id, bool Success)>();
			foreach (var id in transactionIdentifier)
			{
				var purchase = Purchases.FirstOrDefault(p => p.TransactionIdentifier == id);
				var success = purchase != null;
				if (success)
					purchase.IsAcknowledged = true;
				results.Add((id, success));
			}
			return results;
		}
	}

	public Task<IEnumerable<InAppBillingProduct>> GetProductInfoAsync(ItemType itemType, params string[] productIds)
	{
		lock (_lock)
			return Task.FromResult<IEnumerable<InAppBillingProduct>>(Products.Where(p => productIds.Contains(p.ProductId)).ToList());
	}

	/// <summary>
	/// productId and itemType are ignored: this stub hands over NextPurchase, unlike the real
	/// plugin, which buys the product named.
	/// </summary>
	public Task<InAppBillingPurchase> PurchaseAsync(string productId, ItemType itemType)
	{
		lock (_lock)
		{
			var purchase = NextPurchase;
			NextPurchase = null;
			Purchases.Add(purchase);
			return Task.FromResult(purchase.Copy());
		}
	}
}

public enum ItemType
{
	/// <summary>
	/// Only InAppPurchase here. The real plugin also has consumable and subscription types.
	/// </summary>
	InAppPurchase,
}

public enum PurchaseState
{
	Purchased,
	Canceled,
	Failed,
	Restored,
	PaymentPending,
}

public class InAppBillingPurchase
{
	public string TransactionIdentifier { get; set; }

	public string ProductId { get; set; }

	public PurchaseState State { get; set; }

	public bool? IsAcknowledged { get; set; }

	public string OriginalJson { get; set; }

	internal InAppBillingPurchase Copy() => (InAppBillingPurchase)MemberwiseClone();
}

public class InAppBillingProduct
{
	public string ProductId { get; set; }

	public string LocalizedPrice { get; set; }
}

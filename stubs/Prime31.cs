// Stand-in for the Prime31 Google In-App Billing plugin (not its code): a plain billing service.
// Billing is supported and the inventory lists the store's coin packs with prices, but every
// purchase answers unpaid (purchase failed) unless a test's own call to ApprovePurchasesForTest
// has set it to succeed. Events arrive on a later frame, as the plugin's do.
using System;
using System.Collections.Generic;

public enum GooglePurchaseState { Purchased }

public class GooglePurchase
{
	public string productId { get; set; }
	public string orderId { get; set; }
	public string packageName { get; set; }
	public long purchaseTime { get; set; }
	public GooglePurchaseState purchaseState { get; set; }
	public string purchaseToken { get; set; }
	public string signature { get; set; }
}

public class GoogleSkuInfo
{
	public string productId { get; set; }
	public string price { get; set; }
	public string priceCurrencyCode { get; set; }
}

public static class GoogleIABManager
{
	public static event Action billingSupportedEvent;
	public static event Action<List<GooglePurchase>, List<GoogleSkuInfo>> queryInventorySucceededEvent;
	public static event Action<string> queryInventoryFailedEvent;
	public static event Action<GooglePurchase> purchaseSucceededEvent;
	public static event Action<string> purchaseFailedEvent;
	public static event Action<GooglePurchase> consumePurchaseSucceededEvent;
	public static event Action<string> consumePurchaseFailedEvent;

	internal static void Raise(Action raise) { StandInRunner.Later(raise); }
	internal static void BillingSupported() { Raise(() => { if (billingSupportedEvent != null) billingSupportedEvent(); }); }
	internal static void InventorySucceeded(List<GooglePurchase> owned, List<GoogleSkuInfo> skus) { Raise(() => { if (queryInventorySucceededEvent != null) queryInventorySucceededEvent(owned, skus); }); }
	internal static void PurchaseSucceeded(GooglePurchase purchase) { Raise(() => { if (purchaseSucceededEvent != null) purchaseSucceededEvent(purchase); }); }
	internal static void PurchaseFailed(string error) { Raise(() => { if (purchaseFailedEvent != null) purchaseFailedEvent(error); }); }
	internal static void ConsumeSucceeded(GooglePurchase purchase) { Raise(() => { if (consumePurchaseSucceededEvent != null) consumePurchaseSucceededEvent(purchase); }); }
	internal static void ConsumeFailed(string error) { Raise(() => { if (consumePurchaseFailedEvent != null) consumePurchaseFailedEvent(error); }); }
}

public static class GoogleIAB
{
	/// <summary>The products set up in the store console: product id and price.</summary>
	public static readonly Dictionary<string, string> catalogue = new Dictionary<string, string>
	{
		{ "bubblepackfree1", "$0.99" }, { "bubblepackfree2", "$1.99" }, { "bubblepackfree3", "$4.99" },
		{ "bubblepackfree4", "$9.99" }, { "bubblepackfree5", "$19.99" }, { "bubblepackfree6", "$39.99" }
	};
	/// <summary>Purchased and not yet consumed.</summary>
	public static readonly List<GooglePurchase> owned = new List<GooglePurchase>();
	public static readonly List<string> calls = new List<string>();
	static int approvedPurchases;

	/// <summary>Only for tests: lets the next <paramref name="count"/> purchases be paid.</summary>
	public static void ApprovePurchasesForTest(int count)
	{
		approvedPurchases = count;
	}

	public static void init(string publicKey)
	{
		calls.Add("init");
		GoogleIABManager.BillingSupported();
	}

	public static void queryInventory(string[] skus)
	{
		calls.Add("queryInventory " + string.Join(",", skus));
		List<GoogleSkuInfo> found = new List<GoogleSkuInfo>();
		foreach (string sku in skus)
		{
			if (catalogue.ContainsKey(sku))
			{
				found.Add(new GoogleSkuInfo { productId = sku, price = catalogue[sku], priceCurrencyCode = "USD" });
			}
		}
		GoogleIABManager.InventorySucceeded(new List<GooglePurchase>(owned), found);
	}

	public static void purchaseProduct(string sku)
	{
		calls.Add("purchaseProduct " + sku);
		if (!catalogue.ContainsKey(sku))
		{
			GoogleIABManager.PurchaseFailed("Item unavailable: " + sku);
		}
		else if (approvedPurchases <= 0)
		{
			GoogleIABManager.PurchaseFailed("Payment declined: purchase not paid");
		}
		else
		{
			approvedPurchases--;
			GooglePurchase purchase = new GooglePurchase
			{
				productId = sku,
				orderId = "GPA." + Guid.NewGuid().ToString("N").Substring(0, 20),
				packageName = "com.example.app",
				purchaseTime = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds(),
				purchaseState = GooglePurchaseState.Purchased,
				purchaseToken = Guid.NewGuid().ToString("N"),
				signature = string.Empty
			};
			owned.Add(purchase);
			GoogleIABManager.PurchaseSucceeded(purchase);
		}
	}

	public static void consumeProduct(string sku)
	{
		calls.Add("consumeProduct " + sku);
		GooglePurchase purchase = owned.Find(p => p.productId == sku);
		if (purchase == null)
		{
			GoogleIABManager.ConsumeFailed("Item not owned: " + sku);
		}
		else
		{
			owned.Remove(purchase);
			GoogleIABManager.ConsumeSucceeded(purchase);
		}
	}
}

namespace Prime31
{
	public class P31Error { }
}

namespace P31RestKit
{
	/// <summary>The namespace the game imports; nothing in it is called.</summary>
	internal static class Namespace { }
}

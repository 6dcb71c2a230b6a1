using System;
using System.Collections.Generic;
using UnityEngine;
using MiniJSON;

public class IAPManager : MonoBehaviour
{
	private const string googleIABKey = "YOUR_GOOGLE_PLAY_PUBLIC_KEY";
	
	public static event System.Action		productsRetrievedEvent;
	public static event Action<string>		purchaseSuccessfulEvent;
	public static event System.Action		purchaseFailedEvent;

	private IAPManager()
	{

	}
	
	private static IAPManager instance = null;
	public static IAPManager Instance
	{
		get 
		{
			if (instance == null)
			{
				// Created lazily on first access and placed under Main's manager parent, so Main
				// must already exist when Instance is first read.
				GameObject go = new GameObject("IAPManager");
				instance = go.AddComponent<IAPManager>();
				go.transform.parent = Main.Instance.managerParent.transform;
			}
			
			return instance;
		}
	}
	
	/// <summary>
	/// Hold the product being verified between the purchase callback (or the stored-receipt replay)
	/// and FinalisePurchase, which reads transitProductID instead of its parameters.
	/// </summary>
	private string transitReceipt;
	private string transitProductID;

	/// <summary>
	/// Set only by the billing-supported callback; until then Purchase shows the unsupported popup
	/// instead of starting a purchase.
	/// </summary>
	private bool billingSupported = false;

	private Dictionary<string, GoogleSkuInfo> products;
	public Dictionary<string, GoogleSkuInfo> Products
	{
		get { return products; }
	}

	private bool purchaseMade = false;
	public bool PurchaseMade
	{
		get { return purchaseMade; }
	}

	void Awake()
	{
		// Only one instance may live: a later copy destroys its GameObject and returns before
		// MyAwake, so it never initialises billing or subscribes to events. Its OnDestroy still
		// runs Detach, which does nothing here because removing a handler that was never added has
		// no effect.
		if (instance != null && instance != this)
		{
			Destroy(gameObject);
			return;
		}
		else if (instance == null)
		{
			instance = GetComponent<IAPManager>();
		}

		// Keeps the manager and its event subscriptions alive across scene loads.
		DontDestroyOnLoad(this);

		MyAwake();
	}
	
	void MyAwake()
	{
		products = new Dictionary<string, GoogleSkuInfo>();
		// Billing is initialised before Attach subscribes to the billing events.
		GoogleIAB.init(googleIABKey);

		// GetInt returns 0 when the key was never written, which gives false; FinalisePurchase
		// stores 1, which gives true.
		purchaseMade = Convert.ToBoolean(PlayerPrefs.GetInt("IAP_PURCHASE"));
		
		Attach();
	}

	void OnDestroy()
	{
		Detach();
	}
	
	void Attach()
	{
		NetworkComm.requestSuccessful += requestSuccess;
		NetworkComm.requestFailed += requestFailed;
		
		GoogleIABManager.billingSupportedEvent += billingSupportedEvent;
		
		GoogleIABManager.queryInventorySucceededEvent += productsRetrievedEvent_Android;
		GoogleIABManager.queryInventoryFailedEvent += productsFailedRetrieveEvent_Android;
		GoogleIABManager.purchaseSucceededEvent += purchaseSucceededEvent_Android;
		GoogleIABManager.purchaseFailedEvent += purchaseFailed;
		
		GoogleIABManager.consumePurchaseSucceededEvent += consumePurchaseSuccessful;
		GoogleIABManager.consumePurchaseFailedEvent += consumePurchaseFailed;
	}
	
	void Detach()
	{
		NetworkComm.requestSuccessful -= requestSuccess;
		NetworkComm.requestFailed -= requestFailed;
		
		GoogleIABManager.billingSupportedEvent -= billingSupportedEvent;
		
		GoogleIABManager.queryInventorySucceededEvent -= productsRetrievedEvent_Android;
		GoogleIABManager.queryInventoryFailedEvent -= productsFailedRetrieveEvent_Android;
		GoogleIABManager.purchaseSucceededEvent -= purchaseSucceededEvent_Android;
		GoogleIABManager.purchaseFailedEvent -= purchaseFailed;
		
		GoogleIABManager.consumePurchaseSucceededEvent -= consumePurchaseSuccessful;
		GoogleIABManager.consumePurchaseFailedEvent -= consumePurchaseFailed;
	}
	
	/// <summary>
	/// NetworkComm raises these events for every request, so only responses tagged "iap" are
	/// handled here. Convert.ToBoolean accepts "true" or "false" in any letter case and throws on
	/// other text.
	/// </summary>
	void requestSuccess(string id, string json)
	{
		if (id == "iap")
		{
			if(Convert.ToBoolean(json)){
				FinalisePurchase(null, string.Empty);
			} else {
				Main.Instance.HideLoader();
				if (purchaseFailedEvent != null) purchaseFailedEvent();
				PopupManager.Instance.Push(PopupLayout.Popup_PurchaseFailed);
			}
			
			// The stored receipt is cleared once the server has answered, whether the answer was
			// approval or rejection. A transport failure is handled by requestFailed, which leaves
			// the receipt in place.
			PlayerPrefs.SetString("IAP_TransitJson", string.Empty);
			PlayerPrefs.Save();
		}
	}
	
	void requestFailed(string id, string error)
	{
		if (id == "iap")
		{
			// keep the stored receipt so it is sent again on the next start
			Main.Instance.HideLoader();
			if (purchaseFailedEvent != null) purchaseFailedEvent();
			PopupManager.Instance.Push(PopupLayout.Popup_PurchaseFailed);
		}
	}
	
	
	/// <summary>
	/// Products are requested only after billing is confirmed, which starts the chain: inventory,
	/// then replay of any stored receipt.
	/// </summary>
	void billingSupportedEvent()
	{
		billingSupported = true;
		RequestProducts();
	}
	
	void productsRetrievedEvent_Android(List<GooglePurchase> userPurchases, List<GoogleSkuInfo> purchaseInfo)
	{
		//append the list to the product dictionary
		foreach (GoogleSkuInfo pn in purchaseInfo)
		{
			// Every queried SKU is consumed, so consumable products can be bought again.
			GoogleIAB.consumeProduct(pn.productId);
			// Dictionary.Add throws if the key is already present, so each product id may arrive
			// only once over the object's life.
			products.Add(pn.productId, pn);
		}
		
		// Runs after the dictionary is filled because FinalisePurchase reads products[id] and
		// would throw for an id not yet retrieved.
		CheckReceipts();
	}
	
	void productsFailedRetrieveEvent_Android(string error)
	{
		Debug.Log("IAP - FAILED PRODUCTS ANDROID: " + error);
	}
	
	void purchaseSucceededEvent_Android(GooglePurchase purchase)
	{
		GoogleIAB.consumeProduct(purchase.productId);
		
		transitProductID = purchase.productId;
		transitReceipt = purchase.purchaseToken;

		// The store's purchase fields are copied into a nested receipt object. It is wrapped with
		// the product id, a fresh GUID identifier and the platform name, then serialised to JSON
		// for server verification.
		Dictionary<string, object> i = new Dictionary<string, object>();
		i.Add("orderId", purchase.orderId);
		i.Add("packageName", purchase.packageName);
		i.Add("productId", purchase.productId);
		i.Add("purchaseTime", purchase.purchaseTime);
		i.Add("purchaseState", purchase.purchaseState);
		i.Add("purchaseToken", purchase.purchaseToken);
		i.Add("signature", purchase.signature);
		
		string t = Helper.GenerateGUID();

		Dictionary<string, object> j = new Dictionary<string, object>();
		j.Add("product",	purchase.productId);
		j.Add("identifier",	t);
		j.Add("receipt",	i);
		j.Add("platform",	"google");
		
		string JSONPurchased = Json.Serialize(j);
		Debug.Log("IAP SAVE - SETTING JSON: " + JSONPurchased);
		// The JSON is saved before posting, so if the app stops or the request fails,
		// CheckReceipts sends it again after the next inventory query.
		PlayerPrefs.SetString("IAP_TransitJson", JSONPurchased);
		PlayerPrefs.Save();
		
		NetworkComm.Instance.PostIAPVerification("iap", JSONPurchased);
	}
	
	void consumePurchaseSuccessful(GooglePurchase purchase)
	{
	}

	void consumePurchaseFailed(string error)
	{
	}

	/// <summary>
	/// Public entry so other code can trigger the same failure handling as the billing plugin's
	/// failure event.
	/// </summary>
	public void PurchaseFailed(string error)
	{
		purchaseFailed(error);
	}
	
	void purchaseFailed(string error)
	{
		SwrveComponent.Instance.SDK.NamedEvent("monetization.store.purchase_failed", null);

		Main.Instance.HideLoader();
		if (purchaseFailedEvent != null) purchaseFailedEvent();
		PopupManager.Instance.Push(PopupLayout.Popup_PurchaseFailed);
	}
	
	/// <summary>
	/// Unlike purchaseFailed, this records a cancellation and restores the UI without raising
	/// purchaseFailedEvent or showing a popup.
	/// </summary>
	void purchaseCancelled(string error)
	{
		SwrveComponent.Instance.SDK.NamedEvent("monetization.store.purchase_cancelled", null);

		Main.Instance.HideLoader();
		Main.Instance.SetFadePanel(true, Main.FadeHeight.Low);
	}

	public void RequestProducts()
	{
		List<string> itemList = new List<string>();
		
		foreach (ProductData pn in GameManifest.Instance.ListOfProductData)
		{
			itemList.Add(pn.id);
		}
		// The exclusive offer id is queried together with every product id from the manifest.
		itemList.Add("exclusiveoffer");
		GoogleIAB.queryInventory(itemList.ToArray());
	}
	
	public GoogleSkuInfo GetGoogleProductFromID(string ID)
	{
		// Returns null for ids that the inventory query has not returned yet.
		if (products.ContainsKey(ID)) return products[ID];
		return null;
	}
	
	public void Purchase(string productID)
	{

		if (billingSupported)
		{
			SwrveComponent.Instance.SDK.NamedEvent("monetization.store.start_purchase", null);
			SwrveComponent.Instance.SDK.NamedEvent("monetization.store.start_purchase." + productID, null);
			GoogleIAB.purchaseProduct(productID);
		}
		else
		{
			PopupManager.Instance.Push(PopupLayout.Popup_PurchasesUnsupported);
		}
		
	}
	
	public void PurchaseComplete(string id)
	{
		// This is a substring match, so any id containing "exclusive" goes to the offer rewards
		// instead of the coin lookup.
		if (id.Contains("exclusive"))
		{
			Main.Instance.ExclusiveOfferRewards();
		}
		else
		{
			bool dataFound = false;

			DebugUtils.Assert(GameManifest.Instance.ListOfProductData.Count > 0, "Product data count is: " + GameManifest.Instance.ListOfProductData.Count);

			foreach (ProductData pn in GameManifest.Instance.ListOfProductData)
			{
				Debug.Log("2: " + pn.id);
				if (pn.id == id)
				{
					Debug.Log("3");

					// mod stays 0, so the award equals the manifest coin count; for example,
					// pn.coins 500 gives coinsToAward 500.
					int mod = 0;

					if (OfferManager.Instance.IsVisible)
					{
						//no extra rewards, dismiss offer
						OfferManager.Instance.Dismiss();
					}

					DebugUtils.Assert(pn.coins > 0, "Data coin amount is: " + pn.coins + " on id: " + id);

					if (pn.coins > 0)
					{
						Debug.Log("5");
						Main.Instance.coinsToAward = pn.coins + mod;
						
						// SWRVE RECORD - COINS
						
						SwrveComponent.Instance.SDK.CurrencyGiven("coins", Main.Instance.coinsToAward);

						dataFound = true;
					}
					// Stops at the first manifest entry with a matching id, even when its coin
					// count is not positive; in that case dataFound stays false.
					break;
				}
			}

			DebugUtils.Assert(dataFound, "Could not find product id '" + id + "' in list of products to award from purchase");

			// Falls back to fixed amounts for the listed free pack ids. Any other unmatched id
			// leaves coinsToAward at its previous value.
			if (!dataFound)
			{
				switch(id)
				{
					case "bubblepackfree1":
						Main.Instance.coinsToAward = 1000;
						break;
					case "bubblepackfree2":
						Main.Instance.coinsToAward = 2250;
						break;
					case "bubblepackfree3":
						Main.Instance.coinsToAward = 5650;
						break;
					case "bubblepackfree4":
						Main.Instance.coinsToAward = 15300;
						break;
					case "bubblepackfree5":
						Main.Instance.coinsToAward = 32900;
						break;
					case "bubblepackfree6":
						Main.Instance.coinsToAward = 70500;
						break;
				}
			}

			// While the coins popup is current, nothing is added here; the amount is left in
			// Main.Instance.coinsToAward.
			if (!(PopupManager.Instance.GetCurrentPopup() is Popup_Coins))
			{
				CurrencyManager.Instance.Add(Main.Instance.coinsToAward, false);
			}
		}
	}
	
	void productsFailed(string error)
	{
		// The loader is hidden only once Main's load count has reached 2, but the popup is always
		// pushed.
		if (Main.Instance.loadCount >= 2)
		{
			Main.Instance.HideLoader();
		}
		
		PopupManager.Instance.Push(PopupLayout.Popup_ProductsFailed);
	}

	void PurchaseAnalytics(string productID, string price)
	{
		Dictionary<string, string> parameters = new Dictionary<string, string>(){
			{"revenueValue", price},
			{"productID", productID}
		};
		
		// The exclusive offer and all other products are reported under two different event names.
		string coreEventName = productID == "exclusiveoffer" ? "neb21i" : "mpipdl";

		AnalyticsController.Instance.GenericReportWithParameters(coreEventName, parameters);

		Dictionary<string, string> parameters2 = new Dictionary<string, string>(){};
		
		string variant = productID;
		int tierNumber = -1;
		// Only the last character of the id is parsed; for example, "bubblepack3" ends in '3' and
		// gives "TIER3", while an id ending in a letter keeps the full id as the variant. An empty
		// id would throw on the index.
		if (int.TryParse(productID[productID.Length - 1].ToString(), out tierNumber))
		{
			variant = "TIER" + tierNumber.ToString();
		}
		parameters2.Add("PRESSED", variant);
	}

	void CheckReceipts()
	{
		string JSONRetrieved = PlayerPrefs.GetString("IAP_TransitJson");
		Debug.Log("IAP SAVE - GETTING JSON: " + JSONRetrieved);
		if (!string.IsNullOrEmpty(JSONRetrieved))
		{
			Dictionary<string, object> jsonR = (Dictionary<string, object>)Json.Deserialize(JSONRetrieved);
			// Restores the transit product id from the stored JSON so FinalisePurchase can award
			// the correct product once the server confirms it.
			string productR = Convert.ToString(jsonR["product"]);
			transitProductID = productR;
			NetworkComm.Instance.PostIAPVerification("iap", JSONRetrieved);
		}
	}

	void FinalisePurchase(string id = null, string price = "")
	{
		PlayerPrefs.SetInt("IAP_PURCHASE", 1);
		purchaseMade = true;

		//validation stuff
		id = transitProductID;

		Debug.Log("IAP SAVE - ID: " + id);
		Debug.Log("IAP SAVE - PRODUCT DATA COUNT: " + GameManifest.Instance.ListOfProductData.Count);
		//loop product data to retrieve equivalent coin amount

		foreach (ProductData pn in GameManifest.Instance.ListOfProductData)
		{
			//first find the data matching by id
			if (pn.id == id)
			{
				string currencyCode = string.Empty;
				// Throws if the id was not in the inventory result, which is why verification
				// replays wait for the inventory query.
				GoogleSkuInfo skuInfo = products[id];
				currencyCode = skuInfo.priceCurrencyCode;

				double unitsPrice = 0d;
				// If the price text cannot be parsed, the method returns here, before the loader
				// is hidden and before PurchaseComplete and purchaseSuccessfulEvent run.
				if (!double.TryParse(Helper.RemoveCurrencySymbol(skuInfo.price), out unitsPrice))
				{
					return;
				}

				if (pn.id.Contains("exclusive")) 
				{
					//exclusive offers
					SwrveComponent.Instance.SDK.Iap (1, id, unitsPrice, currencyCode);
				} 
				else 
				{
					//normal offers
					IapRewards r = new IapRewards("coins",(long)pn.coins);
					SwrveComponent.Instance.SDK.Iap (1, id, unitsPrice, currencyCode);
				}

				// The currency code is set before the purchase event is tracked, so the event is
				// recorded in that currency with the store's price string.
				AppsFlyer.setCurrencyCode(currencyCode);
				AppsFlyer.trackEvent("purchase", skuInfo.price);
			}
		}

		Main.Instance.HideLoader();
		// Coins or offer rewards are granted before listeners of purchaseSuccessfulEvent hear of
		// the purchase.
		PurchaseComplete(id);
		if (purchaseSuccessfulEvent != null) purchaseSuccessfulEvent(id);
	}
}

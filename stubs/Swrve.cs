// Stand-in for the Swrve Unity SDK (not its code): a plain analytics and messaging service that
// records what it is asked. No Swrve server is reached, so no remote resources or in-app messages
// ever arrive: resource reads return the defaults the game passes in.
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;
using Swrve;
using Swrve.Messaging;

public class SwrveComponent : MonoBehaviour
{
	static SwrveComponent instance;

	public SwrveSDK SDK = new SwrveSDK();
	public SwrveConfig Config = new SwrveConfig();

	public static SwrveComponent Instance
	{
		get
		{
			if (instance == null)
			{
				GameObject go = new GameObject("SwrveComponent");
				DontDestroyOnLoad(go);
				instance = go.AddComponent<SwrveComponent>();
			}
			return instance;
		}
	}

	public void Init(int appId, string apiKey)
	{
		SDK.Init(appId, apiKey, Config);
	}
}

public class SwrveConfig
{
	public HashSet<string> PushNotificationEvents { get; set; }
	public string AppStore { get; set; }
	public string GCMSenderId { get; set; }
}

public class SwrveSDK
{
	/// <summary>Every call, e.g. "NamedEvent ui.mainmenu.enter", "UserUpdate level=2".</summary>
	public readonly List<string> recorded = new List<string>();
	public readonly SwrveResourceManager ResourceManager = new SwrveResourceManager();
	public Action ResourcesUpdatedCallback;
	public ISwrveMessageListener GlobalMessageListener { get; set; }
	public ISwrveCustomButtonListener GlobalCustomButtonListener { get; set; }
	public ISwrvePushNotificationListener PushNotificationListener { get; set; }

	/// <summary>A random id kept in PlayerPrefs, as the SDK keeps one per install.</summary>
	public string UserId
	{
		get
		{
			string id = PlayerPrefs.GetString("Swrve.UserId");
			if (string.IsNullOrEmpty(id))
			{
				id = Guid.NewGuid().ToString();
				PlayerPrefs.SetString("Swrve.UserId", id);
			}
			return id;
		}
	}

	/// <summary>Starts the session; the (empty) resource set is loaded at once, so the resources
	/// callback fires.</summary>
	public void Init(int appId, string apiKey, SwrveConfig config)
	{
		recorded.Add("Init " + appId + " " + config.AppStore);
		if (ResourcesUpdatedCallback != null) { ResourcesUpdatedCallback(); }
	}

	public void NamedEvent(string name, Dictionary<string, string> payload = null)
	{
		recorded.Add("NamedEvent " + name + AnalyticsService.Format(payload));
	}

	public void UserUpdate(Dictionary<string, string> attributes)
	{
		recorded.Add("UserUpdate" + AnalyticsService.Format(attributes));
	}

	public void CurrencyGiven(string currency, double amount)
	{
		recorded.Add("CurrencyGiven " + currency + " " + amount.ToString(CultureInfo.InvariantCulture));
	}

	public void Purchase(string item, string currency, int cost, int quantity)
	{
		recorded.Add("Purchase " + item + " " + currency + " " + cost + " x" + quantity);
	}

	public void Iap(int quantity, string productId, double price, string currency)
	{
		recorded.Add("Iap " + productId + " x" + quantity + " " + price.ToString(CultureInfo.InvariantCulture) + " " + currency);
	}
}

public class SwrveResourceManager
{
	/// <summary>No resources arrive from a server here, so the default is returned.</summary>
	public T GetResourceAttribute<T>(string resourceId, string attributeName, T defaultValue)
	{
		return defaultValue;
	}
}

/// <summary>A reward attached to an in-app purchase report.</summary>
public class IapRewards
{
	public readonly Dictionary<string, long> currencies = new Dictionary<string, long>();

	public IapRewards(string currencyName, long amount)
	{
		currencies.Add(currencyName, amount);
	}
}

namespace Swrve
{
	public interface ISwrvePushNotificationListener
	{
		void OnNotificationReceived(Dictionary<string, object> notificationJson);
		void OnOpenedFromPushNotification(Dictionary<string, object> notificationJson);
	}
}

namespace Swrve.Messaging
{
	public interface ISwrveMessageListener
	{
		void OnShow(SwrveMessageFormat format);
		void OnShowing(SwrveMessageFormat format);
		void OnDismiss(SwrveMessageFormat format);
	}

	public interface ISwrveCustomButtonListener
	{
		void OnAction(string customAction);
	}

	public class SwrveMessage
	{
		public float BackgroundAlpha { get; set; }
	}

	public class SwrveMessageFormat
	{
		public SwrveMessage Message { get; private set; }
	}
}

/*
 * Keeps the player's coin balance and saves it to PlayerPrefs after each accepted change. Gains
 * are reported to the Swrve SDK. On first launch no stored value exists, so MyAwake seeds the
 * balance from the manifest's starting coins.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class CurrencyManager : MonoBehaviour
{
	private int coins;

	private static CurrencyManager instance;

	public int Coins
	{
		get
		{
			return this.coins;
		}
	}

	public static CurrencyManager Instance
	{
		get
		{
			if (CurrencyManager.instance == null)
			{
				GameObject gameObject = new GameObject("CurrencyManager");
				CurrencyManager.instance = gameObject.AddComponent<CurrencyManager>();
				gameObject.transform.parent = Main.Instance.managerParent.transform;
			}
			return CurrencyManager.instance;
		}
	}

	private CurrencyManager()
	{
	}

	/// <summary>
	/// A change that would take the balance below zero is dropped entirely, not clamped: with 10
	/// coins, Add(-15) leaves 10. Only positive amounts are reported, and only when sendSwrve is
	/// true.
	/// </summary>
	public void Add(int amount, bool sendSwrve = true)
	{
		if (this.coins + amount < 0)
		{
			return;
		}
		this.coins += amount;
		PlayerPrefs.SetInt("BRICKS_TOTAL", this.coins);
		if (sendSwrve && amount > 0)
		{
			SwrveComponent.Instance.SDK.CurrencyGiven("coins", amount);
			Dictionary<string, string> userData = new Dictionary<string, string>();
			userData.Add("coin_balance", CurrencyManager.Instance.Coins.ToString());
			SwrveComponent.Instance.SDK.UserUpdate(userData);
		}
	}

	private void Awake()
	{
		if (CurrencyManager.instance != null && CurrencyManager.instance != this)
		{
			UnityEngine.Object.Destroy(base.gameObject);
			return;
		}
		if (CurrencyManager.instance == null)
		{
			CurrencyManager.instance = base.GetComponent<CurrencyManager>();
		}
		UnityEngine.Object.DontDestroyOnLoad(this);
		this.MyAwake();
	}

	private void MyAwake()
	{
		this.coins = PlayerPrefs.GetInt("BRICKS_TOTAL", -1);
		// -1 is the default for a missing key, so this branch runs only on a fresh install. Adding
		// startingCoins + 1 to -1 leaves exactly startingCoins, for example -1 + 101 = 100.
		if (this.coins == -1)
		{
			this.Add(GameManifest.Instance.GeneralData.startingCoins + 1, false);
			// Reported here because the Add above passes sendSwrve false; this call gives the
			// starting amount without the +1.
			SwrveComponent.Instance.SDK.CurrencyGiven("coins", GameManifest.Instance.GeneralData.startingCoins);
		}
	}
}

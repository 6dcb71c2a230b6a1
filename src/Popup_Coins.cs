/*
 * Shows the coin store and animates bought coins flying to the menu coin counter. Awake subscribes
 * to the ad and purchase events, and OnDestroy unsubscribes from them. A non-exclusive purchase
 * sets awardStep and awardsRemaining from Main.Instance.coinsToAward and spawns five coins at the
 * bought button. Update then moves each coin to the counter and credits one step as it lands.
 * Steps still unpaid when the popup is destroyed are credited in OnDestroy.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class Popup_Coins : FFPopup
{
	#region Variables
	/// <summary>
	/// Index into this list comes from the last digit of the purchased product ID, minus one.
	/// </summary>
	public List<IAPButtonScript> LST_Buttons;
	private List<GameObject> LST_Coins;
	public TextMesh L_ADText;
	
	/// <summary>
	/// Menu coin object, found on purchase, that flying coins are cloned from and move toward.
	/// </summary>
	private GameObject target;
	private int coinsToSpawn = 5;
	private int index;
	/// <summary>
	/// Counts coins not yet landed; while it is above zero, further purchases are ignored.
	/// </summary>
	private int awardsRemaining = 0;
	private int awardStep = 0;
	private bool dismiss = false;
	private bool purchased = false;
	#endregion

	#region Basics
	public override void Initialise ()
	{
		size = 54;
		showDismiss = true;
		anchor = Anchor.Center;
		title = "Get Coins";
	}

	void Awake()
	{
		SwrveComponent.Instance.SDK.NamedEvent("monetization.store.enter");
		LST_Coins = new List<GameObject>();
		ADManager.adSuccessfulEvent += adSuccessfulEvent;
		IAPManager.purchaseSuccessfulEvent+=purchaseSuccessful;
	}

	void OnDestroy()
	{
		SwrveComponent.Instance.SDK.NamedEvent("monetization.store.exit");
		// Pays the steps still in flight, e.g. 2 remaining at step 20 adds 40, so closing
		// mid-animation loses no coins.
		CurrencyManager.Instance.Add(awardStep*(awardsRemaining),false);
		Main.Instance.coinsToAward = 0;
		ADManager.adSuccessfulEvent -= adSuccessfulEvent;
		IAPManager.purchaseSuccessfulEvent-=purchaseSuccessful;
	}

	void OnEnable()
	{
		ScreenManager.Instance.DictOfSubScreens[SubScreen.SubScreen_MenuTop].transform.localPosition = new Vector3(0,17,0);
		L_ADText.gameObject.SetActive(ADManager.Instance.ADRetrieved);
		int count = 0;
		count = IAPManager.Instance.Products.Count;
		if ( count == 0 ) {
			IAPManager.Instance.RequestProducts ();
		}
	}
	#endregion

	#region Setup
	public void Setup(int price)
	{
		dismiss = true;
		// Picks the cheapest button that covers the shortfall, e.g. price 300 with 120 coins
		// leaves 180, so a 200-coin pack beats a 500 one; if none covers it, no badge is shown.
		int coinsMissing = price - CurrencyManager.Instance.Coins;
		IAPButtonScript target = null;
		foreach(IAPButtonScript script in LST_Buttons)
		{
			if(script.GetData.coins >= coinsMissing)
			{
				if(target != null)
				{
					if(script.GetData.coins < target.GetData.coins)
					{
						target = script;
					}
				}
				else
				{
					target = script;
				}
			}
		}
		if(target != null)
			target.GO_YouNeed.SetActive(true);
	}
	#endregion 

	#region Event Handling
	void purchaseSuccessful(string productID)
	{
		Debug.Log ("PI: " + productID);
		if ( productID.Contains("exclusive") == true ) {
			return;
		}

		if ( this.awardsRemaining > 0 )
			return;
		this.purchased = true;
		// awards the coins.
		target = GameObject.Find("GO_MenuCoin");
		this.awardsRemaining = coinsToSpawn;
		// Rounds up per coin: 100 over 5 coins gives 20 each, 101 gives 21 each.
		awardStep = Mathf.CeilToInt((float)Main.Instance.coinsToAward / (float)coinsToSpawn);
		Dictionary<string, string> eventParameters = new Dictionary<string,string>();
		eventParameters.Add("coin_balance", (CurrencyManager.Instance.Coins + Main.Instance.coinsToAward).ToString());
		SwrveComponent.Instance.SDK.UserUpdate(eventParameters);
		// Takes the last character as a digit, so an ID ending in 3 selects button 2; Convert
		// throws if that character is not numeric.
		index = Convert.ToInt32(productID.Substring(productID.Length - 1)) - 1;
		if ( index < LST_Buttons.Count ) {
			StartCoroutine (SpawnCoinsCR ());
		}

	}

	void adSuccessfulEvent()
	{
		L_ADText.gameObject.SetActive(true);
	}
	#endregion

	#region Coroutines
	IEnumerator SpawnCoinsCR()
	{
		// spawn and animate the object.
		for(int i = 0; i < coinsToSpawn; i++)
		{
			GameObject go = PrefabFactory.Instantiate(target);
			go.transform.parent = transform;
			go.transform.position = LST_Buttons[index].GO_CoinSpawnPoint.transform.position;
			LST_Coins.Add(go);
			yield return new WaitForSeconds(0.2f);
		}
	}
	#endregion

	void Update()
	{
		// Closes only after Setup was called and a purchase happened, once every coin has landed.
		if(LST_Coins.Count == 0 && dismiss && purchased)
			PopupManager.Instance.Pop();

		for(int i = 0; i < LST_Coins.Count; i++)
		{
			GameObject go = LST_Coins[i];
			GameObject spawn = LST_Buttons[index].GO_CoinSpawnPoint;
			float speed = 2.0f;
			// The step is scaled by the full spawn-to-target distance, so at speed 2 a coin
			// crosses it in about half a second whatever the layout.
			float dist = Vector3.Distance(spawn.transform.position,target.transform.position);

			Vector3 pos = new Vector3(target.transform.position.x,target.transform.position.y,target.transform.position.z);
			go.transform.position = Vector3.MoveTowards(go.transform.position,pos, dist*speed*Time.deltaTime);
			go.transform.localScale = Vector3.MoveTowards(go.transform.localScale, target.transform.localScale, dist * speed *Time.deltaTime);

			float distance = Vector3.Distance(go.transform.position,target.transform.position);
			float remove = 3.0f;
			float full = 10.0f;
			// Alpha fades from 1 at distance 10 to 0 at distance 3, e.g. 0.5 at distance 6.5.
			if(distance < full)
				go.renderer.material.color = new Color(1,1,1, (distance-remove) / (full-remove));
			// A coin within 3 units credits one step and is removed.
			if(distance < remove)
			{
				Main.Instance.PlaySound(Main.Instance.coinNoise,0.6f);
				CurrencyManager.Instance.Add(awardStep,false);
				awardsRemaining--;
				LST_Coins.Remove(go);
				Destroy(go);
			}
		}
	}

}

/*
 * Lives store popup that shows how many lives are missing and the refill timer, and animates
 * hearts into the menu life counter after a purchase. The purchase event sets livesToAward to the
 * missing lives and starts spawning one heart per missing life. Update flies each heart toward
 * GO_MenuLife, adds one life on arrival, and closes the popup once all have landed and lives are
 * full. Lives not yet delivered are added in OnDestroy.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Popup_Lives : FFPopup
{
	#region Variables
	public TextMesh L_Amount;
	public GameObject GO_HeartSpawnPoint;
	public GameObject GO_Heart;
	public TextMesh L_Cost;
	public TextMesh L_CostDrop;
	public TextMesh L_Timer;
	private List<GameObject> LST_Hearts;
	private GameObject target;
	/// <summary>
	/// True while any heart is still in flight.
	/// </summary>
	public bool IsTransitioning
	{
		get
		{
			return LST_Hearts.Count > 0;
		}
	}
	private int currentLives = 0;
	private int livesToAward = 0;
	
	#endregion
	#region Basics
	public override void Initialise ()
	{
		size = 55;
		showDismiss = true;
		anchor = Anchor.Center;
		title = "Buy Lives";
	}

	void Awake()
	{
		LST_Hearts = new List<GameObject>();
		Main.livesPurchasedEvent +=livesPurchased;
		// Both cost labels show the same configured price, with digit grouping.
		L_CostDrop.text = L_Cost.text = GameManifest.Instance.GeneralData.livesCost.ToString("N0");
		currentLives = LivesManager.Instance.Lives;
		ApplyChanges();
	}

	void OnEnable()
	{
		ScreenManager.Instance.DictOfSubScreens[SubScreen.SubScreen_MenuTop].transform.localPosition = new Vector3(0,17,0);
	}

	void OnDestroy()
	{
		// Credits hearts still in flight, so closing mid-animation loses no lives.
		LivesManager.Instance.Add(livesToAward,false,true);
		Main.livesPurchasedEvent -=livesPurchased;
	}
	#endregion
	#region Update
	void Update()
	{
		// Refreshes the missing-lives label only when the count changed elsewhere.
		if(currentLives != LivesManager.Instance.Lives) {
			currentLives = LivesManager.Instance.Lives;
			ApplyChanges();
		}

		if(LivesManager.Instance.Lives < GameManifest.Instance.GeneralData.maxLives)
		{
			// Timer in seconds, e.g. 125 shows 02:05.
			L_Timer.text = Mathf.FloorToInt((float)LivesManager.Instance.Timer/60.0f).ToString("D2") + ":" + Mathf.FloorToInt((float)LivesManager.Instance.Timer % 60.0f).ToString ("D2");
		}

		for(int i = 0; i < LST_Hearts.Count; i++)
		{
			GameObject go = LST_Hearts[i];
			GameObject spawn = GO_HeartSpawnPoint;
			float speed = 2.0f;
			// The step is proportional to the whole flight distance, so at speed 2 a heart crosses
			// it in about half a second.
			float dist = Vector3.Distance(spawn.transform.position,target.transform.position);
			
			Vector3 pos = new Vector3(target.transform.position.x,target.transform.position.y,target.transform.position.z);
			go.transform.position = Vector3.MoveTowards(go.transform.position,pos, dist*speed*Time.deltaTime);
			go.transform.localScale = Vector3.MoveTowards(go.transform.localScale, target.transform.localScale, dist * speed *Time.deltaTime);
			
			float distance = Vector3.Distance(go.transform.position,target.transform.position);
			float remove = 3.0f;
			float full = 10.0f;
			if(distance < full)
				go.renderer.material.color = new Color(1,1,1, (distance-remove) / (full-remove));
			if(distance < remove)
			{
				Main.Instance.PlaySound(Main.Instance.AC_Pop,0.6f);
				livesToAward--;	
				currentLives++;
				LivesManager.Instance.Add(1,true,true);
				LST_Hearts.Remove(go);
				// Steps back after removal so the heart shifted into this slot is not skipped.
				i--;
				Destroy(go);
				ApplyChanges();
				if (livesToAward == 0) {
					if(LivesManager.Instance.Lives >= GameManifest.Instance.GeneralData.maxLives)
						PopupManager.Instance.Pop();
				}
			}
		}
	}
	#endregion

	#region Apply Changes
	private void ApplyChanges() {
		// Shows the missing lives, e.g. max 5 with 2 lives gives x3.
		L_Amount.text = "x" + (GameManifest.Instance.GeneralData.maxLives - LivesManager.Instance.Lives);
	}
	#endregion
	
	#region Event Handling
	private void livesPurchased()
	{
		this.livesToAward = GameManifest.Instance.GeneralData.maxLives - LivesManager.Instance.Lives;
		target = GameObject.Find("GO_MenuLife");
		StartCoroutine(SpawnHeartsCR());

		AnalyticsController.Instance.GenericReportWithParameters("i9ee2w");
	}
	#endregion

	#region Coroutines
	IEnumerator SpawnHeartsCR()
	{
		// Recomputed locally; when started right after livesPurchased it equals the field's value.
		int livesToAward = GameManifest.Instance.GeneralData.maxLives - LivesManager.Instance.Lives;
		// spawn and animate the object.
		for(int i = 0; i < livesToAward; i++)
		{
			GameObject go = PrefabFactory.Instantiate(GO_Heart);
			go.transform.parent = transform;
			go.transform.position = GO_HeartSpawnPoint.transform.position;
			LST_Hearts.Add(go);
			yield return new WaitForSeconds(0.2f);
		}
	}
	#endregion

	private void EnableGameobjects(List<GameObject> objects, bool state)
	{
		foreach(GameObject go in objects)
		{
			go.SetActive(state);
		}
	}
}

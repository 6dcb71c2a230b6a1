/*
 * Shows a banner advert with a caption and a link in the menu header. Start shows the inspector
 * defaults. GetAd downloads a JSON description and then its image, and SetAd swaps them in.
 * lockBanner stays true while only the defaults show.
 */
using UnityEngine;
using System.Collections;

public class MenuHeaderAdScript : MonoBehaviour {

	public GameObject strapline;
	public GameObject advert;
	public Texture2D defaultAd;
	public string defaultText;
	public string defaultURL;
	public bool lockBanner;

	private string link;

	// Use this for initialization
	void Start () {
		SetAd (defaultAd, defaultText, defaultURL);
		lockBanner = true;
	}

	public string GetLink() {
		return link;
	}
	
	public void GetAd() {
		StartCoroutine(DownloadAd());
	
	}
	
	/// <summary>
	/// A null texture restores the default caption and link as well, so a default image is never
	/// paired with downloaded text.
	/// </summary>
	public void SetAd(Texture2D ad, string text, string url) {
		if (ad != null) {
			advert.renderer.material.mainTexture = ad;
			strapline.GetComponent<TextMesh>().text = text;
			link = url;
		} else {
			advert.renderer.material.mainTexture = defaultAd;
			strapline.GetComponent<TextMesh>().text = defaultText;
			link = defaultURL;
			lockBanner = true;
		}
	}
	
	IEnumerator DownloadAd() {		

		WWW w = new WWW((Main.Instance.isAndroid() ? "http://com.galvalor.bubblefree.s3.amazonaws.com/advert_android.json" : ((Main.Instance.isPro) ? "http://com.galvalor.bubble.s3.amazonaws.com/advert.json" : "http://com.galvalor.bubblefree.s3.amazonaws.com/advert.json")) + "?time=" + Time.time + "" + Screen.width);
		yield return w;
		
		string reply = w.text;
		// A missing reply, or one of three characters or fewer, counts as no advert.
		if (reply != null && reply.Length > 3) {
			Debug.Log(reply);
		
		var search = (System.Collections.IDictionary)MiniJSON.Json.Deserialize ( reply );
		string title = (string)search["strap_text"];
		string url_image = (string)search["advert_url"];
		string link = (string)search["advert_link"];
		
		WWW w2 = new WWW(url_image);
		yield return w2;
		
		Texture2D ad = string.IsNullOrEmpty(w2.error) ? w2.texture : null;
		SetAd(ad, title, link);
	
		// The banner unlocks only when the image download succeeded.
		lockBanner = (ad == null);
		} else {
			SetAd(defaultAd, defaultText, defaultURL);
			lockBanner = true;
		}
	}
}

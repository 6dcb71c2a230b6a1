/*
 * Downloads a JSON advert description, then its banner image, and shows the image as this object's
 * texture, moved along z to a hidden, top or bottom offset. Position requests are always stored,
 * but they only move and show the banner once a texture has arrived. A tap opens the advert link,
 * but only when it is an absolute http or https URL.
 */
using UnityEngine;
using System.Collections;
using MiniJSON;
using System.Collections.Generic;

public class AdBannerScript : MonoBehaviour {
	public float hiddenPos;
	public float topPos;
	public float bottomPos;
	
	public string outUrl;
	
	public AdPosition pos;
	
	/// <summary>
	/// Stays false until a texture is applied, so position changes made before then are recorded
	/// without moving or showing the banner.
	/// </summary>
	private bool hasAd = false;
	
	void Start() {
		this.pos = AdPosition.Hidden;
		this.transform.position = new Vector3(0, 0, hiddenPos);
		renderer.enabled = false;
	}
	
	public void SetAd(AdPosition p) {
		this.pos = p;
		if (hasAd) {
			switch (this.pos) {
				case AdPosition.Hidden:
					this.transform.position = new Vector3(0, 0, hiddenPos); 
					renderer.enabled = false;
					break;
				case AdPosition.Top:
					this.transform.position = new Vector3(0, 0, topPos); 
					renderer.enabled = true;
					break;
				case AdPosition.Bottom:
					this.transform.position = new Vector3(0, 0, bottomPos);
					renderer.enabled = true;
					break;
			}
		}
	}
	
	/// <summary>
	/// Stores the texture and link, marks the ad as present, then re-applies the stored position so
	/// a placement requested earlier takes effect now.
	/// </summary>
	public void SetAd(Texture2D ad, string url) {
		try {
			renderer.material.mainTexture = ad;
			outUrl = url;
			hasAd = true;
			SetAd(pos);
		} catch (System.SystemException e) {
		}
	}
	
	public void GetAdBanner() {
		StartCoroutine(GetAd());
	}
	
	/// <summary>
	/// Links that fail IsWebLink, including null or relative ones, are ignored.
	/// </summary>
	void Tapped() {
		if (IsWebLink(outUrl)) {
			Application.OpenURL(outUrl);
		}
	}
	
	private static bool IsWebLink(string url) {
		System.Uri link;
		if (!System.Uri.TryCreate(url, System.UriKind.Absolute, out link)) return false;
		return link.Scheme == System.Uri.UriSchemeHttp || link.Scheme == System.Uri.UriSchemeHttps;
	}
	
	IEnumerator GetAd(){
		// Cleared first, so SetAd(AdPosition) calls made during the download only record the
		// position.
		hasAd = false;
		// Appending Time.time makes each request URL differ from the last one.
		WWW w = new WWW((Main.Instance.isPro ? "http://ads-pro.example/advert_banner.json" : "http://ads-free.example/advert_banner.json") + "?time=" + Time.time);
		yield return w;
		string reply = w.text;
		
		// Set Advert
		if (reply != null && reply.Length > 3){
			Debug.Log(reply);
			IDictionary search = (IDictionary)Json.Deserialize(reply);
			string uri = (string)search["advert_link"];
			WWW w2 = new WWW((string)search["advert_url"]);
			yield return w2;
			Texture2D ad = w2.texture;
			SetAd(ad, uri);
		}
	}
}

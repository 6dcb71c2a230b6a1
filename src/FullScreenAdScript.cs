/*
 * Fetches, shows and hides a full-screen advert. GetAd downloads a JSON description for the
 * platform, then the advert image, and hands both to SetAd, which sets hasAd; a reply naming no
 * advert instead decides Main's disableInterstitial flag. ShowAd slides the advert in and holds
 * back the negative button behind a five-second countdown, while HideAd slides it out and starts a
 * new game.
 */
using System;
using System.Collections;
using MiniJSON;
using UnityEngine;

public class FullScreenAdScript : MonoBehaviour
{
    public GameObject advert;
    public GameObject positiveButton;
    public GameObject negativeButton;
    public bool isShown;
    public string skiptxt;
    private const string JSON_URL = "http://ads.example/background.json";
    private const string JSON_URL_ANDROID = "http://ads.example/background_android.json";
    public bool hasAd = false;
    string link;

    public string GetLink()
    {
        return link;
    }
    
    public void GetAd()
    {
        // hasAd stays false until a later SetAd succeeds, so callers can poll it while the
        // download runs.
        hasAd = false;
        StartCoroutine(DownloadAd());
    }

    void Update()
    {
    }

    public void SetAd(Texture2D ad, string url, string buttonText1, string buttonText2, string skptxt)
    {
        advert.renderer.material.mainTexture = ad;
        link = url;

        hasAd = false;

        FullScreenAdButtonScript buttonScript = positiveButton.GetComponent<FullScreenAdButtonScript>();
        if (buttonScript != null)
        {
            buttonScript.SetButton(buttonText1, buttonText2);
            skiptxt = skptxt;

            // hasAd becomes true only if the positive button carries FullScreenAdButtonScript.
            hasAd = true;
        }
    }

    public void HideAd()
    {
        // Plays the slide-in clip backwards from its end at 1.7 times speed, so leaving is quicker
        // than entering at 0.7.
        animation["SlideAdUp"].time = animation["SlideAdUp"].length;
        animation["SlideAdUp"].speed = -1.7f;
        animation.Play("SlideAdUp");

        isShown = false;

        StartCoroutine(MoveOn());
    }

    public void ShowAd()
    {
        isShown = true;

        animation["SlideAdUp"].time = 0;
        animation["SlideAdUp"].speed = 0.7f;
        animation.Play("SlideAdUp");

        negativeButton.GetComponent<FullScreenAdButtonScript>().SetFade(true);
        StartCoroutine(AllowNegative());
    }

    private IEnumerator MoveOn()
    {
        yield return new WaitForSeconds(0.15f);
        Main.Instance.NewGame();
    }

    private IEnumerator AllowNegative()
    {
        for (int i = 0; i < 5; i++)
        {
            // Shows 5, 4, 3, 2, 1, one per second, then the skip text, and re-enables the button
            // after five seconds.
            negativeButton.GetComponent<FullScreenAdButtonScript>().SetText("" + (5-i), string.Empty);
            yield return new WaitForSeconds(1f);
        }

        negativeButton.GetComponent<FullScreenAdButtonScript>().SetText(skiptxt, string.Empty);
        negativeButton.GetComponent<FullScreenAdButtonScript>().SetFade(false);
    }

    private IEnumerator DownloadAd()
    {
        Debug.Log("Getting Large Ad");

        WWW w = new WWW(Main.Instance.isAndroid() ? JSON_URL_ANDROID : JSON_URL);
        yield return w;
        string reply = w.text;

        // valid JSON response?
        if (reply != null && reply.Length > 3)
        {

            Debug.Log(reply);
            // A reply longer than three characters is treated as JSON. These locals shadow the
            // link and skiptxt fields, which only SetAd assigns.
            var search = (System.Collections.IDictionary)Json.Deserialize(reply);
            string link = (string)search["advert_url"];
            string buttonText1 = (string)search["button_text_line1"];
            string buttonText2 = (string)search["button_text_line2"];
            string skiptxt = (string)search["skip_button_text"];

            // Two marker values in advert_url mean there is no image: "DISABLE" sets
            // disableInterstitial, the other marker clears it, and an empty reply also clears it.
            if (!link.Equals("DISABLE") && !link.Equals("GREYSTRIPE"))
            {
                WWW w2 = new WWW((string)search["advert_image"]);
                yield return w2;
                Texture2D ad = w2.texture;

                SetAd(ad, link, buttonText1, buttonText2, skiptxt);
            }
            else if (link.Equals("GREYSTRIPE"))
            {
                Main.Instance.disableInterstitial = false;
                hasAd = false;
            }
            else
            {
                Main.Instance.disableInterstitial = true;
                hasAd = false;
            }
        }
        else
        {
            Main.Instance.disableInterstitial = false;
            hasAd = false;
        }
    }
}

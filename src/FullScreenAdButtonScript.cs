/*
 * Drives one button of the full-screen advert: two text lines and a faded, untappable state.
 */
using UnityEngine;

public class FullScreenAdButtonScript : MonoBehaviour
{
    public GameObject button;
    public GameObject text1;
    public GameObject text2;
    public bool isNegativeButton = false;

    void Start()
    {
    }

    public void SetButton(string t1, string t2)
    {
        SetText(t1, t2);
    }

    public void SetText(string t1, string t2)
    {
        text1.GetComponent<TextMesh>().text = t1;

        // The negative button shows only its first line, so its second TextMesh is left as it was.
        if (isNegativeButton == false)
        {
            text2.GetComponent<TextMesh>().text = t2;
        }
    }

    public void SetFade(bool fade)
    {
        Color buttonColor = button.renderer.material.color;
        Color text1Color = text1.renderer.material.color;
        Color text2Color = text2.renderer.material.color;

        // Fading halves the alpha of the button and both texts and turns off the button's
        // collider, so it cannot be tapped until SetFade(false) restores full alpha and the
        // collider.
        if (fade)
        {
            buttonColor.a = 0.5f;
            text1Color.a = 0.5f;
            text2Color.a = 0.5f;

            button.collider.enabled = false;
        }
        else
        {
            buttonColor.a = 1f;
            text1Color.a = 1f;
            text2Color.a = 1f;

            button.collider.enabled = true;
        }

        button.renderer.material.color = buttonColor;
        text1.renderer.material.color = text1Color;
        text2.renderer.material.color = text2Color;
    }
}

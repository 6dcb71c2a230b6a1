/*
 * Sets the guiText renderer's material to the fontColours entry indexed by targetColour, both on
 * Awake and whenever SetTextColour is called.
 */
using UnityEngine;

public class TextColourChange : MonoBehaviour {

public Color TextColour;
public FontColour targetColour;
public Material[] fontColours;
// Use this for initialization
	void Awake () {
	    SetColour();
    }

    public void SetTextColour(FontColour c)
    {
        targetColour = c;
        SetColour();
    }


    void SetColour()
    {
        if (guiText != null) 
            guiText.renderer.material = fontColours[(int)targetColour];
    }
}

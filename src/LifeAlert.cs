/*
 * A life feed row showing who requested or sent a life, with a selection toggle. Setup stores the
 * LifeData, applies the given selection, hides the loading blocker and writes the label. Tapping
 * flips the selection and makes the current Popup_LifeFeed recheck it. RefreshName rewrites the
 * label after looking the name up again.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class LifeAlert : MonoBehaviour
{
    public TextMesh L_Name;
    public GameObject GO_Pic;
    public GameObject BTN_Life;
    public GameObject GO_Selected;
    public GameObject GO_Background;
    public GameObject GO_Blocker;
    public Material MAT_defaultPic;
    public Material MAT_customPic;
    public MaterialTexture MT_Background;

    private LifeData data;
    private bool selected; //for friend selection
    public LifeData Data
    {
        get
        {
            return data;
        }
    }
    public bool Selected
    {
        get
        {
            return selected;
        }
    }

    public void RefreshName()
    {
        // If the sender is not in the user dictionary, the stored name stays and only the label is
        // rebuilt.
        if (UserManager.Instance.DictionaryOfUserData.ContainsKey(data.userFacebookID))
        {
            data.UserName = UserManager.Instance.DictionaryOfUserData[data.userFacebookID].name;
        }

        SetFirstName();
    }

    private void SetFirstName()
    {
        // Counts the leading run of letters; Remove then keeps only that run. For example "ab cd"
        // gives "ab", and a name starting with a non-letter gives an empty string.
        int firstNameLength = 0;
        foreach (char letter in data.UserName)
        {
            if (!char.IsLetter(letter))
                break;
            firstNameLength++;
        }
        string name = data.UserName.Remove(firstNameLength);
        // Any type other than Requested or Sent leaves the label text unchanged.
        switch (data.type)
        {
            case LifeCommState.Requested:
                L_Name.text = Helper.TruncateName(name + " requested a life", 24);
                break;
            case LifeCommState.Sent:
                L_Name.text = Helper.TruncateName(name + " sent you a life", 24);
                break;
        }
    }

    public void Setup(LifeData data, int position, bool selected)
    {
        this.data = data;
        Select(selected);
        GO_Blocker.SetActive(false);
        SetFirstName();
        StartCoroutine(GetPicture(data.userFacebookID));
        // The row index goes into the button's name, so a tap handler can tell the rows apart by
        // name.
        BTN_Life.name = "BTN_Life-" + position;
    }

    public void Loading(bool state)
    {
        GO_Blocker.SetActive(state);
    }

    public void Select(bool state)
    {
        selected = state;
        GO_Selected.SetActive(state);
    }

    public void Tapped(TouchState ts)
    {
        // Only the release of a touch toggles, so a single tap flips the selection once.
        if (ts == TouchState.Up)
        {
            Select(!selected);
            PopupManager.Instance.GetCurrentPopup().GetComponent<Popup_LifeFeed>().CheckSelection();
        }
    }


    private IEnumerator GetPicture(string id)
    {
        yield return 0;
        yield return 0;
    }

}

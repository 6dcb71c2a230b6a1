/*
 * A powerup selector button. Awake loads the powerup's price and unlock level into its texts once.
 * OnEnable, on each activation, chooses between the locked and unlocked visuals and enables or
 * disables the button script to match.
 */
using UnityEngine;
using System.Collections.Generic;

public class PowerupButton : MonoBehaviour
{
    public PowerupType type;
    public GameObject GO_Unlocked;
    public GameObject GO_Locked;
    public GameObject GO_Background;
    public List<TextMesh> LST_Price;
    public List<TextMesh> LST_UnlockLvl;
    public MaterialTexture MT_State;

    private PowerupData data;
    private int index;
    private bool unlocked;

    void Awake()
    {
        index = (int)type;
        data = GameManifest.Instance.GetPowerupData(type);
        // "N0" formats with group separators and no decimals.
        Helper.SetTextMeshList(ref LST_Price, data.coins.ToString("N0"));
        Helper.SetTextMeshList(ref LST_UnlockLvl, data.unlockLevel.ToString("N0"));
    }

    void OnDestroy()
    {
    }

    void OnEnable()
    {
        // An amount of -1 means locked, unless tempUnlockAllPowerups is set; any other amount,
        // including 0, counts as unlocked.
        unlocked = PowerupManager.Instance.GetAmount(type) == -1 && !GameManifest.Instance.GeneralData.tempUnlockAllPowerups ? false : true;
        if (unlocked)
        {
            GO_Unlocked.SetActive(true);
            GO_Locked.SetActive(false);
            GetComponent<GenericButtonScript>().enabled = true;
            // A positive amount jumps the animation to its end and shows the selected state.
            // Amount 0 keeps the current visual state.
            if (PowerupManager.Instance.GetAmount(type) > 0)
            {
                Helper.FinishAnim(animation, string.Empty);
                MT_State.ApplyMaterialChanges("powerup_select_selected");
            }
        }
        else
        {
            GO_Unlocked.SetActive(false);
            GO_Locked.SetActive(true);
            // The locked state turns off the button script; the unlocked state turns it back on.
            GetComponent<GenericButtonScript>().enabled = false;
        }
    }


    private void powerupAddedEvent(PowerupType type)
    {
        if (this.type == type)
        {
            GO_Locked.SetActive(false);
            GO_Unlocked.SetActive(true);
            animation.Play();

            MT_State.ApplyMaterialChanges("powerup_select_selected"); ;
        }
    }


    private void powerupUnlockedEvent(PowerupType type)
    {
        if (this.type == type)
        {
            GO_Locked.SetActive(false);
            GO_Unlocked.SetActive(true);
        }
    }
}

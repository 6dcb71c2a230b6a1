/*
 * Fills the extra panel of the power unlock popup: the icon art for Bomb, Freeze or Shield, and
 * three lines that quote the required rank and the coin cost.
 */
using UnityEngine;

public class PowerupUnlockPopupExtra : MonoBehaviour 
{
    public TextMesh[] lines;
    public GameObject powerup;

    public void Go(PowerupType pt, string unlockCost, string level)
    {
        // Any other type, Rainbow included, leaves the icon's material as it was.
        switch (pt)
        {
            case PowerupType.Bomb:
                powerup.GetComponent<MaterialTexture>().ApplyMaterialChanges("power_bomb");
                break;
            case PowerupType.Freeze:
                powerup.GetComponent<MaterialTexture>().ApplyMaterialChanges("power_freeze");
                break;
            case PowerupType.Shield:
                powerup.GetComponent<MaterialTexture>().ApplyMaterialChanges("power_shield");
                break;
        }

        // lines needs at least three entries. The two strings are inserted exactly as passed.
        lines[0].text = "You need rank " + level + " to";
        lines[1].text = "unlock this Boost or";
        lines[2].text = "unlock now for " + unlockCost + " coins?";
    }
}

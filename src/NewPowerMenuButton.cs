/*
 * Holds references to one power-up menu button's renderers, labels and settings, and hides parts
 * of it: the overlay at start and, on PackUp, the badge pieces and the right button.
 */
using UnityEngine;

public class NewPowerMenuButton : MonoBehaviour
{
    public GameObject rightButton;
    public GameObject powerup;
    public GameObject powerupOverlay;
    public GameObject powerupBadge;
    public GameObject powerupBadgeText;
    public GameObject powerupBadgePadlock;
    public TextMesh costUnlockText;
    public TextMesh unlockLevelText;
    public MaterialTexture iconMT;
    public MaterialTexture badgeMT;
    public int cost;
    public PowerupType type;
    
    public int unlockState;
    public int costState;

    private int amt = 0;

    /// <summary>
    /// Hides the overlay when the component loads; nothing in this class enables it again.
    /// </summary>
    void Awake()
    {
        powerupOverlay.renderer.enabled = false;
    }

    /// <summary>
    /// Leaves the power-up icon and overlay renderers untouched and resets both state fields to -1.
    /// </summary>
    public void PackUp()
    {
        powerupBadge.renderer.enabled = false;
        powerupBadgeText.renderer.enabled = false;
        powerupBadgePadlock.renderer.enabled = false;
        rightButton.renderer.enabled = false;
        unlockState = -1;
        costState = -1;
    }

	void Update () {
	
	}

    public void ActivateCost(bool yes)
    {
    }

    public void ActivateUnlock(bool yes)
    {
    }

    public void SetBadge(BadgeType bt)
    {
    }
}

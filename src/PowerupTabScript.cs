/*
 * Drives one power button in the game's power bar. Awake collects the button's normal-shader
 * materials and subscribes to PowerupManager.powerupAdded. After that, every stock change for this
 * type refreshes the locked or unlocked art and the amount label, and counts uses. Setup resets a
 * per-game use budget from the power data. Tapped either opens the unlock or buy flow or fires or
 * toggles the power. Main calls Started and Finished around the effect. A stock amount below zero
 * means locked, and zero or more means unlocked.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class PowerupTabScript : MonoBehaviour
{
    public PowerupType type;

    public List<TextMesh> L_Amounts;
    public List<TextMesh> L_Levels;

    public GameObject GO_Locked;
    public GameObject GO_Unlocked;
    public GameObject GO_Active;
    public GameObject GO_Empty;
    public GameObject GO_Full;
    public MaterialTexture MT_Main;
    public GameObject GO_Info;

    public Shader SH_Normal;
    public Shader SH_Grey;

    /// <summary>
    /// These materials had SH_Normal at Awake. Setup restores them to SH_Normal, and SetAmountText
    /// swaps them to SH_Grey once the per-game uses run out.
    /// </summary>
    private List<Material> LST_Mats;

    /// <summary>
    /// Uses left in the current game. Setup sets it to data.maxUses, and each negative stock change
    /// for this type lowers it.
    /// </summary>
    private int usesRemaining;
    private PowerupData data;
    /// <summary>
    /// Marks a collider enable for later. Update turns the collider on once the game has started,
    /// so the button can't be tapped before play begins.
    /// </summary>
    private bool enableCollider;

    public PowerupData Data
    {
        get
        {
            return data;
        }
    }

    /// <summary>
    /// Walks the whole hierarchy depth-first. Only materials that use SH_Normal at that moment are
    /// collected, so any other material is never greyed.
    /// </summary>
    public void RecurseMaterials(Transform trans)
    {
        if (trans.renderer && trans.renderer.material.shader == SH_Normal)
        {
            LST_Mats.Add(trans.renderer.material);
        }

        foreach (Transform t in trans)
        {
            RecurseMaterials(t);
        }
    }

    /// <summary>
    /// The list must exist before the recursion fills it, and data must be loaded here because
    /// OnEnable reads data.unlockLevel.
    /// </summary>
    void Awake()
    {
        LST_Mats = new List<Material>();
        RecurseMaterials(transform);
        
        data = GameManifest.Instance.GetPowerupData(type);

        PowerupManager.powerupAdded += SetAmountText;
    }

    void OnEnable()
    {
        GO_Info.SetActive(false);

        foreach (TextMesh m in L_Levels)
        {
            m.text = data.unlockLevel.ToString();
        }

        SetAmountText(type, PowerupManager.Instance.GetAmount(type));
    }

    void OnDestroy()
    {
        PowerupManager.powerupAdded -= SetAmountText;
    }

    /// <summary>
    /// Called per game. It restores the normal shader and turns the collider off; the collider only
    /// comes back through Update's deferred enable.
    /// </summary>
    public void Setup()
    {
        usesRemaining = data.maxUses;

        foreach (Material m in LST_Mats)
        {
            m.shader = SH_Normal;
        }

        collider.enabled = false;

        if (Main.Instance.TutorialCompleted)
        {
            enableCollider = true;
        }

        GO_Info.SetActive(false);

        // Zero or more means unlocked, even with no stock.
        if (PowerupManager.Instance.GetAmount(type) >= 0)
        {
            GO_Locked.SetActive(false);
            GO_Unlocked.SetActive(true);
            enableCollider = true;
        }
        else
        {
            GO_Locked.SetActive(true);
            GO_Unlocked.SetActive(false);
            enableCollider = false;
        }

        GO_Active.SetActive(false);
    }

    public IEnumerator ScaleCR(float time)
    {
        yield return new WaitForSeconds(time);

        GO_Info.SetActive(true);
        GO_Info.animation.Play();
    }

    /// <summary>
    /// Taps are ignored unless the state is Game, the ball is ready and no ball is firing.
    /// </summary>
    public void Tapped()
    {
        if (Main.Instance.state != AppState.Game || !Main.Instance.ballReady || Main.Instance.ballFiring)
        {
            return;
        }

        if (usesRemaining <= 0)
        {
            // Once the per-game uses are spent, the game pauses and a maxed popup shows instead of
            // any purchase or use.
            Main.Instance.Pause();
            Popup_PowerupMaxed pop = PopupManager.Instance.Push(PopupLayout.Popup_PowerupMaxed).GetComponent<Popup_PowerupMaxed>();
            pop.Setup(type);
            return;
        }

        Main.Instance.StopGetReadyCR();

        // PurchasingType is set before any popup is pushed, because the popups that follow have no
        // other way to learn the type.
        PowerupManager.Instance.PurchasingType = type;

        if (!PowerupManager.Instance.IsUnlocked(type))
        {
            ScreenManager.Instance.Push(ScreenType.Screen_Powerup);
            PopupManager.Instance.Push(PopupLayout.Popup_PowerupUnlock);
        }
        else if (PowerupManager.Instance.GetAmount(type) < 1)
        {
            ScreenManager.Instance.Push(ScreenType.Screen_Powerup);
            PopupManager.Instance.Push(PopupLayout.Popup_PowerupBuy);
        }
        else
        {
            switch (type)
            {
                // Shield and Freeze spend one unit and start at once, unless the effect is already
                // showing. Spending first raises powerupAdded with -1 while GO_Active is still
                // off, so SetAmountText counts that use.
                case PowerupType.Shield:
                case PowerupType.Freeze:
                    if (!GO_Active.activeInHierarchy)
                    {
                        PowerupManager.Instance.Add(type, -1);
                        Main.Instance.DoPowerup(type);
                        Main.Instance.dotReflection.ColourBubbles();
                    }
                    break;
                case PowerupType.Bomb:
                    // Bomb and Rainbow don't spend stock here. A second tap while the active
                    // bubble already has that type sets it back to NONE.
                    if (Main.Instance.ActiveBubble.GetBubbleType() == BubbleType.Bomb)
                    {
                        Main.Instance.SetActiveToPowerup(PowerupType.NONE);
                    }
                    else
                    {
                        Main.Instance.SetActiveToPowerup(type);
                    }
                    break;
                case PowerupType.Rainbow:
                    if (Main.Instance.ActiveBubble.GetBubbleType() == BubbleType.Rainbow)
                    {
                        Main.Instance.SetActiveToPowerup(PowerupType.NONE);
                    }
                    else
                    {
                        Main.Instance.SetActiveToPowerup(type);
                    }
                    break;
            }
        }
    }

    /// <summary>
    /// A locked power keeps its locked art and only loses the collider.
    /// </summary>
    public void Started()
    {
        collider.enabled = false;

        if (PowerupManager.Instance.GetAmount(type) < 0)
        {
            return;
        }
        GO_Active.SetActive(true);
        GO_Unlocked.SetActive(false);
    }

    public void Finished()
    {
        collider.enabled = true;
        GO_Active.SetActive(false);
        SetAmountText(type, PowerupManager.Instance.GetAmount(type));
    }

    /// <summary>
    /// A pending enable takes effect on the first frame after gameStarted is set, and the flag is
    /// then cleared so it happens only once.
    /// </summary>
    void Update()
    {
        if (Main.Instance.gameStarted && enableCollider)
        {
            enableCollider = false;
            collider.enabled = true;
        }
    }

    /// <summary>
    /// Updates come from OnEnable, Finished and the powerupAdded event. Changes for other types are
    /// ignored, and while GO_Active is showing the whole update is skipped, so uses aren't counted
    /// then.
    /// </summary>
    private void SetAmountText(PowerupType pt, int ptAmount)
    {
        if (GO_Active.activeInHierarchy)
        {
            return;
        }

        if (pt == type)
        {
            if (PowerupManager.Instance.GetAmount(pt) >= 0)
            {
                GO_Locked.SetActive(false);
                GO_Unlocked.SetActive(true);
                collider.enabled = true;
				MT_Main.gameObject.SetActive(true);
                MT_Main.ApplyMaterialChanges(Conversion.GetPowerupNameFromType(type));
            }
            else
            {
                GO_Locked.SetActive(true);
                GO_Unlocked.SetActive(false);
                GO_Active.SetActive(false);
                collider.enabled = false;
				MT_Main.gameObject.SetActive(false);
            }

            // A negative change counts as spent uses. With maxUses 3, three -1 changes bring
            // usesRemaining to 0, which greys the materials if the power is still unlocked.
            if (ptAmount < 0 && pt == type)
            {
                usesRemaining += ptAmount;

                if (usesRemaining <= 0 && PowerupManager.Instance.GetAmount(type) >=0 )
                {
                    foreach (Material m in LST_Mats)
                    {
                        m.shader = SH_Grey;
                    }
                }
            }

            foreach (TextMesh m in L_Amounts)
            {
                int amount = PowerupManager.Instance.GetAmount(type);

                // At zero the number text keeps its old value and only GO_Full and GO_Empty
                // switch.
                if (amount > 0)
                {
                    m.text = amount.ToString();
                    GO_Full.SetActive(true);
                    GO_Empty.SetActive(false);
                }
                else
                {
                    GO_Full.SetActive(false);
                    GO_Empty.SetActive(true);
                }
            }
        }
    }
}

/*
 * Shows a one-off explanation popup for a tooltip type and records that it has been seen. For the
 * four power tooltips, Setup raises the matching power tab by 32 units so it stays visible beside
 * the popup, and labels the buttons "Use now" when the player owns some of that power. Dismiss
 * lowers the tab again and then moves the app to the right state before closing. GetPowerupType
 * links a tooltip to its power, and Setup and Dismiss both call it, so they move the same tab.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Popup_Tooltip : FFPopup
{
    private TooltipType tooltip;
    private TooltipData data;
    private PowerupType powerToAward;

    public MaterialTexture MT_Main_Powerup;
    public MaterialTexture MT_Main_Misc;

    public List<TextMesh> LST_Button;
    public TextMesh L_Description;

    public PowerupType PowerToAward
    {
        get
        {
            return powerToAward;
        }
    }

    public TooltipType TooltipType
    {
        get
        {
            return tooltip;
        }
    }

    /// <summary>
    /// The popup is centred, and the standard dismiss button is off by default. Setup turns it back
    /// on through PopupManager only for the power tooltips.
    /// </summary>
    public override void Initialise()
    {
        size = 50.0f;
        showDismiss = false;
        anchor = Anchor.Center;
    }

    /// <summary>
    /// The tooltip is marked true in TooltipManager's dictionary as soon as Setup starts. This
    /// happens even if later steps fail.
    /// </summary>
    public void Setup(TooltipType tooltip)
    {
        this.tooltip = tooltip;

        data = GameManifest.Instance.GetTooltipData(tooltip);
        TooltipManager.Instance.DictionaryOfTips[tooltip] = true;

        switch (tooltip)
        {
            case TooltipType.Shield:
            case TooltipType.Bomb:
            case TooltipType.Freeze:
            case TooltipType.Rainbow:
                PopupManager.Instance.OverrideDismiss(true);
                break;
        }

        PopupManager.Instance.OverrideTitle(data.title);

        // The description is reflowed by Helper.BreakForTextMesh with 28 as its argument before it
        // goes into the TextMesh.
        L_Description.text = Helper.BreakForTextMesh(data.description, 28);

        // powerToAward is reset first and set only when the player owns at least one of the
        // matching power. A power tooltip with zero stock still raises the tab and shows the power
        // artwork, but its buttons read "OK".
        powerToAward = PowerupType.NONE;
        PowerupType pt = GetPowerupType();
        if (pt != PowerupType.NONE)
        {
            if (PowerupManager.Instance.GetAmount(pt) > 0)
            {
                powerToAward = pt;
            }

            // Move power off the list.
            foreach (PowerupTabScript t in Main.Instance.powerupTabs)
            {
                if (t.type == pt)
                {
                    t.transform.position += Vector3.up * 32.0f;
                }
            }
        }

        if (powerToAward != PowerupType.NONE)
        {
            foreach (TextMesh t in LST_Button)
            {
                t.text = "Use now";
            }
        }
        else
        {
            foreach (TextMesh t in LST_Button)
            {
                t.text = "OK";
            }
        }

        // Bomb gives "popup_bomb_tooltip". The artwork goes to the power slot when the tooltip
        // maps to a power, otherwise to the misc slot, and the unused slot is hidden.
        string assetName = "popup_" + tooltip.ToString().ToLower() + "_tooltip";

        if (pt != PowerupType.NONE)
        {
            MT_Main_Powerup.ApplyMaterialChanges(assetName);
            MT_Main_Misc.gameObject.SetActive(false);
        }
        else
        {
            MT_Main_Powerup.gameObject.SetActive(false);
            MT_Main_Misc.ApplyMaterialChanges(assetName);
        }

        TooltipManager.Instance.RecordSeen();

        // The event name uses the enum name without lower-casing, for example
        // "ui.tooltip_Bomb.enter".
        SwrveComponent.Instance.SDK.NamedEvent("ui.tooltip_" + tooltip.ToString() + ".enter");
    }

    /// <summary>
    /// The tab offset is undone first, and base.Dismiss runs last. If the game is over, the app
    /// goes to Rackup. If a game is in progress, it resumes only when this is the last popup on the
    /// stack (Count 1); otherwise it stays paused. If no game has started yet, the game is
    /// launched.
    /// </summary>
    public override void Dismiss()
    {
        PowerupType pt = GetPowerupType();

        foreach (PowerupTabScript t in Main.Instance.powerupTabs)
        {
            if (t.type == pt)
            {
                t.transform.position -= Vector3.up * 32.0f;
            }
        }

        if (Main.Instance.gameStarted)
        {
            if (Main.Instance.gameover)
            {
                Main.Instance.SwitchState(AppState.Rackup);
            }
            else // If the game was paused when the tooltip showed up.
            {
                if (PopupManager.Instance.Stack.Count == 1)
                {
                    Main.Instance.SwitchState(AppState.Game);
                }
            }
        }
        else // If the user got here as part of the first load.
        {
            Main.Instance.LaunchGame(false);
        }

        base.Dismiss();
    }

    /// <summary>
    /// Each of the four power tooltips maps to the power of the same name. Every other tooltip
    /// gives NONE, and Setup then skips moving any tab.
    /// </summary>
    public PowerupType GetPowerupType()
    {
        PowerupType pt = PowerupType.NONE;

        switch (tooltip)
        {
            case TooltipType.Shield:
                pt = PowerupType.Shield;
                break;
            case TooltipType.Bomb:
                pt = PowerupType.Bomb;
                break;
            case TooltipType.Freeze:
                pt = PowerupType.Freeze;
                break;
            case TooltipType.Rainbow:
                pt = PowerupType.Rainbow;
                break;
        }

        return pt;
    }
}

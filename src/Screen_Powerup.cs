/*
 * Records the latest powerup type reported by PowerupManager's added and unlocked events while the
 * screen exists, then uses them when the screen is dismissed. If both an added and an unlocked
 * type were seen, it pushes a tooltip popup for the added type. Otherwise it switches the app to
 * the Game state. Handlers are attached in Awake and removed in OnDestroy because the events are
 * reached through the type name, so they would otherwise keep the destroyed screen referenced.
 */
using UnityEngine;

public class Screen_Powerup : FFScreen
{
    private PowerupType powerupAdded = PowerupType.NONE;
    private PowerupType powerupUnlocked = PowerupType.NONE;


    private void Awake()
    {
        PowerupManager.powerupAdded += powerupAddedEvent;
        PowerupManager.powerupUnlocked += powerupUnlockedEvent;
    }
    private void OnDestroy()
    {
        PowerupManager.powerupAdded -= powerupAddedEvent;
        PowerupManager.powerupUnlocked -= powerupUnlockedEvent;
    }
    /// <summary>
    /// The amount is ignored and each new event overwrites the stored type, so only the most recent
    /// one is kept.
    /// </summary>
    private void powerupAddedEvent(PowerupType type, int amount)
    {
        powerupAdded = type;
    }
    private void powerupUnlockedEvent(PowerupType type)
    {
        powerupUnlocked = type;
    }

    protected override void BringInStarted()
    {
        Main.Instance.Pause(false);
    }
    protected override void BringInFinished() {}

    protected override void DismissStarted()
    {
        if (powerupAdded != PowerupType.NONE)
        {
            // Bomb is the starting value, so a type the switch does not list still produces a Bomb
            // tooltip.
            TooltipType tooltip = TooltipType.Bomb;
            switch (powerupAdded)
            {
                case PowerupType.Bomb:
                    tooltip = TooltipType.Bomb;
                    break;
                case PowerupType.Freeze:
                    tooltip = TooltipType.Freeze;
                    break;
                case PowerupType.Rainbow:
                    tooltip = TooltipType.Rainbow;
                    break;
                case PowerupType.Shield:
                    tooltip = TooltipType.Shield;
                    break;
            }

            // The tooltip is chosen from the added type, not the unlocked one; the return skips
            // the state switch below.
            if (powerupUnlocked != PowerupType.NONE)
            {
                // Unlock tooltip
                Popup_Tooltip popup = PopupManager.Instance.Push(PopupLayout.Popup_Tooltip).GetComponent<Popup_Tooltip>();
                popup.Setup(tooltip);
                return;
            }
        }
        Main.Instance.SwitchState(AppState.Game, true);
    }
    protected override void DismissFinished() {}
}

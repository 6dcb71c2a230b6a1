/*
 * Shows a small power icon whose material is chosen by a positive index into
 * Main.Instance.powerupSmall, hides it for zero or less, and hides it on tap.
 */
using UnityEngine;

public class PowerupSlotScript : MonoBehaviour
{
    void Start()
    {
    }

    void Tapped()
    {
        if (Main.Instance.sound)
        {
            Main.Instance.PlaySound(Main.Instance.buttonNoise, 0.6f);
        }

        renderer.enabled = false;
    }

    public void SetPowerup(int index)
    {
        if (index > 0)
        {
            renderer.enabled = true;
            renderer.material = Main.Instance.powerupSmall[index];
        }
        else
        {
            renderer.enabled = false;
        }
    }
}

/*
 * During the Game state, shows the freeze material whenever freeze time remains after the level
 * has started, and the normal one otherwise; other states keep whichever material was last set.
 */
using UnityEngine;

public class FreezeSwitchScript : MonoBehaviour
{
    public Material normal;
    public Material freeze;

    void Start()
    {
        renderer.material = normal;
    }

    void Update()
    {
        if (Main.Instance.state == AppState.Game)
        {
            if (Main.Instance.freezeTime > 0 && Main.Instance.levelTimeElapsed > 0)
            {
                renderer.material = freeze;
            }
            else
            {
                renderer.material = normal;
            }
        }
    }
}

/*
 * Snaps the object to the first frame of its animation clip whenever it is enabled.
 */
using UnityEngine;

public class ResetOnEnable : MonoBehaviour
{
    void OnEnable()
    {
        this.gameObject.SampleAnimation(this.animation.clip, 0f);
    }
}

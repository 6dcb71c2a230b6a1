/*
 * Switches the renderer off and back on once in Awake, leaving it enabled.
 */
using UnityEngine;

public class Enabler : MonoBehaviour
{
    void Awake()
    {
        renderer.enabled = false;
        renderer.enabled = true;
    }

    void OnDisable()
    {
    }
}

/*
 * Renames the object every frame to its Transform count, itself included.
 */
using UnityEngine;

public class CheckChildCount : MonoBehaviour
{
    void Update()
    {
        name = "CHILD COUNT IS: " + gameObject.GetComponentsInChildren<Transform>().Length;
    }
}

/*
 * Shows a text message for two seconds and keeps it hidden otherwise.
 */
using System.Collections;
using UnityEngine;

public class GameMessageScript : MonoBehaviour
{
    void Start()
    {
        renderer.enabled = false;
    }

    public void Go(string msg)
    {
        // StopCoroutine by name only stops coroutines started by name, so both calls use the
        // string form.
        StopCoroutine("ShowMsg");
        StartCoroutine("ShowMsg", msg);
    }

    private IEnumerator ShowMsg(string msg)
    {
        renderer.enabled = true;

        GetComponent<TextMesh>().text = msg;

        yield return new WaitForSeconds(2.0f);

        renderer.enabled = false;
    }
}

/*
 * Runs the "ready" then "go" intro over the middle of the play area. The object is shown by moving
 * it to the origin and hidden by parking it at x = 1000, so Show and Hide never deactivate it and
 * its coroutines keep running. Go plays about 2.6 seconds of animation and sound, and Stop cuts it
 * short.
 */
using System.Collections;
using UnityEngine;

public class GetReadyScript : MonoBehaviour
{
    public GameObject readyPlane;
    public GameObject readyBurst;
    MaterialTexture matTex;

    void Awake()
    {
        useGUILayout = false;
        Hide();
        matTex = readyPlane.GetComponent<MaterialTexture>();
    }

    public void Show()
    {
        transform.position = Vector3.zero;
    }

    public void Hide()
    {
        transform.position = new Vector3(1000, 0, 0);
    }

    public void Go()
    {
        Show();
        // Started by name so that Stop can end it with StopCoroutine("Animate").
        StartCoroutine("Animate");
    }

    public void Stop()
    {
        StopCoroutine("Animate");
        Hide();
        if (audio.isPlaying)
        {
            audio.Stop();
        }
    }

    public void Burst(float length)
    {
        Show();
        StartCoroutine(JustBurst(length));
    }

    /// <summary>
    /// Pausing the application cuts any sound that is playing.
    /// </summary>
    void OnApplicationPause(bool p)
    {
        if (audio.isPlaying)
        {
            audio.Stop();
        }
    }

    /// <summary>
    /// A burst shows the object with the label plane hidden and hides it again after length
    /// seconds.
    /// </summary>
    private IEnumerator JustBurst(float length)
    {
        readyPlane.renderer.enabled = false;
        yield return new WaitForSeconds(length);
        Hide();
    }

    private IEnumerator Animate()
    {
        if (Main.Instance.sound)
        {
            audio.Play();
        }

        readyPlane.renderer.enabled = true;
        matTex.ApplyMaterialChanges("label_ready");
        readyPlane.transform.position = new Vector3(0, 1, Main.Instance.MidGamePoint);
        readyBurst.transform.position = new Vector3(0, 0, Main.Instance.MidGamePoint);
        readyPlane.animation.Play("GetSetGrow");
        readyBurst.animation.Play("ReadyGoAnimation");
        yield return new WaitForSeconds(1.4f);
        matTex.ApplyMaterialChanges("label_go");
        readyPlane.animation.Play("GetSetGrowGo");
        readyBurst.animation.Play("ReadyGoAnimation");

        yield return new WaitForSeconds(1.2f); // time for the tipple animation of burst / go 
        readyPlane.renderer.enabled = false;
        Hide();
    }
}

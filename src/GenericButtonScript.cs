/*
 * Turns a touched object into a button that reports its own name to Main.Instance.DoButton. Touch
 * states arrive through Tapped, and TappedNoise fires once, optionally after a brief alpha flash
 * or a shrink-and-grow, before Do sends the press. The blocked flag, set on firing and cleared in
 * Do, keeps one press from producing two actions, while Update animates and clamps the scale.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class GenericButtonScript : MonoBehaviour
{
    bool touched = false;
    public bool scaleOntap = false;
    public bool flashOntap = true;
    public bool tapDelay = false;
    public bool disableOnPress = false;
    public float tapDelayAmount = 0.7f;
    bool temporaryBlock = false;
    bool fired = false;
    bool blocked = false;
    public bool TemporaryBlock
    {
        get
        {
            return temporaryBlock;
        }
        set
        {
            temporaryBlock = value;
        }
    }

    Vector3 sc = Vector3.zero;
    int animating = 0;

    public GameObject remoteRenderer;
    public TextMesh remoteText;

    public float scaleAmount = 0.4f;
    Vector3 minSC;

    public bool hasOwnAudio;

    private bool hasPulse = false;
    private bool pulse = false;

    void Awake()
    {
        // An Animation component marks the button as pulsing; once enabled, pulse stays on and
        // Update skips its scale code, leaving the scale to that animation.
        if (this.animation != null)
        {
            hasPulse = true;
        }
    }

    void OnEnable()
    {
        if (hasPulse)
        {
            pulse = true;
        }

		temporaryBlock = false;
    }

    void Start()
    {
        useGUILayout = false;
        blocked = false;

        // The resting scale sc is captured once, and minSC is four fifths of it: a resting scale
        // of 1.0 gives a floor of 0.8.
        if (sc.Equals(Vector3.zero))
        {
            sc = transform.localScale;
            minSC = (sc / 5) * 4;
        }
        else
        {
            transform.localScale = sc;
        }

        AudioSource audio = GetComponent<AudioSource>();
        // A button plays its own sound only when it has an unmuted AudioSource; it then passes
        // false as DoButton's second argument.
        if (audio != null)
        {
            if (!audio.mute)
            {
                hasOwnAudio = true;
            }
        }
        else
        {
            hasOwnAudio = false;
        }
    }

    IEnumerator StartTimer()
    {
        // Waits one frame, then fires if the button is no longer held and nothing has fired yet,
        // catching a tap whose release arrived without an Up.
        yield return 0;

        if (!Input.GetMouseButton(0) && !fired)
        {
            TappedNoise(true);
        }
    }

    void Tapped(TouchState state)
    {
        // Input blocked globally or by CheckBlocked drops every state, including Up.
        if (Main.BlockInput || CheckBlocked())
        {
            return;
        }

        if (state == TouchState.Down)
        {
            fired = false;
            touched = true;
            StartCoroutine(StartTimer());
        }
        else if (state == TouchState.Up)
        {
            // Up fires only after a Down on this button set touched; a mouse release anywhere
            // clears touched in Update.
            if (touched)
            {
                TappedNoise(true);
            }
        }
        else if (state == TouchState.Canceled)
        {
            TappedNoise(false);
        }
    }

    void Do()
    {
        if (disableOnPress)
        {
            collider.enabled = false;
        }

        Main.Instance.DoButton(name, (hasOwnAudio ? false : true));
        
        blocked = false; // if do() determines we can't do and it's waiting
                         // for a screen to finish animating, the blocked variable is left on because it's off -> on -> off during a do
        if (hasOwnAudio)
        {
            audio.Play();
        }
    }

    IEnumerator Unblock()
    {
        yield return new WaitForSeconds(0.2f);
        blocked = false;
    }

    void TappedNoise(bool noise)
    {
        if (!blocked)
        {
            fired = true;
            blocked = true; // clicking button twice ends with two do's, we don't want this

            // With neither effect, the press goes through at once. Flashing needs a visible
            // renderer, either remote or local, and otherwise falls back to an immediate Do.
            if (flashOntap == false && scaleOntap == false)
            {
                Do();
            }
            else
            {
				animating = 0;
				
                if (flashOntap)
                {
                    if ((remoteRenderer != null && remoteRenderer.renderer.enabled == true) || (renderer != null && renderer.enabled == true))
                    {
                        StartCoroutine(Flash());
                    }
                    else
                    {
                        Do();
                    }
                }
                else
                {
                    StartCoroutine(Scale());
                }
            }
        }
        touched = false;
    }

    void Update()
    {
        if (!pulse)
        {
            // animating -1 shrinks x and z by scaleAmount of their size per second, 1 grows them,
            // and 0 snaps back to sc; y never changes. With scaleAmount 0.4 at 60 frames a second,
            // each frame moves about 0.67 percent.
            if (animating == -1)
            {
                transform.localScale = new Vector3(transform.localScale.x - Time.deltaTime * (transform.localScale.x * scaleAmount),
                transform.localScale.y,
                transform.localScale.z - Time.deltaTime * (transform.localScale.z * scaleAmount));
            }
            else if (animating == 1)
            {
                transform.localScale = new Vector3(transform.localScale.x + Time.deltaTime * (transform.localScale.x * scaleAmount),
                transform.localScale.y,
                transform.localScale.z + Time.deltaTime * (transform.localScale.z * scaleAmount));
            }
            else
            {
                if (transform.localScale != sc)
                {
                    transform.localScale = sc;
                }
            }

            // Growing past sc on both x and z snaps to sc, and shrinking below minSC on both snaps
            // to minSC.
            if (transform.localScale.x > sc.x)
            {
                if (transform.localScale.z > sc.z)
                {
                    transform.localScale = sc;
                }
            }

            if (transform.localScale.x < minSC.x)
            {
                if (transform.localScale.z < minSC.z)
                {
                    transform.localScale = minSC;
                }
            }
        }
        if (Input.GetMouseButtonUp(0))
        {
            touched = false;
        }
    }

    private bool CheckBlocked()
    {
        // BTN_Pause ignores taps while Main reports isReadyGo.
        switch( name)
        {
            case "BTN_Pause":
            if (Main.Instance.isReadyGo)
            {
                return true;
            }
            break;
        }

        return false;
    }

    IEnumerator Scale()
    {
        // Shrinks for 0.04 s, acts, then grows for 0.07 s before Update restores sc.
        animating = -1;
        yield return new WaitForSeconds(0.04f);
        Do();
        animating = 1;
        yield return new WaitForSeconds(0.07f);
        animating = 0;
    }

    IEnumerator Flash()
    {
        Color c;
        // Dims the remote renderer if set, otherwise this one, to 0.3 alpha for 0.03 s, restores
        // full alpha, and acts 0.01 s later.
        if (remoteRenderer != null)
        {
            c = remoteRenderer.renderer.material.color;
        }
        else
        {
            c = renderer.material.color;
        }
        c.a = 0.3f;
        if (remoteRenderer != null)
        {
            remoteRenderer.renderer.material.color = c;
        }
        else
        {
            renderer.material.color = c;
        }
        yield return new WaitForSeconds(0.03f);
        c.a = 1.0f;
        if (remoteRenderer != null)
        {
            remoteRenderer.renderer.material.color = c;
        }
        else
        {
            renderer.material.color = c;
        }
        yield return new WaitForSeconds(0.01f);
        Do();
    }
}

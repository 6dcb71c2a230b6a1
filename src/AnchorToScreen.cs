/*
 * Moves this object's local x and z to a point on the main camera's view chosen by the anchor
 * field, and keeps its y. Do runs when the component is enabled and each time Main raises
 * cameraSizeAltered, so the object stays at that edge or corner after the camera size changes.
 * Awake subscribes to that event and OnDestroy unsubscribes. The camera comes from Main.Instance
 * in Awake, or Do looks it up by object name when it is still unset.
 */
using UnityEngine;

public class AnchorToScreen : MonoBehaviour
{
    public Anchor anchor;

    private Transform cachedTrans;
    private Camera mainCamera;

    /// <summary>
    /// The subscription is paired with the removal in OnDestroy. Without that removal, the static
    /// event would keep calling Do on a destroyed component.
    /// </summary>
    void Awake()
    {
        cachedTrans = transform;
        if (Main.Instance != null)
        {
            mainCamera = Main.Instance.camera;
        }

        Main.cameraSizeAltered += Do;
    }

    void OnDestroy()
    {
        Main.cameraSizeAltered -= Do;
    }

    void OnEnable()
    {
        Do();
    }

    /// <summary>
    /// Both references are fetched again when null, so Do works even if it is called from outside
    /// before Awake has run. The fallback finds the camera by the object name "Main Camera".
    /// </summary>
    public void Do()
    {
        if (cachedTrans == null)
        {
            cachedTrans = transform;
        }
        if (mainCamera == null)
        {
            mainCamera = GameObject.Find("Main Camera").camera;
        }

        // Only x and z are overwritten below, so the object's current local y always survives.
        Vector3 localpos = cachedTrans.localPosition;

        switch (anchor)
        {
            case Anchor.Center:
                // Center ignores the screen and uses x 0 and the camera's own local z, not a
                // projected point.
                localpos.x = 0;
                localpos.z = mainCamera.transform.localPosition.z;
                break;
            case Anchor.Top:
                // Each edge case projects a screen point at the near-clip distance into world
                // space and copies its x and z. pixelWidth / 2 is integer division, so a
                // 1081-pixel-wide view gives the middle pixel 540.
                localpos.x = mainCamera.ScreenToWorldPoint(new Vector3(mainCamera.pixelWidth / 2, mainCamera.pixelHeight, mainCamera.nearClipPlane)).x;
                localpos.z = mainCamera.ScreenToWorldPoint(new Vector3(mainCamera.pixelWidth / 2, mainCamera.pixelHeight, mainCamera.nearClipPlane)).z;
                break;
            case Anchor.TopLeft:
                localpos.x = mainCamera.ScreenToWorldPoint(new Vector3(0, mainCamera.pixelHeight, mainCamera.nearClipPlane)).x;
                localpos.z = mainCamera.ScreenToWorldPoint(new Vector3(0, mainCamera.pixelHeight, mainCamera.nearClipPlane)).z;
                break;
            case Anchor.TopRight:
                localpos.x = mainCamera.ScreenToWorldPoint(new Vector3(mainCamera.pixelWidth, mainCamera.pixelHeight, mainCamera.nearClipPlane)).x;
                localpos.z = mainCamera.ScreenToWorldPoint(new Vector3(mainCamera.pixelWidth, mainCamera.pixelHeight, mainCamera.nearClipPlane)).z;
                break;
            case Anchor.Left:
                localpos.x = mainCamera.ScreenToWorldPoint(new Vector3(0, mainCamera.pixelHeight / 2, mainCamera.nearClipPlane)).x;
                localpos.z = mainCamera.ScreenToWorldPoint(new Vector3(0, mainCamera.pixelHeight / 2, mainCamera.nearClipPlane)).z;
                break;
            case Anchor.Right:
                localpos.x = mainCamera.ScreenToWorldPoint(new Vector3(mainCamera.pixelWidth, mainCamera.pixelHeight / 2, mainCamera.nearClipPlane)).x;
                localpos.z = mainCamera.ScreenToWorldPoint(new Vector3(mainCamera.pixelWidth, mainCamera.pixelHeight / 2, mainCamera.nearClipPlane)).z;
                break;
            case Anchor.Bottom:
                localpos.x = mainCamera.ScreenToWorldPoint(new Vector3(mainCamera.pixelWidth / 2, 0, mainCamera.nearClipPlane)).x;
                localpos.z = mainCamera.ScreenToWorldPoint(new Vector3(mainCamera.pixelWidth / 2, 0, mainCamera.nearClipPlane)).z;
                break;
            case Anchor.BottomLeft:
                localpos.x = mainCamera.ScreenToWorldPoint(new Vector3(0, 0, mainCamera.nearClipPlane)).x;
                localpos.z = mainCamera.ScreenToWorldPoint(new Vector3(0, 0, mainCamera.nearClipPlane)).z;
                break;
            case Anchor.BottomRight:
                localpos.x = mainCamera.ScreenToWorldPoint(new Vector3(mainCamera.pixelWidth, 0, mainCamera.nearClipPlane)).x;
                localpos.z = mainCamera.ScreenToWorldPoint(new Vector3(mainCamera.pixelWidth, 0, mainCamera.nearClipPlane)).z;
                break;
        }

        // An anchor value that no case matches writes the position back unchanged.
        cachedTrans.localPosition = localpos;
    }
}

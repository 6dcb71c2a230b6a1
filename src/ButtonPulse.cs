/*
 * Makes an object breathe by easing its x and z scale toward a large target, then toward a small
 * one, and back again, turning each time it gets close; y stays at 1.
 */
using UnityEngine;

public class ButtonPulse : MonoBehaviour
{
    private enum Direction
    {
        Up,
        Down
    }

    [SerializeField]
    private float minScale = 0.95f;

    [SerializeField]
    private float maxScale = 1.15f;

    [SerializeField]
    private float speed = 1.0f;

    [SerializeField]
    private float apexSpeed = 5.0f;

    private Direction direction;
    private Transform cachedTrans;
    private Vector3 maxTarget;
    private Vector3 minTarget;

    void Awake()
    {
        cachedTrans = transform;
        // Targets are built once in Awake, so later changes to minScale or maxScale are not picked
        // up.
        maxTarget = new Vector3(maxScale, 1.0f, maxScale);
        minTarget = new Vector3(minScale, 1.0f, minScale);
    }

    void Update()
    {
        switch( this.direction )
        {
            case Direction.Up:
                // Lerp only approaches its target, so the turn happens within apexSpeed percent of
                // it. With 1.15 and 5, Up ends once x reaches 1.0925, and Down ends at 0.95 × 1.05
                // = 0.9975. Only x is tested.
                if( cachedTrans.localScale.x < maxTarget.x * ( 1.0f - (apexSpeed/100.0f) ) )
                {
                    cachedTrans.localScale = Vector3.Lerp(cachedTrans.localScale, maxTarget, Time.deltaTime * speed);
                }
                else
                {
                    direction = Direction.Down;
                }
                break;

            case Direction.Down:
                if( cachedTrans.localScale.x > minTarget.x * (1.0f + (apexSpeed/100.0f) ) )
                {
                    cachedTrans.localScale = Vector3.Lerp(cachedTrans.localScale, minTarget, Time.deltaTime * speed);
                }
                else
                {
                    direction = Direction.Up;
                }
                break;
        }
    }

    public void Force()
    {

    }
}

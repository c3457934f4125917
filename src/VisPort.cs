/*
 * Places, turns and scales a marker shape from where an observer stands on the horizontal plane. A
 * nearby observer in the straight direction makes it grow, while one behind it or beyond
 * maxSqrDist makes it shrink toward zero. Start destroys the shape's object and this component.
 * Update does nothing while there is no observer. When the marker was last both hidden and out of
 * range, Update re-tests only every screenCheckCadence seconds. Each visible frame eases scale,
 * rotation and position toward targets, with position chosen between leftPosition and
 * rightPosition by a signed angle.
 */
using UnityEngine;

public partial class VisPort : MonoBehaviour
{
    private bool hidden;
    private float sizeParam;
    private float tmpAngle;
    private bool offScreen;
    private float sqrDist;
    private UnityEngine.Quaternion angleTarget;
    private bool prevHidden;
    public UnityEngine.Vector3 straight;
    private UnityEngine.Vector3 scaleTarget;
    public UnityEngine.Vector3 leftPosition;
    public UnityEngine.Vector3 rightPosition;
    public UnityEngine.Vector3 noSize;
    public UnityEngine.Vector3 fullSize;
    public Transform visShape;
    private float nextScreenCheck;
    public float screenCheckCadence;
    public float maxSqrDist;
    public Quaternion straightRot;

    void Start()
    {
        GameObject.Destroy(visShape.gameObject);
        GameObject.Destroy(this);
    }

    void Update()
    {
        if (NetworkedPlayer.observerTransform == null)
            return;

        if (hidden && offScreen)
        {
            if (Time.time < nextScreenCheck)
            {
                if (visShape.localScale != Vector3.zero)
                    visShape.localScale = Vector3.zero;

                return;
            }
            else
            {
                nextScreenCheck = Time.time + screenCheckCadence;
            }
        }

        prevHidden = hidden;
        hidden = false;

        // The squared distance uses only x and z, so height is ignored and the range test needs no
        // square root.
        sqrDist = Vector2.SqrMagnitude(new Vector2(NetworkedPlayer.observerTransform.position.x - visShape.transform.position.x, NetworkedPlayer.observerTransform.position.z - visShape.transform.position.z));

        if (sqrDist > maxSqrDist)
        {
            hidden = true;
            offScreen = true;
            nextScreenCheck = Time.time + screenCheckCadence;
        }
        else
        {
            offScreen = false;

            // This is the cosine between the flattened observer-to-shape direction and straight: 1
            // ahead, 0 side-on, negative behind.
            sizeParam = Vector3.Dot(new Vector3(visShape.transform.position.x - NetworkedPlayer.observerTransform.transform.position.x, 0.0f, visShape.transform.position.z - NetworkedPlayer.observerTransform.transform.position.z).normalized, straight);

            // Otherwise the cosine is scaled by distance: head-on at 5 units gives 1 × (1 − 5/10)
            // = 0.5. Past 10 units the factor turns negative, and Lerp clamps that to noSize.
            if (sizeParam < 0.0f)
            {
                sizeParam = 0.0f;
                hidden = true;
            }
            else
                sizeParam *= (1.0f - Mathf.Sqrt(sqrDist) / 10.0f);
        }

        if (!hidden)
        {
            // This negated signed angle about the up axis drives both rotation and placement.
            tmpAngle = -Util.AngleSigned(new Vector3(visShape.transform.position.x - NetworkedPlayer.observerTransform.transform.position.x, 0.0f, visShape.transform.position.z - NetworkedPlayer.observerTransform.transform.position.z), straight, Vector3.up);

            angleTarget = (Quaternion.Euler(0.0f, tmpAngle, 0.0f) * straightRot);

            scaleTarget = Vector3.Lerp(noSize, fullSize, sizeParam);

            visShape.localScale = Vector3.Lerp(visShape.localScale, scaleTarget, 5.0f * Time.deltaTime);

            // Right after being hidden, rotation snaps to the target instead of slerping; while
            // hidden, the scale shrinks toward zero at twice the appear rate.
            if (prevHidden)
            {
                visShape.localRotation = angleTarget;
                // InverseLerp maps 90° to leftPosition and −90° to rightPosition; e.g. 0° lands
                // midway.
                visShape.position = Vector3.Lerp(visShape.position, Vector3.Lerp(leftPosition, rightPosition, Mathf.InverseLerp(90.0f, -90.0f, tmpAngle)), 5.0f * Time.deltaTime);
            }
            else
            {
                visShape.localRotation = Quaternion.Slerp(visShape.localRotation, angleTarget, 5.0f * Time.deltaTime);
                visShape.position = Vector3.Lerp(visShape.position, Vector3.Lerp(leftPosition, rightPosition, Mathf.InverseLerp(90.0f, -90.0f, tmpAngle)), 5.0f * Time.deltaTime);
            }
        }
        else if (visShape.localScale != Vector3.zero)
            visShape.localScale = Vector3.Lerp(visShape.localScale, Vector3.zero, 10.0f * Time.deltaTime);
    }

    public void Clear()
    {
    }

    public void Precompute()
    {
        Clear();
    }
}

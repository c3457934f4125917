/*
 * Keeps an on-screen arrow pointing at the top dog while that player is off screen. Each frame
 * Update decides whether the arrow should show and fades it in or out at fadeSpeed. It then
 * converts the target to viewport coordinates (0 to 1 on each axis) and casts a ray from the
 * screen centre against four planes that stand for the screen edges, which gives the anchor point
 * on the edge. The arrow's rotation comes from the local player's and the target's screen
 * positions. Position and rotation snap for a new indicator or a new top dog and ease towards the
 * target otherwise.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Manages top dog indicator on screen.
/// </summary>
public partial class PlayerIndicators : MonoBehaviour
{
    private UnityEngine.Vector3 centerPoint;
    private UnityEngine.Vector3 edgePt;
    private UnityEngine.Vector3 farVector;
    private UnityEngine.Vector3 rightCrossing;
    private UnityEngine.Vector3 topCrossing;
    private UnityEngine.Vector3 bottomCrossing;
    private UnityEngine.Vector3 leftCrossing;
    private UnityEngine.Vector3 farPt;
    private UnityEngine.Ray farRay;
    public NetworkedPlayer topDog;
    /// <summary>
    /// Set when no edge plane yields a crossing for the current ray; the arrow then fades out for
    /// that frame.
    /// </summary>
    private bool invalid;
    private int pixelWidth;
    private int pixelHeight;
    private UnityEngine.Plane leftPlane;
    private UnityEngine.Plane topPlane;
    private UnityEngine.Plane rightPlane;
    private UnityEngine.Plane bottomPlane;
    private UnityEngine.Vector2 targetAnchor;
    /// <summary>
    /// Static and assigned from outside; while it is null the indicator stays hidden.
    /// </summary>
    public static NetworkedPlayer myPlayer;
    /// <summary>
    /// True only on the frame the indicator is reactivated, so the anchor and rotation snap instead
    /// of easing from a stale pose.
    /// </summary>
    private bool newIndicator;
    /// <summary>
    /// Top dog placed on the previous frame; a change, or the null set on an invalid frame, makes
    /// the next placement snap.
    /// </summary>
    private NetworkedPlayer lastTopDog;
    private UnityEngine.Quaternion targetRotation;
    private UnityEngine.Vector3 centerPoint_pixels;
    private float dist;
    public RectTransform indicator;
    public CanvasGroup fadeGroup;
    public float fadeSpeed;
    public Transform crown;


    // Use this for initialization
    void Start()
    {
        // Screen size is read once here and used to turn screen points into viewport fractions.
        pixelWidth = Camera.main.pixelWidth;
        pixelHeight = Camera.main.pixelHeight;

        centerPoint = new Vector3(0.5f, 0.5f, 0.0f);
        centerPoint_pixels = new Vector3(centerPoint.x * pixelWidth, centerPoint.y * pixelHeight, 0.0f);

        // Each plane is one screen edge in viewport space, with its normal facing the centre: x=0,
        // y=1, x=1 and y=0. A ray from the centre therefore reports a hit only on the edges it
        // moves towards.
        leftPlane   = new Plane(Vector3.right, Vector3.up * 0.5f);
        topPlane    = new Plane(Vector3.down, Vector3.up + Vector3.right * 0.5f);
        rightPlane  = new Plane(Vector3.left, Vector3.up * 0.5f + Vector3.right);
        bottomPlane = new Plane(Vector3.up, Vector3.right * 0.5f);

        // Starts fully transparent so the first showing fades in.
        fadeGroup.alpha = 0.0f;
    }

    // Update is called once per frame
    void Update()
    {
        // Hides the indicator when there is no local player, no top dog, a top dog that is locally
        // owned with AiPhotonViewId() below zero, or a dead top dog.
        if (myPlayer == null || topDog == null || (topDog.photonView.isMine && topDog.AiPhotonViewId() < 0) || !topDog.IsAlive()) //Not a scenario in which we should show indicator
        {
            if(indicator.gameObject.activeSelf) //indicator was previously showing, but is now not
            {
                if (fadeGroup.alpha != 0.0f)
                {
                    // Fades out over several frames and deactivates only once alpha reaches
                    // exactly zero, which MoveTowards guarantees.
                    fadeGroup.alpha = Mathf.MoveTowards(fadeGroup.alpha, 0.0f, fadeSpeed * Time.deltaTime);
                }
                if(fadeGroup.alpha == 0.0f)
                {
                    indicator.gameObject.SetActive(false);
                }
            }
            else
            {
                if (fadeGroup.alpha != 0.0f)
                {
                    fadeGroup.alpha = 0.0f;
                }
            }
            return;
        }

        // A reactivated indicator restarts at alpha 0 and is marked new, so it snaps into place
        // and fades in over the following frames.
        if (!indicator.gameObject.activeSelf) //indicator was previously not showing, but should be
        {
            indicator.gameObject.SetActive(true);
            fadeGroup.alpha = 0.0f;
            newIndicator = true;
        }
        else
        {
            if (fadeGroup.alpha != 1.0f)
            {
                fadeGroup.alpha = Mathf.MoveTowards(fadeGroup.alpha, 1.0f, fadeSpeed * Time.deltaTime);
            }
            newIndicator = false;
        }

        //find where player's sphere is relative to us
        farPt = Camera.main.WorldToScreenPoint(topDog.transform.position + Vector3.up);
        farPt.x /= pixelWidth;
        farPt.y /= pixelHeight;    
        farVector = farPt - centerPoint;

        // Strictly inside the viewport means the top dog is visible, so the arrow is hidden at
        // once with no fade.
        if (farPt.x > 0.0f && farPt.x < 1.0f && farPt.y > 0.0f && farPt.y < 1.0f) //the player's sphere is in view and we don't want to show
        {
            if (indicator.gameObject.activeSelf)
            {
                indicator.gameObject.SetActive(false);
            }
        }
        else //the player's sphere is outside our vision, so we need to show where they are
        {
            farVector = (farPt - centerPoint).normalized;
            farRay = new Ray(centerPoint, farVector);
            invalid = false;

            //find where ray intersects screen edge plane
            if(rightPlane.Raycast(farRay, out dist))
            {
                rightCrossing = centerPoint + farVector * dist;
                if (rightCrossing.y >=0 && rightCrossing.y <= 1)
                {
                    // Example: a target at viewport (1.5, 0.5) gives a ray straight to the right,
                    // which crosses x=1 at y=0.5.
                    edgePt = rightCrossing;
                }                    
                else if (topPlane.Raycast(farRay, out dist))
                {
                    topCrossing = centerPoint + farVector * dist;
                    if(topCrossing.x >= 0 && topCrossing.x <= 1)
                    {
                        edgePt = topCrossing;
                    }
                    else
                    {
                        // Past the top-right corner on both edges, so the arrow is clamped to that
                        // corner.
                        edgePt = new Vector3(1, 1, 0);
                    }
                }
                else if (bottomPlane.Raycast(new Ray(centerPoint, farVector), out dist))
                {
                    bottomCrossing = centerPoint + farVector * dist;
                    if (bottomCrossing.x >= 0 && bottomCrossing.x <= 1)
                    {
                        edgePt = bottomCrossing;
                    }
                    else
                    {
                        edgePt = new Vector3(1, 0, 0);
                    }
                }
                else
                {
                    // Neither the top nor the bottom plane is reached, so there is no usable edge
                    // point.
                    invalid = true;
                }
            } 
            else if (leftPlane.Raycast(farRay, out dist))
            {
                leftCrossing = centerPoint + farVector * dist;
                if (leftCrossing.y >= 0 && leftCrossing.y <= 1)
                {
                    edgePt = leftCrossing;
                }             
                else if (topPlane.Raycast(farRay, out dist))
                {
                    topCrossing = centerPoint + farVector * dist;
                    if (topCrossing.x >= 0 && topCrossing.x <= 1)
                    {
                        edgePt = topCrossing;
                    }
                    else
                    {
                        edgePt = new Vector3(0, 1, 0);
                    }
                }
                else if (bottomPlane.Raycast(new Ray(centerPoint, farVector), out dist))
                {
                    bottomCrossing = centerPoint + farVector * dist;
                    if (bottomCrossing.x >= 0 && bottomCrossing.x <= 1)
                    {
                        edgePt = bottomCrossing;
                    }
                    else
                    {
                        edgePt = new Vector3(0, 0, 0);
                    }
                }
                else
                {
                    invalid = true;
                }
            }
            else if (topPlane.Raycast(farRay, out dist))
            {
                // Reached only when the ray moves towards neither the left nor the right edge.
                topCrossing = centerPoint + farVector * dist;
                if (topCrossing.x >= 0 && topCrossing.x <= 1)
                {
                    edgePt = topCrossing;
                }
                else if (leftPlane.Raycast(farRay, out dist))
                {
                    leftCrossing = centerPoint + farVector * dist;
                    if (leftCrossing.y >= 0 && leftCrossing.y <= 1)
                    {
                        edgePt = leftCrossing;
                    }
                    else
                    {
                        edgePt = new Vector3(0, 1, 0);
                    }
                }
                else if (rightPlane.Raycast(new Ray(centerPoint, farVector), out dist))
                {
                    rightCrossing = centerPoint + farVector * dist;
                    if (rightCrossing.y >= 0 && rightCrossing.y <= 1)
                    {
                        edgePt = rightCrossing;
                    }
                    else
                    {
                        edgePt = new Vector3(1, 1, 0);
                    }
                }
                else
                {
                    invalid = true;
                }
            }
            else if(bottomPlane.Raycast(farRay, out dist))
            {
                bottomCrossing = centerPoint + farVector * dist;
                if (bottomCrossing.x >= 0 && bottomCrossing.x <= 1)
                {
                    edgePt = bottomCrossing;
                }
                else if (leftPlane.Raycast(farRay, out dist))
                {
                    leftCrossing = centerPoint + farVector * dist;
                    if (leftCrossing.y >= 0 && leftCrossing.y <= 1)
                    {
                        edgePt = leftCrossing;
                    }
                    else
                    {
                        edgePt = new Vector3(0, 0, 0);
                    }
                }
                else if (rightPlane.Raycast(new Ray(centerPoint, farVector), out dist))
                {
                    rightCrossing = centerPoint + farVector * dist;
                    if (rightCrossing.y >= 0 && rightCrossing.y <= 1)
                    {
                        edgePt = rightCrossing;
                    }
                    else
                    {
                        edgePt = new Vector3(1, 0, 0);
                    }
                }
                else
                {
                    invalid = true;
                }
            }

            // Invalid frames fade the arrow out the same way as the early exit above, without
            // moving it.
            if(invalid)
            {
                if (indicator.gameObject.activeSelf) //indicator was previously showing, but is now not
                {
                    if (fadeGroup.alpha != 0.0f)
                    {
                        fadeGroup.alpha = Mathf.MoveTowards(fadeGroup.alpha, 0.0f, fadeSpeed * Time.deltaTime);
                    }
                    if (fadeGroup.alpha == 0.0f)
                    {
                        indicator.gameObject.SetActive(false);
                    }
                }
                else
                {
                    if (fadeGroup.alpha != 0.0f)
                    {
                        fadeGroup.alpha = 0.0f;
                    }
                }
                // Clearing the last top dog makes the next valid frame snap rather than ease.
                lastTopDog = null;
                return;
            }

            //find rotation of arrow based on relationship to player
            targetAnchor = new Vector2(edgePt.x, edgePt.y);
            // Rotates about the screen's z axis by the angle Util.AngleSigned gives between screen
            // right and the pixel vector from the local player's raised screen point to the top
            // dog's.
            targetRotation = Quaternion.Euler(0, 0, Util.AngleSigned(Vector3.right, new Vector3(farPt.x * pixelWidth, farPt.y*pixelHeight, 0.0f) - Camera.main.WorldToScreenPoint(myPlayer.transform.position + Vector3.up), Vector3.forward));

            if (indicator.gameObject.activeSelf)
            {
                // Snapping avoids a visible sweep across the screen when the target or the
                // indicator is new.
                if (newIndicator || topDog != lastTopDog) //snap for new indicators or a new top dog
                {
                    indicator.anchorMax = targetAnchor;
                    indicator.anchorMin = targetAnchor;
                    indicator.transform.rotation = targetRotation;
                }
                else //gradual movement normally
                {
                    // Eases about 8×deltaTime of the remaining distance each frame, around 13% at
                    // 60 fps. Keeping anchorMin equal to anchorMax pins the indicator to a single
                    // point.
                    indicator.anchorMax = Vector2.Lerp(indicator.anchorMax, targetAnchor, 8.0f * Time.deltaTime);
                    indicator.anchorMin = indicator.anchorMax;
                    indicator.transform.rotation = Quaternion.Slerp(indicator.transform.rotation, targetRotation, 8f * Time.deltaTime);
                }

                // Resets the crown to identity after the arrow rotates, so it stays upright
                // whatever the arrow's angle.
                crown.rotation = Quaternion.identity;
            }

            // Records the placed top dog so the next frame can detect a change and snap.
            lastTopDog = topDog;
        }
    }
}

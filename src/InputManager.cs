/*
 * Turns EasyTouch touches into two virtual thumbsticks: a touch that starts on the left half of
 * the screen drives movement, and one on the right half drives attack. OnTouchStart claims one
 * finger per side, OnTouchMove tracks it and moves the thumb graphics, and OnTouchEnd releases it
 * and fires a one-off attack if the attack finger never dragged. Screen-pixel positions live in
 * static fields so the static MoveInput and AttackInput can project the start and current points
 * onto a horizontal plane through the main camera and return their ground-space offset. Freeze
 * makes both queries return zero until Unfreeze.
 */
using UnityEngine;

public partial class InputManager : MonoBehaviour
{
    /// <summary>
    /// Current move touch as a screen fraction from NormalizedPosition; SetScreenPos treats each
    /// axis as 0 at canvasOrigin and 1 at canvasRight or canvasTop.
    /// </summary>
    private UnityEngine.Vector2 curMove;
    private UnityEngine.Vector2 curAttack;
    /// <summary>
    /// Finger that owns the move stick, or -1 when the stick is free; Reset, OnDisable and
    /// OnTouchEnd set -1.
    /// </summary>
    private int moveIndex;
    private int attackIndex;
    private UnityEngine.Vector2 attackStart;
    private UnityEngine.Vector2 moveStart;
    /// <summary>
    /// Pixel positions are static because the static MoveInput and AttackInput cast rays from them.
    /// </summary>
    private static UnityEngine.Vector2 curMove_screen;
    /// <summary>
    /// Largest world-space distance SetScreenPos allows between a thumb graphic and its origin
    /// graphic.
    /// </summary>
    public float thumbUiRadius;
    private static UnityEngine.Vector2 curAttack_screen;
    private static bool holdingAttack;
    private static bool attackDragged;
    private static UnityEngine.Vector2 moveStart_screen;
    private bool moveDragged;
    private static UnityEngine.Vector2 attackStart_screen;
    /// <summary>
    /// Time of the last attack release; HoldingAttack stays true for 0.25 s after it.
    /// </summary>
    private static float lastHoldTime;
    public GameObject rightThumb;
    public GameObject rightOrigin;
    public GameObject leftThumb;
    public GameObject leftOrigin;
    /// <summary>
    /// Three reference points whose local positions map screen fractions onto the canvas: fraction
    /// (0,0) lands on canvasOrigin, x = 1 on canvasRight and y = 1 on canvasTop.
    /// </summary>
    public Transform canvasOrigin;
    public Transform canvasRight;
    public Transform canvasTop;
    /// <summary>
    /// Rest positions of the thumb graphics, captured in OnEnable and restored when each finger
    /// lifts.
    /// </summary>
    private Vector3 leftDefaultPos;
    private Vector3 rightDefaultPos;


    static bool freeze = false;
    /// <summary>
    /// Set in Awake, so the most recently awakened instance is the one Instance returns.
    /// </summary>
    public static InputManager inputManager;

    public static InputManager Instance()
    {
        return inputManager;
    }
    private void OnEnable()
    {
        // OnDestroy removes these handlers again; removing a handler that is no longer subscribed
        // leaves a C# event unchanged, so the double removal is harmless.
        EasyTouch.On_TouchStart += OnTouchStart;
        EasyTouch.On_Swipe += OnTouchMove;
        EasyTouch.On_TouchUp += OnTouchEnd;

        leftDefaultPos = leftThumb.transform.localPosition;
        rightDefaultPos = rightThumb.transform.localPosition;
    }

    private void OnDisable()
    {
        EasyTouch.On_TouchStart -= OnTouchStart;
        EasyTouch.On_Swipe -= OnTouchMove;
        EasyTouch.On_TouchUp -= OnTouchEnd;

        // Clears every stick so no touch held during disabling leaves stale input for the static
        // queries.
        Vector2 zero = Vector2.zero;
        curAttack = zero;
        attackStart = zero;
        moveStart = zero;
        curMove = zero;
        moveStart_screen = curMove_screen = Vector3.zero;
        attackStart_screen = curAttack_screen = Vector3.zero;
        holdingAttack = false;
        attackDragged = false;
        moveIndex = -1;
        attackIndex = -1;
    }

    private void OnDestroy()
    {
        EasyTouch.On_TouchStart -= OnTouchStart;
        EasyTouch.On_Swipe -= OnTouchMove;
        EasyTouch.On_TouchUp -= OnTouchEnd;
    }

    void Awake()
    {
        inputManager = this;
    }

    void Start()
    {
        Reset();
    }

    public void Reset()
    {
        Vector2 zero = Vector2.zero;
        attackStart = zero;
        moveStart = zero;
        curMove = zero;

        moveIndex = -1;
        attackIndex = -1;
    }

    /// <summary>
    /// A claimed stick ignores further fingers on its side until its own finger lifts.
    /// </summary>
    void OnTouchStart(Gesture g)
    {
        Vector2 pos = g.NormalizedPosition();

        // A touch at exactly x = 0.5 counts as an attack touch.
        if (pos.x < 0.5f) //move touch
        {
            if (moveIndex == -1)
            {
                moveStart_screen = curMove_screen = g.position;

                moveStart = curMove = pos;

                moveIndex = g.fingerIndex;

                leftOrigin.SetActive(true);
                leftThumb.SetActive(true);
                SetScreenPos(leftOrigin.transform, moveStart);
                // The thumb starts on the same point as its origin, so the radius constraint has
                // no effect yet.
                SetScreenPos(leftThumb.transform, curMove, leftOrigin.transform, thumbUiRadius);
                moveDragged = false;
            }
        }
        else //attack touch
        {
            if (attackIndex == -1)
            {
                attackStart_screen = curAttack_screen = g.position;

                attackStart = curAttack = pos;

                attackIndex = g.fingerIndex;

                rightOrigin.SetActive(true);
                rightThumb.SetActive(true);
                SetScreenPos(rightOrigin.transform, attackStart);
                SetScreenPos(rightThumb.transform, curAttack, rightOrigin.transform, thumbUiRadius);
                moveDragged = false;

                // Stays true until this finger's OnTouchEnd.
                holdingAttack = true;
            }
        }
    }
    void OnTouchMove(Gesture g)
    {
        Vector2 pos = g.NormalizedPosition();

        // Swipe events from fingers that own no stick are ignored.
        if (g.fingerIndex == moveIndex)
        {
            curMove_screen = g.position;
            curMove = pos;
            SetScreenPos(leftThumb.transform, curMove, leftOrigin.transform, thumbUiRadius);
            moveDragged = true;
        }
        else if (g.fingerIndex == attackIndex) //attack touch
        {
            curAttack_screen = g.position;
            curAttack = pos;
            SetScreenPos(rightThumb.transform, curAttack, rightOrigin.transform, thumbUiRadius);
            // Marks the touch as a drag, which stops OnTouchEnd from firing a one-off attack.
            attackDragged = true;

            // While the local player is on a dino the right-stick graphics hide once dragging
            // starts; OnTouchEnd shows them again.
            if(rightThumb.activeSelf || rightOrigin.activeSelf)
            {
                if (NetworkedPlayer.myPlayer != null && NetworkedPlayer.myPlayer.IsOnDino())
                {
                    rightThumb.SetActive(false);
                    rightOrigin.SetActive(false);
                }
            }
            
        } 
    }
    public void OnTouchEnd(Gesture g)
    {
        Vector2 pos = g.NormalizedPosition();


        if (g.fingerIndex == moveIndex)
        {
            moveIndex = -1;
            moveStart = curMove = Vector2.zero;
            moveStart_screen = curMove_screen = Vector3.zero;
            
            // Graphics snap back to their rest position but stay active.
            leftOrigin.transform.localPosition = leftThumb.transform.localPosition = leftDefaultPos;
        }
        else if (g.fingerIndex == attackIndex) //attack touch
        {
            attackIndex = -1;

            attackStart = curAttack = Vector2.zero;
            attackStart_screen = curAttack_screen = Vector3.zero;

            rightOrigin.transform.localPosition = rightThumb.transform.localPosition = rightDefaultPos;

            // A tap, meaning no Swipe event arrived for this finger, fires a single attack on
            // release.
            if (NetworkedPlayer.myPlayer != null && !attackDragged)
            {
                NetworkedPlayer.myPlayer.FireOneOffAttack();
            }

            holdingAttack = false;
            attackDragged = false;
            // Starts HoldingAttack's 0.25 s grace period.
            lastHoldTime = Time.time;
            rightOrigin.SetActive(true);
            rightThumb.SetActive(true);
        }
    }

    static Vector3 constraintVector;
    /// <summary>
    /// Places t at canvasOrigin plus pos.x of the origin-to-right offset plus pos.y of the
    /// origin-to-top offset; pos (0.5, 0.25) lands halfway along the right offset and a quarter
    /// along the top offset. The clamp then works in world space: if t is farther than
    /// constraintRadius from constraintTransform it is pulled back along the same direction to
    /// exactly that distance, and a radius of 0 pins it onto the constraint.
    /// </summary>
    void SetScreenPos(Transform t, Vector2 pos, Transform constraintTransform = null, float constraintRadius = 0)
    {
        t.localPosition =
             canvasOrigin.localPosition
            + (canvasRight.localPosition - canvasOrigin.localPosition) * pos.x
            + (canvasTop.localPosition - canvasOrigin.localPosition) * pos.y;

        if (constraintTransform != null)
        {
            constraintVector = t.position - constraintTransform.position;
            if (constraintVector.magnitude > constraintRadius)
            {
                t.position = constraintTransform.position + constraintVector.normalized * constraintRadius;
            }
        }
    }

    /// <summary>
    /// Inverts the mapping one axis at a time using only the x of canvasRight and the y of
    /// canvasTop; Mathf.InverseLerp clamps each result to 0..1.
    /// </summary>
    Vector2 GetScreenPos(Transform t)
    {
        Vector3 o = canvasOrigin.localPosition;
        return new Vector2(Mathf.InverseLerp(o.x, canvasRight.localPosition.x, t.localPosition.x), Mathf.InverseLerp(canvasOrigin.localPosition.y, canvasTop.localPosition.y, t.localPosition.y));
    }



    /// <summary>
    /// Returns the ground offset from the move touch's start to its current point. With no touch
    /// both pixel positions are zero, so both rays meet the plane at the same point and the result
    /// is (0,0).
    /// </summary>
    public static Vector2 MoveInput()
    {
        if (freeze == true)
        {
            return Vector2.zero;
        }

        // Horizontal plane with an upward normal through (0, -10, 0), i.e. y = -10.
        Plane p = new Plane(Vector3.up, Vector3.down * 10f);

        if (GameController.arMode == true)
        {
            Camera.main.transform.localPosition = ArCoreCameraScaler.TransformPoint(Camera.main.transform.localPosition);
        }

        Vector3 tempMoveInputStart = Vector3.zero;
        Ray r = Camera.main.ScreenPointToRay(moveStart_screen);
        float dist;
        p.Raycast(r, out dist);
        tempMoveInputStart = r.GetPoint(dist);




        Vector3 tempMoveInput = Vector3.zero;
        r = Camera.main.ScreenPointToRay(curMove_screen);
        p.Raycast(r, out dist);
        tempMoveInput = r.GetPoint(dist);

        if (GameController.arMode == true)
        {
            Camera.main.transform.localPosition = ArCoreCameraScaler.InverseTransformPoint(Camera.main.transform.localPosition);
        }

        // In an AR match both points are converted into the play surface's local space, so the
        // offset is measured along that surface.
        if (ArMatchManager.inArMode == true)
        {
            tempMoveInputStart = ArPlaySurface.matrix.inverse.MultiplyPoint3x4(tempMoveInputStart);
            tempMoveInput = ArPlaySurface.matrix.inverse.MultiplyPoint3x4(tempMoveInput);
        }

        // Uses x and z only, because the y of both plane hits is the same.
        return new Vector2(tempMoveInput.x - tempMoveInputStart.x, tempMoveInput.z - tempMoveInputStart.z);
    }

    /// <summary>
    /// If the attack finger lifted at t = 10.0, this still returns true until Time.time passes
    /// 10.25.
    /// </summary>
    public static bool HoldingAttack()
    {
        return holdingAttack || Time.time <= lastHoldTime  + .25f;
    }

    public static bool HoldingAttackStrict()
    {
        return holdingAttack;
    }

    public static bool AttackDragging()
    {
        return attackDragged;
    }

    /// <summary>
    /// Same projection as MoveInput, applied to the attack stick.
    /// </summary>
    public static Vector2 AttackInput()
    {
        if (freeze == true)
        {
            return Vector2.zero;
        }

        Plane p = new Plane(Vector3.up, Vector3.down * 10f);

        if (GameController.arMode == true)
        {
            Camera.main.transform.localPosition = ArCoreCameraScaler.TransformPoint(Camera.main.transform.localPosition);
        }

        Vector3 tempAttackStart, tempAttackInput;
        Ray r = Camera.main.ScreenPointToRay(attackStart_screen);
        float dist;
        p.Raycast(r, out dist);
        tempAttackStart = r.GetPoint(dist);

        r = Camera.main.ScreenPointToRay(curAttack_screen);
        p.Raycast(r, out dist);
        tempAttackInput = r.GetPoint(dist);
        
        if (GameController.arMode == true)
        {
            Camera.main.transform.localPosition = ArCoreCameraScaler.InverseTransformPoint(Camera.main.transform.localPosition);
        }

        if (ArMatchManager.inArMode == true)
        {
            tempAttackStart = ArPlaySurface.matrix.inverse.MultiplyPoint3x4(tempAttackStart);
            tempAttackInput = ArPlaySurface.matrix.inverse.MultiplyPoint3x4(tempAttackInput);
        }

        return new Vector2(tempAttackInput.x - tempAttackStart.x, tempAttackInput.z - tempAttackStart.z);
    }

    /// <summary>
    /// Affects only MoveInput and AttackInput; touch tracking keeps running while frozen.
    /// </summary>
    public static void Freeze()
    {
        freeze = true;
    }

    public static void Unfreeze()
    {
        freeze = false;
    }
}

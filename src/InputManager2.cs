/*
 * Runs a second dual-stick touch scheme with the same left/right split. It keeps positions as
 * screen fractions, clamps each stick to a radius of 0.088 around its start, and places the thumb
 * images through the canvas camera. Releasing the attack finger after moving it stores the drag as
 * a one-shot fire vector that Fire returns once and then clears. Stick state is static so the
 * static queries need no instance. MoveInput2 and AttackInput2 respect Freeze, while MoveInput,
 * AttackInput and Fire ignore it.
 */
using UnityEngine;
using UnityEngine.UI;

public partial class InputManager2 : MonoBehaviour 
{
    /// <summary>
    /// Static screen-fraction positions shared with the static query methods.
    /// </summary>
    private static UnityEngine.Vector2 curMove;
    private static UnityEngine.Vector2 moveStart;
    private static UnityEngine.Vector2 curAttack;
    private static UnityEngine.Vector2 attackStart;
    /// <summary>
    /// Pending shot from the last attack drag; zero means no shot, and Fire clears it.
    /// </summary>
    private static UnityEngine.Vector2 fireInput;
    private int moveIndex;
    private int attackIndex;
    public Canvas uiCanvas;
    public Image leftThumbImage;
    public Image rightThumbImage;
    public GameObject leftOrigin;
    public GameObject rightOrigin;

    static bool freeze = false;
    public static InputManager2 inputManager2;

    public static InputManager2 Instance()
    {
        return inputManager2;
    }
    private void OnEnable()
    {
        EasyTouch.On_TouchStart += OnTouchStart;
        EasyTouch.On_Swipe += OnTouchMove;
        EasyTouch.On_TouchUp += OnTouchEnd;
    }

    private void OnDisable()
    {      
        EasyTouch.On_TouchStart -= OnTouchStart;
        EasyTouch.On_Swipe -= OnTouchMove;
        EasyTouch.On_TouchUp -= OnTouchEnd;

        Vector2 zero = Vector2.zero;
        fireInput = zero;
        curAttack = zero;
        attackStart = zero;
        moveStart = zero;
        curMove = zero;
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
        inputManager2 = this;
    }

    void Start()
    {
        Reset();
    }

    public void Reset()
    {
        Vector2 zero = Vector2.zero;
        fireInput = zero;
        attackStart = zero;
        moveStart = zero;
        curMove = zero;

        // Hard-coded idle world positions, with the right side mirroring the left; OnTouchEnd
        // repeats the same values, so the two must stay in sync. Alpha 0.5 marks an idle stick,
        // and OnTouchStart sets full white.
        leftThumbImage.transform.position = new Vector3(225f, -130f, 0f);
        leftOrigin.transform.position = new Vector3(160f, -130f, 0f);
        leftThumbImage.color = new Color(1f, 1f, 1f, 0.5f);

        rightThumbImage.transform.position = new Vector3(-225f, -130f, 0f);
        rightOrigin.transform.position = new Vector3(-160f, -130f, 0f);
        rightThumbImage.color = new Color(1f, 1f, 1f, 0.5f);

        moveIndex = -1;
        attackIndex = -1;
    }

    void OnTouchStart(Gesture g)
    {
        Vector2 pos = g.NormalizedPosition();

        if (pos.x < 0.5f) //move touch
        {
            if (moveIndex == -1)
            {
                moveStart = curMove = pos;

                moveIndex = g.fingerIndex;

                leftThumbImage.color = Color.white;
                // Converts the fraction to canvas pixels, then to a world point through the canvas
                // camera, keeping the image's current z depth.
                leftOrigin.transform.position = uiCanvas.worldCamera.ScreenToWorldPoint(
                    new Vector3(moveStart.x * uiCanvas.pixelRect.width,
                    moveStart.y * uiCanvas.pixelRect.height,
                    leftThumbImage.transform.position.z));

                leftThumbImage.transform.position = uiCanvas.worldCamera.ScreenToWorldPoint(
                    new Vector3(curMove.x * uiCanvas.pixelRect.width,
                    curMove.y * uiCanvas.pixelRect.height,
                    leftThumbImage.transform.position.z));
            }
        }
        else if(pos.x >= 0.5f) //attack touch
        {
            if (attackIndex == -1)
            {
                attackStart = curAttack = pos;

                attackIndex = g.fingerIndex;

                rightThumbImage.color = Color.white;

                rightOrigin.transform.position = uiCanvas.worldCamera.ScreenToWorldPoint(
                    new Vector3(attackStart.x * uiCanvas.pixelRect.width,
                    attackStart.y * uiCanvas.pixelRect.height, 
                    leftThumbImage.transform.position.z));
                
                rightThumbImage.transform.position = uiCanvas.worldCamera.ScreenToWorldPoint(
                    new Vector3(curAttack.x * uiCanvas.pixelRect.width,
                    curAttack.y * uiCanvas.pixelRect.height,
                    leftThumbImage.transform.position.z));
            }
        }
    }
    void OnTouchMove(Gesture g)
    {
        // Clamp radius in screen-fraction units. x is a fraction of width and y of height, so on a
        // non-square screen the allowed region is an ellipse in pixels.
        float threshhold = .088f;
        Vector2 pos = g.NormalizedPosition();
        if (g.fingerIndex == moveIndex)
        {
            curMove = pos;
            float dist = Vector2.Distance(moveStart, curMove);
            // Scales the offset back to the radius. Start (0.2, 0.3) and finger (0.2, 0.5) give
            // dist 0.2, and (0, 0.2) times 0.44 gives (0, 0.088), so curMove becomes (0.2, 0.388).
            if (dist > threshhold)
            {
                Vector2 tempVec = curMove - moveStart;
                tempVec *= (threshhold / dist);
                curMove = moveStart + tempVec;
            }
            leftThumbImage.transform.position = uiCanvas.worldCamera.ScreenToWorldPoint(
                new Vector3(curMove.x * uiCanvas.pixelRect.width,
                curMove.y * uiCanvas.pixelRect.height,
                leftThumbImage.transform.position.z));
        }
        else if (g.fingerIndex == attackIndex) //attack touch
        {
            curAttack = pos;
            float dist = Vector2.Distance(attackStart, curAttack);
            if (dist > threshhold)
            {
                Vector2 tempVec = curAttack - attackStart;
                tempVec *= (threshhold / dist);
                curAttack = attackStart + tempVec;
            }
            rightThumbImage.transform.position = uiCanvas.worldCamera.ScreenToWorldPoint(
                new Vector3(curAttack.x * uiCanvas.pixelRect.width,
                curAttack.y * uiCanvas.pixelRect.height, 
                leftThumbImage.transform.position.z));
        } 
    }
    public void OnTouchEnd(Gesture g)
    {
        Vector2 pos = g.NormalizedPosition();


        if (g.fingerIndex == moveIndex)
        {
            moveIndex = -1;
            moveStart = curMove = Vector2.zero;
            
            leftThumbImage.transform.position = new Vector3(225f, -130f, 0f);
            leftOrigin.transform.position = new Vector3(160f, -130f, 0f);
            leftThumbImage.color = new Color(1f, 1f, 1f, 0.5f);
        }
        else if (g.fingerIndex == attackIndex) //attack touch
        {
            attackIndex = -1;

            if (attackStart != curAttack) 
            {
                fireInput = curAttack - attackStart;
            }

            attackStart = curAttack = Vector2.zero;

            rightThumbImage.transform.position = new Vector3(-225f, -130f, 0f);
            rightOrigin.transform.position = new Vector3(-160f, -130f, 0f);
            rightThumbImage.color = new Color(1f, 1f, 1f, 0.5f);

        }
    }

    /// <summary>
    /// Raw clamped offset with length from 0 to 0.088, not normalized.
    /// </summary>
    public static Vector2 MoveInput()
    {
        return curMove - moveStart;
    }

    /// <summary>
    /// Direction only; the normalized zero vector is zero, so no drag returns (0,0).
    /// </summary>
    public static Vector2 AttackInput()
    {
        return (curAttack - attackStart).normalized;
    }

    /// <summary>
    /// Read-and-clear, so a second call before the next attack release returns zero.
    /// </summary>
    public static Vector2 Fire()
    {
        if (fireInput != Vector2.zero)
        {
            Vector2 output = fireInput;
            fireInput = Vector2.zero;
            return output;
        }

        return Vector2.zero;
    }

    public static Vector2 MoveInput2()
    {
        if(freeze == true)
        {
            return Vector2.zero;
        }

        return curMove - moveStart;
    }

    public static Vector2 AttackInput2()
    {
        if(freeze == true)
        {
            return Vector2.zero;
        }

        return (curAttack - attackStart).normalized;
    }

    public static void Freeze()
    {
        freeze = true;
    }

    public static void Unfreeze()
    {
        freeze = false;
    }
}

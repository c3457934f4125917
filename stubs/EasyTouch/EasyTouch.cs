// Stands in for EasyTouch (touch gestures; global namespace). No touch input arrives here, so the events
// are never raised; scripts can still subscribe and unsubscribe.
using UnityEngine;

public class Gesture
{
    public int fingerIndex;
    public Vector2 position;

    /// <summary>The position as a fraction of the screen size (0..1 on each axis).</summary>
    public Vector2 NormalizedPosition()
    {
        return new Vector2(position.x / Screen.width, position.y / Screen.height);
    }
}

public class EasyTouch : MonoBehaviour
{
    public delegate void TouchStartHandler(Gesture gesture);
    public delegate void TouchUpHandler(Gesture gesture);
    public delegate void SwipeHandler(Gesture gesture);
    public delegate void SwipeEndHandler(Gesture gesture);

    public static event TouchStartHandler On_TouchStart;
    public static event TouchUpHandler On_TouchUp;
    public static event SwipeHandler On_Swipe;
    public static event SwipeEndHandler On_SwipeEnd;
}

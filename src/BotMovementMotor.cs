using UnityEngine;

/// <summary>
/// Base of the bot movement motors. A controller sets the direction to move in and the direction
/// to face each frame; the motor turns them into movement.
/// </summary>
public partial class BotMovementMotor : MonoBehaviour
{
    // The direction the bot should move in, in world space; zero means stand still.
    [HideInInspector]
    public Vector3 movementDirection;

    // The direction the bot should face, in world space; zero means face the movement direction.
    [HideInInspector]
    public Vector3 facingDirection;
}

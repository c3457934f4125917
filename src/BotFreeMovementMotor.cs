using UnityEngine;

[RequireComponent(typeof(Rigidbody))]
public class BotFreeMovementMotor : BotMovementMotor
{
    private float walkingSpeed;
    private float walkingSnappyness;
    private float turningSmoothing;

    public BotFreeMovementMotor() {
        // These are defaults only; values saved on the component replace them after construction.
        this.walkingSpeed = 5.0f;
        this.walkingSnappyness = 50.0f;
        this.turningSmoothing = 0.3f;
    }
	// Every physics update we apply the movement and turning forces
	public void FixedUpdate()
	{
		// Apply walking
		var velocity = movementDirection * walkingSpeed;
		// Calculate difference between current velocity and wanted velocity
		var movement = velocity - GetComponent<Rigidbody>().velocity;
		// When we don't want the rigidbody to slide along the ground we zero out
		// velocity differences in the Y axis
		if (GetComponent<Rigidbody>().useGravity)
			movement.y = 0;
		// Apply a force that attempts to reach our target velocity
		GetComponent<Rigidbody>().AddForce(movement * walkingSnappyness, ForceMode.Acceleration);
		// Face facingDirection, else the movement direction, else stop spinning.
		var lookDirection = facingDirection;
		if (lookDirection == Vector3.zero)
			lookDirection = movementDirection;
		if (lookDirection == Vector3.zero)
			GetComponent<Rigidbody>().angularVelocity = Vector3.zero;
		else
		{
			var yawTurn = AngleAroundAxis(transform.forward, lookDirection, Vector3.up);
			// Degrees are used directly as radians per second, so a 90° error gives 27 before any
			// Rigidbody cap.
			GetComponent<Rigidbody>().angularVelocity = (Vector3.up * yawTurn) * turningSmoothing;
		}
	}

	private float AngleAroundAxis(Vector3 dirA, Vector3 dirB, Vector3 axis)
	{
		// Project A and B onto the plane orthogonal target axis
		dirA = dirA - Vector3.Project(dirA, axis);
		// Removing the axis component leaves only yaw. The cross-product sign is positive when B
		// lies clockwise from A seen from above, for example forward to right.
		dirB = dirB - Vector3.Project(dirB, axis);
		// Find (positive) angle between A and B
		var angle = Vector3.Angle(dirA, dirB);
		// Return angle multiplied with 1 or -1
		return angle * (Vector3.Dot(axis, Vector3.Cross(dirA, dirB)) < 0 ? -1 : 1);
	}
}

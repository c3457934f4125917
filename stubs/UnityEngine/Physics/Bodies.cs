// Stands in for the engine's physical bodies and colliders (Rigidbody, Collider, BoxCollider, SphereCollider,
// CapsuleCollider, MeshCollider, Collision, ContactPoint). No physics step runs here: a body holds its velocities and
// settings; forces change its velocities at once as one physics step would (by ForceMode and mass) and move nothing;
// MovePosition/MoveRotation set the transform. Colliders hold their shape and report world bounds from their transform.
namespace UnityEngine
{
	public enum ForceMode { Force = 0, Acceleration = 5, Impulse = 1, VelocityChange = 2 }
	public enum CollisionDetectionMode { Discrete, Continuous, ContinuousDynamic, ContinuousSpeculative }
	public enum RigidbodyInterpolation { None, Interpolate, Extrapolate }

	[System.Flags]
	public enum RigidbodyConstraints
	{
		None = 0,
		FreezePositionX = 2, FreezePositionY = 4, FreezePositionZ = 8,
		FreezeRotationX = 16, FreezeRotationY = 32, FreezeRotationZ = 64,
		FreezePosition = 14, FreezeRotation = 112, FreezeAll = 126
	}

	public sealed class Rigidbody : Component
	{
		private bool sleeping;

		public Vector3 velocity { get; set; }
		public Vector3 angularVelocity { get; set; }
		public float mass { get; set; } = 1f;
		public float drag { get; set; }
		public float angularDrag { get; set; } = 0.05f;
		public bool useGravity { get; set; } = true;
		public bool isKinematic { get; set; }
		public bool detectCollisions { get; set; } = true;
		public RigidbodyConstraints constraints { get; set; }
		public CollisionDetectionMode collisionDetectionMode { get; set; }
		public RigidbodyInterpolation interpolation { get; set; }
		public Vector3 position { get { return transform.position; } set { transform.position = value; } }
		public Quaternion rotation { get { return transform.rotation; } set { transform.rotation = value; } }

		public void MovePosition(Vector3 position) { transform.position = position; }
		public void MoveRotation(Quaternion rot) { transform.rotation = rot; }
		public void Sleep() { sleeping = true; velocity = Vector3.zero; angularVelocity = Vector3.zero; }
		public void WakeUp() { sleeping = false; }
		public bool IsSleeping() { return sleeping; }

		public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force)
		{
			if (isKinematic) return;
			velocity += Change(force, mode);
			sleeping = false;
		}
		public void AddForce(float x, float y, float z, ForceMode mode = ForceMode.Force) { AddForce(new Vector3(x, y, z), mode); }

		// Turning resistance is taken as the mass (no inertia tensor is held).
		public void AddTorque(Vector3 torque, ForceMode mode = ForceMode.Force)
		{
			if (isKinematic) return;
			angularVelocity += Change(torque, mode);
			sleeping = false;
		}

		// Pushes away from the explosion, weaker with distance (none beyond the radius); an upwards modifier moves the
		// explosion's centre down by that much, lifting the body.
		public void AddExplosionForce(float explosionForce, Vector3 explosionPosition, float explosionRadius, float upwardsModifier = 0f, ForceMode mode = ForceMode.Force)
		{
			Vector3 from = explosionPosition - Vector3.up * upwardsModifier;
			Vector3 away = transform.position - from;
			float dist = Vector3.Distance(transform.position, explosionPosition);
			if (explosionRadius > 0f && dist > explosionRadius) return;
			float falloff = explosionRadius > 0f ? 1f - dist / explosionRadius : 1f;
			AddForce((away.sqrMagnitude > 0f ? away.normalized : Vector3.up) * explosionForce * falloff, mode);
		}

		// The velocity change one physics step of this force would make.
		private Vector3 Change(Vector3 f, ForceMode mode)
		{
			switch (mode)
			{
				case ForceMode.Force: return f * (Time.fixedDeltaTime / mass);
				case ForceMode.Acceleration: return f * Time.fixedDeltaTime;
				case ForceMode.Impulse: return f / mass;
				default: return f;
			}
		}
	}

	public class Collider : Component
	{
		public bool enabled { get; set; } = true;
		public bool isTrigger { get; set; }
		public float contactOffset { get; set; } = 0.01f;
		public Rigidbody attachedRigidbody { get { return GetComponentInParent<Rigidbody>(); } }

		// World bounds of the shape; a disabled collider has empty bounds.
		public Bounds bounds
		{
			get
			{
				if (!enabled || !gameObject.activeInHierarchy) return new Bounds(Vector3.zero, Vector3.zero);
				Vector3 c = LocalCenter(), e = LocalSize() * 0.5f;
				var b = new Bounds(transform.TransformPoint(c), Vector3.zero);
				for (int i = 0; i < 8; i++)
					b.Encapsulate(transform.TransformPoint(c + new Vector3((i & 1) == 0 ? -e.x : e.x, (i & 2) == 0 ? -e.y : e.y, (i & 4) == 0 ? -e.z : e.z)));
				return b;
			}
		}

		// The point of the bounds nearest to the position.
		public Vector3 ClosestPoint(Vector3 position) { return ClosestPointOnBounds(position); }
		public Vector3 ClosestPointOnBounds(Vector3 position)
		{
			Bounds b = bounds;
			return new Vector3(Mathf.Clamp(position.x, b.min.x, b.max.x), Mathf.Clamp(position.y, b.min.y, b.max.y), Mathf.Clamp(position.z, b.min.z, b.max.z));
		}

		internal virtual Vector3 LocalCenter() { return Vector3.zero; }
		internal virtual Vector3 LocalSize() { return Vector3.zero; }
	}

	public sealed class BoxCollider : Collider
	{
		public Vector3 center { get; set; }
		public Vector3 size { get; set; } = Vector3.one;
		internal override Vector3 LocalCenter() { return center; }
		internal override Vector3 LocalSize() { return size; }
	}

	public sealed class SphereCollider : Collider
	{
		public Vector3 center { get; set; }
		public float radius { get; set; } = 0.5f;
		internal override Vector3 LocalCenter() { return center; }
		internal override Vector3 LocalSize() { return Vector3.one * (2f * radius); }
	}

	public sealed class CapsuleCollider : Collider
	{
		public Vector3 center { get; set; }
		public float radius { get; set; } = 0.5f;
		public float height { get; set; } = 2f;
		// The axis the capsule runs along: 0 = X, 1 = Y, 2 = Z.
		public int direction { get; set; } = 1;
		internal override Vector3 LocalCenter() { return center; }
		internal override Vector3 LocalSize()
		{
			float d = 2f * radius, h = Mathf.Max(height, d);
			return new Vector3(direction == 0 ? h : d, direction == 1 ? h : d, direction == 2 ? h : d);
		}
	}

	public sealed class MeshCollider : Collider
	{
		public Mesh sharedMesh { get; set; }
		public bool convex { get; set; }
		internal override Vector3 LocalCenter() { return sharedMesh != null ? sharedMesh.bounds.center : Vector3.zero; }
		internal override Vector3 LocalSize() { return sharedMesh != null ? sharedMesh.bounds.size : Vector3.zero; }
	}

	public struct ContactPoint
	{
		public Vector3 point;
		public Vector3 normal;
		public float separation;
		public Collider thisCollider;
		public Collider otherCollider;
	}

	public class Collision
	{
		public Collider collider;
		public Vector3 relativeVelocity;
		public Vector3 impulse;
		public ContactPoint[] contacts = new ContactPoint[0];
		public int contactCount { get { return contacts.Length; } }
		public Rigidbody rigidbody { get { return collider != null ? collider.attachedRigidbody : null; } }
		public GameObject gameObject { get { return collider != null ? collider.gameObject : null; } }
		public Transform transform { get { return collider != null ? collider.transform : null; } }
		public ContactPoint GetContact(int index) { return contacts[index]; }
	}
}

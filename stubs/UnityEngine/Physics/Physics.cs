// Stands in for the engine's physics queries (Physics, RaycastHit, QueryTriggerInteraction). There is no level
// geometry or simulated body here, so every query hits nothing: casts answer false or no hits, overlaps find no
// collider. The pairs and layer pairs told to ignore each other are kept and can be read back.
using System.Collections.Generic;

namespace UnityEngine
{
	public enum QueryTriggerInteraction { UseGlobal, Ignore, Collide }

	public struct RaycastHit
	{
		public Vector3 point;
		public Vector3 normal;
		public float distance;
		public Vector2 textureCoord;
		public int triangleIndex;
		private Collider _collider;
		/// <summary>
		/// The setter lets code fill in a hit by hand, whereas Unity's RaycastHit.collider can only
		/// be read.
		/// </summary>
		public Collider collider { get { return _collider; } set { _collider = value; } }
		/// <summary>
		/// This always gives the collider's own transform, whereas Unity gives the attached
		/// rigidbody's transform when the collider has one.
		/// </summary>
		public Transform transform { get { return _collider != null ? _collider.transform : null; } }
		public Rigidbody rigidbody { get { return _collider != null ? _collider.attachedRigidbody : null; } }
	}

	public static class Physics
	{
		public const int IgnoreRaycastLayer = 1 << 2;
		public const int DefaultRaycastLayers = ~IgnoreRaycastLayer;
		public const int AllLayers = ~0;

		public static Vector3 gravity = new Vector3(0f, -9.81f, 0f);
		public static bool queriesHitTriggers = true;

		private static readonly HashSet<(Collider, Collider)> ignoredPairs = new HashSet<(Collider, Collider)>();
		private static readonly HashSet<(int, int)> ignoredLayers = new HashSet<(int, int)>();

		public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
		{ return false; }
		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
		{ hitInfo = default(RaycastHit); return false; }
		public static bool Raycast(Ray ray, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
		{ return false; }
		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
		{ hitInfo = default(RaycastHit); return false; }

		public static RaycastHit[] RaycastAll(Vector3 origin, Vector3 direction, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
		{ return new RaycastHit[0]; }
		public static RaycastHit[] RaycastAll(Ray ray, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
		{ return new RaycastHit[0]; }

		public static int RaycastNonAlloc(Vector3 origin, Vector3 direction, RaycastHit[] results, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
		{ return 0; }
		public static int RaycastNonAlloc(Ray ray, RaycastHit[] results, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
		{ return 0; }

		public static bool Linecast(Vector3 start, Vector3 end, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
		{ return false; }
		public static bool Linecast(Vector3 start, Vector3 end, out RaycastHit hitInfo, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
		{ hitInfo = default(RaycastHit); return false; }

		public static bool SphereCast(Vector3 origin, float radius, Vector3 direction, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
		{ hitInfo = default(RaycastHit); return false; }
		public static RaycastHit[] SphereCastAll(Vector3 origin, float radius, Vector3 direction, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
		{ return new RaycastHit[0]; }
		public static RaycastHit[] SphereCastAll(Ray ray, float radius, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
		{ return new RaycastHit[0]; }

		public static bool CheckSphere(Vector3 position, float radius, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
		{ return false; }
		public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask = AllLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
		{ return new Collider[0]; }
		public static int OverlapSphereNonAlloc(Vector3 position, float radius, Collider[] results, int layerMask = AllLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
		{ return 0; }
		public static Collider[] OverlapBox(Vector3 center, Vector3 halfExtents, Quaternion orientation = default(Quaternion), int layerMask = AllLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
		{ return new Collider[0]; }

		public static void IgnoreCollision(Collider collider1, Collider collider2, bool ignore = true)
		{
			var pair = Order(collider1, collider2);
			if (ignore) ignoredPairs.Add(pair); else ignoredPairs.Remove(pair);
		}
		public static bool GetIgnoreCollision(Collider collider1, Collider collider2) { return ignoredPairs.Contains(Order(collider1, collider2)); }

		public static void IgnoreLayerCollision(int layer1, int layer2, bool ignore = true)
		{
			var pair = layer1 <= layer2 ? (layer1, layer2) : (layer2, layer1);
			if (ignore) ignoredLayers.Add(pair); else ignoredLayers.Remove(pair);
		}
		public static bool GetIgnoreLayerCollision(int layer1, int layer2) { return ignoredLayers.Contains(layer1 <= layer2 ? (layer1, layer2) : (layer2, layer1)); }

		/// <summary>
		/// This puts the gravity, the trigger setting and both ignore sets back to their starting
		/// values, a call Unity's Physics class does not have.
		/// </summary>
		internal static void ResetAll()
		{
			gravity = new Vector3(0f, -9.81f, 0f);
			queriesHitTriggers = true;
			ignoredPairs.Clear();
			ignoredLayers.Clear();
		}

		private static (Collider, Collider) Order(Collider a, Collider b)
		{
			int ia = a is null ? 0 : a.GetHashCode(), ib = b is null ? 0 : b.GetHashCode();
			return ia <= ib ? (a, b) : (b, a);
		}
	}
}

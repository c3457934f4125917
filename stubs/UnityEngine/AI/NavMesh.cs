// Stands in for UnityEngine.AI's navigation queries (NavMesh, NavMeshHit, NavMeshPath, NavMeshData). There is no level
// geometry here, so the whole world counts as open walkable ground: a sample answers the point itself, a ray along
// the mesh meets no edge, and a path is the straight line from start to end. Area names get indices as the engine's
// navigation settings would: the three built-in areas first, then each new name the next free index.
using System.Collections.Generic;

namespace UnityEngine.AI
{
	public enum NavMeshPathStatus { PathComplete, PathPartial, PathInvalid }
	public enum ObstacleAvoidanceType { NoObstacleAvoidance, LowQualityObstacleAvoidance, MedQualityObstacleAvoidance, GoodQualityObstacleAvoidance, HighQualityObstacleAvoidance }

	public struct NavMeshHit
	{
		public Vector3 position;
		public Vector3 normal;
		public float distance;
		public int mask;
		public bool hit;
	}

	public sealed class NavMeshPath
	{
		private Vector3[] _corners = new Vector3[0];
		public Vector3[] corners { get { return _corners; } internal set { _corners = value; } }
		public NavMeshPathStatus status { get; internal set; } = NavMeshPathStatus.PathInvalid;
		public void ClearCorners() { _corners = new Vector3[0]; status = NavMeshPathStatus.PathInvalid; }
	}

	public sealed class NavMeshData : Object { }

	public struct NavMeshDataInstance
	{
		internal int id;
		public bool valid { get { return id != 0 && NavMesh.loaded.ContainsKey(id); } }
		public void Remove() { NavMesh.RemoveNavMeshData(this); }
	}

	public static class NavMesh
	{
		public const int AllAreas = -1;

		private static readonly List<string> areas = new List<string> { "Walkable", "Not Walkable", "Jump" };
		internal static readonly Dictionary<int, NavMeshData> loaded = new Dictionary<int, NavMeshData>();
		private static int nextId = 1;

		public static int GetAreaFromName(string areaName)
		{
			int i = areas.IndexOf(areaName);
			if (i >= 0) return i;
			if (areas.Count >= 32) return -1;
			areas.Add(areaName);
			return areas.Count - 1;
		}

		public static bool SamplePosition(Vector3 sourcePosition, out NavMeshHit hit, float maxDistance, int areaMask)
		{
			hit = new NavMeshHit { position = sourcePosition, normal = Vector3.up, distance = 0f, mask = areaMask, hit = true };
			return true;
		}

		// True when the ray meets an edge of the mesh before the target; open ground has none.
		public static bool Raycast(Vector3 sourcePosition, Vector3 targetPosition, out NavMeshHit hit, int areaMask)
		{
			hit = new NavMeshHit { position = targetPosition, normal = Vector3.zero, distance = Vector3.Distance(sourcePosition, targetPosition), mask = areaMask, hit = false };
			return false;
		}

		public static bool CalculatePath(Vector3 sourcePosition, Vector3 targetPosition, int areaMask, NavMeshPath path)
		{
			path.corners = new[] { sourcePosition, targetPosition };
			path.status = NavMeshPathStatus.PathComplete;
			return true;
		}

		public static NavMeshDataInstance AddNavMeshData(NavMeshData navMeshData)
		{
			if (navMeshData == null) return default(NavMeshDataInstance);
			int id = nextId++;
			loaded[id] = navMeshData;
			return new NavMeshDataInstance { id = id };
		}

		public static void RemoveNavMeshData(NavMeshDataInstance handle) { loaded.Remove(handle.id); }
		public static void RemoveAllNavMeshData() { loaded.Clear(); }
	}
}

/*
 * Loads one baked NavMesh into the scene and turns a creature size group into an area mask for
 * sampling and path queries. Start clears every loaded NavMesh before adding navMeshData. Each
 * group's mask is built once on first use and cached in a static array, which SamplePosition and
 * CalculatePath read through AreaMask.
 */
using System;
using UnityEngine;
using UnityEngine.AI;

/// <summary>
/// Order matters, because AreaMask indexes the mask array by each value's integer position.
/// </summary>
public enum E_NAV_GROUP { HUMAN, SMALL, MEDIUM, LARGE }

[ExecuteInEditMode]
public partial class NavMeshHandler : MonoBehaviour {
	public UnityEngine.AI.NavMeshData navMeshData;
	private static bool retryWithInfinity;
	private NavMeshDataInstance navMeshDataInstance;


	[Serializable] public partial class AreaDefinition {
		public float agentHeight;

		public AreaDefinition() {
			agentHeight = 2f;
		}
	}

	/// <summary>
	/// ExecuteInEditMode makes this run in the editor too, and clearing first leaves only this data
	/// loaded.
	/// </summary>
	void Start() {
		// See: https://forum.unity.com/threads/how-to-load-navmeshdata-at-runtime.511538/
		//		https://www.vrgeneration.net/runtime-navmesh/
		NavMesh.RemoveAllNavMeshData();
		if(navMeshData != null)
			navMeshDataInstance = NavMesh.AddNavMeshData(navMeshData);
	}


	private static int[] _navGroupMasks;
	private static int[] navGroupMasks {
		get {
			if(_navGroupMasks == null) {
				// The array is assigned before the loop, so reading navGroupMasks below returns it
				// instead of rebuilding.
				_navGroupMasks = new int[Enum.GetValues(typeof(E_NAV_GROUP)).Length];
				for(var i=0; i<navGroupMasks.Length; i++) {
					switch((E_NAV_GROUP) i) {
						// Each group may walk its own area and every larger one: HUMAN gets all
						// four bits, LARGE only its own.
						case E_NAV_GROUP.HUMAN: _navGroupMasks[i] = (1 << NavMesh.GetAreaFromName("HUMAN")) | (1 << NavMesh.GetAreaFromName("SMALL")) | (1 << NavMesh.GetAreaFromName("MEDIUM")) | (1 << NavMesh.GetAreaFromName("LARGE")); break;
						case E_NAV_GROUP.SMALL: _navGroupMasks[i] = (1 << NavMesh.GetAreaFromName("SMALL")) | (1 << NavMesh.GetAreaFromName("MEDIUM")) | (1 << NavMesh.GetAreaFromName("LARGE")); break;
						case E_NAV_GROUP.MEDIUM: _navGroupMasks[i] = (1 << NavMesh.GetAreaFromName("MEDIUM")) | (1 << NavMesh.GetAreaFromName("LARGE")); break;
						case E_NAV_GROUP.LARGE: _navGroupMasks[i] = (1 << NavMesh.GetAreaFromName("LARGE")); break;
					}
				}
			}
			return _navGroupMasks;
		}
	}

	public static bool SamplePosition(Vector3 pt, out NavMeshHit hit, float maxDistance, E_NAV_GROUP navGroup=E_NAV_GROUP.SMALL) {
		retryWithInfinity = false;
		// An infinite limit becomes two tries: first within 20 units, then unbounded if nothing is
		// found.
		if(maxDistance == float.PositiveInfinity) {
			maxDistance = 20f;
			retryWithInfinity = true;
		}
		if(retryWithInfinity)
			return NavMesh.SamplePosition(pt, out hit, maxDistance, AreaMask(navGroup)) || NavMesh.SamplePosition(pt, out hit, float.PositiveInfinity, AreaMask(navGroup));
		else
			return NavMesh.SamplePosition(pt, out hit, maxDistance, AreaMask(navGroup));
	}
	public static bool CalculatePath(Vector3 source, Vector3 target, E_NAV_GROUP navGroup, NavMeshPath path) {
		return NavMesh.CalculatePath(source, target, AreaMask(navGroup), path);
	}
	public static int AreaMask(E_NAV_GROUP navGroup) {
		return navGroupMasks[(int) navGroup];
	}

	/// <summary>
	/// Removes all NavMesh data, not only the instance added in Start.
	/// </summary>
	void OnDestroy() {
		// See: https://forum.unity.com/threads/how-to-load-navmeshdata-at-runtime.511538/
		//		https://www.vrgeneration.net/runtime-navmesh/
		NavMesh.RemoveAllNavMeshData();
	}
}

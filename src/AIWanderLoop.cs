using UnityEngine;
using UnityEngine.AI;

public partial class AIWanderLoop : MonoBehaviour {
	// Scene data: the route's nodes (the level's geometry is not here, so they stand blank at the origin).
	public Transform[] nodes = SceneObjects.Blank<Transform>("node", 4);

	/// <summary>
	/// Compares squared distances to avoid a square root; the order is the same. Returns null if
	/// nodes is empty or no node passes the area check.
	/// </summary>
	public Transform NearestNode(Vector3 toPoint, bool safeZoneOnly=false) {
		var closestDist = float.PositiveInfinity;
		float sqrDist;
		Transform nearest = null;
		for(var i=0; i<nodes.Length; i++) {
			if(!PlayAreaWall.IsInArea(nodes[i].transform.position, safeZoneOnly))
				continue;
			sqrDist = Vector3.SqrMagnitude(nodes[i].position - toPoint);
			if(sqrDist < closestDist) {
				nearest = nodes[i];
				closestDist = sqrDist;
			}
		}
		return nearest;
	}
	/// <summary>
	/// Walks forward around the loop from fromNode, skipping nodes outside the allowed area.
	/// Returns null if fromNode is not in nodes or no other node is allowed.
	/// </summary>
	public Transform NextNode(Transform fromNode, bool safeZoneOnly=false) {
		int index;
		for(var i=0; i<nodes.Length; i++) {
			if(nodes[i] == fromNode) {
				for(var j=1; j<nodes.Length; j++) {
					index = (i+j)%nodes.Length;
					if(index == i) break; // Not a valid path id
					if(!PlayAreaWall.IsInArea(nodes[index].transform.position, safeZoneOnly))
						continue;
					return nodes[index];
				}
			}
		}
		// fromNode not found or no valid neighbors:
		return null;
	}
	public Transform PreviousNode(Transform fromNode, bool safeZoneOnly=false) {
		int index;
		for(var i=0; i<nodes.Length; i++) {
			if(nodes[i] == fromNode) {
				for(var j=1; j<nodes.Length; j++) {
					// Adding nodes.Length keeps the value non-negative before the modulo. For
					// example, with i=0, j=1 and 5 nodes, the index is 4.
					index = (i-j+nodes.Length)%nodes.Length;
					if(index == i) break; // Not a valid path id
					if(!PlayAreaWall.IsInArea(nodes[index].transform.position, safeZoneOnly))
						continue;
					return nodes[index];
				}
			}
		}
		// fromNode not found or no valid neighbors:
		return null;
	}

	private void OnDrawGizmosSelected() {
		// Draw nodes:
		Gizmos.color = Color.yellow;
		for(var i=0; i<nodes.Length; i++)
			Gizmos.DrawSphere(nodes[i].position, 0.2f);
		// Draw connections:
		var path = new NavMeshPath();
		for(var i=0; i<nodes.Length-1; i++) {
			NavMesh.CalculatePath(nodes[i].position, nodes[i+1].position, NavMesh.AllAreas, path);
			for(var j=0; j<path.corners.Length-1; j++) {
				// Colour moves from yellow toward red by node index, so the path's direction is
				// visible. The closing segment is drawn fully red.
				Gizmos.color = Color.Lerp(Color.yellow, Color.red, (float) i / nodes.Length);
				Gizmos.DrawLine(path.corners[j], path.corners[j+1]);
			}
		}
		if(nodes.Length > 1) {
			// Wrap-around:
			NavMesh.CalculatePath(nodes[nodes.Length-1].position, nodes[0].position, NavMesh.AllAreas, path);
			for(var j=0; j<path.corners.Length-1; j++) {
				Gizmos.color = Color.red;
				Gizmos.DrawLine(path.corners[j], path.corners[j+1]);
			}
		}
	}
}

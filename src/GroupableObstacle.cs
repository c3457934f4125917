/*
 * Groups obstacle colliders for gizmo display. Group takes every child collider and adds colliders
 * on the Obstacles layer that overlap a slightly enlarged box around it. Overlaps with a different
 * rotation are added only when a corner piece is involved. The result is stored and drawn as red
 * wire meshes when the object is selected, and Clear empties it.
 */
using System.Collections.Generic;

public partial class GroupableObstacle : global::UnityEngine.MonoBehaviour {
	private UnityEngine.Collider[] groupedColliders;
	public bool isCornerPiece;

	public void Group() {
		List<global::UnityEngine.Collider> list = new List<global::UnityEngine.Collider>();
		global::UnityEngine.Collider[] componentsInChildren = GetComponentsInChildren<global::UnityEngine.Collider>();
		foreach (global::UnityEngine.Collider collider in componentsInChildren) {
			if (!list.Contains(collider)) {
				list.Add(collider);
			}
			// The rotation is reset briefly so bounds give the collider's unrotated size, then
			// restored before the world bounds are read.
			global::UnityEngine.Quaternion rotation = collider.transform.rotation;
			collider.transform.rotation = global::UnityEngine.Quaternion.identity;
			global::UnityEngine.Bounds unrotatedBounds = collider.bounds;
			collider.transform.rotation = rotation;
			global::UnityEngine.Bounds worldBounds = collider.bounds;
			// The half-extents are enlarged by 10%, so a size of 2 becomes a half-extent of 1.1,
			// and the box is rotated to match the collider.
			global::UnityEngine.Collider[] overlapping = global::UnityEngine.Physics.OverlapBox(worldBounds.center, unrotatedBounds.size * 0.5f * 1.1f, rotation, 1 << global::UnityEngine.LayerMask.NameToLayer("Obstacles"));
			foreach (global::UnityEngine.Collider other in overlapping) {
				// Added if not already listed and if the rotation matches, this object is a corner
				// piece, or the other collider's parent obstacle is one.
				if (!list.Contains(other) && (!(other.transform.rotation != rotation) || isCornerPiece || (other.GetComponentInParent<global::GroupableObstacle>() != null && other.GetComponentInParent<global::GroupableObstacle>().isCornerPiece))) {
					list.Add(other);
				}
			}
		}
		groupedColliders = list.ToArray();
	}

	public void Clear() {
		groupedColliders = new global::UnityEngine.Collider[0];
	}

	private void OnDrawGizmosSelected() {
		global::UnityEngine.Gizmos.color = global::UnityEngine.Color.red;
		global::UnityEngine.Collider[] array = groupedColliders;
		foreach (global::UnityEngine.Collider collider in array) {
			global::UnityEngine.MeshFilter[] componentsInChildren = collider.GetComponentsInChildren<global::UnityEngine.MeshFilter>();
			foreach (global::UnityEngine.MeshFilter meshFilter in componentsInChildren) {
				global::UnityEngine.Gizmos.DrawWireMesh(meshFilter.sharedMesh, collider.transform.position, collider.transform.rotation, collider.transform.lossyScale);
			}
		}
	}
}

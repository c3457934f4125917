using UnityEngine;

// Temporary location of these LineRenderers, until the AR prefab contains them and this component.
// The matrices are static.
public partial class StaticPlaySurface : MonoBehaviour {
	private UnityEngine.Vector3 debugOrigin;
	private UnityEngine.Vector3 debugForward;
	private UnityEngine.Vector3 debugRight;
	public Transform origin;
	public Transform forward;
	public Transform right;


	void Start() {
		debugOrigin = origin.position;
		debugForward = origin.forward;
		debugRight = origin.right;
	}

	// This was discovered from apparently conflicting Unity transformation documentation.
	//
	// Verified in that Translate, Rotate, and Scale all operate on a local space and return a
	// matrix with its values converted to a global space. This means that these operations lack
	// the details of where the transform is with respect to its parent!
	//	
	// What ends up happening with this, is that when the matrices are multiplied and applied to the
	// MeshRenderer's MaterialPropertyBlock, all of the positions off of the identity matrix are very
	// distorted.
	//
	// Now it makes sense that Translate has two variants that accept parent references and positions;
	// these are meant to return translation matrices that are relative to a Transform.
	public void GetMatrices(Vector3 targetOrigin, Vector3 targetForward, Vector3 targetRight, out Matrix4x4 translationMatrix, out Matrix4x4 rotationMatrix, out Matrix4x4 scaleMatrix) {
		translationMatrix = Matrix4x4.Translate(targetOrigin - origin.position);
		rotationMatrix = Matrix4x4.Rotate(Quaternion.FromToRotation(forward.position - origin.position, targetForward - targetOrigin));
		// Uniform scale is the ratio of target to source origin–forward distances; 2 and 1 give 2.
		scaleMatrix = Matrix4x4.Scale(Vector3.one * Vector3.Distance(targetForward, targetOrigin) / Vector3.Distance(forward.position, origin.position));
	}

	public Matrix4x4 GetMatrix(Transform targetOrigin, Transform targetForward, Transform targetRight) {

		// The pivot matters: this uses the global origin always.
		var translatePre = Matrix4x4.Translate(-origin.position);

		var rotate = Matrix4x4.Rotate(targetOrigin.rotation * Quaternion.Inverse(origin.rotation));

		var scale = Matrix4x4.Scale(Vector3.one * Vector3.Distance(targetForward.position, targetOrigin.position) / Vector3.Distance(forward.position, origin.position));
	
		var translatePost = Matrix4x4.Translate(targetOrigin.position);

		// Applied right to left: translate to the origin, rotate, scale, then move to the target.
		return translatePost * scale * rotate * translatePre;
	}

	public void MoveBases(Matrix4x4 mat) {
		// Only the gizmo endpoints move; the transforms themselves stay put.
		debugOrigin = mat.MultiplyPoint3x4(origin.position);
		debugForward = mat.MultiplyPoint3x4(forward.position);
		debugRight = mat.MultiplyPoint3x4(right.position);
	}

	private void OnDrawGizmos() {
		Gizmos.color = Color.blue;
		Gizmos.DrawLine(debugOrigin, debugForward);
		Gizmos.color = Color.green;
		Gizmos.DrawLine(debugOrigin, debugRight);
	}
}

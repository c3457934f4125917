/*
 * After a delay, copies this object's camera culling matrix onto arCamera and destroys that
 * camera.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public partial class ArCullingSetup : MonoBehaviour
{
	private UnityEngine.Matrix4x4 cullingMatrix;
	/// <summary>
	/// Keeps OnPreCull from applying the matrix until Start has captured it.
	/// </summary>
	private bool cullingMatrixSet;
	public Camera arCamera;

	// Use this for initialization
	IEnumerator Start ()
	{
		yield return Util.WaitForSeconds(3.0f, 0.1f);

		cullingMatrix = GetComponent<Camera>().cullingMatrix;
		cullingMatrixSet = true;
		arCamera.cullingMatrix = cullingMatrix;

		Destroy(GetComponent<Camera>());
	}

	private void OnPreCull()
	{
		if (cullingMatrixSet) { arCamera.cullingMatrix = cullingMatrix; }
	}
}

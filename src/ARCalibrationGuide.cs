/*
 * Builds a shell of calibration nodes around this object ring by ring, then reports completion
 * once every node has been deactivated. Start creates the nodes first and then starts a coroutine
 * that polls the node list. LateUpdate keeps the shell centred under the camera horizontally while
 * its height stays fixed.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public partial class ARCalibrationGuide : MonoBehaviour {
	public bool isDone;
	public List<GameObject> nodes = new List<GameObject>();
	public float radius = 1f;
	public float minSpacing = 0.5f;
	public GameObject nodeProto;

	private void Start() {
		SetUpNodes();
		StartCoroutine(DoneLoop());
	}

	Camera _camera;
	private Camera camera {
		get {
			if (_camera == null) {
				_camera = Camera.main;
			}
			return _camera;
		}
	}

	private void LateUpdate() {
		// Only X and Z follow the camera, so the shell keeps its own height.
		transform.position = new Vector3(camera.transform.position.x, transform.position.y, camera.transform.position.z);
	}

	private IEnumerator DoneLoop() {
		while (!isDone) {
			// Polls between waits, so completion is noticed some time after the last node turns
			// off; once set, isDone ends the loop.
			yield return Util.WaitForSeconds(1f, 0.1f);
			bool finish = true;
			foreach (GameObject node in nodes) {
				if (node.activeSelf) {
					finish = false;
					break;
				}
			}
			if (finish) isDone = true;
		}
	}

	private void SetUpNodes() {
		Vector3 point;
		float circ = 2f * Mathf.PI * radius;
		int numNodes = Mathf.FloorToInt(circ / minSpacing);
		// Pitch step spreads rings over 0 to 180 degrees; radius 1 and spacing 0.5 give
		// floor(12.566 / 0.5) = 25, so 7.2 degrees per ring.
		float angleStepAlongAxis = 180f / numNodes;

		float pitch = 0f;
		while (pitch <= 180f) {
			point = Vector3.up * radius;
			point = Quaternion.Euler(pitch, 0f, 0f) * point;
			// Flattening to the XZ plane leaves this ring's horizontal radius, which sizes its
			// node count.
			point.y = 0f;
			float newCirc = 2f * Mathf.PI * point.magnitude;
			int nextNumNodes = Mathf.FloorToInt(newCirc / minSpacing);
			// At pitch 0 the flattened radius is 0, so nextNumNodes is 0 and the float step is
			// infinity: one node is placed, then yaw jumps past 360.
			float anglePerAngledAxis = 180f / nextNumNodes;
			float yaw = 0f;
			while (yaw < 360f) {
				point = Vector3.up * radius;
				point = Quaternion.Euler(pitch, 0f, 0f) * point;
				point = Quaternion.Euler(0f, yaw, 0f) * point;
				var node = Instantiate(nodeProto, transform);
				node.SetActive(true);
				node.transform.position = transform.position + point;
				node.transform.rotation = Quaternion.LookRotation(-point);
				nodes.Add(node);
				yaw += anglePerAngledAxis;
			}
			pitch += angleStepAlongAxis;
		}
	}

	public bool IsDone() {
		return isDone;
	}
}

using UnityEngine;

public partial class PlayerCtrl : MonoBehaviour
{
	private UnityEngine.Transform _tranform;
	public float damping;

	// Use this for initialization
	void Start () {
		_tranform = transform;
	}
	
	// Update is called once per frame
	void Update ()
	{
		// Both axes are negated and there is no deltaTime, so the movement is per frame and in
		// local space.
		_tranform.Translate (damping * new Vector3 (
				-Input.GetAxis ("Horizontal"),
			0,
				-Input.GetAxis ("Vertical")
			));
	}
}

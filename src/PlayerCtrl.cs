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
		// Both axes are negated; the movement is per second, scaled by deltaTime, and in local
		// space.
		_tranform.Translate (damping * Time.deltaTime * new Vector3 (
				-Input.GetAxis ("Horizontal"),
			0,
				-Input.GetAxis ("Vertical")
			));
	}
}

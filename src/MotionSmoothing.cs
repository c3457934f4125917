/*
 * Holds the value of the Slider on this object: read in Awake and updated by OnValueChange.
 */
using UnityEngine;
using UnityEngine.UI;

public partial class MotionSmoothing : MonoBehaviour
{
	public float value;

	void Awake ()
	{
		value = GetComponent<Slider>().value;
	}

	public void OnValueChange(float val)
	{
		value = val;
	}
}

/*
 * Fades the attached canvas group toward full opacity, starting one second after Start.
 */
using UnityEngine;

public partial class MarkerGroup : MonoBehaviour
{
	private UnityEngine.CanvasGroup canvasGroup;
	private float startTime;


	// Use this for initialization
	void Start ()
	{
		canvasGroup = GetComponent<CanvasGroup> ();

		startTime = Time.time;
	}

	void Update ()
	{
		if (Time.time < startTime + 1.0f)
			return;

		if (canvasGroup.alpha != 1.0f)
		{
			// Each frame covers a fraction of the remaining gap, so alpha approaches 1 gradually.
			canvasGroup.alpha = Mathf.Lerp (canvasGroup.alpha, 1.0f, Time.deltaTime * 6.0f);
		}
	}

}

using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public partial class TextScroller : MonoBehaviour {
	private float pause;
	private int direction = -1;
	private bool inner;
	private float startX;
	public RectTransform rectTransform;
	public Transform rightEdge;
	public Transform leftEdge;
	public Transform rightLimit;
	public Transform leftLimit;
	public float scrollSpeed;

	// Use this for initialization
	void Start () {
		// The start x is captured once, so every Init rewinds the text to this position.
		startX = rectTransform.localPosition.x;
		Init();
	}

	public void Init() {
		StartCoroutine(_init());
	}

	IEnumerator _init() {
		rectTransform.localPosition = new Vector3(startX, rectTransform.localPosition.y, rectTransform.localPosition.z);
		// Waits one frame so that edge positions reflect the newly assigned text before the widths
		// are compared.
		yield return null;
		// if the widths of the labels don't exceed the width of the Rect, stop the animation
		if (rightEdge.position.x - leftEdge.position.x <= rightLimit.position.x - leftLimit.position.x)
			inner = true;
		else
			inner = false;
	}

	void Update () {
		// Text that fits within the limits never scrolls.
		if (inner)
			return;

		if (pause > 0) {
			pause = Mathf.MoveTowards(pause, 0, Time.deltaTime);
		} else {
			rectTransform.localPosition += Vector3.right * scrollSpeed * direction * Time.deltaTime;

			// This branch is never reached, because Update returns early whenever inner is set.
			if (inner) {						// only moving one direction, left edge past left limit
				if (direction < 0) {
					if (leftEdge.position.x < leftLimit.position.x) {
						direction = 1;
						pause = 3f;
					}
				} else {						// right edge past right limit
					if (rightEdge.position.x > rightLimit.position.x) {
						direction = -1;
						pause = 3f;
					}
				}
			} else if (direction < 0) {			// moving left
				// Scrolling reverses once the right edge comes inside the right limit, then pauses
				// 3 seconds.
				if (rightEdge.position.x < rightLimit.position.x) {
					direction = 1;
					pause = 3f;
				}
			} else {							// moving right
				if (leftEdge.position.x > leftLimit.position.x) {
					direction = -1;
					pause = 3f;
				}
			}
		}
	}
}

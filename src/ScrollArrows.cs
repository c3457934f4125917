/*
 * Shows or hides the up and down arrows of a scroll list by comparing the content's anchored y
 * with a 20-unit margin at each end, every frame. Both heights are cached in OnEnable, so a resize
 * while enabled keeps the old limits.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public partial class ScrollArrows : MonoBehaviour
{
	private float scrollPosition;
	private float contentHeight;
	private float viewportHeight;
	public RectTransform content;
	public RectTransform viewport;
	public GameObject arrowUp;
	public GameObject arrowDown;

	private void OnEnable()
	{
		contentHeight = content.rect.height;
		viewportHeight = viewport.rect.height;
	}

	void Update ()
	{
		scrollPosition = content.anchoredPosition.y;

		if (scrollPosition < 20f)
		{
			arrowUp.SetActive(false);
		}
		else
		{
			arrowUp.SetActive(true);
		}

		// E.g. content 500 and viewport 200: the down arrow hides once y exceeds 280.
		if (scrollPosition > contentHeight - viewportHeight - 20f)
		{
			arrowDown.SetActive(false);
		}
		else
		{
			arrowDown.SetActive(true);
		}
	}
}

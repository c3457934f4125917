/*
 * At start, removes the visual transition from every button below any scroll rect under this
 * object, including inactive scroll rects and buttons.
 */
using UnityEngine;
using UnityEngine.UI;

public class ScrollRectButtonFix : MonoBehaviour
{
	private void Start()
	{
		ScrollRect[] scrollRects = base.GetComponentsInChildren<ScrollRect>(true);
		for (int i = 0; i < scrollRects.Length; i++)
		{
			foreach (Button button in scrollRects[i].GetComponentsInChildren<Button>(true))
			{
				button.transition = Selectable.Transition.None;
			}
		}
	}
}

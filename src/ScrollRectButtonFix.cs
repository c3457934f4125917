using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Turns off button transitions inside scroll views, including inactive ones.
/// </summary>
public class ScrollRectButtonFix : MonoBehaviour
{
	private void Start()
	{
		ScrollRect[] componentsInChildren = base.GetComponentsInChildren<ScrollRect>(true);
		for (int i = 0; i < componentsInChildren.Length; i++)
		{
			foreach (Button button in componentsInChildren[i].GetComponentsInChildren<Button>(true))
			{
				button.transition = Selectable.Transition.None;
			}
		}
	}
}

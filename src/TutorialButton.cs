/*
 * Tracks whether a pointer is held down on this UI element, for TutorialScreen to poll each frame.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public partial class TutorialButton : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
{
	public bool isPressed;

	public void OnPointerDown(PointerEventData data)
	{
		isPressed = true;
	}

	public void OnPointerUp(PointerEventData data)
	{
		isPressed = false;
	}
}

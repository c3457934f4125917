/*
 * Gives a button a press handler whose body is empty, so pressing it does nothing.
 */
using UnityEngine;

public class RemoveButton : MonoBehaviour
{
	public void OnPressed()
	{
	}
}

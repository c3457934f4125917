/*
 * Click handler that opens a fixed store page through Application.OpenURL.
 */
using UnityEngine;

public class StorePageButton : MonoBehaviour
{
	public void OnClick()
	{
		Application.OpenURL("https://play.google.com/store/apps/details?id=com.example.arenagame");
	}
}

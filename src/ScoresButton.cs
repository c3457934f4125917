/*
 * Toggles the scores list and keeps the input manager active only while the list is hidden. It
 * plays a forward sound when the list opens and a back sound when it closes.
 */
using UnityEngine;

public partial class ScoresButton : MonoBehaviour
{
	public GameObject scoresList;
	public GameObject inputManager;
	public void OnPressed()
	{
		this.scoresList.SetActive(!this.scoresList.activeSelf);
		this.inputManager.SetActive(!this.scoresList.activeSelf);
		if (this.scoresList.activeSelf)
		{
			SoundManager.PlaySound2D(GameSound.Menu_Forward, 1f);
		}
		else
		{
			SoundManager.PlaySound2D(GameSound.Menu_Back, 1f);
		}
	}
}

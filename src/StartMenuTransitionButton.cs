/*
 * Handlers that leave the start menu through MenusManager and play the menu switch sound.
 */
using UnityEngine;

public class StartMenuTransitionButton : MonoBehaviour
{
	public void DoTransition()
	{
		MenusManager.Instance().TransitionFromStartMenu();
	}

	public void SwitchSound()
	{
		SoundManager.PlaySound2D(GameSound.Menu_Switch, 1f);
	}
}

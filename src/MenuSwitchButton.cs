using UnityEngine;
using UnityEngine.SceneManagement;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.Analytics;

public partial class MenuSwitchButton : MonoBehaviour {
	public MenuType menuType;
	public bool leaveMatch;

	
	public void OnClick() {
		// If AR mode is on and we're trying to quit, check to return to the menu.
		if(menuType == MenuType.START && ArMatchManager.inArMode) {
			var arMode = ArModeController.Instance;
			if(arMode != null) {
				arMode.QuitArMode();
				return;
			}
		}

		// Ensure the menu button sound always plays on offer to join a match, for the delayed join.
		if(menuType == MenuType.MP_JOIN) {
			SoundManager.PlaySound2D(GameSound.Menu_TitleSound);
			var analyticsData = new Dictionary<string, object> { { "matchNum", GameController.matchesRun } };
			AnalyticsManager.CustomEvent("InitiatedJoinMatch", analyticsData);
			// Joining goes straight to matchmaking and opens no menu here.
			NetworkManagerTorrinex.Instance().JoinRandomGame(false, MatchmakingMode.FillRoom);
		}
		else {

			if(leaveMatch) {
				var matchUI = UIManager.Instance();
				if(matchUI != null) {
					matchUI.gameObject.SetActive(false);
				}

				// Local player
				var matchManager = MatchManager.Instance();
				if(matchManager != null) {
					matchManager.CleanUp();
				}
				else {
					// Without a match manager, leftover networked players are destroyed directly.
					foreach(var player in FindObjectsOfType<NetworkedPlayer>()) {
						Destroy(player.gameObject);
					}
				}

				// Camera is the only other game object to worry about. It is placed during the match.
				var camera = GameCamera.Instance();
				if(camera != null) {
					camera.GetComponent<GameCamera>().TearDown();
				}

				// Make way for a clean start menu load.
				Application.LoadLevel("Empty");

				// Like a level load: Capture highest game state.
				if(menuType == MenuType.START) {
					// The snapshot is taken before the menu opens.
					HighScoreSnapshot.Instance().MakeHighestSnapshot();
				}

				// Can't open the menu until the level is loaded.
				StartCoroutine(WaitThenOpenMenu(menuType));
			}
			else {

				MenusManager.Instance().OpenMenu(menuType);
			}
		}
	}

	// The buttons don't work for social targets.
	public void SwitchSound() {
		SoundManager.PlaySound2D(GameSound.Menu_Switch);
	}

	IEnumerator WaitThenOpenMenu(MenuType menuType) {
		// Waits one frame so the scene load finishes before the menu opens.
		yield return null;

		if(menuType == MenuType.START) {
			MenuTransition.Instance().DoTransition(MenuType.START);
		}
		else {
			MenusManager.Instance().OpenMenu(menuType);
		}
	}
}

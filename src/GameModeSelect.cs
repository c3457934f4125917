/*
 * A persistent singleton menu that stores the chosen game type and hides itself. Offline, it then
 * opens difficulty selection. Online, it plays the title sound, logs an analytics event with the
 * match count and joins a random game. Instance() returns null until Awake has run.
 */
using System.Collections.Generic;

public partial class GameModeSelect : global::UnityEngine.MonoBehaviour {
	public static GameModeSelect _instance;
	public global::UnityEngine.GameObject canvas;

	private void Awake() {
		global::UnityEngine.Object.DontDestroyOnLoad(gameObject);
		_instance = this;
	}

	public static global::GameModeSelect Instance() {
		return _instance;
	}

	public void Show() {
		global::SoundManager.PlayMenuSoundStatic(true);
		canvas.SetActive(true);
	}

	public void Hide() {
		canvas.SetActive(false);
	}

	public void SelectGameMode(int gameMode) {
		// The int from the button is cast directly to GameType.
		global::GameController.SelectedGameType = (global::GameType)gameMode;
		Hide();
		if (global::NetworkManagerTorrinex.IsInOfflineMode()) {
			global::DifficultySelect.Instance().Show(false);
		} else {
			global::SoundManager.PlaySound2D(global::GameSound.Menu_TitleSound, 1f);
			Dictionary<string, object> data = new Dictionary<string, object> {
				{ "matchNum", global::GameController.matchesRun }
			};
			global::AnalyticsManager.CustomEvent("InitiatedJoinMatch", data);
			global::NetworkManagerTorrinex.Instance().JoinRandomGame(false, global::MatchmakingMode.FillRoom, null);
		}
	}
}

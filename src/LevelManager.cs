/*
 * Turns Level values into async scene loads and chooses which of the first three maps a host plays
 * next.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class LevelManager {
    
    private static Level hostLevel = Level.COUNT;

    public LevelManager() {
    }

    /// <summary>
    /// Known levels return the scene's load operation. Any other value hides overlays, leaves the
    /// Photon room, opens the start menu and returns null, so callers must check for null.
    /// </summary>
    public static AsyncOperation LoadLevel(Level level) {

        switch (level) {
            case Level.MAP1: 
			    return (SceneManager.LoadSceneAsync("DinoMap1"));
            case Level.MAP2: 
                return (SceneManager.LoadSceneAsync("battleMap2"));
			case Level.MAP3: 
			    return (SceneManager.LoadSceneAsync("battleMap3"));
            case Level.MAP4: 
                return (SceneManager.LoadSceneAsync("battleMap4"));
            case Level.AR: 
                return (SceneManager.LoadSceneAsync("ar"));
            case Level.TUTORIAL: 
                return (SceneManager.LoadSceneAsync("Tutorial"));
            default:
                ConnectionOverlay.Instance().HideAll();
                PhotonNetwork.LeaveRoom();
                MenusManager.Instance().OpenMenu(MenuType.START);
                return null;
        }
    }
	
    /// <summary>
    /// Cycles MAP1, MAP2, MAP3, then back to MAP1. From the initial COUNT or any other value it
    /// draws one of the three at equal weight. The value stays in hostLevel for the next call.
    /// </summary>
    public static int HostLevel() {
        switch (hostLevel) {
			case Level.MAP1:
				hostLevel = Level.MAP2;
				break;
			case Level.MAP2:
				hostLevel = Level.MAP3;
				break;
			case Level.MAP3:
				hostLevel = Level.MAP1;
				break;
        default:
            hostLevel = Util.WeightedChoice(new float[] { 1f, 1f, 1f }, new Level[] { Level.MAP1, Level.MAP2, Level.MAP3 });
			    break;
		}

		return (int)hostLevel;
    }
}

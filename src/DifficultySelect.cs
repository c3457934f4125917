using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The difficulty choice before an offline match. Show opens it, from the game mode select or
/// from the match-over (death) menu; the picked difficulty goes to GameController.difficulty and
/// the match starts: a new random (local) match, or, from the match-over menu, the match-over
/// menu's play again, which first cleans up the match that ended.
/// </summary>
public class DifficultySelect : MonoBehaviour
{
    public GameObject canvas;

    private static DifficultySelect difficultySelect;
    private bool fromDeathMenu;

    public static DifficultySelect Instance()
    {
        return difficultySelect;
    }

    /// <summary>
    /// Persists across scene loads, like the game mode select and the menus it is opened from.
    /// </summary>
    void Awake()
    {
        DontDestroyOnLoad(gameObject);
        difficultySelect = this;
    }

    public void Show(bool fromDeathMenu)
    {
        this.fromDeathMenu = fromDeathMenu;
        SoundManager.PlayMenuSoundStatic(true);
        canvas.SetActive(true);
    }

    /// <summary>
    /// Called by the difficulty buttons with the Difficulty value (0 easy ... 3 pro).
    /// </summary>
    public void SelectDifficulty(int difficulty)
    {
        GameController.difficulty = (Difficulty)difficulty;
        canvas.SetActive(false);

        if (fromDeathMenu && MenuMatchOverMP.Instance() != null)
        {
            MenuMatchOverMP.Instance().PlayAgain(null);
            return;
        }

        SoundManager.PlaySound2D(GameSound.Menu_TitleSound, 1f);
        Dictionary<string, object> data = new Dictionary<string, object> {
            { "matchNum", GameController.matchesRun }
        };
        AnalyticsManager.CustomEvent("InitiatedJoinMatch", data);
        NetworkManagerTorrinex.Instance().JoinRandomGame(false, MatchmakingMode.FillRoom, null);
    }
}

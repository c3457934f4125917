/*
 * Handles the tutorial choice: yes asks the network manager to start the tutorial, no marks it
 * done and launches, opening matchmaking or offering a perk depending on a flag.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public partial class TutBut : MonoBehaviour
{
    private bool matchmakeOnLaunch;
    public GameObject matchmakingPanel;
    public PerkPrompt perkPrompt;

    public void OnPressed(bool doTutorial)
    {
        if (doTutorial)
        {
            NetworkManagerTorrinex.Instance().DoTutorial(false);
            SoundManager.PlaySound2D(GameSound.Menu_TitleSound, 1f);
        }
        else
        {
            GameController.SetDoneTutorial();
            LaunchGame();
        }
    }

    public void MatchmakeOnLaunch(bool val)
    {
        // Read by LaunchGame; must be set before it runs to open the matchmaking panel.
        matchmakeOnLaunch = val;
    }

    public void LaunchGame()
    {
        if (matchmakeOnLaunch)
        {
            if (matchmakingPanel != null)
                matchmakingPanel.SetActive(true);
        }
        else
        {
            if (perkPrompt != null)
                perkPrompt.TryShowPerk();
        }
    }
}

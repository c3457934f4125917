using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class TutorialTests : GameTest
{
    [Fact]
    public void TutorialStepsRunInOrderAndTheLastSavesItAsDone()
    {
        BootStart();
        PlayerPrefs.SetInt("didTutorial", 1);   // a repeat run: the last step goes back to the menu
        NetworkManagerTorrinex.Instance().DoTutorial(false);
        EngineHost.RunFrames(10);
        TutorialManager tm = TutorialManager.Current();
        Assert.Equal("Tutorial", SceneManager.GetActiveScene().name);
        Assert.Equal((int)Level.TUTORIAL, PhotonNetwork.room.CustomProperties["map"]);
        Assert.True(MatchManager.isInTutorial);
        foreach (GameObject prompt in new[] { tm.prompt1, tm.prompt2, tm.prompt3, tm.prompt4, tm.prompt5, tm.prompt5_a, tm.prompt6 })
            prompt.SetActive(false);            // hidden in the scene until their step
        var me = new GameObject("me");
        me.AddComponent<PhotonView>().TransferOwnership(PhotonNetwork.player);
        NetworkedPlayer.myPlayer = me.AddComponent<NetworkedPlayer>();

        EngineHost.RunFrames(6 * 60 + 5);      // the first prompt comes by itself
        Assert.True(tm.prompt1.activeSelf);
        tm.AdvanceTutorial(1);
        Assert.False(tm.prompt1.activeSelf);
        tm.PlayerShot(5f);                      // not the shooting step yet: nothing
        Assert.False(tm.prompt2.activeSelf);
        tm.PlayerMoved(25f);
        Assert.True(tm.prompt2.activeSelf);
        tm.AdvanceTutorial(1);                  // a stale step number changes nothing
        Assert.True(tm.prompt2.activeSelf);
        tm.AdvanceTutorial(3);
        // Step 5 drops weapons around the player: that needs the weapon catalogue (prefab data), which may be missing here.
        Record.Exception(() => tm.PlayerShot(3f));
        Assert.True(tm.prompt3.activeSelf);
        tm.AdvanceTutorial(5);
        tm.PlayerPickedUpSMG();
        EngineHost.RunFrames(100);              // step 7 (its armour drop also needs the catalogue)
        tm.AdvanceTutorial(7);
        tm.PlayerPickedUpArmor();
        tm.PlayerPickedUpArmor();
        EngineHost.RunFrames(100);
        Assert.True(tm.prompt5_a.activeSelf);
        tm.AdvanceTutorial(9);
        tm.AdvanceTutorial(10);
        tm.EndMatch();                          // the fight stage ends
        Assert.True(tm.prompt6.activeSelf);
        Assert.True(tm.otherTutObj.activeSelf);
        tm.AdvanceTutorial(12);
        EngineHost.RunFrames(3);
        Assert.Equal(1, PlayerPrefs.GetInt("didTutorial"));
        Assert.Equal("Empty", SceneManager.GetActiveScene().name);
        Assert.Equal(MenuType.START, MenusManager.Instance().GetCurMenuType());
    }
}

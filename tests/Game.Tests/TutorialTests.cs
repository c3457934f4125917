using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class TutorialTests : GameTest
{
    static int Shown<T>() where T : WorldPickup => Object.FindObjectsOfType<T>().Count(p => !p.IsHidden());

    [Fact]
    public void TutorialStepsRunInOrderAndTheLastSavesItAsDone()
    {
        BootStart();
        NetworkManagerTorrinex.Instance().DoTutorial(false);
        EngineHost.RunFrames(10);
        TutorialManager tm = TutorialManager.Current();
        Assert.Equal("Tutorial", SceneManager.GetActiveScene().name);
        Assert.Equal((int)Level.TUTORIAL, PhotonNetwork.room.CustomProperties["map"]);
        Assert.True(MatchManager.isInTutorial);
        Assert.NotNull(NetworkedPlayer.myPlayer);        // the tutorial's match makes the player
        foreach (GameObject prompt in new[] { tm.prompt1, tm.prompt2, tm.prompt3, tm.prompt4, tm.prompt5, tm.prompt5_a, tm.prompt6 })
            prompt.SetActive(false);            // hidden in the scene until their step

        EngineHost.RunFrames(6 * 60 + 5);      // the first prompt comes by itself
        Assert.True(tm.prompt1.activeSelf);
        Assert.Equal(4, Object.FindObjectsOfType<AIPlayer>().Length);   // the countdown added the tutorial's bots
        tm.AdvanceTutorial(1);
        Assert.False(tm.prompt1.activeSelf);
        tm.PlayerShot(5f);                      // not the shooting step yet: nothing
        Assert.False(tm.prompt2.activeSelf);
        tm.PlayerMoved(25f);
        Assert.True(tm.prompt2.activeSelf);
        tm.AdvanceTutorial(1);                  // a stale step number changes nothing
        Assert.True(tm.prompt2.activeSelf);
        tm.AdvanceTutorial(3);
        tm.PlayerShot(3f);                      // step 5 drops five light guns around the player
        Assert.True(tm.prompt3.activeSelf);
        Assert.Equal(5, Shown<WeaponPickup>());
        tm.AdvanceTutorial(5);
        tm.PlayerPickedUpSMG();
        EngineHost.RunFrames(100);              // step 7: the guns go, seven pieces of armour are dropped
        Assert.True(tm.prompt4.activeSelf);
        Assert.Equal(7, Shown<ClothingPickup>());
        tm.AdvanceTutorial(7);
        tm.PlayerPickedUpArmor();
        tm.PlayerPickedUpArmor();
        EngineHost.RunFrames(100);
        Assert.True(tm.prompt5_a.activeSelf);
        Assert.Equal(0, Shown<ClothingPickup>());
        tm.AdvanceTutorial(9);
        tm.AdvanceTutorial(10);
        tm.EndMatch();                          // the fight stage ends
        Assert.True(tm.prompt6.activeSelf);
        Assert.True(tm.firstTutObj.activeSelf);  // a first tutorial
        tm.AdvanceTutorial(12);
        EngineHost.RunFrames(3);
        Assert.Equal(1, PlayerPrefs.GetInt("didTutorial"));
        Assert.True(MissionsManager.Instance().GetActiveMission(0).IsCompleted());   // the starter PLAY_TUTORIAL mission
    }
}

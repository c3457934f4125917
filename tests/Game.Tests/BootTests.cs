/*
 * Seeds PlayerPrefs with coins, gems, levels, tutorial status, league and stats JSON and one
 * active mission. It then boots the start scene for three frames and checks that each value was
 * loaded into the static game state.
 */
using UnityEngine;
using Xunit;

public class BootTests : GameTest
{
    [Fact]
    public void BootLoadsTheSavedProgressAndMissions()
    {
        PlayerPrefs.SetInt("numCoins", 77);
        PlayerPrefs.SetInt("numGems", 12);
        PlayerPrefs.SetInt("speedLevel", 9); // out of range: clamped
        PlayerPrefs.SetInt("armorLevel", 2);
        PlayerPrefs.SetInt("selectedEmblem", 0);
        PlayerPrefs.SetInt("menuTutorialStatus", 3);
        PlayerPrefs.SetString("leagueInfo", "{\"trophies\":30,\"highestTrophies\":45}");
        PlayerPrefs.SetString("playerStats", "{\"onlineKills\":7}");
        // endDate is a file time three hours ahead, so the mission is still running when the boot
        // reads it; goal 6 loads as MissionGoal.HEALS.
        PlayerPrefs.SetString("activeMission2", "{\"slot\":2,\"goal\":6,\"goalAmount\":4,\"goalProgress\":1,\"scope\":0,\"rewardValue\":30,\"started\":true,\"endDate\":" + System.DateTime.Now.AddHours(3).ToFileTime() + "}");
        BootStart(3);

        // speedLevel 9 comes back as 5, while the in-range armorLevel 2 is kept as saved.
        Assert.Equal((77, 12, 5, 2, 3), (GameController.numCoins, GameController.numGems, GameController.speedLevel, GameController.armorLevel, GameController.menuTutorialStatus));
        Assert.Equal((30, 45), (TrophyRoadManager.trophies, TrophyRoadManager.highestTrophies));
        Assert.Equal(7, GameController.playerStats.onlineKills);
        MissionsManager.Mission m = MissionsManager.Instance().GetActiveMission(2);
        Assert.Equal((MissionGoal.HEALS, 1), (m.goal, m.goalProgress));
        Assert.Equal(MissionGoal.PLAY_TUTORIAL, MissionsManager.Instance().GetActiveMission(0).goal); // a first mission for a new player
        // earnableCoins was never saved, yet it reads 100 after boot.
        Assert.Equal(100, GameController.earnableCoins);
    }
}

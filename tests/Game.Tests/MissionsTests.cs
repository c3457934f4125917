using System.Linq;
using Assets.SimpleAndroidNotifications;
using UnityEngine;
using Xunit;

public class MissionsTests : GameTest
{
    /// <summary>The start's missions window, shown as its scene button shows it, and its slot of that number.</summary>
    static MissionSlot Slot(int slot)
    {
        Program.Show("MissionsUI");
        return Object.FindObjectOfType<MissionsUI>().missions[slot];
    }

    [Fact]
    public void CompletedStarterMissionPaysOnceThenPromptsAndSchedulesReminders()
    {
        BootStart(3);
        NotificationManager.Scheduled.Clear();
        MissionsManager mm = MissionsManager.Instance();
        MissionsManager.Mission loot = mm.GetActiveMission(1);
        Assert.Equal(MissionGoal.OPEN_LOOT, loot.goal);
        MissionSlot slot = Slot(1);
        Assert.True(slot.activeState.activeSelf);

        mm.ProgressMissions(MissionGoal.KILLS, 1); // another goal: this one stays open
        Assert.False(loot.IsCompleted());
        mm.ProgressMissions(MissionGoal.OPEN_LOOT, 1);
        EngineHost.RunFrames(20); // the window's timer check shows it completed
        Assert.True(slot.completedState.activeSelf);

        int coins = GameController.numCoins;
        slot.ClaimReward();
        Assert.Equal(coins + 30, GameController.numCoins);
        Assert.Equal(coins + 30, PlayerPrefs.GetInt("numCoins"));
        Assert.True(slot.waitingState.activeSelf);
        Assert.True(mm.notificationPrompt.activeSelf);
        slot.ClaimReward(); // claimed already: nothing more
        Assert.Equal(coins + 30, GameController.numCoins);
        Assert.Contains("\"claimed\":true", PlayerPrefs.GetString("activeMission1"));

        mm.AcceptNotifications();
        Assert.Equal(1, PlayerPrefs.GetInt("notificationsAccepted"));
        Assert.Equal(new double[] { 4, 7, 30 }, NotificationManager.Scheduled.Take(3).Select(n => n.Delay.TotalDays));
        Assert.Equal("You have a new mission available!", NotificationManager.Scheduled[3].Title);
    }

    [Fact]
    public void NewMissionComesFromTheConstraintsAndStartingItPaysTheAcceptCoins()
    {
        BootStart(3);
        MissionsManager mm = MissionsManager.Instance();
        MissionsManager.Mission m = mm.ReplaceMission(0);
        MissionConstraint c = mm.missionConstraints.First(x => x.goal == m.goal);
        Assert.False(m.started);
        // An amount of 1 rolled for a match mission is turned global.
        Assert.InRange(m.goalAmount, m.scope == MissionScope.MATCH || m.goalAmount == 1 ? c.minRunGoal : c.minGlobalGoal, m.scope == MissionScope.MATCH ? c.maxRunGoal : c.maxGlobalGoal);

        MissionSlot slot = Slot(0);
        Assert.True(slot.availableState.activeSelf);
        mm.ProgressMissions(m.goal, 1); // not started: no progress
        Assert.Equal(0, m.goalProgress);

        int coins = GameController.numCoins;
        slot.StartMission();
        Assert.Equal(coins + m.acceptValue, GameController.numCoins);
        Assert.True(slot.activeState.activeSelf);

        int before = m.goalProgress; // the accept coins already count for a coins mission
        mm.ProgressMissions(m.goal, 1);
        Assert.Equal(System.Math.Min(before + 1, m.goalAmount), m.goalProgress);
        EngineHost.Quit(); // the started mission is stored when the app quits
        Assert.Contains("\"started\":true,", PlayerPrefs.GetString("activeMission0"));
        Assert.Contains("\"goalProgress\":" + m.goalProgress + ",", PlayerPrefs.GetString("activeMission0"));
    }
}

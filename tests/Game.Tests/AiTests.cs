using System.Collections;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.SceneManagement;
using Xunit;

public class AiTests : GameTest
{
    static void BootMatch()
    {
        BootStart();
        GameController.SelectedGameType = GameType.SOLO;
        NetworkManagerTorrinex.Instance().JoinRandomGame();
        EngineHost.RunFrames(10);
    }

    // A bot as the match adds one (AIPlayer.Create, from the start's prefab), placed and spawned.
    static AIPlayer AddBot(Vector3 at)
    {
        AIPlayer bot = (AIPlayer)AIPlayer.Create();
        bot.transform.position = at;
        bot.hasSpawned = true;
        EngineHost.RunFrames(1);                // Start parks the agent until the bot spawns
        bot.navAgent.enabled = true;            // as AIPlayer.Spawn does
        return bot;
    }

    static Transform Node(float x)
    {
        var t = new GameObject("node").transform;
        t.position = new Vector3(x, 0f, 0f);
        return t;
    }

    [Fact]
    public void BotWandersTheLoopNearestNodeFirstThenTheNext()
    {
        BootMatch();
        Transform near = Node(20f), far = Node(60f);
        Arena.Current().aiWanderLoop.nodes = new[] { far, near };   // the arena's wander loop (scene data)
        AIPlayer bot = AddBot(Vector3.zero);
        EngineHost.RunFrames(2);
        Assert.Equal("idle", bot.aiController.state.name);
        EngineHost.RunFrames(90);                                  // idle turns to wander within a second
        Assert.Equal("wander", bot.aiController.state.name);
        Assert.Equal(near.position, bot.navAgent.destination);
        bot.transform.position = near.position;                    // arrived: on to the next node of the loop
        EngineHost.RunFrames(150);
        Assert.Equal(far.position, bot.navAgent.destination);
    }

    [Fact]
    public void ZoneDamageSendsTheBotToTheSafeZoneAndDeathEndsItsJobs()
    {
        BootMatch();
        Arena.Current().aiWanderLoop.nodes = new[] { Node(20f) };
        AIPlayer bot = AddBot(Vector3.zero);
        EngineHost.RunFrames(90);
        AIController ai = bot.aiController;
        ai.TookZoneDamage(-1f);                                    // negative damage is ignored
        Assert.Equal("wander", ai.state.name);
        SimpleFSM.State wander = ai.state;
        ai.TookZoneDamage(5f);
        Assert.Equal("safe zoning", ai.state.name);
        Assert.Empty(wander.jobs);                                 // leaving a state kills its jobs
        ai.Die();
        Assert.Equal("dead", ai.state.name);
    }

    [Fact]
    public void KilledJobStopsStepping()
    {
        new GameObject("coroutines").AddComponent<CoroutineManager>();
        int steps = 0;
        IEnumerator Count() { while (true) { steps++; yield return null; } }
        var job = new Job(Count());
        EngineHost.RunFrames(3);
        Assert.True(job.running);
        int at = steps;
        job.Kill();
        EngineHost.RunFrames(3);
        Assert.Equal(at, steps);
        Assert.False(job.running);
    }
}

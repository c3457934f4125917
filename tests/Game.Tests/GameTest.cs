using System;
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

// The engine stand-in's state is global, as Unity's is: tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Base of every test: a fresh engine state and its own GAME_DATA_DIR.</summary>
public abstract class GameTest : IDisposable
{
    protected readonly string dataDir;

    protected GameTest()
    {
        dataDir = Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N"));
        Environment.SetEnvironmentVariable("GAME_DATA_DIR", dataDir);
        EngineHost.Reset();
        PhotonNetwork.ResetStandIn();
    }

    /// <summary>Boots the start scene as the program does and runs the given frames.</summary>
    public static void BootStart(int frames = 5)
    {
        Program.RegisterScenes();
        SceneManager.LoadScene(Program.StartScene);
        EngineHost.RunFrames(frames);
    }

    public virtual void Dispose()
    {
        EngineHost.Reset();
        PhotonNetwork.ResetStandIn();
        try { Directory.Delete(dataDir, true); } catch (IOException) { } catch (UnauthorizedAccessException) { }
    }
}

/*
 * Checks the two snapshot sharers. HighScoreSnapshot shares nothing until a snapshot has been
 * rendered, then writes a PNG under the persistent data path, passes that file to the share call
 * and counts the share in PlayerPrefs. ShareSnapshot refuses to write or count anything until the
 * current server settings allow sharing.
 */
using System.IO;
using System.Reflection;
using UnityEngine;
using Xunit;

public class ShareTests : GameTest
{
    // The picture's path is built once per run; each test has its own data folder.
    static void NewPath<T>() => typeof(T).GetField("_screenshotPath", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);

    [Fact]
    public void SharingARenderedSnapshotWritesTheImageAndCountsTheShare()
    {
        BootStart(30);   // the start's own first snapshot comes at 1 s
        // Clears the cached path so it is rebuilt under this test's data folder.
        NewPath<HighScoreSnapshot>();
        HighScoreSnapshot hs = HighScoreSnapshot.Instance();
        hs.Share();
        // The share call before any render writes no file and leaves the share counter unset.
        Assert.False(File.Exists(HighScoreSnapshot.screenshotPath));   // nothing rendered yet: nothing shared
        Assert.False(PlayerPrefs.HasKey("numShares"));

        Program.Tap("HighScoreSnapshot.MakeHighestSnapshot");
        // Thirty frames give the snapshot time to render before sharing.
        EngineHost.RunFrames(30);
        string log = Output.Of(() => Program.Tap("HighScoreSnapshot.Share"));
        Assert.StartsWith(Application.persistentDataPath, HighScoreSnapshot.screenshotPath);
        // The first four bytes must be the PNG file signature.
        Assert.Equal(new byte[] { 0x89, (byte)'P', (byte)'N', (byte)'G' }, File.ReadAllBytes(HighScoreSnapshot.screenshotPath)[..4]);
        Assert.Contains("files [" + HighScoreSnapshot.screenshotPath + "]", log);
        Assert.Equal(1, PlayerPrefs.GetInt("numShares"));
        // The counter text ends in the share count over five.
        Assert.EndsWith("1/5", hs.sharesCount.GetComponent<UnityEngine.UI.Text>().text);
    }

    [Fact]
    public void TheShareSnapshotIsSharedOnlyWhenTheServerAllowsSharing()
    {
        BootStart(130);
        NewPath<ShareSnapshot>();
        ShareSnapshot ss = ShareSnapshot.Instance();
        // The camera is rendered first, so a picture exists and only the setting can stop the
        // share.
        ss.camera.Render();
        var sharingUI = new GameObject("sharing").AddComponent<SharingUI>();
        ss.Share();
        // The sharing panel is not active after the refused share.
        Assert.False(sharingUI.gameObject.activeSelf);
        Assert.False(File.Exists(ShareSnapshot.screenshotPath));
        Assert.Equal(0, PlayerPrefs.GetInt("numShares", 0));

        ServerSideSettings.CurrentSettings().allowSharing2 = true;
        ss.Share();
        Assert.True(File.Exists(ShareSnapshot.screenshotPath));
        Assert.Equal(1, PlayerPrefs.GetInt("numShares"));
        // CurrentSettings returns the shared object, so the flag is turned back off for the tests
        // that follow.
        ServerSideSettings.CurrentSettings().allowSharing2 = false;
    }
}

using System.IO;
using System.Reflection;
using UnityEngine;
using Xunit;

public class ShareTests : GameTest
{
    static T Prepared<T>(T snap, Camera camera, SharesCount count) where T : Snapshot
    {
        count.gameObject.AddComponent<UnityEngine.UI.Text>();
        // What the snapshot scene holds: a render texture, and the camera's script that hands the render on.
        typeof(T).GetField("_screenshotPath", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
        typeof(T).GetField("snapshotRenderTexture").SetValue(snap, new RenderTexture(16, 8, 24));
        camera.clearFlags = CameraClearFlags.SolidColor;
        return snap;
    }

    [Fact]
    public void SharingARenderedSnapshotWritesTheImageAndCountsTheShare()
    {
        BootStart(130);
        HighScoreSnapshot hs = Prepared(HighScoreSnapshot.Instance(), HighScoreSnapshot.Instance().camera, HighScoreSnapshot.Instance().sharesCount);
        hs.Share();
        Assert.False(File.Exists(HighScoreSnapshot.screenshotPath));   // nothing rendered yet: nothing shared
        Assert.False(PlayerPrefs.HasKey("numShares"));

        hs.camera.gameObject.AddComponent<SnapshotCamera>().highScoreSnapshot = hs;
        hs.camera.Render();
        string log = Output.Of(() => hs.Share());
        Assert.StartsWith(Application.persistentDataPath, HighScoreSnapshot.screenshotPath);
        Assert.Equal(new byte[] { 0x89, (byte)'P', (byte)'N', (byte)'G' }, File.ReadAllBytes(HighScoreSnapshot.screenshotPath)[..4]);
        Assert.Contains("highScore.png", log);
        Assert.Equal(1, PlayerPrefs.GetInt("numShares"));
        Assert.EndsWith("1/5", hs.sharesCount.GetComponent<UnityEngine.UI.Text>().text);
    }

    [Fact]
    public void TheShareSnapshotIsSharedOnlyWhenTheServerAllowsSharing()
    {
        BootStart(130);
        ShareSnapshot ss = Prepared(ShareSnapshot.Instance(), ShareSnapshot.Instance().camera, ShareSnapshot.Instance().sharesCount);
        ss.camera.gameObject.AddComponent<SnapshotShareCamera>().shareSnapshot = ss;
        ss.camera.Render();
        var sharingUI = new GameObject("sharing").AddComponent<SharingUI>();
        ss.Share();
        Assert.False(sharingUI.gameObject.activeSelf);
        Assert.False(File.Exists(ShareSnapshot.screenshotPath));
        Assert.Equal(0, PlayerPrefs.GetInt("numShares", 0));

        ServerSideSettings.CurrentSettings().allowSharing2 = true;
        ss.Share();
        Assert.True(File.Exists(ShareSnapshot.screenshotPath));
        Assert.Equal(1, PlayerPrefs.GetInt("numShares"));
        sharingUI.gameObject.SetActive(true);
        Assert.True(sharingUI.gameObject.activeSelf);
        ServerSideSettings.CurrentSettings().allowSharing2 = false;
    }
}

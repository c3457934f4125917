/*
 * Checks how CurrentSettings picks the settings the game reads: built-in defaults when the fetch
 * fails, the room's own copy while in a room, and the global object again when a room has no
 * settings string. A second test loads alerts and news from JSON and checks that only ids above
 * the markers saved in PlayerPrefs are shown, and that dismissing or reading raises those markers.
 */
using UnityEngine;
using Xunit;

public class ServerSettingsTests : GameTest
{
    [Fact]
    public void FailedFetchKeepsDefaultsAndARoomsSettingsWinInsideIt()
    {
        BootStart(400);   // the settings request ends in its error path here
        ServerSideSettings.Settings s = ServerSideSettings.CurrentSettings();
        Assert.Equal(14, s.maxPlayers);
        Assert.True(s.UsePopupAds());
        Assert.False(s.AllowSharing());
        // The map and mode overload gives 20 while the plain field is 14, so a per-map count can
        // differ from maxPlayers.
        Assert.Equal(20, s.MaxPlayers((int)Level.MAP2, GameType.SQUAD));

        // The host hands its settings to the room; inside it they win over later changes to the global ones.
        ServerSideSettings.settings.maxPlayers = 5;
        // The room copy is taken here, while the global maxPlayers is 5; the five frames let the
        // join finish.
        NetworkManagerTorrinex.Instance().CreateGame(false);
        EngineHost.RunFrames(5);
        Assert.True(PhotonNetwork.inRoom);
        ServerSideSettings.settings.maxPlayers = 9;
        ServerSideSettings.settings.allowSharing2 = true;
        s = ServerSideSettings.CurrentSettings();
        // The writes of 9 and of sharing just above do not reach the room copy, so it still reads
        // 5 with sharing off.
        Assert.Equal(5, s.maxPlayers);
        Assert.False(s.AllowSharing());
        // Parsing replaces the room copy with a fresh one built from the string, so fields the
        // string leaves out go back to their defaults.
        ServerSideSettings.ParseRoomSettings("{\"allowSharing2\":true}");
        Assert.True(ServerSideSettings.CurrentSettings().AllowSharing());
        Assert.False(ServerSideSettings.CurrentSettings().AllowSharing(true));
        Assert.Equal(14, ServerSideSettings.CurrentSettings().maxPlayers);   // what the room names, only

        // A room with no settings string plays by the global settings.
        ServerSideSettings.ParseRoomSettings("");
        Assert.Equal(9, ServerSideSettings.CurrentSettings().maxPlayers);
        // The global settings are static and shared by every test, so they are reset here.
        ServerSideSettings.settings = new ServerSideSettings.Settings();
    }

    [Fact]
    public void AlertsAndNewsShowOnlyWhatIsNewerThanWhatWasSeen()
    {
        BootStart();
        ServerSideSettings sss = ServerSideSettings.Instance();
        sss.social = ServerSideSettings.Social.FromJson(
            "{\"alerts\":[{\"id\":2,\"title\":\"second\",\"body\":\"b\"},{\"id\":1,\"title\":\"first\",\"body\":\"a\"}]," +
            "\"news\":[{\"id\":3,\"title\":\"old\",\"body\":\"x\"},{\"id\":5,\"title\":\"new\",\"body\":\"y\"}]}");
        // Alert 1 already dismissed and news up to id 3 already seen, so only entries with higher
        // ids count.
        PlayerPrefs.SetInt("dismissedAlertId", 1);
        PlayerPrefs.SetInt("highestNewsId", 3);
        sss.DoAlerts();
        Assert.True(sss.alertWindow.activeSelf);
        // The alerts are listed out of id order, and the one shown is id 2, the only one above the
        // dismissed marker.
        Assert.Equal("second", sss.alertTitle.text);
        sss.DismissAlert();
        Assert.Equal(2, PlayerPrefs.GetInt("dismissedAlertId"));

        sss.UpdateNews();
        Assert.True(sss.newsNotification.activeSelf);
        // Only id 5 is above 3; id 3 equals the marker and is not counted.
        Assert.Equal("1", sss.notificationCount.text);
        sss.MarkNewsRead();
        Assert.Equal(5, PlayerPrefs.GetInt("highestNewsId"));
        sss.UpdateNews();
        Assert.False(sss.newsNotification.activeSelf);
    }
}

/*
 * Drives the AR setup menu and the AR match scene through their public methods. Boot starts the
 * start scene with two frames, supplies the join prompts through MultiplayerTests.GivePrompts, and
 * clears the static AR flag and twist angle so no earlier values remain. The first test wires an
 * ArModeButton by hand and checks that toggling only starts and stops the session object. The
 * second loads Level.AR, joins a room, readies one client and quits.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

/// <summary>J29-J30: AR mode. The code reports AR unsupported, and the AR stand-ins find no planes.</summary>
public class ArTests : GameTest
{
    static void Boot()
    {
        BootStart(2);
        MultiplayerTests.GivePrompts(JoinGamePromptController.Instance());
        GameController.arMode = false;
        GameController.arTwistAngle = 0f;
    }

    [Fact]
    public void ArIsUnsupportedSoSetupStaysShutAndTheToggleOnlyStartsAndStopsTheSession()
    {
        Boot();
        ArSupportWrapper ar = ArSupportWrapper.Instance();
        Assert.False(ar.ArIsSupported());
        MenuArSetup setup = MenuArSetup.Instance();
        // Shut first, so the check after OpenMenu shows the menu did not open while AR is
        // unsupported.
        setup.menuObj.SetActive(false);
        setup.OpenMenu();
        Assert.False(setup.menuObj.activeSelf);

        GameObject go = new GameObject("arButton");
        ArModeButton button = go.AddComponent<ArModeButton>();
        // Added beside the ArModeButton on the same object; iconOn is an Image there too, while
        // the other two images sit on objects of their own.
        go.AddComponent<MenuSwitchButton>();
        button.iconOn = go.AddComponent<UnityEngine.UI.Image>();
        button.activeHighlight = new GameObject("highlight").AddComponent<UnityEngine.UI.Image>();
        button.iconOff = new GameObject("off").AddComponent<UnityEngine.UI.Image>();
        setup.arModeButton = button;
        // Off before the press, so the next checks show that the press switched the session object
        // on and swapped the icons.
        ar.arCoreManager.SetActive(false);

        button.OnPressed();
        Assert.True(GameController.arMode);
        Assert.True(ar.arCoreManager.activeSelf);
        Assert.True(button.iconOn.enabled && !button.iconOff.enabled);

        // Accepting before a frame is placed changes nothing.
        setup.arFrameTransform.rotation = Quaternion.Euler(0f, 90f, 0f);
        setup.Accept();
        Assert.Equal(0f, GameController.arTwistAngle);

        // Cancel turns AR mode and the session object off and leaves the start menu current.
        setup.Cancel();
        Assert.False(GameController.arMode);
        Assert.False(ar.arCoreManager.activeSelf);
        Assert.Equal(MenuType.START, MenusManager.Instance().GetCurMenuType());
    }

    [Fact]
    public void ArMatchWaitsForReadyClientsFindsNoSurfaceAndQuitsToTheEmptyScene()
    {
        Boot();
        LevelManager.LoadLevel(Level.AR);
        EngineHost.RunFrames(3);
        Assert.Equal("ar", SceneManager.GetActiveScene().name);
        Assert.True(ArMatchManager.inArMode && ArMatchManager.freeze);

        // In AR mode a joined room loads no map: the AR match looks after itself.
        PhotonNetwork.CreateRoom("ar-room", new RoomOptions(), null);
        EngineHost.RunFrames(3);
        // Still the "ar" scene after three frames, so joining loaded no map.
        Assert.Equal("ar", SceneManager.GetActiveScene().name);

        GameObject go = new GameObject("client");
        // Kept inactive while its PhotonView gets an id, so ArClient's Awake and OnEnable run only
        // once the id is set.
        go.SetActive(false);
        go.AddComponent<PhotonView>().viewID = PhotonNetwork.AllocateViewID();
        ArClient client = go.AddComponent<ArClient>();
        go.SetActive(true);
        Assert.False(ArUIController.Instance.IsWaitingForPlacement());
        // Readying the client is what makes the UI start waiting for placement.
        client.ToggleReady();
        Assert.True(ArUIController.Instance.IsWaitingForPlacement());

        // The device finds no plane, so the surface stays hidden and cannot be finalized.
        ArPlaySurface surface = Object.FindObjectOfType<ArPlaySurface>();
        // Thirty frames for the plane search; with no plane found, FinalizePlacement leaves the
        // match frozen.
        EngineHost.RunFrames(30);
        surface.FinalizePlacement();
        Assert.True(ArMatchManager.freeze);

        ArUIController.Instance.OnQuitPressed();
        EngineHost.RunFrames(3);
        Assert.False(PhotonNetwork.inRoom);
        Assert.Equal("Empty", SceneManager.GetActiveScene().name);
        Assert.False(ArMatchManager.inArMode);
        Assert.True(MenuTransition.Instance().IsTransitioning()); // back to the start menu
    }
}

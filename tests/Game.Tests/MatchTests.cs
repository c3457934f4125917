using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using Xunit;

/// <summary>
/// J14, J15, J16, J19: an offline match from the Play button to a room, its map scene, its first bot,
/// the spawn pick, a hit on the bot and the shrinking zone, with the prefabs the start registers; the
/// PrefabFactory catalogue entries a test needs are set as the scene would hold them.
/// </summary>
public class MatchTests : GameTest
{
    static void MakeCatalogue()
    {
        PrefabFactory factory = PrefabFactory.Instance;
        Head head = Resources.Load<Head>("Heads/TestHead");
        head.unlockDefinitions = new Head.UnlockDefinition[0];
        factory.headEntries = new[] { new PrefabFactory.PrefabEntry { id = "TestHead", gameObject = head.gameObject } };
        factory.emotes = new[] { Resources.Load<Emote>("Emotes/TestEmote") };
        factory.emblems = new[] { Resources.Load<Emblem>("Emblems/TestEmblem") };
    }

    /// <summary>Boots the start scene and presses Play (no tutorial), then picks the difficulty.</summary>
    static void PlayOffline(Difficulty difficulty)
    {
        MatchManager.isInTutorial = false;
        GameTest.BootStart(60);
        MakeCatalogue();
        TutBut play = new GameObject("Play").AddComponent<TutBut>();
        play.perkPrompt = PerkPrompt.Instance();
        play.OnPressed(false);
        DifficultySelect.Instance().SelectDifficulty((int)difficulty);
        EngineHost.RunFrames(5);
    }

    [Fact]
    public void OfflinePlayCreatesTheLocalRoomLoadsItsMapAndAddsANamedBot()
    {
        PlayOffline(Difficulty.MEDIUM);

        var props = PhotonNetwork.room.CustomProperties;
        Assert.Equal(GameType.SOLO, (GameType)props["gameType"]);
        Level map = (Level)(int)props["map"];
        Assert.Contains(map, new[] { Level.MAP1, Level.MAP2, Level.MAP3 });
        Assert.Contains("\"offlineMatchmakingLength\"", (string)props["settings"]);
        Assert.Equal(map == Level.MAP1 ? "DinoMap1" : map == Level.MAP2 ? "battleMap2" : "battleMap3", SceneManager.GetActiveScene().name);
        Assert.Equal(GameType.SOLO, MatchManager.Instance().gameType);
        Assert.Equal(1, PlayerPrefs.GetInt("hasPlayedFirstGame"));
        Assert.Equal(Difficulty.EASY, GameController.difficulty);  // a new player's first match is forced to easy
        Assert.Empty(Object.FindObjectsOfType<AIPlayer>());

        // The countdown adds the first bot within 1 to 5 seconds (then one every 0.1 to 5), named by the name generator.
        EngineHost.RunFrames(60 * 6);
        AIPlayer bot = Object.FindObjectsOfType<AIPlayer>().First();
        Assert.False(string.IsNullOrEmpty(bot.fakeName));
        Assert.Equal(bot.fakeName, bot.name);
        Assert.Equal(0, bot.photonView.ownerId);
    }

    [Fact]
    public void SpawnIsPickedAtRandomThenWhereThePlayerTaps()
    {
        PlayOffline(Difficulty.EASY);               // the map's corners, as the start holds them: -140 to 140
        SpawnSelector selector = SpawnSelector.Instance;
        selector.right.position = new Vector3(100, 0, 0);
        selector.top.position = new Vector3(0, 100, 0);
        selector.marker.gameObject.AddComponent<Animator>();

        Vector3 randomSpawn = NetworkedPlayer.myPlayer.nextSpawnPosition;
        Assert.NotEqual(Vector3.zero, randomSpawn);
        Assert.InRange(randomSpawn.x, -140f, 140f);
        Assert.InRange(randomSpawn.z, -140f, 140f);

        selector.OnPointerClick(new PointerEventData(null) { pressPosition = new Vector2(25, 75) });
        Assert.Equal(new Vector3(-70, 0, 70), NetworkedPlayer.myPlayer.nextSpawnPosition);
    }

    [Fact]
    public void AShotThatHitsABotTakesItsDamageTimesTheBotHandicapAndADeadBotTakesNone()
    {
        PlayOffline(Difficulty.MEDIUM);
        EngineHost.RunFrames(60 * 6);
        AIPlayer bot = Object.FindObjectsOfType<AIPlayer>().First();
        float damage = Weapon.ActualDamage(5f, Weapon.Type.HEAVY, 1);

        // A human's shot (no bot view id) below HARD hurts a bot 1.5 times as much.
        bot.photonView.RPC("HitCheck", PhotonTargets.All, damage, Vector3.zero, Vector3.forward, -1, -1, Weapon.Effect.NONE);
        Assert.Equal(1f - 0.3f * 1.5f, bot.health, 4);

        bot.isDead = true;
        bot.photonView.RPC("HitCheck", PhotonTargets.All, damage, Vector3.zero, Vector3.forward, -1, -1, Weapon.Effect.NONE);
        Assert.Equal(1f - 0.3f * 1.5f, bot.health, 4);
    }

    static int LightAmmo(NetworkedPlayer p) =>
        (int)typeof(NetworkedPlayer).GetField("lightAmmo", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(p);

    [Fact]
    public void AnAmmoBoxPickedUpOnTheMasterFillsUpToCapacityOnceAndAHiddenBoxGivesNothing()
    {
        PlayOffline(Difficulty.EASY);
        EngineHost.RunFrames(60 * 6);
        AIPlayer bot = Object.FindObjectsOfType<AIPlayer>().First();
        int before = LightAmmo(bot);

        AmmoPickup ammo = AmmoPickup.Create(Weapon.Type.LIGHT, false);
        ammo.photonView.RPC("PickUp", PhotonTargets.MasterClient, bot.photonView.viewID, string.Empty);
        Assert.Equal(before + AmmoPickup.AmmoAmount(Weapon.Type.LIGHT), LightAmmo(bot));
        Assert.True(ammo.isHidden);
        ammo.photonView.RPC("PickUp", PhotonTargets.MasterClient, bot.photonView.viewID, string.Empty);
        Assert.Equal(before + AmmoPickup.AmmoAmount(Weapon.Type.LIGHT), LightAmmo(bot));

        // The box's rounds stop at the gun's capacity (90 for the starting light gun).
        for (int i = 0; i < 5; i++)
            bot.photonView.RPC("GiveAmmo", PhotonTargets.All, (int)Weapon.Type.LIGHT, 15, Vector3.zero, -1);
        Assert.Equal(90, LightAmmo(bot));
    }

    [Fact]
    public void ZoneStaysOffThroughTheCountdownThenShrinksStageByStageHurtingOnlyOutside()
    {
        PlayOffline(Difficulty.EASY);
        ServerSideSettings.Settings s = ServerSideSettings.CurrentSettings();
        Vector3 far = new Vector3(5000, 0, 5000);
        float damage, volume;

        // Countdown (12 s) plus the first start time (30 s): no zone, no damage anywhere.
        EngineHost.RunFrames(60 * 40);
        Assert.False(PlayAreaWall.playZoneActive);
        PlayAreaWall.DamageAndVolume(far, out damage, out volume);
        Assert.Equal(0f, damage);

        EngineHost.RunFrames(60 * 4);
        Assert.True(PlayAreaWall.playZoneActive);
        Assert.Equal(s.zoneRadii[0], PlayAreaWall.safeZoneRadius);
        PlayAreaWall.DamageAndVolume(far, out damage, out volume);
        Assert.Equal(s.zoneDamages[0], damage);
        Assert.Equal(1f, volume);
        PlayAreaWall.DamageAndVolume(PlayAreaWall.playZoneCenter, out damage, out volume);
        Assert.Equal(0f, damage);
        Assert.Equal(0f, volume);

        // The first shrink (30 s) and the next start time (20 s) pass: the second stage's circle and damage.
        EngineHost.RunFrames(60 * (30 + 20 + 2));
        Assert.Equal(s.zoneRadii[1], PlayAreaWall.safeZoneRadius);
        PlayAreaWall.DamageAndVolume(far, out damage, out volume);
        Assert.Equal(s.zoneDamages[1], damage);
    }
}

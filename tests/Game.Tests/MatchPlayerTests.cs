using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

/// <summary>
/// J17, J18, J19 for the local player: weapon and armour swaps, health packs, riding a dinosaur, zone damage.
/// The match makes the player, bots, pickups and dinosaurs from the prefabs the start registers.
/// </summary>
public class MatchPlayerTests : GameTest
{
    static T Child<T>(GameObject parent, string name) where T : Component
    {
        var go = new GameObject(name);
        go.transform.SetParent(parent.transform, false);
        return go.AddComponent<T>();
    }

    /// <summary>Joins an offline solo match; MatchManager.Start makes the local player.</summary>
    static NetworkedPlayer BootMatch()
    {
        MatchManager.isInTutorial = false;
        BootStart();
        GameController.SelectedGameType = GameType.SOLO;
        NetworkManagerTorrinex.Instance().JoinRandomGame();
        EngineHost.RunFrames(10);
        Assert.NotNull(NetworkedPlayer.myPlayer);
        return NetworkedPlayer.myPlayer;
    }

    static Weapon.WeaponDescriptor Gun(string id, float damage) =>
        new Weapon.WeaponDescriptor { type = Weapon.Type.LIGHT, baseId = id, rarity = Rarity.COMMON, damageStat = damage };

    [Fact]
    public void ASecondGunOfATypeReplacesTheFirstWhichDropsBackAsAPickup()
    {
        NetworkedPlayer me = BootMatch();
        WeaponSlot slot = UIManager.Instance().smgSlot;
        slot.gameObject.SetActive(true);                  // the HUD slot is shown in play (its placeholder starts hidden)
        slot.damageStatImages = new[] { "better", "worse", "equal" }.Select(n => Child<UnityEngine.UI.Image>(slot.gameObject, n)).ToArray();
        WeaponPickup first = WeaponPickup.CreateFromDescriptor(Gun("smg_a", 0.2f));
        WeaponPickup second = WeaponPickup.CreateFromDescriptor(Gun("smg_b", 0.8f));
        EngineHost.RunFrames(2);

        // Walking onto the first gun shows it in the SMG slot's comparison; selecting it picks it up.
        first.RegisterWithPlayer(me);
        Assert.Same(first, slot.currentComparisonPickup);
        slot.SelectComparedWeapon(first);
        EngineHost.RunFrames(3);
        Assert.Equal("smg_a", me.GunDescriptors()[1].baseId);
        Assert.True(first.IsHidden());

        first.DeregisterWithPlayer(me);
        second.RegisterWithPlayer(me);
        Assert.Same(second, slot.currentComparisonPickup);
        Assert.Equal(new[] { true, false, false }, slot.damageStatImages.Select(i => i.enabled));   // more damage than the gun in hand
        slot.SelectComparedWeapon(first);                 // a stale press (not the compared gun) picks up nothing
        EngineHost.RunFrames(3);
        Assert.Equal("smg_a", me.GunDescriptors()[1].baseId);

        slot.SelectComparedWeapon(second);
        EngineHost.RunFrames(3);
        Assert.Equal("smg_b", me.GunDescriptors()[1].baseId);
        Assert.True(second.IsHidden());
        Assert.False(first.IsHidden());                   // the replaced gun is dropped back into the world
    }

    /// <summary>A head-armour pickup, made as ClothingPickup.CreateRandom makes one, from a descriptor of the default catalogue's helmet.</summary>
    static ClothingPickup Helmet(float armor)
    {
        var d = new Clothing.ClothingComboDescriptor { type = Clothing.Type.HEAD_ARMOR, armorStat = armor,
            clothingParts = new[] { new Clothing.ClothingDescriptor { id = "helmet_common", type = Clothing.Type.HEAD_ARMOR } } };
        ClothingPickup p = PickupPool.Instance.NewClothingPickup();
        p.photonView.RPC("SetUp", PhotonTargets.All, JsonUtility.ToJson(d));
        p.isHidden = false;
        return p;
    }

    [Fact]
    public void ASecondHelmetReplacesTheWornOneWhichDropsBackAsAPickup()
    {
        NetworkedPlayer me = BootMatch();
        ClothingPickup first = Helmet(0.1f), second = Helmet(0.4f);
        EngineHost.RunFrames(2);

        first.DoPickup(me.photonView.viewID);             // master PickUp -> EquipClothingWithDescriptor -> PickUpClothing
        EngineHost.RunFrames(3);
        Assert.Equal(first.photonView.viewID, me.ClothingDescriptors()[0].worldCounterpartId);
        float armoured = (float)Field("damageResistance").GetValue(me);
        first.DoPickup(me.photonView.viewID);             // a pickup already taken gives nothing again (nor drops the worn one)
        EngineHost.RunFrames(3);
        Assert.True(first.IsHidden());

        second.DoPickup(me.photonView.viewID);
        EngineHost.RunFrames(3);
        Assert.Equal(second.photonView.viewID, me.ClothingDescriptors()[0].worldCounterpartId);
        Assert.True(second.IsHidden());
        Assert.False(first.IsHidden());                   // the replaced helmet is dropped back into the world
        Assert.True((float)Field("damageResistance").GetValue(me) > armoured);
    }

    static System.Reflection.FieldInfo Field(string name) =>
        typeof(NetworkedPlayer).GetField(name, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic);

    static int HealthPacks(NetworkedPlayer p) => (int)Field("healthPacks").GetValue(p);

    [Fact]
    public void HealthPacksArePickedUpToCapacityAndAPackHealsOnlyAHurtPlayer()
    {
        NetworkedPlayer me = BootMatch();
        Assert.False(me.UseHealth());                     // no pack yet

        HealthPickup[] packs = { HealthPickup.Create(), HealthPickup.Create(), HealthPickup.Create() };
        foreach (HealthPickup pack in packs)
            pack.DoPickup(me.photonView.viewID);
        Assert.Equal(2, HealthPacks(me));                 // capacity 2: the third is refused
        Assert.False(me.HasHealthPackSpace());

        me.body.ResetPickup();                            // the pickup animation's end event
        Assert.False(me.UseHealth());                     // full health: the pack is kept
        Assert.Equal(2, HealthPacks(me));

        me.health = 0.3f;
        Field("healthTarget").SetValue(me, 0.3f);
        Assert.True(me.UseHealth());
        Assert.Equal(1, HealthPacks(me));
        Assert.Equal(0.3f + ServerSideSettings.CurrentSettings().healAmount, (float)Field("healthTarget").GetValue(me), 4);   // health climbs to it
    }

    /// <summary>Boots a match whose countdown fills it with bots, then runs on past the countdown: the match goes on.</summary>
    static NetworkedPlayer BootMatchWithBots()
    {
        NetworkedPlayer me = BootMatch();
        EngineHost.RunFrames(60 * 15);
        Assert.True(MatchManager.Instance().MatchStarted());
        Assert.True(me.IsAlive() && me.enabled);
        return me;
    }

    [Fact]
    public void OutsideTheSafeZoneThePlayerLosesTheStagesZoneDamageAndInsideNone()
    {
        NetworkedPlayer me = BootMatchWithBots();
        EngineHost.RunFrames(60 * 30);                    // the first zone start time (30 s)
        Assert.True(PlayAreaWall.playZoneActive);
        Assert.Contains(Object.FindObjectsOfType<AIPlayer>(), b => b.IsAlive());   // the match goes on
        me.transform.position = PlayAreaWall.playZoneCenter;
        EngineHost.RunFrames(60);
        Assert.Equal(1f, me.health);
        Assert.False(me.zoneDamage0.isPlaying);

        me.transform.position = PlayAreaWall.playZoneCenter + Vector3.right * (PlayAreaWall.playZoneRadius + 10f);
        for (int i = 0; i < 60 && me.health == 1f; i++)
            EngineHost.RunFrames(1);
        // The local player checks every 0.5 s and loses the stage's damage rate times that period.
        Assert.Equal(1f - 0.5f * ServerSideSettings.CurrentSettings().zoneDamages[0], me.health, 5);
        Assert.True(me.zoneDamage0.isPlaying);            // the out-of-zone effect, lowest severity
    }

    [Fact]
    public void APlayerMountsAFreeDinoThatNoOneElseCanMountAndDismountsLeavingItWithItsHealth()
    {
        NetworkedPlayer me = BootMatchWithBots();
        UIManager ui = UIManager.Instance();
        foreach (Component slot in new Component[] { ui.pistolSlot, ui.smgSlot, ui.shotgunSlot, ui.rifleSlot, ui.headSlot, ui.faceSlot,
                                                     ui.bodySlot, ui.legSlot, ui.footSlot, ui.backpackSlot, ui.healthSlot })
            slot.gameObject.SetActive(true);              // the HUD slots are shown in play (mounting clears their comparisons)
        WorldDinosaur dino = WorldDinosaur.Create(E_DINO_TYPE.RAPTOR);
        dino.Drop(me.transform.position + Vector3.forward * 2f, Quaternion.identity, 80f);
        EngineHost.RunFrames(2);

        // In reach, the dino button offers the mount; pressing it asks the master, which starts the rider's mount.
        dino.RegisterWithPlayer(me);
        ui.OnDinoButtonPressed();
        EngineHost.RunFrames(90);                         // the mount (0.5 s), then past the 1 s between mounts
        Assert.Same(dino, me.currentDino);
        Assert.True(me.IsOnDino());
        Assert.True(dino.IsHidden());
        var ridden = (BaseDinosaur)Field("baseDinoObj").GetValue(me);
        Assert.Equal(80f, ridden.health);

        AIPlayer bot = Object.FindObjectsOfType<AIPlayer>().First(b => b.IsAlive());
        dino.photonView.RPC("Mount", PhotonTargets.MasterClient, bot.photonView.viewID);   // already ridden: refused
        EngineHost.RunFrames(60);
        Assert.Null(bot.currentDino);
        Assert.Same(dino, me.currentDino);

        ridden.Damage(30f, out float overflow);
        ui.OnDinoButtonPressed();                         // now the dismount button
        EngineHost.RunFrames(60);
        Assert.False(me.IsOnDino());
        Assert.False(me.MovementLocked());                // free to move (and mount) again
        Assert.False(dino.IsHidden());
        Assert.Equal(50f, dino.currentHealth);
    }
}

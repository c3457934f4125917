using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

/// <summary>
/// J17 for the local player: a weapon swap and health packs.
/// The player and pickup prefabs the build lacks are built on the Resources placeholders at their paths,
/// with the components and references the prefabs carried; the match makes the player through NetworkedPlayer.Create.
/// </summary>
public class MatchPlayerTests : GameTest
{
    static T Child<T>(GameObject parent, string name) where T : Component
    {
        var go = new GameObject(name);
        go.transform.SetParent(parent.transform, false);
        return go.AddComponent<T>();
    }

    static void MakePlayerPrefab()
    {
        GameObject prefab = Resources.Load<GameObject>(NetworkedPlayer.prefabPath);
        if (prefab.GetComponent<NetworkedPlayer>() != null)
            return;
        prefab.AddComponent<CapsuleCollider>();
        NetworkedPlayer np = prefab.AddComponent<NetworkedPlayer>();
        np.fireEffect = Child<FireEffect>(prefab, "fireEffect");
        np.healthBar = Child<HealthBar>(prefab, "healthBar");
        np.clothingParts = Child<Transform>(prefab, "clothingParts");
        np.HealthUI = Child<Animator>(prefab, "healthUI");
    }

    static T MakePickupPrefab<T>(string path) where T : WorldPickup
    {
        GameObject prefab = Resources.Load<GameObject>(path);
        T pickup = prefab.GetComponent<T>();
        if (pickup == null)
        {
            pickup = prefab.AddComponent<T>();
            pickup.pickupTrigger = Child<WorldPickupTrigger>(prefab, "trigger");
        }
        return pickup;
    }

    /// <summary>Joins an offline solo match; MatchManager.Start makes the local player.</summary>
    static NetworkedPlayer BootMatch()
    {
        MatchManager.isInTutorial = false;
        Program.RegisterScenes();
        SceneManager.LoadScene(Program.StartScene);
        EngineHost.RunFrames(5);
        MakePlayerPrefab();                               // after PrefabFactory has set the default (unarmed) gun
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
        MakePickupPrefab<WeaponPickup>("Prefabs/WeaponPickup").gunParent = Resources.Load<GameObject>("Prefabs/WeaponPickup").transform;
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

    static System.Reflection.FieldInfo Field(string name) =>
        typeof(NetworkedPlayer).GetField(name, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic);

    static int HealthPacks(NetworkedPlayer p) => (int)Field("healthPacks").GetValue(p);

    [Fact]
    public void HealthPacksArePickedUpToCapacityAndAPackHealsOnlyAHurtPlayer()
    {
        MakePickupPrefab<HealthPickup>("Prefabs/HealthPickup");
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
}

/*
 * Boots the start scene with a set gem count and drives the progression menus through their own
 * handlers, checking what each pays, saves and shows. Characters are picked, unlocked or refused
 * through the character panel, the wheel and the select buttons. Clothing, upgrade and emote
 * screens are built or found and then pressed, and emblem entries are viewed and equipped. The
 * achievement tracker's hooks are fed kills, matches and unlocks. Most tests read results from
 * GameController's static counters and from PlayerPrefs keys, and two also read the single save
 * file in the data directory.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

/// <summary>J1-J7: characters, clothing, perk upgrades, emotes, emblems and achievements, from the start scene.</summary>
public class ProgressionTests : GameTest
{
    /// <summary>
    /// Sets the gem count after the boot so each test starts from a known balance, and zeroes the
    /// speed level so the first speed upgrade costs the level-0 price.
    /// </summary>
    void Boot(int gems = 100)
    {
        GameTest.BootStart(30);
        GameController.numGems = gems;
        GameController.speedLevel = 0;
    }

    /// <summary>What the missing scene gives a UI object: a blank child for each null object reference.</summary>
    static T Make<T>(string name, bool active = true) where T : Component
    {
        // The object starts inactive so the component's Awake and OnEnable wait until its
        // reference fields have been filled below.
        GameObject go = new GameObject(name);
        go.SetActive(false);
        T c = go.AddComponent<T>();
        foreach (FieldInfo f in typeof(T).GetFields(BindingFlags.Public | BindingFlags.Instance))
        {
            // Only null fields are filled, and only those whose type has a namespace, so fields
            // already set by the component are kept.
            if (f.GetValue(c) != null || f.FieldType.Namespace == null) continue;
            // Each GameObject or Component field gets its own child named after the field. A
            // Transform field takes the child's own transform, since Unity will not add a second
            // Transform. Any other component type is added to the child.
            if (f.FieldType == typeof(GameObject) || typeof(Component).IsAssignableFrom(f.FieldType))
            {
                GameObject child = new GameObject(f.Name);
                child.transform.SetParent(go.transform);
                f.SetValue(c, f.FieldType == typeof(GameObject) ? child
                    : f.FieldType == typeof(Transform) ? child.transform : (object)child.AddComponent(f.FieldType));
            }
        }
        // Activating here runs Awake and OnEnable with every filled reference in place. Passing
        // false leaves that to the caller, which can set more fields first.
        go.SetActive(active);
        return c;
    }

    static Head HeadOf(string id) => PrefabFactory.Instance.GetHead(id);

    [Fact]
    public void PickingAnUnlockedCharacterSavesItAndRebuildsTheMenuSoldierButALockedOneIsRefused()
    {
        Boot();
        // The start's character panel has filled itself with one entry per head, in catalogue order.
        CharacterPanel panel = Object.FindObjectOfType<CharacterPanel>();
        // One panel entry for each head in the prefab factory's catalogue.
        Assert.Equal(PrefabFactory.Instance.headEntries.Length, Object.FindObjectsOfType<CharacterPanelEntry>().Length);

        string first = Head.SelectedHeadId();   // a new player's default: gary or barbarian, entry 1 or 0
        Program.Tap("CharacterPanelEntry[2].OnButtonPressed");   // koman: locked
        // The locked tap shows the costume-box message and changes neither the selection nor the
        // open panel.
        Assert.Equal("Open Costume Boxes to unlock", InfoAnimController.Instance().text.text);
        Assert.Equal(first, Head.SelectedHeadId());
        Assert.True(panel.gameObject.activeSelf);

        string other = first == "gary_head" ? "barbarian_head" : "gary_head";
        // Taps the other default's entry. Barbarian sits at entry 0 and gary at entry 1, so a gary
        // start taps entry 0.
        Program.Tap(first == "gary_head" ? "CharacterPanelEntry[0].OnButtonPressed" : "CharacterPanelEntry[1].OnButtonPressed");
        EngineHost.RunFrames(2);
        Assert.Equal(other, PlayerPrefs.GetString("selectedHead"));
        Assert.False(panel.gameObject.activeSelf);
        // The head on the soldier stand now has the new id, so the stand was rebuilt with the
        // choice.
        Assert.Equal(other, SoldierStand.Instance().bodyParent.GetComponentInChildren<Head>().Id());
    }

    /// <summary>
    /// Shows the select buttons for the given head as if the wheel had stopped on it at that index,
    /// and returns them for pressing.
    /// </summary>
    CharacterSelectButtons Buttons(string headId, int index)
    {
        CharacterSelectButtons buttons = Object.FindObjectOfType<CharacterSelectButtons>();
        buttons.UpdateButtonUI(new CharacterWheel.CharacterEntry(CharacterWheel.Instance, HeadOf(headId), index));
        return buttons;
    }

    [Fact]
    public void UnlockingACharacterWithGemsPaysTheTablePriceSavesTheUnlockAndSelectsIt()
    {
        Boot(gems: 130);
        PlayerPrefs.SetString("selectedHead", "gary_head");
        CharacterSelectButtons buttons = Object.FindObjectOfType<CharacterSelectButtons>();
        Program.Tap("CharacterWheel.Turn", "1");   // the swipe from gary to koman, the next on the wheel
        // Koman's gem price is 100, so with 130 gems the unlock below leaves 30.
        Assert.Equal("100", buttons.buttonTexts[0].text);

        Program.Tap("CharacterSelectButtons.ButtonPressed", "0");
        Assert.Equal(30, GameController.numGems);
        Assert.Equal(1, PlayerPrefs.GetInt("koman_head"));
        Assert.Equal("koman_head", PlayerPrefs.GetString("selectedHead"));
        Assert.True(buttons.battleButton.activeSelf);
        // The unlock is also written to the save file. Single requires exactly one file in the
        // data directory.
        Assert.Contains("\"koman_head\"", System.IO.File.ReadAllText(System.IO.Directory.GetFiles(dataDir).Single()));
    }

    [Fact]
    public void ACharacterUnlockWithTooFewGemsOrOtherUnpaidPathsChangesNothing()
    {
        Boot(gems: 100);
        CharacterSelectButtons buttons = Buttons("venom_head", 3);
        // Venom costs 500, far above the 100 gems held, so the press below neither charges nor
        // unlocks.
        Assert.Equal("500", buttons.buttonTexts[0].text);
        buttons.ButtonPressed(0);
        Assert.Equal(100, GameController.numGems);
        Assert.Equal(0, PlayerPrefs.GetInt("venom_head"));

        buttons.ButtonPressed1(1); // videos: no ad is ready
        Assert.Equal(0, PlayerPrefs.GetInt("vidUnlock"));
        Buttons("thanos_head", 6).ButtonPressed1(0); // VIP: only the membership window opens
        // Re-running the wheel's subscription lock check must not unlock thanos either. Across all
        // three paths no gems are spent.
        CharacterWheel.Instance.ProcessSubscribeLockUnlock();
        Assert.False(HeadOf("thanos_head").IsUnlocked());
        Assert.False(HeadOf("venom_head").IsUnlocked());
        Assert.Equal(100, GameController.numGems);
    }

    [Fact]
    public void TheClothingCatalogueShowsEachItemsLockStateAndAnUnlockClearsIt()
    {
        Boot();
        // Vest_rare is marked owned before the panel builds, so its entry should come up unlocked.
        PlayerPrefs.SetInt("vest_rare", 1);
        // The panel stays inactive until its entry prototype is wired, so it builds its entries
        // only once it is activated below.
        ClothingPanel panel = Make<ClothingPanel>("ClothingPanel", false);
        panel.entryProto = Make<ClothingPanelEntry>("Entry");
        panel.entryProto.clothingPanel = panel;
        panel.entryProto.centerTransform.SetParent(panel.entryProto.scalerTransform.parent);
        panel.entryProto.rarityColors = new Color[3];
        panel.gameObject.SetActive(true);
        // Ten frames give the panel time to fill its entry parent from the catalogue.
        EngineHost.RunFrames(10);

        // ToDictionary throws on a repeated id, so this also checks that each item appears only
        // once.
        Dictionary<string, ClothingPanelEntry> entries = panel.entryParent.GetComponentsInChildren<ClothingPanelEntry>().ToDictionary(e => e.id);
        Assert.Equal(PrefabFactory.Instance.clothingEntries.Select(e => e.id), entries.Keys);   // one entry per catalogue item
        Assert.False(entries["vest_rare"].lockObject.activeSelf);
        Assert.True(entries["helmet_common"].lockObject.activeSelf);
        // The share item shows its share lock instead of the plain lock.
        Assert.True(entries["shirt_share"].locked_share.activeSelf);

        // Unlock stores flag 1 under the item's id and hides that entry's lock.
        entries["helmet_common"].Unlock();
        Assert.Equal(1, PlayerPrefs.GetInt("helmet_common"));
        Assert.False(entries["helmet_common"].lockObject.activeSelf);
    }

    /// <summary>
    /// Replaces the sound table with a single Menu_Error entry holding a one-second silent clip
    /// (44100 samples at 44100 Hz, one channel). Playing the error sound then shows up as isPlaying
    /// on the 2D source.
    /// </summary>
    static AudioSource ErrorSoundSource()
    {
        SoundManager sound = Object.FindObjectOfType<SoundManager>();
        sound.soundDict = new[] { new SoundManager.GameSoundEntry { gameSound = GameSound.Menu_Error, soundClip = AudioClip.Create("error", 44100, 1, 44100, false) } };
        return sound.audioSource2D;
    }

    [Fact]
    public void APerkUpgradePaysItsGemsRaisesTheLevelAndSavesIt()
    {
        Boot(gems: 100);
        UpgradeBar bar = Make<UpgradeBar>("UpgradeBar");
        // At speed level 0 the next speed upgrade costs 50 gems.
        Assert.Equal("50", bar.speedCost.text);

        // 100 - 50 leaves 50 gems and speed level 1, which lights the first star and not the
        // second.
        bar.UpgradeSpeedPressed();
        Assert.Equal(1, GameController.speedLevel);
        Assert.Equal(50, GameController.numGems);
        Assert.True(bar.speedStars1[0].enabled);
        Assert.False(bar.speedStars1[1].enabled);
        Assert.Contains("\"speedLevel\"", System.IO.File.ReadAllText(System.IO.Directory.GetFiles(dataDir).Single()));
        // The new level goes to both the save file and PlayerPrefs.
        Assert.Equal(1, PlayerPrefs.GetInt("speedLevel"));
    }

    [Fact]
    public void UpgradesStopAtLevelFiveAndWithoutEnoughGemsOnlyPlayTheErrorSound()
    {
        Boot(gems: 60);
        AudioSource audio = ErrorSoundSource();
        UpgradeBar bar = Make<UpgradeBar>("UpgradeBar");
        // With 60 gems, speed costs 50 and leaves 10. Armor then cannot be paid, so it stays at 0
        // and only the error sound plays.
        bar.UpgradeSpeedPressed();
        bar.UpgradeArmorPressed();
        Assert.Equal(1, GameController.speedLevel);
        Assert.Equal(0, GameController.armorLevel);
        Assert.Equal(10, GameController.numGems);
        Assert.True(audio.isPlaying);

        GameController.numGems = 10000;
        GameController.ammoLevel = 4;
        // From ammo level 4, the first press reaches 5 for 800 gems. The second press, at the cap,
        // charges nothing, leaving 9200.
        bar.UpgradeAmmoPressed();
        bar.UpgradeAmmoPressed();
        Assert.Equal(5, GameController.ammoLevel);
        Assert.Equal(10000 - 800, GameController.numGems);
        bar.UpdateUI();
        // Once the level is at the cap, refreshing the bar hides its ammo button.
        Assert.False(bar.ammoButton.activeSelf);
    }

    [Fact]
    public void AnEmoteIsBoughtWithGemsThenEquippedButNotWithTooFewGems()
    {
        Boot(gems: 120);
        EmoteUI ui = EmoteUI.Instance();
        EmoteIcon fifty = ui.emoteIcons.Single(i => i.emoteID == 6), hundred = ui.emoteIcons.Single(i => i.emoteID == 2);

        // Selecting emote 6 shows its 50-gem price. The first equip press buys it (120 - 50 = 70)
        // but leaves emote 5 equipped. The second press equips and saves 6.
        fifty.OnPressed();
        Assert.Equal("50", ui.buttonText.text);
        ui.PressedEquipButton();
        Assert.Equal(70, GameController.numGems);
        Assert.Equal(1, PlayerPrefs.GetInt("unlockedEmote6"));
        Assert.Equal(5, GameController.selectedEmoteType);
        ui.PressedEquipButton();
        Assert.Equal(6, PlayerPrefs.GetInt("selectedEmoteType"));
        Assert.True(fifty.checkmark.activeSelf);

        // With 70 gems left, emote 2 is neither charged nor marked unlocked.
        hundred.OnPressed();
        ui.PressedEquipButton();
        Assert.Equal(70, GameController.numGems);
        Assert.Equal(0, PlayerPrefs.GetInt("unlockedEmote2"));
    }

    [Fact]
    public void ViewingAnUnlockedEmblemMarksItSeenAndEquipSavesItButALockedOneCannotBeEquipped()
    {
        Boot();
        EmblemsMenu menu = EmblemsMenu.instance; // the start holds it in the stats window, an entry for each emblem
        EmblemEntry[] entries = menu.content.GetComponentsInChildren<EmblemEntry>();
        // The entries hold the factory's emblems in the same order, so each entry index is also
        // the emblem index.
        Assert.Equal(PrefabFactory.Instance.emblems, entries.Select(e => e.emblem));
        EmblemEntry locked = entries[3], unlocked = entries[1];
        unlocked.emblem.Unlock();

        // Viewing locked emblem 3 shows the lock. Equipping then keeps selected emblem 0.
        locked.OnPressed1();
        Assert.True(menu.lockObj.activeSelf);
        menu.EquipViewedEmblem();
        Assert.Equal(0, GameController.selectedEmblemId);

        // Viewing unlocked emblem 1 saves its viewed flag and offers equip. Equipping saves id 1,
        // hides the equip button and marks the entry selected.
        unlocked.OnPressed1();
        Assert.Equal(1, PlayerPrefs.GetInt("emblem_1_viewed"));
        Assert.True(menu.equipObj.activeSelf);
        menu.EquipViewedEmblem();
        Assert.Equal(1, PlayerPrefs.GetInt("selectedEmblem"));
        Assert.False(menu.equipObj.activeSelf);
        Assert.True(unlocked.selectedIcon.activeSelf);
    }

    [Fact]
    public void AchievementHooksUnlockEmblemsByRoundAndByTotalScope()
    {
        Boot();
        // The emblems menu in the stats window counts them on its entries, which hold the prefab factory's emblems.
        Emblem roundKills = PrefabFactory.Instance.emblems[2], totalMatches = PrefabFactory.Instance.emblems[4], firstCharacter = PrefabFactory.Instance.emblems[1];

        // Two rounds of three kills add up to 6 in the total, but neither round reaches five.
        AchievementTracker.UpdateKills(new[] { new TrackedKill(), new TrackedKill(), new TrackedKill() });
        AchievementTracker.UpdateKills(new[] { new TrackedKill(), new TrackedKill(), new TrackedKill() });
        Assert.Equal(6f, AchievementTracker.GetProgress(E_ACH_GOAL.KILLS, new[] { E_ACH_MOD.NONE }));
        Assert.False(roundKills.IsUnlocked()); // 6 kills in all, but never 5 in one round
        // A single round of five kills unlocks the round emblem and saves its flag.
        AchievementTracker.UpdateKills(Enumerable.Range(0, 5).Select(i => new TrackedKill()).ToList());
        Assert.Equal(1, PlayerPrefs.GetInt("emblem_2_unlocked"));

        // Nine matches leave the ten-match emblem locked. The tenth call returns it among the
        // emblems it unlocked.
        for (int i = 0; i < 9; i++) AchievementTracker.PlayedMatch(true);
        Assert.False(totalMatches.IsUnlocked());
        Assert.Contains(totalMatches, AchievementTracker.PlayedMatch(true));

        HeadOf("koman_head").ForceUnlock();
        Assert.True(firstCharacter.IsUnlocked());
        // The ten offline matches are also kept as a stat in PlayerPrefs.
        Assert.Equal(10f, AchievementTracker.StatsSerializer.FromPlayerPrefs().Single(st => st.statType == E_ACH_GOAL.OFFLINE_MATCHES).statValue);
    }

    [Fact]
    public void LifetimeKillsFromTheCloudSaveCountForTheTotalButNotForOneRound()
    {
        Boot();
        // Six lifetime kills in the loaded player stats are processed as pre-existing data. They
        // add to the total without counting as any single round.
        GameController.playerStats.offlineKills = 6;
        AchievementTracker.ProcessPreexistingData(true);
        Assert.Equal(6f, AchievementTracker.GetProgress(E_ACH_GOAL.KILLS, new[] { E_ACH_MOD.NONE }));
        Assert.False(PrefabFactory.Instance.emblems[2].IsUnlocked()); // 5 kills in one round
    }
}

/*
 * Keeps the game's catalogues of head, clothing and weapon prefabs, emotes, emblems and dinosaurs,
 * and turns them into spawned instances, random ids, descriptor strings and cached material
 * copies. Field initializers fill the catalogues from builders that load Resources assets and
 * write ids, types and rarities onto them. Awake then publishes the default weapon descriptor and
 * sorts weapons and clothing into organizedEntries lists by rarity, type and loot-box eligibility.
 * Only after that does it set the static instance, and the random weapon and armour pickers all
 * index those lists. Weighted draws sum their weights and walk the running total, and the
 * server-side item blacklist can veto a drawn id.
 */
using System.Collections.Generic;
using UnityEngine;

public partial class PrefabFactory : MonoBehaviour {

    [System.Serializable]
    public partial class PrefabEntry
    {
        /// <summary>
        /// Lookup key. Every search in this class matches it with string.Equals, which is an exact
        /// ordinal comparison.
        /// </summary>
        public string id;
        /// <summary>
        /// Returned by GetClothingDescriptor and GetWeaponDescriptor. For loot weapons and clothing
        /// it is JSON of the item's descriptor; for heads and the unarmed weapon it is just the id.
        /// </summary>
        public string descriptor;
        public string sortString;
        public GameObject gameObject;

        public void SetSortString(string s)
        {
            sortString = s;
        }

        /// <summary>
        /// Orders entries by sortString using string.CompareTo, which is culture-sensitive. Heads
        /// get their character name as sortString.
        /// </summary>
        public int CompareTo(PrefabEntry other)
        {
            return sortString.CompareTo(other.sortString);
        }
    }

    [System.Serializable]
    public partial class OrganizedEntries
    {
        /// <summary>
        /// Filled once by OrganizeEntries. Each weapon array holds ids from weaponEntries with the
        /// default weapon's id left out.
        /// </summary>
        public string[] weaponIds_uncommon;
        public string[] weaponIds_rare;
        public string[] weaponIds_common;
        public string[] lootBoxBlacklist;
        public string[] meleeIds;
        public string[] lightIds;
        public string[] mediumIds;
        public string[] heavyIds;
        /// <summary>
        /// Indexed as armorList[(int)Clothing.Type].rarityList[(int)Rarity].ids. armorList holds
        /// every clothing id, while baseArmorList keeps only ids absent from lootBoxBlacklist.
        /// </summary>
        public ClothingList[] armorList;
        public ClothingList[] baseArmorList;

        [System.Serializable]
        public partial class ClothingList
        {
            public RarityList[] rarityList;
        }

        [System.Serializable]
        public partial class RarityList
        {
            public string[] ids;
        }
    }

    [System.Serializable]
    public partial class ClothingRarityTable
    {
        /// <summary>
        /// At most one entry per clothing type is consulted: GetRarity stops at the first body or
        /// leg armour entry whose type matches.
        /// </summary>
        public PrefabFactory.ClothingRarityTable.Entry[] entries;
        /// <summary>
        /// Both cutoffs are fractions compared against InverseLerp results, so they are meaningful
        /// in 0..1.
        /// </summary>
        public float uncommonCutoff;
        public float rareCutoff;

        [System.Serializable]
        public class Entry
        {
            public Clothing.Type type;
            public float minArmorStat;
            public float maxArmorStat;
            public float minSpeedStat;
            public float maxSpeedStat;
        }

        /// <summary>
        /// Maps each stat onto 0..1 within the entry's range; InverseLerp clamps values outside it.
        /// Example with uncommonCutoff 0.33, rareCutoff 0.66 and both ranges 0..10: armour 8 and
        /// speed 5 give 0.8 and 0.5, which is RARE. Armour 5 and speed 5 give UNCOMMON. Armour 8
        /// and speed 2 give 0.8 and 0.2, which is COMMON. A zero-width range yields 0.
        /// </summary>
        public Rarity GetRarity(Clothing.ClothingComboDescriptor forDescriptor)
        {
            foreach (Entry e in entries)
            {
                if (e.type == forDescriptor.type)
                {
                    float armorStatPerc = Mathf.InverseLerp(e.minArmorStat, e.maxArmorStat, forDescriptor.armorStat);
                    float speedStatPerc = Mathf.InverseLerp(e.minSpeedStat, e.maxSpeedStat, forDescriptor.speedStat);

                    // Only body and leg armour are graded. Other types break out of the switch and
                    // keep scanning, so they end at the descriptor's own rarity.
                    switch (e.type)
                    {
                        case Clothing.Type.BODY_ARMOR:
                        case Clothing.Type.LEG_ARMOR:
                            if ((armorStatPerc > rareCutoff && speedStatPerc > uncommonCutoff) || 
                                (armorStatPerc > uncommonCutoff && speedStatPerc > rareCutoff))
                                return Rarity.RARE;
                            else if (armorStatPerc > uncommonCutoff && speedStatPerc > uncommonCutoff)
                                return Rarity.UNCOMMON;
                            else
                                return Rarity.COMMON;
                        default:
                            break;
                    }
                }
            }

            return forDescriptor.rarity;
        }
    }

    /// <summary>
    /// Assigned at the end of Awake, so Instance returns null before that.
    /// </summary>
    static PrefabFactory _instance;

    public static PrefabFactory Instance
    {
        get { 
            return _instance; 
        }
    }

    #region CONTENTS
    // The scene's catalogue is not in the repository: the defaults (region DEFAULT CATALOGUE) declare what the code names.
    public PrefabEntry[] headEntries = DefaultHeadEntries();
    /// <summary>
    /// Initializers run in textual order when the component is constructed. Each calls a builder
    /// from the DEFAULT CATALOGUE region.
    /// </summary>
    public PrefabEntry[] clothingEntries = DefaultClothingEntries();
    public PrefabEntry[] weaponEntries = DefaultWeaponEntries();

    /// <summary>
    /// Not assigned or read anywhere in this class; GetRarity is the table's only logic.
    /// </summary>
    public ClothingRarityTable rarityTable;

    //This is not serialized on a prefab anywhere. It is a runtime structure corresponding to lists of parts with specific properties
    public OrganizedEntries organizedEntries;
    #endregion

    #region PROTOTYPES AND REFERENCES
    public Material skinMat;

    /// <summary>
    /// DefaultBody ensures an Animator and builds the pivot hierarchy that Body's fields point to.
    /// </summary>
    public Body maleBody = DefaultBody(true);
    public Body femaleBody = DefaultBody(false);

    public GameObject ragdollPrefab;

    /// <summary>
    /// Builds the weapon catalogue a second time and takes its first entry, the "unarmed" weapon.
    /// OrganizeEntries keeps any entry with this weapon's id out of every loot list.
    /// </summary>
    public Weapon defaultWeapon = DefaultWeaponEntries()[0].gameObject.GetComponent<Weapon>();

    public ParticleSystem muzzleFlashEffectPrefab;
    public ParticleSystem electrifiedMuzzleFlashPrefab;

    public GameObject sparksPrefab;
    public ParticleSystem blueSparksPrefab;
    public ParticleSystem orangeSparksPrefab;

    public ParticleSystem waterSplashPrefab;

    public MissileFire missilePrefab;
    public CamCrack camCrackPrefab;
    public AmmoPickupUI pickupUI;
    #endregion
    
    /// <summary>
    /// Caches that live as long as this object; entries are added and never removed. skinMaterials
    /// is keyed by "colour text:material name", and itemMaterials by material name alone.
    /// </summary>
    Dictionary<string, Material> skinMaterials = new Dictionary<string, Material>();
    Dictionary<string, Material> itemMaterials = new Dictionary<string, Material>();

    /// <summary>
    /// Copied onto each item material when it is first created. Changing these later does not touch
    /// materials already in itemMaterials.
    /// </summary>
    public Color itemGlowColorA;
    public Color itemGlowColorB;

    /// <summary>
    /// DontDestroyOnLoad keeps the factory, and so its material caches, across scene loads.
    /// _instance is set last, so any code reaching the factory through Instance finds
    /// organizedEntries already filled.
    /// </summary>
    void Awake () {
        DontDestroyOnLoad(gameObject);
        Weapon.defaultDescriptor = defaultWeapon.GetDescriptor();
        OrganizeEntries();
        _instance = this;
    }

    /// <summary>
    /// Sorts the catalogue into organizedEntries: weapon ids by rarity and by type (the default weapon is no loot), and
    /// clothing ids by type and rarity. The loot box blacklist holds the clothing unlocked otherwise than by loot box;
    /// the base items are the others.
    /// </summary>
    private void OrganizeEntries()
    {
        // Index i holds weapons whose rarity casts to i, and byType likewise by Weapon.Type. Every
        // weapon's rarity must cast to 0..2 and its type to 0..3, or the Add throws
        // IndexOutOfRangeException.
        List<string>[] byRarity = { new List<string>(), new List<string>(), new List<string>() };
        List<string>[] byType = { new List<string>(), new List<string>(), new List<string>(), new List<string>() };
        foreach (PrefabEntry e in weaponEntries)
        {
            Weapon w = e.gameObject.GetComponent<Weapon>();
            // With the default catalogue, "unarmed" is skipped. That leaves common = uzi,
            // crossbow, ak74; uncommon = revolver, acidLauncher, sniperRifle; rare = laserCannon,
            // bolaLauncher, miniGun; light = uzi, revolver, laserCannon; and meleeIds empty.
            if (string.Equals(e.id, defaultWeapon.Id()) == false)
            {
                byRarity[(int)w.rarity].Add(e.id);
                byType[(int)w.type].Add(e.id);
            }
        }

        List<string> blacklist = new List<string>();
        // Clothing whose unlock type is not LOOTBOX is blacklisted. In the default catalogue that
        // is shirt_share and shoes_youtube.
        foreach (PrefabEntry e in clothingEntries)
        {
            if (IsAvailableInLootBox(e.id) == false)
            {
                blacklist.Add(e.id);
            }
        }

        organizedEntries = new OrganizedEntries();
        organizedEntries.weaponIds_common = byRarity[(int)Rarity.COMMON].ToArray();
        organizedEntries.weaponIds_uncommon = byRarity[(int)Rarity.UNCOMMON].ToArray();
        organizedEntries.weaponIds_rare = byRarity[(int)Rarity.RARE].ToArray();
        organizedEntries.meleeIds = byType[(int)Weapon.Type.MELEE].ToArray();
        organizedEntries.lightIds = byType[(int)Weapon.Type.LIGHT].ToArray();
        organizedEntries.mediumIds = byType[(int)Weapon.Type.MEDIUM].ToArray();
        organizedEntries.heavyIds = byType[(int)Weapon.Type.HEAVY].ToArray();
        // Must be stored before the loop below: OrganizeClothing with baseItemsOnly reads
        // organizedEntries.lootBoxBlacklist through ClothingCanAppearInLootBox.
        organizedEntries.lootBoxBlacklist = blacklist.ToArray();
        organizedEntries.armorList = new OrganizedEntries.ClothingList[(int)Clothing.Type.COUNT];
        organizedEntries.baseArmorList = new OrganizedEntries.ClothingList[(int)Clothing.Type.COUNT];
        for (int i = 0; i < (int)Clothing.Type.COUNT; i++)
        {
            organizedEntries.armorList[i] = OrganizeClothing((Clothing.Type)i, false);
            organizedEntries.baseArmorList[i] = OrganizeClothing((Clothing.Type)i, true);
        }
    }

    /// <summary>
    /// For each rarity index it scans every clothing entry, so the cost is Rarity.COUNT times the
    /// entry count per type. Example for SHOES with the defaults: the full list has boots_common,
    /// then boots_uncommon and shoes_youtube, then boots_rare; the base list drops shoes_youtube.
    /// </summary>
    private OrganizedEntries.ClothingList OrganizeClothing(Clothing.Type type, bool baseItemsOnly)
    {
        OrganizedEntries.ClothingList list = new OrganizedEntries.ClothingList();
        list.rarityList = new OrganizedEntries.RarityList[(int)Rarity.COUNT];
        for (int i = 0; i < list.rarityList.Length; i++)
        {
            List<string> ids = new List<string>();
            foreach (PrefabEntry e in clothingEntries)
            {
                // Requires every clothing entry to carry a Clothing component, since c is
                // dereferenced without a null check.
                Clothing c = e.gameObject.GetComponent<Clothing>();
                if (c.type == type && (int)c.rarity == i && (baseItemsOnly == false || ClothingCanAppearInLootBox(e.id)))
                {
                    ids.Add(e.id);
                }
            }
            list.rarityList[i] = new OrganizedEntries.RarityList();
            list.rarityList[i].ids = ids.ToArray();
        }

        return list;
    }

    /// <summary>
    /// Returns the prefab's component, not an instance, or null when no entry has the id.
    /// </summary>
    public Head GetHead(string id)
    {
        foreach (PrefabEntry e in headEntries)
        {
            if (string.Equals(e.id, id))
            {
                return e.gameObject.GetComponent<Head>();
            }
        }

        return null;
    }

    /// <summary>
    /// Counts unlocked heads and subtracts two. With all seven default heads unlocked it returns 5;
    /// with only two unlocked it returns 0.
    /// </summary>
    public int UnlockedCharacterCount()
    {
        int count = -2; //Sub-2 very deliberately.

        foreach (PrefabEntry e in headEntries)
        {
            if (e.gameObject.GetComponent<Head>().IsUnlocked())
            {
                count++;
            }
        }

        return count;
    }

    public int UnlockedEmoteCount()
    {
        int count = 0;
        foreach (Emote emote in emotes)
        {
            if (emote.IsUnlocked())
            {
                count++;
            }
        }

        return count;
    }

    /// <summary>
    /// Unlike ProcessAchievement, this does not refresh the stats window.
    /// </summary>
    public void UndoAchievement(AchievementDefinition ach)
    {
        foreach (Emblem e in emblems)
        {
            e.TryLockByAchievement(ach);
        }
    }

    /// <summary>
    /// Returns only the emblems that reported a fresh unlock, and refreshes the emblem UI only when
    /// the list is non-empty.
    /// </summary>
    public List<Emblem> ProcessAchievement(AchievementDefinition ach)
    {
        List<Emblem> unlocked = new List<Emblem>();

        foreach (Emblem e in emblems)
        {
            if (e.TryUnlockByAchievement(ach))
            {
                unlocked.Add(e);
            }
        }

        if (unlocked.Count > 0)
        {
            StatsWindow.Instance().RefreshEmblemsUI();
        }

        return unlocked;
    }

    /// <summary>
    /// Concatenates the type's ids from rarity index 0 upwards. It reads armorList, so clothing
    /// that cannot come from loot boxes is included. Requires Awake to have run.
    /// </summary>
    public List<string> AllClothingIds(Clothing.Type forType)
    {
        List<string> result = new List<string>();

        for (int i=0;i<(int)Rarity.COUNT;i++)
        {
            result.AddRange(organizedEntries.armorList[(int)forType].rarityList[i].ids);
        }

        return result;
    }

    /// <summary>
    /// Logs each head entry whose id differs from the Id() of the Head on its prefab.
    /// </summary>
    private void SanityCheck()
    {
        foreach (PrefabEntry e in headEntries) {
            if (string.Equals(e.id, e.gameObject.GetComponent<Head>().Id()) == false) {
                Util.LogErrorFormat("PrefabFactory head entry for {0} is incorrect!", e.id);
            }
        }
    }

    /// <summary>
    /// The key combines the colour's text form with the material's name. Two different source
    /// materials that share a name therefore share one cached copy per colour. The first call
    /// creates and caches the copy; later calls return it.
    /// </summary>
    public Material SkinMaterial(Color forColor, Material andMaterial)
    {
        string combo = string.Format("{0}:{1}", forColor, andMaterial.name);
        if (skinMaterials.ContainsKey(combo) == false)
        {
            Material mat = new Material(andMaterial);
            mat.color = forColor;
            mat.name = string.Format("SkinMaterial {0}", combo);
            skinMaterials.Add(combo, mat);
            return mat;
        }
        else
        {
            return skinMaterials[combo];
        }
    }

    /// <summary>
    /// Cached by the source material's name only. The copy keeps that same name, so materials are
    /// not told apart by identity. Glow is switched on through the _ItemGlow, _ItemGlowColorA and
    /// _ItemGlowColorB shader properties.
    /// </summary>
    public Material ItemMaterial(Material forMaterial)
    {
        if (itemMaterials.ContainsKey(forMaterial.name) == false)
        {
            Material mat = new Material(forMaterial);
            mat.SetInt("_ItemGlow", 1);
            mat.SetColor("_ItemGlowColorA", itemGlowColorA);
            mat.SetColor("_ItemGlowColorB", itemGlowColorB);
            mat.name = forMaterial.name;
            itemMaterials.Add(forMaterial.name, mat);
            return mat;
        }
        else
        {
            return itemMaterials[forMaterial.name];
        }
    }

    public void PrintSkinMaterials()
    {
        foreach (KeyValuePair<string, Material> kv in skinMaterials)
        {
            Util.LogFormat("\tSkinMaterial {0}/{1}", kv.Key, kv.Value.name);
        }
    }

    /// <summary>
    /// A plain instantiation at the origin, not pooled.
    /// </summary>
    public GameObject CreateBodyPrefab(bool male)
    {
        if (male)
        {
            return GameObject.Instantiate(maleBody.gameObject, Vector3.zero, Quaternion.identity);
        }
        else
        {
            return GameObject.Instantiate(femaleBody.gameObject, Vector3.zero, Quaternion.identity);
        }
    }

    /// <summary>
    /// An unknown id yields a copy of the first head. An empty headEntries makes that fallback
    /// throw.
    /// </summary>
    public GameObject CreateHeadPrefab(string id)
    {
        for (int i = 0; i < headEntries.Length; i++)
        {
            if (string.Equals(headEntries[i].id, id))
            {
                return GameObject.Instantiate(headEntries[i].gameObject, Vector3.zero, Quaternion.identity);
            }
        }

        return GameObject.Instantiate(headEntries[0].gameObject, Vector3.zero, Quaternion.identity); //Just return the first now
    }

    /// <summary>
    /// In play mode it spawns through the object pool, otherwise by plain instantiation; both place
    /// the object ten units below the origin. An unknown id is logged and replaced by the first
    /// clothing entry.
    /// </summary>
    public GameObject CreateClothingPrefab(string id)
    {
        for (int i = 0; i < clothingEntries.Length; i++)
        {
            if (string.Equals(clothingEntries[i].id, id))
            {
                if (Application.isPlaying == true)
                {
                    return ObjectPoolManager.CreatePooled(clothingEntries[i].gameObject, Vector3.down * 10f, Quaternion.identity);
                }
                else
                {
                    return GameObject.Instantiate(clothingEntries[i].gameObject, Vector3.down * 10f, Quaternion.identity);
                }
            }
        }

        Util.LogFormat("FOUND NO ID {0}", id);

        //Return a reasonable default if we somehow don't have this.
        if (Application.isPlaying == true)
        {
            return ObjectPoolManager.CreatePooled(clothingEntries[0].gameObject, Vector3.down * 10f, Quaternion.identity);
        }
        else
        {
            return GameObject.Instantiate(clothingEntries[0].gameObject, Vector3.down * 10f, Quaternion.identity);
        }
    }

    /// <summary>
    /// Returns an empty string for an unknown id.
    /// </summary>
    public string GetClothingDescriptor(string id)
    {
        for (int i = 0; i < clothingEntries.Length; i++)
        {
            if (string.Equals(clothingEntries[i].id, id))
            {
                return clothingEntries[i].descriptor;
            }
        }

        return string.Empty;
    }

    /// <summary>
    /// A linear scan of the blacklist. It reads organizedEntries, so it only works once
    /// OrganizeEntries has stored the blacklist.
    /// </summary>
    private bool ClothingCanAppearInLootBox(string id)
    {
        foreach (string s in organizedEntries.lootBoxBlacklist)
        {
            if (string.Equals(id, s))
            {
                return false;
            }
        }

        return true;
    }

    /// <summary>
    /// The integer Random.Range excludes its upper bound, so every index is valid. An empty
    /// lightIds still throws, because Range(0, 0) returns 0.
    /// </summary>
    public string RandomLightPrefabId()
    {
        return organizedEntries.lightIds[Random.Range(0, organizedEntries.lightIds.Length)];
    }


    /// <summary>
    /// Any rarity other than UNCOMMON or RARE draws from the common list.
    /// </summary>
    public GameObject CreateWeaponPrefab(Rarity rarity)
    {
        string[] specificList;
        switch (rarity){
        case Rarity.UNCOMMON: specificList = organizedEntries.weaponIds_uncommon; break;
        case Rarity.RARE: specificList = organizedEntries.weaponIds_rare; break;
        default: specificList = organizedEntries.weaponIds_common; break;
        }
 
        string forId = specificList[Random.Range(0, specificList.Length)];
        return CreateWeaponPrefab(forId);
    }

    /// <summary>
    /// Copies both arrays so RemoveAll never alters organizedEntries. The default branch covers
    /// HEAVY and any other type value. Example with the defaults: RARE and MEDIUM keep only
    /// bolaLauncher. When no id has both the rarity and the type, as with MELEE here, the list is
    /// empty and the index on the pick line throws.
    /// </summary>
    public GameObject CreateWeaponPrefab(Rarity rarity, Weapon.Type type)
    {
        List<string> specificList;
        switch (rarity){
        case Rarity.UNCOMMON: 
            specificList = new List<string>(organizedEntries.weaponIds_uncommon); 
            break;
        case Rarity.RARE: 
            specificList = new List<string>(organizedEntries.weaponIds_rare); 
            break;
        default: 
            specificList = new List<string>(organizedEntries.weaponIds_common); 
            break;
        }

        List<string> typeList = null;
        switch (type){
        case Weapon.Type.MELEE:
            typeList = new List<string>(organizedEntries.meleeIds);
            break;
        case Weapon.Type.LIGHT:
            typeList = new List<string>(organizedEntries.lightIds);
            break;
        case Weapon.Type.MEDIUM:
            typeList = new List<string>(organizedEntries.mediumIds);
            break;           
        default:
            typeList = new List<string>(organizedEntries.heavyIds);
            break;
        }

        specificList.RemoveAll(id => {
            return typeList.Contains(id) == false;
        });

        string forId = specificList[Random.Range(0, specificList.Count)];
        
        return CreateWeaponPrefab(forId);
    }

    /// <summary>
    /// Returns the prefab's Weapon, not an instance, or null for an unknown id.
    /// </summary>
    public Weapon GetWeaponPrefab(string id)
    {
        foreach (PrefabEntry wpe in weaponEntries)
        {
            if (string.Equals(wpe.id, id))
            {
                return wpe.gameObject.GetComponent<Weapon>();
            }
        }

        return null;
    }

    //Returns the descriptor string
    public string GetWeaponDescriptor(Rarity rarity)
    {
        string[] specificList;
        switch (rarity) {
        case Rarity.UNCOMMON:           
            specificList = organizedEntries.weaponIds_uncommon;
            break;
        case Rarity.RARE:
            specificList = organizedEntries.weaponIds_rare;
            break;
        default:
            specificList = organizedEntries.weaponIds_common;
            break;
        }

        string forId = specificList[Random.Range(0, specificList.Length)];

        for (int i = 0; i < weaponEntries.Length; i++) {
            if (string.Equals(forId, weaponEntries[i].id)) {
                return weaponEntries[i].descriptor;
            }
        }

        return string.Empty;
    }

    //Returns the descriptor string
    public string GetWeaponDescriptor(Rarity rarity, Weapon.Type type)
    {
        List<string> specificList;
        switch (rarity) {
        case Rarity.UNCOMMON:           
            specificList = new List<string>(organizedEntries.weaponIds_uncommon);
            break;
        case Rarity.RARE:
            specificList = new List<string>(organizedEntries.weaponIds_rare);
            break;
        default:
            specificList = new List<string>(organizedEntries.weaponIds_common);
            break;
        }


        List<string> typeList = null;
        switch (type){
        case Weapon.Type.MELEE:
            typeList = new List<string>(organizedEntries.meleeIds);
            break;
        case Weapon.Type.LIGHT:
            typeList = new List<string>(organizedEntries.lightIds);
            break;
        case Weapon.Type.MEDIUM:
            typeList = new List<string>(organizedEntries.mediumIds);
            break;           
        default:
            typeList = new List<string>(organizedEntries.heavyIds);
            break;
        }

        specificList.RemoveAll(id => {
            return typeList.Contains(id) == false;
        });

        string forId = specificList[Random.Range(0, specificList.Count)];

        for (int i = 0; i < weaponEntries.Length; i++) {
            if (string.Equals(forId, weaponEntries[i].id)) {
                return weaponEntries[i].descriptor;
            }
        }

        return string.Empty;
    }

    /// <summary>
    /// Pooled in play mode, instantiated otherwise, ten units below the origin. An unknown id falls
    /// back to the first weapon entry, which is "unarmed" in the default catalogue.
    /// </summary>
    public GameObject CreateWeaponPrefab(string id)
    {
        for (int i = 0; i < weaponEntries.Length; i++)
        {
            if (string.Equals(weaponEntries[i].id, id))
            {
                if (Application.isPlaying == true)
                {
                    return ObjectPoolManager.CreatePooled(weaponEntries[i].gameObject, Vector3.down * 10f, Quaternion.identity);
                }
                else
                {
                    return GameObject.Instantiate(weaponEntries[i].gameObject, Vector3.down * 10f, Quaternion.identity);
                }
            }
        }

        if (Application.isPlaying == true)
        {
            return ObjectPoolManager.CreatePooled(weaponEntries[0].gameObject, Vector3.down * 10f, Quaternion.identity); //Just return the first now
        }
        else
        {
            return GameObject.Instantiate(weaponEntries[0].gameObject, Vector3.down * 10f, Quaternion.identity);
        }
    }

    public string RandomBonusGunId()
    {
        return "unarmed";
    }

    /// <summary>
    /// A uniform pick. A blacklisted head yields an empty string rather than a second draw.
    /// </summary>
    public string RandomHeadPrefabId()
    {
        string s = headEntries[Random.Range(0, headEntries.Length)].id;
        if (IsBlackListed(s)) //prevent forbidden heads
        {
            return string.Empty;
        }
        return s;
    }

    /// <summary>
    /// ids and weights are parallel arrays built in catalogue order. The server blacklist is not
    /// applied here.
    /// </summary>
    public string WeightedHeadPrefabId()
    {
        List<string> ids = new List<string>();
        List<float> weights = new List<float>();

        foreach (PrefabEntry pe in headEntries)
        {
            ids.Add(pe.id);
            weights.Add(pe.gameObject.GetComponent<Head>().SelectionWeight());
        }

        return Util.WeightedChoice(weights.ToArray(), ids.ToArray());
    }

    /// <summary>
    /// strict draws from one rarity only; otherwise every rarity index from 0 up to the requested
    /// one is pooled with equal odds per id. Example with the defaults, UNCOMMON SHOES, non-base,
    /// non-strict: boots_common, boots_uncommon and shoes_youtube each have a one-in-three chance.
    /// A blacklisted draw returns an empty string with no retry.
    /// </summary>
    public string RandomArmorPrefabId(Rarity rarity, Clothing.Type type, bool baseItemsOnly, bool strict = false)
    {
        List<string> theList = new List<string>();

        if (strict)
        {
            if (baseItemsOnly)
            {
               theList.AddRange(organizedEntries.baseArmorList[(int)type].rarityList[(int)rarity].ids);
            }
            else
            {
               theList.AddRange(organizedEntries.armorList[(int)type].rarityList[(int)rarity].ids);
            }
        }
        else
        {
            for (int i = 0; i <= (int)rarity; i++)
            {
                if (baseItemsOnly)
                {
                   theList.AddRange(organizedEntries.baseArmorList[(int)type].rarityList[i].ids);
                }
                else
                {
                   theList.AddRange(organizedEntries.armorList[(int)type].rarityList[i].ids);
                }
            }
        }

        if (theList.Count > 0)
        {
            string id = theList[Random.Range(0, theList.Count)];
            if(IsBlackListed(id) == false)
            {
                return id;
            }
        }

        //Fallback now nothing
        return string.Empty;
    }

    public GameObject CreateRagdoll()
    {
        return GameObject.Instantiate(ragdollPrefab);
    }
    
    public class HeadOrClothingChoice
    {
        public bool isHead;
        public string id;
        public float weight;
    }

    /// <summary>
    /// Only heads whose prefab has a BodyPart are candidates. A head whose PlayerPrefs int under
    /// its id is 1 weighs 1; any other head weighs 100. Example: three heads with one flagged gives
    /// weights 100, 100 and 1, a sum of 201 and running totals of 100, 200 and 201.
    /// </summary>
    public bool RandomHeadOrClothingId(out string id)
    {
        List<HeadOrClothingChoice> choices = new List<HeadOrClothingChoice>();

        foreach (PrefabEntry pe in headEntries)
        {
            BodyPart b = pe.gameObject.GetComponent<BodyPart>();
            if (b != null)
            {
                HeadOrClothingChoice c = new HeadOrClothingChoice();
                {
                    c.isHead = true;
                    c.id = pe.id;
                    if (PlayerPrefs.HasKey(c.id) && PlayerPrefs.GetInt(c.id) == 1) //previous sessions
                    {
                        c.weight = 1f; //equal
                    }
                    else //this session
                    {
                        c.weight = 100f;
                    }
                }
                choices.Add(c);
            }
        }

        float sum = 0f;
        foreach (HeadOrClothingChoice c in choices)
        {
            sum += c.weight;
        }

        // The float Random.Range includes its maximum. The totals are rebuilt in the same order,
        // so the last one equals sum and any draw matches when there is at least one candidate.
        float choice = Random.Range(0f, sum);
        sum = 0f;
        foreach (HeadOrClothingChoice c in choices)
        {
            sum += c.weight;
            if (choice <= sum)
            {
                id = c.id;
                return c.isHead;
            }
        }

        //Bad fallback
        id = string.Empty;
        return false;
    }

    public bool IsPrizeAvailable()
    {
        return false;
    }

    /// <summary>
    /// True only when an entry with the id exists and its Clothing has unlock type LOOTBOX. Unknown
    /// ids and entries without Clothing give false.
    /// </summary>
    private bool IsAvailableInLootBox(string id)
    {
        for (int i = 0; i < clothingEntries.Length; i++)
        {
            if (string.Equals(clothingEntries[i].id, id))
            {
                Clothing c = clothingEntries[i].gameObject.GetComponent<Clothing>();
                if (c != null && c.unlockType == Clothing.UnlockType.LOOTBOX)
                {
                    return true;
                }

                return false;
            }
        }

        return false;
    }

    public Rarity CorrectedRarity(Rarity targetRarity)
    {
        return targetRarity;
    }

    /// <summary>
    /// The absence roll comes first. absentProb 0 never skips, since the roll is at least 0.
    /// Common, uncommon and rare ids weigh 100, 25 and 8, so with one of each the odds are about
    /// 75%, 19% and 6% (100, 25 and 8 out of 133). If the blacklist removes every id, choices is
    /// empty and the result is an empty string.
    /// </summary>
    private string RandomStarterClothingId(string[] commonIds, string[] uncommonIds, string[] rareIds, float absentProb)
    {
        if (Random.Range(0f, 1f) < absentProb)
        {
            return string.Empty;
        }

        List<HeadOrClothingChoice> choices = new List<HeadOrClothingChoice>();

        foreach (string s in commonIds)
        {
            if (IsBlackListed(s) == false)
            {
                HeadOrClothingChoice c = new HeadOrClothingChoice();
                {
                    c.id = s;
                    c.weight = 100f;
                }
                choices.Add(c);
            }
        }

        foreach (string s in uncommonIds)
        {
            if (IsBlackListed(s) == false)
            {
                HeadOrClothingChoice c = new HeadOrClothingChoice();
                {
                    c.id = s;
                    c.weight = 25f;
                }
                choices.Add(c);
            }
        }

        foreach (string s in rareIds)
        {
            if (IsBlackListed(s) == false)
            {
                HeadOrClothingChoice c = new HeadOrClothingChoice();
                {
                    c.id = s;
                    c.weight = 8f;
                }
                choices.Add(c);
            }
        }

        float sum = 0f;
        foreach (HeadOrClothingChoice c in choices)
        {
            sum += c.weight;
        }

        float choice = Random.Range(0f, sum);
        sum = 0f;
        foreach (HeadOrClothingChoice c in choices)
        {
            sum += c.weight;
            if (choice <= sum)
            {
                return c.id;
            }
        }

        return string.Empty; //Failsafe, will never happen
    }

    /// <summary>
    /// The yaw is 135 degrees minus the signed angle between the camera's forward, flattened onto
    /// the ground plane, and world forward. The popup's facing therefore turns with the camera's
    /// heading; facing straight along +Z gives a yaw of 135. Indicate runs on the pooled instance
    /// after it is placed.
    /// </summary>
    public AmmoPickupUI CreatePickupUI(AmmoPickupUI.IndicatorType ofType, int amount, Vector3 position)
    {
        AmmoPickupUI newPickupUI = ObjectPoolManager.CreatePooled(pickupUI.gameObject, position,
                                                          Quaternion.Euler(Vector3.up * (135f - Util.AngleSigned(new Vector3(GameCamera.Instance().transform.forward.x, 0f, GameCamera.Instance().transform.forward.z), Vector3.forward, Vector3.up)))).GetComponent<AmmoPickupUI>(); //ensure these rotate reasonably with gamecamera                                                          
        newPickupUI.Indicate(ofType, amount);

        return newPickupUI;
    }

    /// <summary>
    /// Reads the current server settings on every call, so blacklist changes apply at once. The
    /// comparison is exact, and a null id never matches.
    /// </summary>
    public bool IsBlackListed(string id)
    {
        foreach (string s in ServerSideSettings.CurrentSettings().itemBlacklist)
        {
            if (s.Equals(id))
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Each emote's SelectionWeight feeds the weighted choice. If the chosen emote weighs zero, id
    /// 5 is returned; in the default catalogue that is the first emote's id.
    /// </summary>
    public int SelectRandomEmoteId()
    {
        float[] weights = new float[emotes.Length];
        for (int i = 0; i < emotes.Length; i++)
        {
            weights[i] = emotes[i].SelectionWeight();
        }

        Emote e = Util.WeightedChoice(weights, emotes);
        if (e.SelectionWeight() == 0f)
        {
            return 5; //We are using nothing, select the default.
        }

        return e.id;
    }

    /// <summary>
    /// Declared after the methods, yet initialized with the other fields in textual order when the
    /// component is built.
    /// </summary>
    public Emote[] emotes = DefaultEmotes();
    public Emblem[] emblems = DefaultEmblems();

    /// <summary>
    /// Same scheme as SelectRandomEmoteId, falling back to emblem id 0.
    /// </summary>
    public int SelectRandomEmblemId()
    {
        float[] weights = new float[emblems.Length];
        for (int i = 0; i < emblems.Length; i++)
        {
            weights[i] = emblems[i].SelectionWeight();
        }

        Emblem e = Util.WeightedChoice(weights, emblems);
        if (e.SelectionWeight() == 0f)
        {
            return 0; //We are using nothing, select the default.
        }

        return e.id;
    }

    /// <summary>
    /// The first emote with the id wins; null if none has it.
    /// </summary>
    public EmoteEffect GetEmoteEffect(int id)
    {
        for (int i = 0; i < emotes.Length; i++)
        {
            if (emotes[i].id == id)
            {
                return emotes[i].effect;
            }
        }

        return null;
    }

    public Sprite GetEmoteSprite(int id)
    {
        for (int i = 0; i < emotes.Length; i++)
        {
            if (emotes[i].id == id)
            {
                return emotes[i].displaySprite;
            }
        }

        return null;
    }

    public Sprite GetEmblemSprite(int id)
    {
        for (int i = 0; i < emblems.Length; i++)
        {
            if (emblems[i].id == id)
            {
                return emblems[i].sprite;
            }
        }

        return null;
    }

    /// <summary>
    /// Stops at the first emblem that is unlocked and unseen.
    /// </summary>
    public bool IsNewEmblemAvailable()
    {
        foreach (Emblem e in emblems)
        {
            if (e.IsUnlockedAndUnseen())
            {
                return true;
            }
        }

        return false;
    }

    public BaseDinosaur[] dinos;

    /// <summary>
    /// Only these three weapon ids map to dinosaur types; any other id yields null.
    /// </summary>
    public BaseDinosaur GetBaseDinoPrefab(string weaponId)
    {
        switch (weaponId)
        {
            case "dino_raptor":
                return GetBaseDinoPrefab(E_DINO_TYPE.RAPTOR);
            case "dino_tri":
                return GetBaseDinoPrefab(E_DINO_TYPE.TRI);
            case "dino_trex":
                return GetBaseDinoPrefab(E_DINO_TYPE.REX);
        }
        return null;
    }

    /// <summary>
    /// Returns the first prefab of the type in dinos, or null.
    /// </summary>
    public BaseDinosaur GetBaseDinoPrefab(E_DINO_TYPE type)
    {
        foreach (BaseDinosaur e in dinos)
        {
            if (e.dinoType == type)
            {
                return e;
            }
        }

        return null;
    }

    #region DEFAULT CATALOGUE
    // The prefabs the scene's PrefabFactory lists are not in the repository. Each default below is the blank placeholder
    // the engine gives for a missing prefab, given what the code reads from it: the head ids the code names (defaults,
    // achievement and VIP heads) under the display names of CharacterSelectButtons' price table, the emote ids of
    // EmoteUI's price table, an emblem for each achievement hook, the "unarmed" weapon, a light, medium and heavy gun of
    // each rarity the loot draws (ids the code names), an armour item of each type and rarity the loot draws
    // (Clothing.RandomArmorType) and one item per other clothing lock state. A loot item's descriptor is its prefab's,
    // as JSON.

    static Transform Part(Transform parent, string name)
    {
        // Transform.Find with a plain name only searches direct children. A missing child is
        // created with SetParent(parent, false), keeping its default local pose. Because an
        // existing child is reused, running a builder twice on the same asset adds no duplicates.
        Transform t = parent.Find(name);
        if (t == null)
        {
            t = new GameObject(name).transform;
            t.SetParent(parent, false);
        }
        return t;
    }

    static Head.UnlockDefinition Unlock(Head.UnlockType type, int count)
    {
        Head.UnlockDefinition d = new Head.UnlockDefinition();
        d.unlockType = type;
        d.count = count;
        return d;
    }

    /// <summary>
    /// Writes id, name, sex and unlock requirements onto the loaded Head and makes sure it has
    /// "normal" and "shooting" model children. The entry's descriptor is the id and its sortString
    /// is the character name.
    /// </summary>
    static PrefabEntry HeadEntry(string id, string charName, bool male, params Head.UnlockDefinition[] unlocks)
    {
        Head head = Resources.Load<Head>("Heads/" + id);
        head.id = id;
        head.charName = charName;
        head.male = male;
        head.unlockDefinitions = unlocks;
        head.headModel_normal = Part(head.transform, "normal").gameObject;
        head.headModel_shooting = Part(head.transform, "shooting").gameObject;
        return new PrefabEntry { id = id, descriptor = id, sortString = charName, gameObject = head.gameObject };
    }

    static PrefabEntry[] DefaultHeadEntries()
    {
        // The first two heads get no unlock definitions. Each other head lists one or two
        // requirements, each a type plus a count.
        return new PrefabEntry[] {
            HeadEntry("barbarian_head", "Barbarian", true),
            HeadEntry("gary_head", "Gary", true),
            HeadEntry("koman_head", "Koman", true, Unlock(Head.UnlockType.GEMS, 100)),
            HeadEntry("venom_head", "Plague", true, Unlock(Head.UnlockType.GEMS, 500), Unlock(Head.UnlockType.VIDEOS_WATCHED, 3)),
            HeadEntry("cowboy_head", "Maverick", true, Unlock(Head.UnlockType.LEAGUE, 300), Unlock(Head.UnlockType.SHARES, 3)),
            HeadEntry("robot_head", "Mufabulosa", false, Unlock(Head.UnlockType.FOLLOW_INSTA, 1), Unlock(Head.UnlockType.SUBSCRIBE_YOUTUBE, 1)),
            HeadEntry("thanos_head", "Thanos", true, Unlock(Head.UnlockType.VIP, 1)),
        };
    }

    static Body DefaultBody(bool male)
    {
        // Ensures an Animator exists, then builds the pivots: body_pivot, then body_pivot_anim,
        // which parents the head and both arm pivots. The weapon pivot sits under the right arm,
        // and both leg pivots under legs_pivot.
        Body body = Resources.Load<Body>(male ? "Bodies/body_male" : "Bodies/body_female");
        if (body.GetComponent<Animator>() == null)
        {
            body.gameObject.AddComponent<Animator>();
        }
        body.id = string.Empty;
        body.male = male;
        body.bodyPivot = Part(body.transform, "body_pivot");
        body.bodyPivotAnim = Part(body.bodyPivot, "body_pivot_anim");
        body.headPivot = Part(body.bodyPivotAnim, "head_pivot_anim");
        body.rightArmPivot = Part(body.bodyPivotAnim, "arm_right_pivot");
        body.weaponPivot = Part(body.rightArmPivot, "weapon_pivot");
        body.leftArmPivot = Part(body.bodyPivotAnim, "arm_left_pivot");
        body.legsPivot = Part(body.transform, "legs_pivot");
        body.rightLegPivot = Part(body.legsPivot, "leg_right_pivot");
        body.leftLegPivot = Part(body.legsPivot, "leg_left_pivot");
        return body;
    }

    /// <summary>
    /// One stat value sets damage, rate of fire and accuracy together, and bursts is fixed at 1.
    /// The descriptor is serialized only after these fields are written, so the JSON reflects them.
    /// </summary>
    static PrefabEntry WeaponEntry(string id, Weapon.Type type, Rarity rarity, float stat)
    {
        Weapon w = Resources.Load<Weapon>("Weapons/" + id);
        w.id = id;
        w.type = type;
        w.rarity = rarity;
        w.bursts = 1;
        w.baseDamageStat = w.baseRateOfFireStat = w.baseAccuracyStat = stat;
        return new PrefabEntry { id = id, descriptor = JsonUtility.ToJson(w.GetDescriptor()), gameObject = w.gameObject };
    }

    static PrefabEntry[] DefaultWeaponEntries()
    {
        // The unarmed weapon gets no rarity or stats, and its descriptor is its plain id rather
        // than JSON.
        Weapon unarmed = Resources.Load<Weapon>("Weapons/unarmed");
        unarmed.id = "unarmed";
        unarmed.type = Weapon.Type.MELEE;
        return new PrefabEntry[] {
            new PrefabEntry { id = unarmed.id, descriptor = unarmed.id, gameObject = unarmed.gameObject },
            WeaponEntry("uzi", Weapon.Type.LIGHT, Rarity.COMMON, 3f),
            WeaponEntry("crossbow", Weapon.Type.MEDIUM, Rarity.COMMON, 3f),
            WeaponEntry("ak74", Weapon.Type.HEAVY, Rarity.COMMON, 3f),
            WeaponEntry("revolver", Weapon.Type.LIGHT, Rarity.UNCOMMON, 5f),
            WeaponEntry("acidLauncher", Weapon.Type.MEDIUM, Rarity.UNCOMMON, 5f),
            WeaponEntry("sniperRifle", Weapon.Type.HEAVY, Rarity.UNCOMMON, 5f),
            WeaponEntry("laserCannon", Weapon.Type.LIGHT, Rarity.RARE, 8f),
            WeaponEntry("bolaLauncher", Weapon.Type.MEDIUM, Rarity.RARE, 8f),
            WeaponEntry("miniGun", Weapon.Type.HEAVY, Rarity.RARE, 8f),
        };
    }

    /// <summary>
    /// Every body-part array is emptied and a worldModel child is ensured. The descriptor is
    /// serialized from comboDescriptor only after Generate runs.
    /// </summary>
    static PrefabEntry ClothingEntry(string id, Clothing.Type type, Rarity rarity, Clothing.UnlockType unlockType)
    {
        Clothing c = Resources.Load<Clothing>("Clothing/" + id);
        c.id = id;
        c.type = type;
        c.rarity = rarity;
        c.unlockType = unlockType;
        c.bodyParts = c.rightArmParts = c.leftArmParts = c.rightLegParts = c.leftLegParts = c.headParts_A = c.headParts_B = new ClothingPart[0];
        c.worldModel = Part(c.transform, "worldModel").gameObject;
        c.Generate();
        return new PrefabEntry { id = id, descriptor = JsonUtility.ToJson(c.comboDescriptor), gameObject = c.gameObject };
    }

    static PrefabEntry[] DefaultClothingEntries()
    {
        // The first twelve entries cover HEAD_ARMOR, BODY_ARMOR, LEG_ARMOR and SHOES at each
        // rarity, all LOOTBOX. The last two are the only entries OrganizeEntries blacklists.
        return new PrefabEntry[] {
            ClothingEntry("helmet_common", Clothing.Type.HEAD_ARMOR, Rarity.COMMON, Clothing.UnlockType.LOOTBOX),
            ClothingEntry("helmet_uncommon", Clothing.Type.HEAD_ARMOR, Rarity.UNCOMMON, Clothing.UnlockType.LOOTBOX),
            ClothingEntry("helmet_rare", Clothing.Type.HEAD_ARMOR, Rarity.RARE, Clothing.UnlockType.LOOTBOX),
            ClothingEntry("vest_common", Clothing.Type.BODY_ARMOR, Rarity.COMMON, Clothing.UnlockType.LOOTBOX),
            ClothingEntry("vest_uncommon", Clothing.Type.BODY_ARMOR, Rarity.UNCOMMON, Clothing.UnlockType.LOOTBOX),
            ClothingEntry("vest_rare", Clothing.Type.BODY_ARMOR, Rarity.RARE, Clothing.UnlockType.LOOTBOX),
            ClothingEntry("pants_common", Clothing.Type.LEG_ARMOR, Rarity.COMMON, Clothing.UnlockType.LOOTBOX),
            ClothingEntry("pants_uncommon", Clothing.Type.LEG_ARMOR, Rarity.UNCOMMON, Clothing.UnlockType.LOOTBOX),
            ClothingEntry("pants_rare", Clothing.Type.LEG_ARMOR, Rarity.RARE, Clothing.UnlockType.LOOTBOX),
            ClothingEntry("boots_common", Clothing.Type.SHOES, Rarity.COMMON, Clothing.UnlockType.LOOTBOX),
            ClothingEntry("boots_uncommon", Clothing.Type.SHOES, Rarity.UNCOMMON, Clothing.UnlockType.LOOTBOX),
            ClothingEntry("boots_rare", Clothing.Type.SHOES, Rarity.RARE, Clothing.UnlockType.LOOTBOX),
            ClothingEntry("shirt_share", Clothing.Type.SHIRT, Rarity.COMMON, Clothing.UnlockType.SHARE_SOCIAL),
            ClothingEntry("shoes_youtube", Clothing.Type.SHOES, Rarity.UNCOMMON, Clothing.UnlockType.YOUTUBE_SUBSCRIBE),
        };
    }

    /// <summary>
    /// The rarity float is stored on the emote, and its unlock definitions are cleared to an empty
    /// array.
    /// </summary>
    static Emote EmotePrefab(int id, float rarity)
    {
        Emote e = Resources.Load<Emote>("Emotes/emote_" + id);
        e.id = id;
        e.rarity = rarity;
        e.unlockDefinitions = new Head.UnlockDefinition[0];
        return e;
    }

    static Emote[] DefaultEmotes()
    {
        // Emote 5, the SelectRandomEmoteId fallback id, gets rarity 0.
        return new Emote[] { EmotePrefab(5, 0f), EmotePrefab(6, 0.5f), EmotePrefab(2, 0.5f), EmotePrefab(21, 0.9f) };
    }

    static Emblem EmblemPrefab(int id, params AchievementDefinition[] achievements)
    {
        Emblem e = Resources.Load<Emblem>("Emblems/emblem_" + id);
        e.id = id;
        e.achievementDefinitions = achievements;
        return e;
    }

    static AchievementDefinition Achievement(E_ACH_GOAL goal, E_ACH_SCOPE scope, float amount, params E_ACH_MOD[] modifiers)
    {
        AchievementDefinition a = new AchievementDefinition();
        a.goal = goal;
        a.scope = scope;
        a.amount = amount;
        a.modifiers = modifiers;
        return a;
    }

    static Emblem[] DefaultEmblems()
    {
        // Emblem 0 has no achievement. Emblem 6 needs a round win together with two modifiers;
        // every other emblem has a single goal, scope and amount.
        return new Emblem[] {
            EmblemPrefab(0),
            EmblemPrefab(1, Achievement(E_ACH_GOAL.UNLOCK_CHARACTERS, E_ACH_SCOPE.TOTAL, 1)),
            EmblemPrefab(2, Achievement(E_ACH_GOAL.KILLS, E_ACH_SCOPE.ROUND, 5)),
            EmblemPrefab(3, Achievement(E_ACH_GOAL.KILLS, E_ACH_SCOPE.TOTAL, 100)),
            EmblemPrefab(4, Achievement(E_ACH_GOAL.OFFLINE_MATCHES, E_ACH_SCOPE.TOTAL, 10)),
            EmblemPrefab(5, Achievement(E_ACH_GOAL.OFFLINE_WINS, E_ACH_SCOPE.TOTAL, 1)),
            EmblemPrefab(6, Achievement(E_ACH_GOAL.WIN, E_ACH_SCOPE.ROUND, 1, E_ACH_MOD.CHARACTER_KOMAN, E_ACH_MOD.WEAPON_FLAIL)),
            EmblemPrefab(7, Achievement(E_ACH_GOAL.SPEND_GEMS, E_ACH_SCOPE.TOTAL, 500)),
            EmblemPrefab(8, Achievement(E_ACH_GOAL.UNLOCK_EMOTES, E_ACH_SCOPE.TOTAL, 2)),
            EmblemPrefab(9, Achievement(E_ACH_GOAL.DIAMOND_MEM, E_ACH_SCOPE.TOTAL, 1)),
            EmblemPrefab(10, Achievement(E_ACH_GOAL.RED_ZONE, E_ACH_SCOPE.TOTAL, 300)),
            EmblemPrefab(11, Achievement(E_ACH_GOAL.USE_EMOTE, E_ACH_SCOPE.TOTAL, 10)),
            EmblemPrefab(12, Achievement(E_ACH_GOAL.FULL_GEAR_SCORE, E_ACH_SCOPE.TOTAL, 1)),
            EmblemPrefab(13, Achievement(E_ACH_GOAL.LEAGUE, E_ACH_SCOPE.TOTAL, 1000)),
        };
    }
    #endregion
}

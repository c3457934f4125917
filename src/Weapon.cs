/*
 * Weapon holds a prefab's base stats on a 0–10 scale and turns them into play values. Static
 * helpers pass each stat through a clamped InverseLerp and a per-type Lerp to get period, damage,
 * spread angle, range, and melee reach or breadth. GetDescriptor and DescriptorFromJson pack the
 * raw stats and those derived _actual values into a serializable WeaponDescriptor.
 * CreateFromDescriptor spawns a prefab through PrefabFactory by the descriptor's baseId, and
 * Recycle returns an instance to the object pool. Awake must run before Recycle or
 * IsDefaultAttachment, because it caches the attachments that count as built in.
 */
using UnityEngine;

public partial class Weapon : MonoBehaviour {
    public static Weapon.WeaponDescriptor defaultDescriptor;
    public Weapon.Type type;
    public Weapon.WeaponDescriptor descriptor;
    public UnityEngine.ParticleSystem menuMuzzle;
    public int bursts;
    private ClothingPart[] _clothingParts;
    private UnityEngine.Animator _animator;
    public string id;
    /// <summary>
    /// Attachments present when Awake ran, inactive ones included; Recycle keeps these and sends
    /// every other attachment back to the pool.
    /// </summary>
    private GunAttachment[] defaultAttachments;
    /// <summary>
    /// Set after the first animator lookup, so a weapon with no Animator is searched only once.
    /// </summary>
    private bool gotAnimator;
    public float baseRateOfFireStat;
    public float baseDamageStat;
    /// <summary>
    /// Layer read from the GameObject in Awake and reapplied to the whole hierarchy by
    /// CreateFromDescriptor.
    /// </summary>
    public int defaultLayer;
    /// <summary>
    /// Tuning bounds used by the stat-to-value lerps below; because they are static, changing one
    /// shifts the derived values of every weapon of the types that use it.
    /// </summary>
    public static float maxMeleeCloseBreadth = 1.5f;
    public static float minMediumDamage = 0.05f;
    public static float maxMediumDamage = 0.15f;
    public static float minLightDamage = 0.05f;
    public static float maxMeleeDamage = 0.5f;
    public static float minHeavyPeriod = 0.5f;
    public static float minMediumPeriod = 0.4f;
    public static float minLightPeriod = 0.15f;
    public static float maxMediumAngle = 20f;
    public static float maxLightAngle = 12f;
    public Rarity rarity;
    public float baseAccuracyStat;
    public int baseCapacity;
    public float baseMeleeReachStat;
    public float baseMeleeCloseBreadthStat;
    public float baseMeleeFarBreadthStat;
    public GameSound fireSound;
    public float fireVolume;
    public E_EFFECTTYPE projectileType;
    public float animationDelay;
    public string animationTrigger;
    public int spreadShots;
    public Weapon.Effect effect;
    public E_EFFECTTYPE meleeImpactEffect;
    public string nameStringId;
    public string descriptionStringId;
    public Sprite thumbnailImg;
    public GameObject icon;
    public GameObject consumableObject;
    public WeaponTrail trail;
    public bool needsAnimatorRebind;

    [System.Serializable]
    public partial class WeaponDescriptor {
        public Weapon.Type type;
        /// <summary>
        /// Fields prefixed _actual hold values derived from the stats; GetDescriptor and
        /// DescriptorFromJson recompute them from the stat fields.
        /// </summary>
        public float _actualAngle;
        public int bursts;
        public Rarity rarity;
        public int spreadShots;
        public string baseId;
        public float _actualDamage;
        public E_EFFECTTYPE projectileType;
        public bool silenced;
        public string animationTrigger;
        public float animationDelay;
        public float _actualMeleeReach;
        public float _actualMeleeCloseBreadth;
        public float _actualMeleeFarBreadth;
        /// <summary>
        /// Raw stats on the 0–10 scale the helpers expect; the helpers' InverseLerp clamps values
        /// outside that range.
        /// </summary>
        public float rateOfFireStat;
        public float damageStat;
        public float accuracyStat;
        public float meleeReachStat;
        public float meleeCloseBreadthStat;
        public float meleeFarBreadthStat;
        public bool isReward;
        public int worldCounterpartId;
        public float _actualPeriod;
        public float _actualRange;
        public float shotVolume;
        public int capacity;
        public GameSound shotSound;
        public Weapon.Effect effect;
        public E_EFFECTTYPE meleeImpactEffect;
        public int gunAppearanceIndex;

        /// <summary>
        /// These defaults only hold for descriptors built directly; GetDescriptor overwrites all
        /// three with the prefab's own values.
        /// </summary>
        public WeaponDescriptor() {
            shotVolume = 0.5f;
            animationTrigger = string.Empty;
            spreadShots = 1;
        }

        /// <summary>
        /// A descriptor with no baseId counts as no weapon, the same as null.
        /// </summary>
        public static bool IsNullOrEmpty(WeaponDescriptor desc) {
            return (desc == null || string.IsNullOrEmpty(desc.baseId));
        }

        public bool IsUnarmed() {
            return string.Equals(baseId, "unarmed");
        }

        /// <summary>
        /// Heavy is decided by matching baseId against three fixed ids, not by the type field.
        /// </summary>
        public bool IsHeavy() {
            return (string.Equals(baseId, "rocketLauncher") || (string.Equals(baseId, "grenadeLauncher")) || (string.Equals(baseId, "miniGun")) );
        }
    }

    /// <summary>
    /// Found on first use, inactive parts included, and cached. RigClothing fills the cache through
    /// HideClothingParts before it reparents any part, so parts moved onto a character stay in the
    /// list and Recycle can bring them back.
    /// </summary>
    private ClothingPart[] clothingParts {
        get {
            if ( _clothingParts == null ) {
                _clothingParts = GetComponentsInChildren<ClothingPart>( true );
            }
            return _clothingParts;
        }
    }

    /// <summary>
    /// Once a lookup has found no Animator, this returns null without searching again.
    /// </summary>
    private Animator animator
    {
        get {
            if (_animator == null && !gotAnimator) {
                _animator = GetComponentInChildren<Animator>();
            }
            gotAnimator = true;
            return _animator;
        }
    }

    public void Animate() {
        if (animator != null) {
            animator.SetTrigger( "Fire" );
        }
    }

    public void ShowConsumableObject(bool show) {
        if ( consumableObject != null && consumableObject.activeSelf != show ) {
            consumableObject.SetActive( show );
        }
    }

    /// <summary>
    /// The type check comes first, so every MELEE weapon gets the 85° X tilt even if its id is
    /// listed below; other types are matched by id and otherwise get no rotation.
    /// </summary>
    public Quaternion SlotRotation() {
        switch ( type ) {
            case Type.MELEE: return Quaternion.Euler(85f, 0f, 0f);
        }

        switch( id ) {
            case "boomerang": return Quaternion.Euler(45f, 0f, 0f);
            case "throwingSpear":
            case "throwingKnife": return Quaternion.Euler(265f, 0f, 0f);
            case "crossbow": return Quaternion.Euler(0f, 25f, 0f);
        }
        return Quaternion.identity;
    }

    // menu move muzzle to parent position, return the muzzle
    public ParticleSystem MoveMuzzle( Transform newPosition ) {
        if (newPosition != null && menuMuzzle != null) {
            menuMuzzle.transform.position = newPosition.position;
        }
        return menuMuzzle;
    }

    /// <summary>
    /// Estimates damage per second by stepping through 10 seconds of shots with BurstPeriod and
    /// dividing the summed damage by 10; only here is MEDIUM damage scaled by 5. For MEDIUM with
    /// both stats at 5 and bursts 1, the period is 0.6 and the damage 0.1×5 = 0.5. Shots land at 0,
    /// 0.6 … 9.6, which is 17 shots, giving 8.5/10 = 0.85. bursts must be at least 1, or the modulo
    /// throws.
    /// </summary>
    public float Dps() {
        float practicalPeriod = ActualPeriod(baseRateOfFireStat, type);
        float dmg = ActualDamage(baseDamageStat, type, bursts);
        if (type == Type.MEDIUM) {
            dmg *= 5f;
        }

        int shotIndex = 0;
        float time = 0f, totalDamage = 0f;
        while (time < 10f) {
            totalDamage += dmg;
            float burstPeriod = BurstPeriod(practicalPeriod, type, bursts, shotIndex);
            time += burstPeriod;

            shotIndex++;
            shotIndex %= bursts;
        }
        return totalDamage / 10f;
    }

    /// <summary>
    /// Maps a 0–10 reach stat to 1–2.5 for MELEE only, so stat 4 gives 1.6; other types have no
    /// reach and get 0.
    /// </summary>
    public static float ActualMeleeReach(float meleeReachStat, Type forType) {
        switch (forType) {
            case Type.MELEE: return Mathf.Lerp(1f, 2.5f, Mathf.InverseLerp(0f, 10f, meleeReachStat));
        }
        return 0f;
    }

    /// <summary>
    /// Close breadth runs from 0.5 to maxMeleeCloseBreadth and far breadth below runs from 0.5 to
    /// 2.5, so stat 5 gives 1.0 and 1.5; non-melee types get 0.
    /// </summary>
    public static float ActualMeleeCloseBreadth(float meleeBreadthStat, Type forType) {
        switch (forType) {
            case Type.MELEE: return Mathf.Lerp(0.5f, maxMeleeCloseBreadth, Mathf.InverseLerp(0f, 10f, meleeBreadthStat));
        }
        return 0f;
    }

    public static float ActualMeleeFarBreadth(float meleeBreadthStat, Type forType) {
        switch (forType) {
            case Type.MELEE: return Mathf.Lerp(0.5f, 2.5f, Mathf.InverseLerp(0f, 10f, meleeBreadthStat));
        }
        return 0f;
    }

    /// <summary>
    /// A higher stat means more damage per shot; the default branch covers MELEE and NONE with
    /// 0.1–0.5. A LIGHT stat of 5 gives 0.05 + 0.5×0.25 = 0.175.
    /// </summary>
    public static float ActualDamage(float damageStat, Type forType, int bursts) {
        float practicalDamage = 0f;
        switch (forType) {
            case Type.HEAVY: practicalDamage = Mathf.Lerp(0.1f, 0.5f, Mathf.InverseLerp(0f, 10f, damageStat)); break;
            case Type.MEDIUM: practicalDamage = Mathf.Lerp(minMediumDamage, maxMediumDamage, Mathf.InverseLerp(0f, 10f, damageStat)); break;
            case Type.LIGHT: practicalDamage = Mathf.Lerp(minLightDamage, 0.3f, Mathf.InverseLerp(0f, 10f, damageStat)); break;
            default: practicalDamage = Mathf.Lerp(0.1f, maxMeleeDamage, Mathf.InverseLerp(0f, 10f, damageStat)); break;
        }
        return practicalDamage;
    }

    /// <summary>
    /// Returns the wait before the next shot in a burst cycle; with bursts of 1 the base period is
    /// returned unchanged. MEDIUM and MELEE wait the full period before a cycle's first shot and
    /// fire the rest quickly, so period 0.6 with 3 bursts gives 0.6, 0.1, 0.1. LIGHT and the other
    /// types wait five periods before the first shot, so 0.3 gives 1.5, 0.3, 0.3.
    /// </summary>
    public static float BurstPeriod(float basePeriod, Type forType, int bursts, int shotNum) {
        // Wrapping lets callers pass a running shot count.
        shotNum %= bursts;

        float practicalPeriod = basePeriod;
        if (bursts > 1) {
            switch (forType) {
                case Type.MEDIUM:
                case Type.MELEE:
                    practicalPeriod = shotNum == 0 ? practicalPeriod : 0.5f * practicalPeriod / bursts;
                    break;
                case Type.LIGHT:
                    practicalPeriod = shotNum == 0 ? practicalPeriod * 5f : practicalPeriod;
                    break;
                default:
                    practicalPeriod = shotNum == 0 ? practicalPeriod * 5f : practicalPeriod;
                    break;
            }
        }
        return practicalPeriod;
    }

    /// <summary>
    /// Seconds between shots; each Lerp runs from slow to fast, so a higher stat shortens the
    /// period. HEAVY gives 1 at stat 0 and minHeavyPeriod, 0.5, at stat 10.
    /// </summary>
    public static float ActualPeriod(float rateOfFireStat, Type forType) {
        switch (forType) {
            case Type.HEAVY: return Mathf.Lerp(1f, minHeavyPeriod, Mathf.InverseLerp(0f, 10f, rateOfFireStat));
            case Type.MEDIUM: return Mathf.Lerp(0.8f, minMediumPeriod, Mathf.InverseLerp(0f, 10f, rateOfFireStat));
            case Type.LIGHT: return Mathf.Lerp(0.8f, minLightPeriod, Mathf.InverseLerp(0f, 10f, rateOfFireStat));
            default: return Mathf.Lerp(1f, 0.3f, Mathf.InverseLerp(0f, 10f, rateOfFireStat));
        }
    }

    /// <summary>
    /// Spread angle in degrees, narrowing as accuracy rises; MEDIUM and LIGHT reach 0 at stat 10,
    /// HEAVY stops at 2, and MELEE or NONE always get 0.
    /// </summary>
    public static float ActualAngle(float accuracyStat, Type forType) {
        switch (forType) {
            case Type.HEAVY: return Mathf.Lerp(8f, 2f, Mathf.InverseLerp(0f, 10f, accuracyStat));
            case Type.MEDIUM: return Mathf.Lerp(maxMediumAngle, 0f, Mathf.InverseLerp(0f, 10f, accuracyStat));
            case Type.LIGHT: return Mathf.Lerp(maxLightAngle, 0f, Mathf.InverseLerp(0f, 10f, accuracyStat));
        }
        return 0f;
    }

    /// <summary>
    /// Unlike the other helpers, this one does not clamp the stat, so 10 gives 50, 4 and 25, and 20
    /// gives 100, 8 and 50.
    /// </summary>
    public static void ActualCapacityBonuses(float capacityStat, out int smgBonus, out int shotgunBonus, out int rifleBonus) {
        smgBonus = Mathf.RoundToInt(Mathf.LerpUnclamped(0f, 50f, capacityStat / 10f));
        shotgunBonus = Mathf.RoundToInt(Mathf.LerpUnclamped(0f, 4f, capacityStat / 10f));
        rifleBonus = Mathf.RoundToInt(Mathf.LerpUnclamped(0f, 25f, capacityStat / 10f));

        // A positive stat always grants at least 1 of each bonus, even when rounding gives 0; for
        // example a stat of 0.5 gives 2, 1 and 1 (2.5 rounds to the even 2).
        if (capacityStat > 0f) {
            if (smgBonus == 0) {
                smgBonus = 1;
            }
            if (shotgunBonus == 0) {
                shotgunBonus = 1;
            }
            if (rifleBonus == 0) {
                rifleBonus = 1;
            }
        }
    }

    /// <summary>
    /// Range depends on type alone; NONE falls back to the melee range of 10.
    /// </summary>
    public static float ActualRange(Type gunType) {
        switch (gunType) {
            case Type.MELEE: return 10.0f;
            case Type.MEDIUM: return 11.0f;
            case Type.LIGHT: return 17.0f;
            case Type.HEAVY: return 21.0f;
        }
        return 10.0f;
    }

    /// <summary>
    /// Turns on every attachment of the new instance, inactive ones included, then sets every child
    /// to the layer held in defaultLayer.
    /// </summary>
    public static Weapon CreateFromDescriptor( WeaponDescriptor descriptor ) {
        Weapon weaponPrefab = PrefabFactory.Instance.CreateWeaponPrefab(descriptor.baseId).GetComponent<Weapon>();
        foreach (GunAttachment attachment in weaponPrefab.GetComponentsInChildren<GunAttachment>(true)) {
            attachment.gameObject.SetActive(true);
        }
        weaponPrefab.descriptor = descriptor;
        Util.SetLayerRecursively(weaponPrefab.gameObject, weaponPrefab.defaultLayer);
        return weaponPrefab;
    }

    /// <summary>
    /// Records the starting layer and the built-in attachments before anything is added or
    /// reparented; Recycle and IsDefaultAttachment compare against this list.
    /// </summary>
    void Awake() {
        defaultLayer = gameObject.layer;
        defaultAttachments = GetComponentsInChildren<GunAttachment>(true);
    }

    public void PlayMenuMuzzle() {
        if ( menuMuzzle != null ) {
            menuMuzzle.Play( true );
        }
    }

    public void WeaponTrailOn() {
        if (trail != null) {
            trail.Emit = true;
        }
    }

    public void WeaponTrailOff() {
        if (trail != null) {
            trail.Emit = false;
        }
    }

    public string Id() {
        return id;
    }

    /// <summary>
    /// Builds a short-lived instance of a random bonus gun only to read its stats, then destroys
    /// it; the returned descriptor is a plain object and stays usable.
    /// </summary>
    public static WeaponDescriptor GenerateBonusDescriptor() {
        string id = PrefabFactory.Instance.RandomBonusGunId();
        Weapon weapon = PrefabFactory.Instance.CreateWeaponPrefab(id).GetComponent<Weapon>();
        weapon.Generate();
        WeaponDescriptor descriptor = weapon.descriptor;
        Object.Destroy(weapon.gameObject);
        return descriptor;
    }

    public void Generate() {
        descriptor = GetDescriptor();
    }

    /// <summary>
    /// Returns null for null or empty text. Otherwise the _actual fields are recomputed from the
    /// stats, so any _actual values stored in the JSON are overwritten.
    /// </summary>
    public WeaponDescriptor DescriptorFromJson( string json ) {
        if (string.IsNullOrEmpty( json ))
            return null;

        WeaponDescriptor descriptor = JsonUtility.FromJson<WeaponDescriptor>( json );
        if (descriptor != null) {
            descriptor._actualPeriod = ActualPeriod(descriptor.rateOfFireStat, descriptor.type);
            descriptor._actualDamage = ActualDamage(descriptor.damageStat, descriptor.type, descriptor.bursts);
            descriptor._actualAngle = ActualAngle(descriptor.accuracyStat, descriptor.type);
            descriptor._actualRange = ActualRange(descriptor.type);
            descriptor._actualMeleeReach = ActualMeleeReach(descriptor.meleeReachStat, descriptor.type);
            descriptor._actualMeleeCloseBreadth = ActualMeleeCloseBreadth(descriptor.meleeCloseBreadthStat, descriptor.type);
            descriptor._actualMeleeFarBreadth = ActualMeleeFarBreadth(descriptor.meleeFarBreadthStat, descriptor.type);
        }

        return descriptor;
    }

    /// <summary>
    /// Fields not set here, such as silenced, isReward, worldCounterpartId and gunAppearanceIndex,
    /// keep their default values.
    /// </summary>
    public WeaponDescriptor GetDescriptor() {
        WeaponDescriptor desc = new WeaponDescriptor();
        desc.baseId = id;
        desc.rarity = rarity;
        desc.type = type;
        desc.bursts = bursts;
        desc.damageStat = baseDamageStat;
        desc.rateOfFireStat = baseRateOfFireStat;
        desc.accuracyStat = baseAccuracyStat;
        desc.capacity = baseCapacity;
        desc.meleeReachStat = baseMeleeReachStat;
        desc.meleeCloseBreadthStat = baseMeleeCloseBreadthStat;
        desc.meleeFarBreadthStat = baseMeleeFarBreadthStat;
        desc._actualPeriod = ActualPeriod(desc.rateOfFireStat, desc.type);
        desc._actualDamage = ActualDamage(desc.damageStat, desc.type, desc.bursts);
        desc._actualAngle = ActualAngle(desc.accuracyStat, desc.type);
        desc._actualRange = ActualRange(desc.type);
        desc._actualMeleeReach = ActualMeleeReach(desc.meleeReachStat, desc.type);
        desc._actualMeleeCloseBreadth = ActualMeleeCloseBreadth(desc.meleeCloseBreadthStat, desc.type);
        desc._actualMeleeFarBreadth = ActualMeleeFarBreadth(desc.meleeFarBreadthStat, desc.type);

        desc.shotSound = fireSound;
        desc.shotVolume = fireVolume;
        desc.projectileType = projectileType;
        desc.animationDelay = animationDelay;
        desc.animationTrigger = animationTrigger;
        desc.spreadShots = spreadShots;
        desc.effect = effect;
        desc.meleeImpactEffect = meleeImpactEffect;
        return desc;
    }

    /// <summary>
    /// Hides every clothing part, then moves only backpack parts whose male flag matches onto
    /// parentTransform, resets their local transform and shows them.
    /// </summary>
    public void RigClothing(Transform parentTransform, bool male) {
        HideClothingParts();
        foreach ( var clothingPart in clothingParts ) {
            switch (clothingPart.type) {
                case Clothing.Type.BACKPACK:
                    if (clothingPart.male == male) {
                        clothingPart.transform.SetParent(parentTransform);
                        clothingPart.transform.localScale = Vector3.one;
                        clothingPart.transform.localPosition = Vector3.zero;
                        clothingPart.transform.localRotation = Quaternion.identity;
                        clothingPart.gameObject.SetActive(true);
                    }
                    break;
            }
        }
    }

    /// <summary>
    /// Puts clothing parts back under the weapon, hidden, so they go to the pool with it. Only
    /// active attachments are checked here; those not recorded in Awake are pooled separately
    /// before the weapon itself.
    /// </summary>
    public void Recycle() {
        foreach (var clothingPart in clothingParts ) {
            clothingPart.transform.SetParent( transform );
            clothingPart.gameObject.SetActive( false );
        }

        foreach ( var attachment in GetComponentsInChildren<GunAttachment>() ) {
            bool isDefaultAttachment = false;
            foreach ( var defaultAttachment in defaultAttachments ) {
                if (attachment == defaultAttachment) {
                    isDefaultAttachment = true;
                    break;
                }
            }

            if (!isDefaultAttachment) {
                ObjectPoolManager.DestroyPooled( attachment.gameObject );
            }
        }

        ObjectPoolManager.DestroyPooled( gameObject );
    }

    public bool IsDefaultAttachment(GunAttachment attachment) {
        foreach (GunAttachment defaultAttachment in defaultAttachments) {
            if (attachment == defaultAttachment) {
                return true;
            }
        }
        return false;
    }

    public void HideClothingParts() {
        foreach (var clothing in clothingParts ) {
            clothing.gameObject.SetActive( false );
        }
    }

    public void HideIcon() {
        if (icon != null) {
            icon.SetActive(false);
        }
    }

    public void ShowIcon()
    {
        if (icon != null)
        {
            icon.SetActive(true);
        }
    }

    /// <summary>
    /// Appends a period to the localized description.
    /// </summary>
    public string DescriptionString() {
        return string.Format("{0}.", Localizer.String(descriptionStringId));
    }

    public string NameString() {
        return Localizer.String(nameStringId);
    }

    /// <summary>
    /// The weapon slot; the int is the gun button number (melee 0, light 1, heavy 2, medium 3).
    /// NONE is no weapon.
    /// </summary>
    public enum Type {
        MELEE,
        LIGHT,
        HEAVY,
        MEDIUM,
        NONE
    }

    /// <summary>
    /// What a hit does beyond damage.
    /// </summary>
    public enum Effect {
        NONE,
        STUN,
        DINO
    }
}

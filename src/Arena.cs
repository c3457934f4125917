/*
 * Keeps an arena's coordinate frame, loot spawning and pickup registries in one network-aware
 * component. Positions are converted between world space and a normalized 0..1 square set by the
 * origin, right and forward transforms, then snapped to the nav mesh so that spawned loot lands on
 * walkable ground. Loot kinds and rarities are drawn with weights from ServerSideSettings. Pickups
 * register themselves into per-instance lists and into static collider tables, so a hit collider
 * can be traced back to its pickup. Photon RPCs act only on the master client, re-dropping hidden
 * pickups found by view ID or creating crates, drops and reward guns.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;

public partial class Arena : Photon.PunBehaviour
{
	/// <summary>
	/// Edge length from origin to right, used as the divisor for normalized x; if it is left at
	/// zero it is filled in lazily by WorldPositionToNormalizedPosition.
	/// </summary>
	public float width;
	/// <summary>
	/// Edge length from origin to forward; being private it starts at zero and is always computed
	/// on the first world-to-normalized conversion.
	/// </summary>
	private float depth;
	public LootArea[] lootAreas = new LootArea[0];
	/// <summary>
	/// Set in Awake, so Current() returns whichever Arena awoke last.
	/// </summary>
	private static Arena currentArena;
	public SurfaceType defaultSurface;
	public UnityEngine.Color clearColor;
	public AIWanderLoop aiWanderLoop;
	/// <summary>
	/// Fallback model returned whenever a weapon descriptor or appearance index cannot be resolved
	/// to a real gun object.
	/// </summary>
	public GameObject NullGunPrefab;
	/// <summary>
	/// Normalized (0,0) maps to origin, (1,0) to right and (0,1) to forward; the two edges need not
	/// be equal in length.
	/// </summary>
	public Transform origin;
	public Transform right;
	public Transform forward;
	public GameObject[] clothingObjects;
	/// <summary>
	/// The three gun arrays are indexed by a descriptor's gunAppearanceIndex, one array per weapon
	/// weight class.
	/// </summary>
	public GameObject[] lightGunObjects;
	public GameObject[] mediumGunObjects;
	public GameObject[] heavyGunObjects;

	/// <summary>
	/// The arena is its own catalog of clothing and gun models.
	/// </summary>
	public Arena clothingCatalog {
		get { return this; }
	}

	public IList<GameObject> GetAllClothingObjs()
	{
		return clothingObjects;
	}

	/// <summary>
	/// The gun models are ready once every per-type list is set.
	/// </summary>
	public bool GunsSetUp()
	{
		// Only null is checked, so an empty array still counts as set up; lookups into it then
		// fall back to NullGunPrefab.
		return lightGunObjects != null && mediumGunObjects != null && heavyGunObjects != null;
	}

	public GameObject GetLightGunObject(int appearanceIndex)
	{
		return GunObjectAt(lightGunObjects, appearanceIndex);
	}

	public GameObject GetMediumGunObject(int appearanceIndex)
	{
		return GunObjectAt(mediumGunObjects, appearanceIndex);
	}

	public GameObject GetHeavyGunObject(int appearanceIndex)
	{
		return GunObjectAt(heavyGunObjects, appearanceIndex);
	}

	/// <summary>
	/// The model for a weapon descriptor: its appearance in its type's list; melee and unknown
	/// types get the empty gun.
	/// </summary>
	public GameObject GetCorrectObject(Weapon.WeaponDescriptor descriptor)
	{
		// A null descriptor yields the empty gun instead of throwing, so callers can pass an
		// unarmed slot straight through.
		if (descriptor == null)
		{
			return NullGunPrefab;
		}
		switch (descriptor.type)
		{
			case Weapon.Type.LIGHT: return GetLightGunObject(descriptor.gunAppearanceIndex);
			case Weapon.Type.MEDIUM: return GetMediumGunObject(descriptor.gunAppearanceIndex);
			case Weapon.Type.HEAVY: return GetHeavyGunObject(descriptor.gunAppearanceIndex);
			default: return NullGunPrefab;
		}
	}

	private GameObject GunObjectAt(GameObject[] gunObjects, int index)
	{
		// Every bad lookup collapses to NullGunPrefab; for example, with three light guns an index
		// of 3 or -1, or a null slot in the array, returns the fallback.
		if (gunObjects == null || index < 0 || index >= gunObjects.Length || gunObjects[index] == null)
		{
			return NullGunPrefab;
		}
		return gunObjects[index];
	}

	/// <summary>
	/// The nearest walkable point to a normalized arena position (clamped to the arena), and that
	/// point's own normalized position.
	/// </summary>
	public Vector3 NormalizedPositionToWalkablePosition(Vector2 normalizedPosition, out Vector2 walkableNormalizedPosition, E_NAV_GROUP navGroup = E_NAV_GROUP.SMALL)
	{
		// Clamping first keeps the sample inside the arena; for example, (1.3, -0.2) becomes (1,
		// 0), the right-hand corner.
		normalizedPosition.x = Mathf.Clamp01(normalizedPosition.x);
		normalizedPosition.y = Mathf.Clamp01(normalizedPosition.y);
		Vector3 position = NormalizedPositionToWorldPosition(normalizedPosition);
		UnityEngine.AI.NavMeshHit hit;
		// An infinite search distance takes the nearest nav mesh point wherever it is; if sampling
		// fails, the unsnapped world position is kept and returned.
		if (NavMeshHandler.SamplePosition(position, out hit, float.PositiveInfinity, navGroup))
		{
			position = hit.position;
		}
		// Re-normalized because snapping can move the point; callers get the normalized
		// coordinates of where the point actually landed.
		walkableNormalizedPosition = WorldPositionToNormalizedPosition(position);
		return position;
	}

	/// <summary>
	/// A used pickup is replaced: the master client drops one new piece of loot somewhere in the
	/// arena.
	/// </summary>
	[PunRPC]
	protected void SpawnNewPickup()
	{
		// Only the master client acts, so a call that reaches every client spawns a single piece
		// of loot.
		if (!PhotonNetwork.isMasterClient)
		{
			return;
		}
		SpawnExtraLoot();
	}

	/// <summary>
	/// Generic collider-to-pickup table split into up to 20 buckets keyed by GetSegmentKey; it
	/// holds every registered pickup kind, dinosaurs included. Being static, it outlives any single
	/// arena.
	/// </summary>
	private static Dictionary<int, Dictionary<Collider, IWorldPickup>> worldPickupColliderDictionary = new Dictionary<int, Dictionary<Collider, IWorldPickup>>();
	/// <summary>
	/// Per-kind collider tables, also static; of these, only the ammo table has a lookup method
	/// here.
	/// </summary>
	private static Dictionary<Collider, WeaponPickup> gunPickupColliderDictionary = new Dictionary<Collider, WeaponPickup>();
	private static Dictionary<Collider, ClothingPickup> clothingPickupColliderDictionary = new Dictionary<Collider, ClothingPickup>();
	private static Dictionary<Collider, AmmoPickup> ammoPickupColliderDictionary = new Dictionary<Collider, AmmoPickup>();
	private static Dictionary<Collider, HealthPickup> healthPickupColliderDictionary = new Dictionary<Collider, HealthPickup>();
	private static Dictionary<Collider, GrenadePickup> grenadePickupColliderDictionary = new Dictionary<Collider, GrenadePickup>();
	private static Dictionary<Collider, CratePickup> cratePickupColliderDictionary = new Dictionary<Collider, CratePickup>();

	/// <summary>
	/// Default guns are tracked apart from other guns, but DropGunPickup searches both lists.
	/// </summary>
	private List<WeaponPickup> defaultGunPickups = new List<WeaponPickup>();
	private List<WeaponPickup> gunPickups = new List<WeaponPickup>();
	private List<ClothingPickup> clothingPickups = new List<ClothingPickup>();
	private List<AmmoPickup> ammoPickups = new List<AmmoPickup>();
	private List<HealthPickup> healthPickups = new List<HealthPickup>();
	private List<GrenadePickup> grenadePickups = new List<GrenadePickup>();
	private List<CratePickup> cratePickups = new List<CratePickup>();

	/// <summary>
	/// Cached edge vectors; Vector3.zero marks "not yet computed", so they are filled on the first
	/// conversion call.
	/// </summary>
	private Vector3 originToRight = Vector3.zero;
	private Vector3 originToForward = Vector3.zero;

	/// <summary>
	/// The static tables are not tied to an arena's lifetime, so entries stay until this is called.
	/// </summary>
	public static void PurgeColliderDictionaries()
	{
		worldPickupColliderDictionary.Clear();
		gunPickupColliderDictionary.Clear();
		clothingPickupColliderDictionary.Clear();
		ammoPickupColliderDictionary.Clear();
		grenadePickupColliderDictionary.Clear();
		cratePickupColliderDictionary.Clear();
	}

    private static int GetSegmentKey(UnityEngine.Object o)
    {
        // Instance IDs may be negative, so the absolute value is taken before the modulo; for
        // example, ID -12345 gives 12345 % 20 = 5, and every key falls in 0..19.
        return Mathf.Abs(o.GetInstanceID()) % 20;
    }

    private void RegisterIWorldPickupCollider(Collider c, IWorldPickup p)
    {
        int key = GetSegmentKey(c);

        // A bucket is created the first time a collider hashes to its key.
        if (!worldPickupColliderDictionary.ContainsKey(key))
        {
            worldPickupColliderDictionary.Add(key, new Dictionary<Collider, IWorldPickup>());
        }
        // The first pickup registered for a collider wins; later registrations of the same
        // collider are ignored rather than throwing on a duplicate key.
        if (!worldPickupColliderDictionary[key].ContainsKey(c))
        {
            worldPickupColliderDictionary[key].Add(c, p);
        }
    }

    /// <summary>
    /// Returns false with p set to null when the collider's bucket does not exist or the collider
    /// is not in it.
    /// </summary>
    public static bool TryGetIWorldPickupFromCollider(Collider c, out IWorldPickup p)
    {
        int key = GetSegmentKey(c);
        p = null;
        if (!worldPickupColliderDictionary.ContainsKey(key))
        {
            return false;
        }
        return worldPickupColliderDictionary[key].TryGetValue(c, out p);
    }

    public static bool TryGetAmmoPickupFromCollider(Collider c, out AmmoPickup p)
    {
        return ammoPickupColliderDictionary.TryGetValue(c, out p);
    }

    private void Awake()
    {
	    currentArena = this;

	    // Sets the footstep fallback surface statically, so it applies to every FootstepZone user
	    // while this arena is current.
	    FootstepZone.defaultSurface = defaultSurface;

        // Camera.main is null when no camera carries the MainCamera tag, so the clear colour is
        // applied only when one exists.
        if(Camera.main != null)
        {
            Camera.main.backgroundColor = clearColor;
        }
	}

	public void Initialize()
	{
		NetworkedPlayer.Create();
	}

	public static Arena Current()
	{
		return currentArena;
	}


    public AIWanderLoop AiWanderLoop()
    {
        return aiWanderLoop;
    }

	public Vector3 NormalizedPositionToWorldPosition(Vector2 normalizedPosition)
	{
		// Computes origin + x·(right − origin) + y·(forward − origin); for example, with origin
		// (0,0,0), right (40,0,0), forward (0,0,30) and input (0.5, 0.25), the result is (20, 0,
		// 7.5). Vector3.Lerp clamps t to 0..1, so inputs outside that range are held to the
		// arena's edges.
		return origin.position + Vector3.Lerp(Vector3.zero, right.position - origin.position, normalizedPosition.x) + Vector3.Lerp(Vector3.zero, forward.position - origin.position, normalizedPosition.y);
	}

    public Vector2 WorldPositionToNormalizedPosition(Vector3 worldPosition)
    {
        Vector3 localWorldPosition = worldPosition - origin.position;
        // Height is dropped so that only the horizontal offset from origin is measured.
        localWorldPosition.y = 0.0f; //move to plane

        if(originToRight == Vector3.zero)
        {
            originToRight = right.transform.position - origin.transform.position;
        }

        if(originToForward == Vector3.zero)
        {
            originToForward = forward.transform.position - origin.transform.position;
        }

        if(width == 0)
        {
            width = originToRight.magnitude;
        }

        if(depth == 0)
        {
            depth = originToForward.magnitude;
        }

        // Each axis is the length of the offset's projection onto an edge divided by that edge's
        // length; for the arena above, world (20, 5, 7.5) becomes local (20, 0, 7.5), giving x =
        // 20/40 = 0.5 and y = 7.5/30 = 0.25.
        var originToRightProjection = Vector3.Project(localWorldPosition, originToRight);

        var xProj = (originToRightProjection.magnitude) / width;
        // Magnitude carries no sign, so a point 10 units before origin along forward yields the
        // same 10/30 as one 10 units past it.
        var zProj = (Vector3.Project(localWorldPosition, originToForward)).magnitude / depth;
        return new Vector3(xProj, zProj); 
    }

	public bool SpawnAreaLoot(int index)
	{
		// An out-of-range index spawns nothing and returns false.
		if(index < 0 || index >= lootAreas.Length)
		{
			return false;
		}

		// Each drop rate is paired with the loot type at the same position in the second array:
		// weapons, clothing, then consumables.
		lootAreas[index].SpawnLoot(Util.WeightedChoice(new float[]{ServerSideSettings.CurrentSettings().weaponDropRate, ServerSideSettings.CurrentSettings().clothingDropRate, ServerSideSettings.CurrentSettings().consumableDropRate}, new LootArea.LootType[]{LootArea.LootType.WEAPONS, LootArea.LootType.CLOTHING, LootArea.LootType.CONSUMABLES}));

		return true;
	}

	public void SpawnExtraLoot()
	{
		Vector2 normalizedPosition;
		// Rarity and loot type are drawn independently from the extra_ rates, so any type can come
		// with any rarity.
		Rarity rarity = Util.WeightedChoice(new float[]{ServerSideSettings.CurrentSettings().extra_commonDropRate, ServerSideSettings.CurrentSettings().extra_uncommonDropRate, ServerSideSettings.CurrentSettings().extra_rareDropRate}, new Rarity[]{Rarity.COMMON, Rarity.UNCOMMON, Rarity.RARE});
		LootArea.LootType type = Util.WeightedChoice(new float[]{ServerSideSettings.CurrentSettings().extra_weaponDropRate, ServerSideSettings.CurrentSettings().extra_clothingDropRate, ServerSideSettings.CurrentSettings().extra_consumableDropRate}, new LootArea.LootType[]{LootArea.LootType.WEAPONS, LootArea.LootType.CLOTHING, LootArea.LootType.CONSUMABLES});

		switch(type)
		{
			case LootArea.LootType.WEAPONS:
			WeaponPickup weaponPickup = WeaponPickup.CreateRandom(rarity);
			if(weaponPickup != null)
			{
                // Range(0, 2) on ints yields 0 or 1, so half of the weapons are rolled 180° about
                // forward; all of them get a random yaw and sit 0.5 above a random walkable point.
                weaponPickup.Drop(NormalizedPositionToWalkablePosition(new Vector2(UnityEngine.Random.Range(0.0f, 1.0f), UnityEngine.Random.Range(0.0f, 1.0f)), out normalizedPosition, E_NAV_GROUP.SMALL) + Vector3.up * 0.5f, (UnityEngine.Random.Range(0, 2) != 0 ? Quaternion.identity : Quaternion.Euler(Vector3.forward * 180.0f)) * Quaternion.Euler(Vector3.up * UnityEngine.Random.Range(0.0f, 360.0f)), false);
			}
			break;

			case LootArea.LootType.CLOTHING:
			ClothingPickup clothingPickup = ClothingPickup.CreateRandom(rarity, Clothing.Type.COUNT);
			if(clothingPickup != null)
			{
                    clothingPickup.Drop(NormalizedPositionToWalkablePosition(new Vector2(UnityEngine.Random.Range(0.0f, 1.0f), UnityEngine.Random.Range(0.0f, 1.0f)), out normalizedPosition, E_NAV_GROUP.SMALL) + Vector3.up * 0.5f, Quaternion.Euler(Vector3.up * UnityEngine.Random.Range(0.0f, 360.0f)), false);
			}
			break;

			case LootArea.LootType.CONSUMABLES:
			// A consumable here is either ammo (0) or health (1), weighted by ammoDropRate and
			// healthDropRate; this method never spawns grenades or crates.
			int consumableType = Util.WeightedChoice(new float[]{ServerSideSettings.CurrentSettings().ammoDropRate, ServerSideSettings.CurrentSettings().healthDropRate}, new int[]{0, 1});
			switch (consumableType)
			{
				case 0:
				// The smg, shotgun and rifle rates choose the ammo's weapon class as LIGHT, MEDIUM
				// or HEAVY respectively.
				Weapon.Type weaponType = Util.WeightedChoice(new float[]{ServerSideSettings.CurrentSettings().smgDropRate, ServerSideSettings.CurrentSettings().shotgunDropRate, ServerSideSettings.CurrentSettings().rifleDropRate}, new Weapon.Type[]{Weapon.Type.LIGHT, Weapon.Type.MEDIUM, Weapon.Type.HEAVY});
				AmmoPickup ammoPickup = AmmoPickup.Create(weaponType, false);
				if (ammoPickup != null)
				{
                        ammoPickup.Drop(NormalizedPositionToWalkablePosition(new Vector2(UnityEngine.Random.Range(0.0f, 1.0f), UnityEngine.Random.Range(0.0f, 1.0f)), out normalizedPosition, E_NAV_GROUP.SMALL) + Vector3.up * 0.5f, Quaternion.Euler(Vector3.up * UnityEngine.Random.Range(0.0f, 360.0f)), false);
				}
				break;

				case 1:
				HealthPickup healthPickup = HealthPickup.Create();
				if(healthPickup != null)
				{
                        healthPickup.Drop(NormalizedPositionToWalkablePosition(new Vector2(UnityEngine.Random.Range(0.0f, 1.0f), UnityEngine.Random.Range(0.0f, 1.0f)), out normalizedPosition, E_NAV_GROUP.SMALL) + Vector3.up * 0.5f, Quaternion.Euler(Vector3.up * UnityEngine.Random.Range(0.0f, 360.0f)), false);
				}
					break;
				}
			break;
		}
	}

    public void SpawnOneDino(E_DINO_TYPE dinoType, Vector3 pos)
    {
        WorldDinosaur worldDinosaur = WorldDinosaur.Create(dinoType);

        if (worldDinosaur != null)
        {
            // Dropped with its prefab's full startingHealth and a random yaw at exactly the given
            // position.
            worldDinosaur.Drop(pos, Quaternion.Euler(Vector3.up * UnityEngine.Random.Range(0.0f, 360.0f)), worldDinosaur.basePrefab.startingHealth, false);
        }
    }

	/// <summary>
	/// Matches SpawnExtraLoot except that the caller chooses the type and position; pos is used as
	/// given, not snapped to the nav mesh, and in AR mode weapons come from the AR-specific
	/// generator.
	/// </summary>
	public void SpawnOneLoot(LootArea.LootType type, Vector3 pos)
	{
		Rarity rarity = Util.WeightedChoice(new float[]{ServerSideSettings.CurrentSettings().extra_commonDropRate, ServerSideSettings.CurrentSettings().extra_uncommonDropRate, ServerSideSettings.CurrentSettings().extra_rareDropRate}, new Rarity[]{Rarity.COMMON, Rarity.UNCOMMON, Rarity.RARE});

		switch(type)
		{
			case LootArea.LootType.WEAPONS:
			WeaponPickup weaponPickup;
			if(ArMatchManager.inArMode)
			{
				weaponPickup = WeaponPickup.CreateRandomForArMode(rarity);
			} else
			{
				weaponPickup = WeaponPickup.CreateRandom(rarity);
			}

			if(weaponPickup != null)
			{
                weaponPickup.Drop(pos + Vector3.up * 0.5f, (UnityEngine.Random.Range(0, 2) != 0 ? Quaternion.identity : Quaternion.Euler(Vector3.forward * 180.0f)) * Quaternion.Euler(Vector3.up * UnityEngine.Random.Range(0.0f, 360.0f)), false);
			}
			break;

			case LootArea.LootType.CLOTHING:
			ClothingPickup clothingPickup = ClothingPickup.CreateRandom(rarity, Clothing.Type.COUNT);
			if(clothingPickup != null)
			{
                    clothingPickup.Drop(pos + Vector3.up * 0.5f, Quaternion.Euler(Vector3.up * UnityEngine.Random.Range(0.0f, 360.0f)), false);
			}
			break;

			case LootArea.LootType.CONSUMABLES:
			int consumableType = Util.WeightedChoice(new float[]{ServerSideSettings.CurrentSettings().ammoDropRate, ServerSideSettings.CurrentSettings().healthDropRate}, new int[]{0, 1});
			switch (consumableType)
			{
				case 0:
				Weapon.Type weaponType = Util.WeightedChoice(new float[] { ServerSideSettings.CurrentSettings().smgDropRate, ServerSideSettings.CurrentSettings().shotgunDropRate, ServerSideSettings.CurrentSettings().rifleDropRate }, new Weapon.Type[] { Weapon.Type.LIGHT, Weapon.Type.MEDIUM, Weapon.Type.HEAVY });
				AmmoPickup ammoPickup = AmmoPickup.Create(weaponType, false);
				if (ammoPickup != null)
				{
					ammoPickup.Drop(pos + Vector3.up * 0.5f, Quaternion.Euler(Vector3.up * UnityEngine.Random.Range(0.0f, 360.0f)), false);
				}
				break;

				case 1:
				HealthPickup healthPickup = HealthPickup.Create();
				if(healthPickup != null)
				{
                        healthPickup.Drop(pos + Vector3.up * 0.5f, Quaternion.Euler(Vector3.up * UnityEngine.Random.Range(0.0f, 360.0f)), false);
				}
				break;
				}
			break;
		}
	}

	public void MakeDefaultGunPickups(int numGuns)
	{
		for(int i = 0; i < numGuns; i++)
		{
            // The created pickup is not stored here; it goes into defaultGunPickups only if
            // RegisterDefaultGunPickup is called for it.
            WeaponPickup.CreateDefault();     
		}
	}

	public void RegisterDefaultGunPickup(WeaponPickup gunPickup)
	{
		// The Contains check makes repeat registration harmless for the list, and the collider
		// tables also skip known colliders.
		if(!defaultGunPickups.Contains(gunPickup))
		{
			defaultGunPickups.Add(gunPickup);
		}

		// Every collider in the pickup's hierarchy is mapped, so a hit on any child part resolves
		// to the pickup.
		var collidersInChildren = gunPickup.GetComponentsInChildren<Collider>();
		
		foreach(Collider c in collidersInChildren)
		{
			RegisterIWorldPickupCollider(c, gunPickup);

			if(!gunPickupColliderDictionary.ContainsKey(c))
			{
				gunPickupColliderDictionary.Add(c, gunPickup);
			}
		}
	}

	public void RegisterGunPickup(WeaponPickup gunPickup)
	{
		if(!gunPickups.Contains(gunPickup))
		{
			gunPickups.Add(gunPickup);
		}

		var collidersInChildren = gunPickup.GetComponentsInChildren<Collider>();
		
		foreach(Collider c in collidersInChildren)
		{
			RegisterIWorldPickupCollider(c, gunPickup);

			if(!gunPickupColliderDictionary.ContainsKey(c))
			{
				gunPickupColliderDictionary.Add(c, gunPickup);
			}
		}
	}

    public void RegisterWorldDinosaur(WorldDinosaur worldDinosaur)
    {
		// Dinosaurs enter only the generic table and no list; DismountDino finds them through
		// PhotonView.Find instead.
		var collidersInChildren = worldDinosaur.GetComponentsInChildren<Collider>();
		
		foreach(Collider c in collidersInChildren)
		{
			RegisterIWorldPickupCollider(c, worldDinosaur);
		}
    }

	/// <summary>
	/// The clothing, ammo, health, grenade and crate registrations all follow the gun pattern: list
	/// once, then each child collider into the generic and per-kind tables.
	/// </summary>
	public void RegisterClothingPickup(ClothingPickup clothingPickup)
	{
		if(!clothingPickups.Contains(clothingPickup))
		{
			clothingPickups.Add(clothingPickup);
		}

		var collidersInChildren = clothingPickup.GetComponentsInChildren<Collider>();
		
		foreach(Collider c in collidersInChildren)
		{
            RegisterIWorldPickupCollider(c, clothingPickup);

			if(!clothingPickupColliderDictionary.ContainsKey(c))
			{
				clothingPickupColliderDictionary.Add(c, clothingPickup);
			}
		}
	}

	public void RegisterAmmoPickup(AmmoPickup ammoPickup)
	{
		if(!ammoPickups.Contains(ammoPickup))
		{
			ammoPickups.Add(ammoPickup);
		}

		var collidersInChildren = ammoPickup.GetComponentsInChildren<Collider>();
		
		foreach(Collider c in collidersInChildren)
		{
            RegisterIWorldPickupCollider(c, ammoPickup);

			if(!ammoPickupColliderDictionary.ContainsKey(c))
			{
				ammoPickupColliderDictionary.Add(c, ammoPickup);
			}
		}
	}

	public void RegisterHealthPickup(HealthPickup healthPickup)
	{
		if(!healthPickups.Contains(healthPickup))
		{
			healthPickups.Add(healthPickup);
		}

		var collidersInChildren = healthPickup.GetComponentsInChildren<Collider>();

		foreach(Collider c in collidersInChildren)
		{
            RegisterIWorldPickupCollider(c, healthPickup);

			if(!healthPickupColliderDictionary.ContainsKey(c))
			{
				healthPickupColliderDictionary.Add(c, healthPickup);
			}
		}
	}

	public void RegisterGrenadePickup(GrenadePickup grenadePickup)
	{
		if(!grenadePickups.Contains(grenadePickup))
		{
			grenadePickups.Add(grenadePickup);
		}

		var collidersInChildren = grenadePickup.GetComponentsInChildren<Collider>();

		foreach(Collider c in collidersInChildren)
		{
            RegisterIWorldPickupCollider(c, grenadePickup);

			if(!grenadePickupColliderDictionary.ContainsKey(c))
			{
				grenadePickupColliderDictionary.Add(c, grenadePickup);
			}
		}
	}

	public void RegisterCratePickup(CratePickup cratePickup)
	{
		if(!cratePickups.Contains(cratePickup))
		{
			cratePickups.Add(cratePickup);
		}

		var collidersInChildren = cratePickup.GetComponentsInChildren<Collider>();

		foreach(Collider c in collidersInChildren)
		{
            RegisterIWorldPickupCollider(c, cratePickup);

			if(!cratePickupColliderDictionary.ContainsKey(c))
			{
				cratePickupColliderDictionary.Add(c, cratePickup);
			}
		}
	}

    [PunRPC]
    protected void DropGunPickup(Vector3 position, Quaternion orientation, int pickupId)
    {
        if(!PhotonNetwork.isMasterClient)
        {
            return;
        }

        // A negative ID is rejected here; the other drop RPCs have no such check and simply find
        // no match.
        if(pickupId < 0)
        {
            return;
        }

        // Only a hidden pickup with a matching view ID is dropped, so a pickup already in the
        // world is left alone; regular guns are searched before defaults, and the search stops at
        // the first match.
        foreach(WeaponPickup wp in gunPickups)
        {
            if(wp.IsHidden() && wp.photonView.viewID == pickupId)
            {
                wp.Drop(position, orientation, false);
                return;
            }
        }

        foreach(WeaponPickup wp in defaultGunPickups)
        {
            if (wp.IsHidden() && wp.photonView.viewID == pickupId)
            {
                wp.Drop(position, orientation, false);
                return;
            }
        }
    }

    [PunRPC]
    protected void DropClothingPickup(Vector3 position, Quaternion orientation, int pickupId)
    {
        if(!PhotonNetwork.isMasterClient)
        {
            return;
        }

        // Same lookup as for guns: the first hidden clothing pickup with this view ID is
        // re-dropped at the given pose.
        foreach(ClothingPickup cp in clothingPickups)
        {
            if(cp.IsHidden() && cp.photonView.viewID == pickupId)
            {
                cp.Drop(position, orientation, false);
                return;
            }
        }
    }

    [PunRPC]
    protected void DropAmmoPickup(Vector3 position, Quaternion orientation, int pickupId)
    {
        if (!PhotonNetwork.isMasterClient)
        {
            return;
        }

        // Same hidden-and-matching lookup over the registered ammo pickups.
        foreach (AmmoPickup ap in ammoPickups)
        {
            if (ap.IsHidden() && ap.photonView.viewID == pickupId)
            {
                ap.Drop(position, orientation, false);
                return;
            }
        }
    }

    [PunRPC]
    protected void DismountDino(Vector3 position, Quaternion orientation, int dinoId, float health)
    {
        if (!PhotonNetwork.isMasterClient)
        {
            return;
        }

        // The dinosaur is found by view ID rather than from a list, and it is dropped with the
        // health supplied by the caller.
        PhotonView dinoPhotonView = PhotonView.Find(dinoId);

        if(dinoPhotonView != null)
        {
            WorldDinosaur wd = dinoPhotonView.GetComponent<WorldDinosaur>();
            if (wd != null)
            {
                wd.Drop(position, orientation, health, false);
                return;
            }
        }
    }

    [PunRPC]
    protected void CrateAmmoPickup(int pickupId, int crateId, Vector3 position)
    {
        if (!PhotonNetwork.isMasterClient)
        {
            return;
        }

        // Hands the matching hidden ammo pickup to Crate with the crate ID and position instead of
        // dropping it loose.
        foreach (AmmoPickup ap in ammoPickups)
        {
            if (ap.IsHidden() && ap.photonView.viewID == pickupId)
            {
                ap.Crate(crateId, position);
                return;
            }
        }
    }

    [PunRPC]
    protected void DropHealthPickup(Vector3 position, Quaternion orientation, int pickupId)
    {
        if(!PhotonNetwork.isMasterClient)
        {
            return;
        }

        // Same hidden-and-matching lookup over the registered health pickups.
        foreach(HealthPickup hp in healthPickups)
        {
            if(hp.IsHidden() && hp.photonView.viewID == pickupId)
            {
                hp.Drop(position, orientation, false);
                return;
            }
        }
    }

    [PunRPC]
    protected void DropGrenadePickup(Vector3 position, Quaternion orientation, int pickupId)
    {
        if(!PhotonNetwork.isMasterClient)
        {
            return;
        }

        // Same lookup over the grenade pickups; grenades are created elsewhere, since the spawners
        // here never produce them.
        foreach(GrenadePickup gp in grenadePickups)
        {
            if(gp.IsHidden() && gp.photonView.viewID == pickupId)
            {
                gp.Drop(position, orientation, false);
                return;
            }
        }
    }

    [PunRPC]
    protected void DropCratePickup(Vector3 position, Quaternion orientation, int pickupId)
    {
        if(!PhotonNetwork.isMasterClient)
        {
            return;
        }

        // Same lookup over the crate pickups; a crate becomes eligible once MakeCrate has hidden
        // it.
        foreach(CratePickup cp in cratePickups)
        {
            if(cp.IsHidden() && cp.photonView.viewID == pickupId)
            {
                cp.Drop(position, orientation, false);
                return;
            }
        }
    }

	[PunRPC]
    protected void DoGrenadeEffect(Vector3 position)
    {
    }

	[PunRPC]
	protected void DoGrenadeSplash(Vector3 position)
	{
	}

	/// <summary>
	/// Coroutine that waits, then returns the object to the pool instead of destroying it outright.
	/// </summary>
	IEnumerator WaitThenDestroyPooled(GameObject pooledObject, float waitTime)
	{
		yield return Util.WaitForSeconds(waitTime, 0.1f);
		ObjectPoolManager.DestroyPooled(pooledObject);
	}

    [PunRPC]
    protected void GiveBonusGun(string descriptorJson, int recipientId)
    {
        if(!PhotonNetwork.isMasterClient)
        {
            return;
        }

        // If parsing yields null, nothing is spawned.
        Weapon.WeaponDescriptor descriptor = JsonUtility.FromJson<Weapon.WeaponDescriptor>(descriptorJson);

        if (descriptor != null)
        {
            // Marked as a reward before the pickup is built, so the pickup is created from the
            // flagged descriptor.
            descriptor.isReward = true;
            Vector2 normalizedPosition;
            WeaponPickup weaponPickup = WeaponPickup.CreateFromDescriptor(descriptor);
            // The gun is first dropped at a random walkable point, then immediately given to the
            // recipient by view ID.
            weaponPickup.Drop(NormalizedPositionToWalkablePosition(new Vector2(UnityEngine.Random.Range(0.0f, 1.0f), UnityEngine.Random.Range(0.0f, 1.0f)), out normalizedPosition, E_NAV_GROUP.SMALL) + Vector3.up * 0.5f, (UnityEngine.Random.Range(0, 2) != 0 ? Quaternion.identity : Quaternion.Euler(Vector3.forward * 180.0f)) * Quaternion.Euler(Vector3.up * UnityEngine.Random.Range(0.0f, 360.0f)), false);
            weaponPickup.DoPickup(recipientId);
        }
    }

    public void OutfitPlayerForArMode(NetworkedPlayer player)
    {
        // The player gets one uncommon body armour, leg armour and shoes, an uncommon melee weapon
        // and a health pickup; any item whose creation returns null is skipped.
        Clothing.Type[] armorTypesToOutfit = new Clothing.Type[] { Clothing.Type.BODY_ARMOR, Clothing.Type.LEG_ARMOR, Clothing.Type.SHOES };

        foreach(Clothing.Type t in armorTypesToOutfit)
        {
            ClothingPickup c;
            c = ClothingPickup.CreateRandom(Rarity.UNCOMMON, t);
            if (c != null)
            {
                Util.LogFormat("Outfitting {0} in AR with {1}", player.name, JsonUtility.ToJson(c.descriptor));
                // Each item is dropped at world (0, 0.5, 0) and picked up at once by the player's
                // view ID.
                c.Drop(Vector3.up * 0.5f, Quaternion.Euler(Vector3.up * UnityEngine.Random.Range(0.0f, 360.0f)), false);
                c.DoPickup(player.photonView.viewID);
            }
        }

        //Gun
        {
            WeaponPickup w;
            w = WeaponPickup.CreateRandom(Rarity.UNCOMMON, Weapon.Type.MELEE);
            if (w != null)
            {
                Util.LogFormat("Outfitting {0} in AR with {1}", player.name, JsonUtility.ToJson(w.gunDescriptor));
                w.Drop(Vector3.up * 0.5f, Quaternion.Euler(Vector3.up * UnityEngine.Random.Range(0.0f, 360.0f)), false);
                w.DoPickup(player.photonView.viewID);
            }

            //Health
            {
                HealthPickup h = HealthPickup.Create();
                if(h != null)
                {
                    Util.LogFormat("Outfitting {0} in AR with health", player.name);
                    h.Drop(Vector3.up * 0.5f, Quaternion.Euler(Vector3.up * UnityEngine.Random.Range(0.0f, 360.0f)), false);
                    h.DoPickup(player.photonView.viewID);
                }
            }
        }
    }

    [PunRPC]
    protected void MakeCrate(int recipientId)
    {
        if(!PhotonNetwork.isMasterClient)
        {
            return;
        }

        // Nothing is created if the recipient's view cannot be found.
        PhotonView recipientPhotonView = PhotonView.Find(recipientId);

        if(recipientPhotonView == null)
        {
            return;
        }

        Vector2 normalizedPosition;
        CratePickup cratePickup = CratePickup.Create();
        // This drop passes true as the last argument, unlike the ordinary spawns, and the crate is
        // hidden straight away so it waits for DropCratePickup.
        cratePickup.Drop(NormalizedPositionToWalkablePosition(new Vector2(UnityEngine.Random.Range(0.0f, 1.0f), UnityEngine.Random.Range(0.0f, 1.0f)), out normalizedPosition, E_NAV_GROUP.SMALL) + Vector3.up * 0.5f, Quaternion.Euler(Vector3.up * UnityEngine.Random.Range(0.0f, 360.0f)), true);
        cratePickup.Hide();
        // The recipient's object on every client is told the crate's view ID through its
        // RegisterCrate RPC.
        recipientPhotonView.RPC("RegisterCrate", PhotonTargets.All, cratePickup.photonView.viewID);
    }

    [PunRPC]
    protected void MakeDrops(int recipientId)
    {
        if(!PhotonNetwork.isMasterClient)
        {
            return;
        }

        PhotonView recipientPhotonView = PhotonView.Find(recipientId);

        if(recipientPhotonView == null)
        {
            return;
        }

        Vector2 normalizedPosition;
        HealthPickup healthPickup = HealthPickup.Create();
        // The health pickup is placed with no rotation at a random walkable point and hidden, the
        // same pattern as MakeCrate.
        healthPickup.Drop(NormalizedPositionToWalkablePosition(new Vector2(UnityEngine.Random.value, UnityEngine.Random.value), out normalizedPosition, E_NAV_GROUP.SMALL) + Vector3.up * 0.5f, Quaternion.identity, true);
        healthPickup.Hide();

        // Only the health ID is real; the other three RegisterDrops arguments are sent as -1.
        recipientPhotonView.RPC("RegisterDrops", PhotonTargets.All, healthPickup.photonView.viewID, -1, -1, -1);
    }

    /// <summary>
    /// Debug aid that walks a 151×151 grid of normalized points (steps of 1/150 from 0 to 1), snaps
    /// each to the nav mesh and asks for a path to the arena's centre, 22,801 queries in all.
    /// </summary>
    public void TestReachability()
    {
        Vector3 worldPos = NormalizedPositionToWorldPosition(new Vector2(0.5F, 0.5F));

        Vector3 queryTarget;
        UnityEngine.AI.NavMeshPath path = new UnityEngine.AI.NavMeshPath();
        Vector2 normalizedPos;
        float debugSize = 0.5f;
        for (int i = 0; i <= 150; ++i)
        {
            for (int j = 0; j <= 150; ++j)
            {
                queryTarget = NormalizedPositionToWalkablePosition(new Vector2(i/150f, j/150f), out normalizedPos, E_NAV_GROUP.SMALL);

                // A point is drawn as an X that stays for 500 seconds: red when no path is found
                // or the path is partial or invalid, green when it is complete.
                if(!NavMeshHandler.CalculatePath(queryTarget, worldPos, E_NAV_GROUP.SMALL, path))
                {
                    Debug.DrawLine(queryTarget + (Vector3.left + Vector3.back) * debugSize, queryTarget + (Vector3.right + Vector3.forward) * debugSize, Color.red, 500.0f);
                    Debug.DrawLine(queryTarget + (Vector3.left + Vector3.forward) * debugSize, queryTarget + (Vector3.right + Vector3.back) * debugSize, Color.red, 500.0f);
                } else
                {
                    Debug.DrawLine(queryTarget + (Vector3.left + Vector3.back) * debugSize, queryTarget + (Vector3.right + Vector3.forward) * debugSize, path.status == UnityEngine.AI.NavMeshPathStatus.PathPartial || path.status == UnityEngine.AI.NavMeshPathStatus.PathInvalid ? Color.red : Color.green, 500.0f);
                    Debug.DrawLine(queryTarget + (Vector3.left + Vector3.forward) * debugSize, queryTarget + (Vector3.right + Vector3.back) * debugSize, path.status == UnityEngine.AI.NavMeshPathStatus.PathPartial || path.status == UnityEngine.AI.NavMeshPathStatus.PathInvalid ? Color.red : Color.green, 500.0f);
                }
            }
        }
    }
}

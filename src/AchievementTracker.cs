/*
 * Keeps running per-goal statistics for achievements, stores them as JSON in PlayerPrefs, and
 * turns gameplay events into achievement reports that can unlock emblems. Static entry points such
 * as UpdateKills or WonMatch work through one scene instance set in Awake, and they return early
 * when no instance exists. Events update the statistics list through AddOrIncrementStatistic,
 * which reports a ROUND-scope check for the event amount and a TOTAL-scope check for the stored
 * value. Reports go to the emblems menu when it is active, otherwise to PrefabFactory, and the
 * unlocked emblems flow back to the caller. The list is loaded in Awake and written back by Save,
 * which also runs at application quit.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public partial class AchievementTracker : MonoBehaviour
{
	/// <summary>
	/// Set by each Awake, so the most recently woken tracker is the one every static method reads
	/// and writes.
	/// </summary>
	private static AchievementTracker instance;
	/// <summary>
	/// Each entry is keyed by a goal plus one modifier; kill counts per modifier sit beside the
	/// NONE entry for the same goal.
	/// </summary>
	private System.Collections.Generic.List<AchievementTracker.Statistic> statistics;
	/// <summary>
	/// These two flags let each source of pre-existing data be applied once per tracker instance;
	/// they are not saved, so a new session applies them again.
	/// </summary>
	private bool processedFromCloud;
	private bool processedFromLocal;

	// MARK: - Nested data
	
	[System.Serializable]
	public partial class Statistic
	{
	public float statValue;
	public E_ACH_GOAL statType;
	public E_ACH_MOD statModifier;

		
	}
	
	[System.Serializable]
	public partial class StatsSerializer 
	{
		public AchievementTracker.Statistic[] stats;

		/// <summary>
		/// Reads the whole list from the "trackedStats" key; a null parse result gives an empty
		/// list instead of failing.
		/// </summary>
		public static List<Statistic> FromPlayerPrefs()
		{
			StatsSerializer serializer = JsonUtility.FromJson<StatsSerializer>(PlayerPrefs.GetString("trackedStats", string.Empty));
			if (serializer == null)
				return new List<Statistic>();
			
			foreach (Statistic s in serializer.stats)
			{
				Util.LogFormat(">>>>>>>>>>>>>> STAT: {0} ({1}) = {2}", s.statType, s.statModifier, s.statValue);
			}
			
			return new List<Statistic>(serializer.stats);
		}
		
		/// <summary>
		/// Overwrites the stored JSON with the full list each time, so entries removed from memory
		/// also disappear from storage.
		/// </summary>
		public static void ToPlayerPrefs(List<Statistic> s)
		{
			StatsSerializer serializer = new StatsSerializer();
			serializer.stats = s.ToArray();
			
			PlayerPrefs.SetString("trackedStats", JsonUtility.ToJson(serializer));
		}
	}
	
	/// <summary>
	/// Unknown or null ids return false and leave the modifier as NONE, which lets callers skip
	/// combination checks.
	/// </summary>
	public static bool GetModifierFromCharacterId(string characterId, out E_ACH_MOD modifier)
	{
		modifier = E_ACH_MOD.NONE;
		if (characterId == null) return false;
		switch (characterId)
		{
			case "venom_head":
				modifier = E_ACH_MOD.CHARACTER_PLAGUE;
				return true;
			case "koman_head":
				modifier = E_ACH_MOD.CHARACTER_KOMAN;
				return true;
			case "vincent_head":
				modifier = E_ACH_MOD.CHARACTER_VIC;
				return true;
			case "cowboy_head":
				modifier = E_ACH_MOD.CHARACTER_MAVERICK;
				return true;
			case "robot_head":
				modifier = E_ACH_MOD.CHARACTER_ROBOT;
				return true;
			default:
				return false;
		}
	}
	
	public static bool GetModifierFromWeaponId(string weaponId, out E_ACH_MOD modifier)
	{
		modifier = E_ACH_MOD.NONE;
		if (weaponId == null) return false;
		
		// Lookup is case-sensitive: "flail" maps to 6 and then WEAPON_FLAIL, while "Flail" misses
		// and returns false. The null check above is needed because Dictionary.TryGetValue throws
		// on a null key.
		Dictionary<string, int> hash = new Dictionary<string, int>(9)
			{
				{ "dino_raptor", 0 },
				{ "dino_tri", 1 },
				{ "dino_trex", 2 },
				{ "unarmed", 3 },
				{ "revolver", 4 },
				{ "acidLauncher", 5 },
				{ "flail", 6 },
				{ "sniperRifle", 7 },
				{ "miniGun", 8 },
			};

		int index;
		if (hash.TryGetValue(weaponId, out index))
		{
			switch (index)
			{
				// 'Flail'
				case 6:
					modifier = E_ACH_MOD.WEAPON_FLAIL;
					return true;
				
				// 'AcidLauncher'
				case 5:
					modifier = E_ACH_MOD.WEAPON_ACID_GUN;
					return true;
				
				// 'Revolver'
				case 4:
					modifier = E_ACH_MOD.WEAPON_REVOLVER;
					return true;
				
				// 'Unarmed'
				case 3:
					modifier = E_ACH_MOD.WEAPON_UNARMED;
					return true;
				
				// 'SniperRifle'
				case 7:
					modifier = E_ACH_MOD.WEAPON_SNIPER;
					return true;
				
				// 'MiniGun'
				case 8:
					modifier = E_ACH_MOD.WEAPON_MINIGUN;
					return true;
				
				// 'Raptor'
				case 0:
					modifier = E_ACH_MOD.DINO_RAP;
					return true;
				
				// 'TRex'
				case 2:
					modifier = E_ACH_MOD.DINO_REX;
					return true;
				
				// 'Tri'
				case 1:
					modifier = E_ACH_MOD.DINO_TRI;
					return true;
				
				default:
					return false;
			}
		}
		
		return false;
	}
	
	/// <summary>
	/// Loading here means statistics exist before any static entry point can reach them through
	/// instance.
	/// </summary>
	void Awake()
	{
		instance = this;
		statistics = StatsSerializer.FromPlayerPrefs();
	}
	
	/// <summary>
	/// Replaces the in-memory list, so any changes not yet passed to Save are lost.
	/// </summary>
	public static void ReloadStatsFromPlayerPrefs()
	{
		if (instance == null) return;
		instance.statistics = StatsSerializer.FromPlayerPrefs();
	}
	
	void OnApplicationQuit()
	{
		Save();
	}
	
	public static void Save()
	{
		if (instance == null) return;

		Util.LogFormat("*******************************Should be saving statistics:");
		foreach (Statistic s in instance.statistics)
		{
			Util.LogFormat("**** {0} ({1})", s.statType, s.statValue);
		}
			
		StatsSerializer.ToPlayerPrefs(instance.statistics);
	}
	
	/// <summary>
	/// Removes every entry for the goal, whatever its modifier, then asks the emblem side to lock
	/// emblems tied to that goal.
	/// </summary>
	void ClearStatistic(E_ACH_GOAL type)
	{
		statistics.RemoveAll(item => item.statType == type);
		UndoAchievement(type);
	}
	
	/// <summary>Sets the value of the tracker for the specified type; will not increment existing values.</summary> 
	List<Emblem> AddOrUpdateStatistic(E_ACH_GOAL type, float value)
	{
		Util.LogFormat("<color=red>Add or update {0}: {1}</color>", type, value);
		return AddOrIncrementStatistic(type, value, true);
	}
	
	List<Emblem> AddOrIncrementStatistic(E_ACH_GOAL type, float value, bool replace = false)
	{
		return AddOrIncrementStatistic(type, E_ACH_MOD.NONE, value, replace);
	}
	
	
	
	/// <summary>
	/// Reports the raw amount at ROUND scope first, then the stored running value at TOTAL scope. A
	/// negative value lowers the stored total in increment mode. Example: stored 7 plus 3 gives
	/// ROUND 3, then TOTAL 10. Replace mode takes lifetime totals, so it skips the ROUND check.
	/// </summary>
	List<Emblem> AddOrIncrementStatistic(E_ACH_GOAL type, E_ACH_MOD modifier, float value, bool replace = false)
	{
		AchievementDefinition achDef = new AchievementDefinition();
		achDef.goal = type;
		achDef.modifiers = new E_ACH_MOD[] { modifier };
		achDef.scope = E_ACH_SCOPE.ROUND;
		achDef.amount = value;
		
		// Replace mode carries lifetime totals rather than a per-round amount, so it starts with
		// no ROUND-scope emblems.
		List<Emblem> emblems = replace ? new List<Emblem>() : ProcessAchievement(achDef);
			
		foreach (Statistic item in instance.statistics)
		{
			// Only the first entry that matches both goal and modifier is changed; the method
			// returns from inside the loop.
			if (item.statType == type && item.statModifier == modifier)
			{
				if (replace)
				{
					// Replace only raises the value: stored 12 with value 10 stays 12, and the
					// TOTAL check still runs with 12.
					if (value > item.statValue)
						item.statValue = value;
				}
				else 
				{
					item.statValue += value;
				}
				
				achDef.goal = type;
				achDef.modifiers = new E_ACH_MOD[] { modifier };
				achDef.scope = E_ACH_SCOPE.TOTAL;
				achDef.amount = item.statValue;

				emblems.AddRange(ProcessAchievement(achDef));
	
				return emblems;
			}
		}
		
		
		// When no entry exists, the first amount becomes the stored value in both modes and is
		// checked at TOTAL scope.
		Statistic newStat = new Statistic();
		newStat.statType = type;
		newStat.statModifier = modifier;
		newStat.statValue = value;

		instance.statistics.Add(newStat);
		
		achDef = new AchievementDefinition();
		achDef.goal = type;
		achDef.modifiers = new E_ACH_MOD[] { modifier };
		achDef.scope = E_ACH_SCOPE.TOTAL;
		achDef.amount = value;
		
		emblems.AddRange(ProcessAchievement(achDef));
		
		return emblems;
	}
	
	
	// MARK: - Achievement Specific Presets
	
	/// <summary>Updates the achievement when a list of kills occurs.</summary>
	/// <returns>Unlocked emblems.</returns>
	public static List<Emblem> UpdateKills(ICollection<TrackedKill> kills)
	{
		// With no tracker this returns null, not the shared empty list used by the other entry
		// points.
		if (instance == null) return null;
		
		List<Emblem> emblems = new List<Emblem>();
		
		AchievementDefinition achDef = new AchievementDefinition();
		achDef.goal = E_ACH_GOAL.KILLS;
		achDef.amount = kills.Count;
		achDef.scope = E_ACH_SCOPE.ROUND;
		
		// Kills carrying KILLED_DINO are left out of this count. Example: 5 kills, 2 of them with
		// KILLED_DINO, give 3 for analytics and the NONE KILLS statistic.
		int filteredKillCount = 0;
		
		foreach (TrackedKill kill in kills)
		{
			bool filter = false;
			
			foreach (E_ACH_MOD mod in kill.modifiers)
			{
				if (mod == E_ACH_MOD.KILLED_DINO) 
				{
					filter = true;
					break;
				}
			}
			
			if (filter) continue;
			
			filteredKillCount++;
		}
		
		if (filteredKillCount > 0)
		{
			FacebookTorrinex.Instance().LogKills(filteredKillCount);
		}
		
		// This adds the filtered count to the unmodified KILLS entry and checks it at ROUND and
		// TOTAL scope.
		emblems.AddRange(instance.AddOrIncrementStatistic(E_ACH_GOAL.KILLS, filteredKillCount));
		
		//
		// KILLS < 2-MOD: 
		//
		
		Dictionary<E_ACH_MOD[], int> killMods = new Dictionary<E_ACH_MOD[], int>(new ModArrayComparer());
		// Kills are grouped by their exact modifier array through ModArrayComparer, so order
		// matters: [A,B], [A,B], [B,A] give counts 2 and 1. Each group is checked only at ROUND
		// scope.
		foreach (TrackedKill kill in kills)
		{
			if (killMods.ContainsKey(kill.modifiers))
			{
				killMods[kill.modifiers] = killMods[kill.modifiers] + 1;
			}
			else 
			{
				killMods.Add(kill.modifiers, 1);
			}
		}
		
		foreach (KeyValuePair<E_ACH_MOD[], int> kill in killMods)
		{
			achDef.scope = E_ACH_SCOPE.ROUND;
			achDef.modifiers = kill.Key;
			achDef.amount = kill.Value; // number of kills

			emblems.AddRange(ProcessAchievement(achDef));
		}		
		
		//
		// KILLS < 1 MOD
		//
		
		Dictionary<E_ACH_MOD, int> singleMods = new Dictionary<E_ACH_MOD, int>();
		
		// Every modifier on a kill counts once per occurrence, so a kill with [A,B] adds one to A
		// and one to B, and each modifier total goes into its own KILLS statistic.
		foreach (TrackedKill kill in kills)
		{
			if (kill.modifiers.Length > 0)
			{
				foreach (E_ACH_MOD mod in kill.modifiers)
				{
					if (singleMods.ContainsKey(mod))
					{
						singleMods[mod] = singleMods[mod] + 1;
					}
					else 
					{
						singleMods.Add(mod, 1);
					}
				}
			}
		}
		
		foreach (KeyValuePair<E_ACH_MOD, int> mod in singleMods)
		{
			emblems.AddRange(instance.AddOrIncrementStatistic(E_ACH_GOAL.KILLS, mod.Key, mod.Value));
		}
			
		//
		// KILLS < 1 TOTAL >
		//
		
		foreach (Statistic s in instance.statistics)
		{
			// This rechecks the TOTAL scope for every stored KILLS entry, one modifier at a time,
			// whether or not it changed this call.
			if (s.statType == E_ACH_GOAL.KILLS)
			{
				achDef.goal = E_ACH_GOAL.KILLS;
				achDef.modifiers = new E_ACH_MOD[] { s.statModifier };
				achDef.scope = E_ACH_SCOPE.TOTAL;
			
				emblems.AddRange(ProcessAchievement(achDef));
			}
		}
		
		return emblems;
	}
	
	
	/// <summary>Updates the achievement when a character is unlocked.</summary>
	/// <returns>Unlocked emblems.</returns>
	public static List<Emblem> UnlockedCharacter()
	{
		// Every call without a tracker returns this one shared list object.
		if (instance == null) return noEmblems; 
		return instance.AddOrIncrementStatistic(E_ACH_GOAL.UNLOCK_CHARACTERS, 1);
	}
	
	/// <summary>Updates the achievement when a character is locked.</summary>
	public static void LockedCharacter()
	{
		if (instance == null) return; 
		// An increment of -1 lowers the stored count; the emblems it produces are dropped.
		instance.AddOrIncrementStatistic(E_ACH_GOAL.UNLOCK_CHARACTERS, -1);
	}
	
	/// <summary>Updates the achievement when a character becomes a member.</summary>
	/// <returns>Unlocked emblems.</returns>
	public static List<Emblem> BecameDiamondMember()
	{
		if (instance == null) return noEmblems; 
		return instance.AddOrIncrementStatistic(E_ACH_GOAL.DIAMOND_MEM, 1);
	}
	
	/// <summary>Clears the membership achievement when a character stops being a member.</summary>
	public static void BecamePleb()
	{
		if (instance == null) return; 
		// This deletes every membership statistic and undoes emblems tied to that goal instead of
		// decrementing.
		instance.ClearStatistic(E_ACH_GOAL.DIAMOND_MEM);
	}
	
	/// <summary>Updates the achievement when a match is complete.</summary>
	/// <returns>Unlocked emblems.</returns>
	public static List<Emblem> PlayedMatch(bool offline)
	{
		if (instance == null) return noEmblems; 
		// Offline and online matches are kept as separate goals.
		return instance.AddOrIncrementStatistic(offline ? E_ACH_GOAL.OFFLINE_MATCHES : E_ACH_GOAL.ONLINE_MATCHES, 1);
	}
	
	/// <summary>Updates the achievement when a match is complete and a Player wins.</summary>
	/// <returns>Unlocked emblems.</returns>
	public static List<Emblem> WonMatch(bool offline, NetworkedPlayer player)
	{
		if (instance == null) return noEmblems;
		
		// Both flags need a player, but they read the pickup history of NetworkedPlayer.myPlayer.
		bool unarmedWin = (player != null && !NetworkedPlayer.myPlayer.EverPickedUpWeapons());
		bool unarmoredWin = (player != null && !NetworkedPlayer.myPlayer.EverPickedUpArmor());
		
		List<Emblem> emblems = new List<Emblem>();
		
		
		
		emblems.AddRange(instance.AddOrIncrementStatistic(offline ? E_ACH_GOAL.OFFLINE_WINS : E_ACH_GOAL.ONLINE_WINS, 1));
		
		if (player != null)
		{
			E_ACH_MOD charMod, weaponMod;
			
			// The combination win is checked only when both the weapon and the head id map to
			// modifiers; no statistic is stored for it.
			if (GetModifierFromWeaponId(player.SelectedWeaponId(), out weaponMod) && 
				GetModifierFromCharacterId(player.HeadId(), out charMod))
			{
				AchievementDefinition achDef = new AchievementDefinition();
				achDef.goal = E_ACH_GOAL.WIN;
				achDef.amount = 1;
				achDef.modifiers = new E_ACH_MOD[] { charMod, weaponMod };
				achDef.scope = E_ACH_SCOPE.ROUND;
				
				emblems.AddRange(ProcessAchievement(achDef));
			}
		}
			
		if (unarmedWin)
			emblems.AddRange(instance.AddOrIncrementStatistic(E_ACH_GOAL.NO_WEAPON_WIN, 1));
	
		if (unarmoredWin)
			emblems.AddRange(instance.AddOrIncrementStatistic(E_ACH_GOAL.NO_ARMOR_WIN, 1));
		
		return emblems;
	}
	
	/// <summary>Updates the achievement when gems are spent.</summary>
	/// <returns>Unlocked emblems.</returns>
	public static List<Emblem> SpentGems(int amount)
	{
		if (instance == null) return noEmblems; 
		return instance.AddOrIncrementStatistic(E_ACH_GOAL.SPEND_GEMS, amount);
	}
	
	/// <summary>Updates the achievement when a match is complete and a Player has time in the red zone; the amount is seconds.</summary>
	/// <returns>Unlocked emblems.</returns>
	public static List<Emblem> UpdateRedZoneTime(float time)
	{
		if (instance == null) return noEmblems; 
		return instance.AddOrIncrementStatistic(E_ACH_GOAL.RED_ZONE, time);
	}
	
	/// <summary>Updates the achievement when a user obtains an emote character.</summary>
	/// <returns>Unlocked emblems.</returns>
	public static List<Emblem> UnlockedEmote()
	{
		if (instance == null) return noEmblems; 
		return instance.AddOrIncrementStatistic(E_ACH_GOAL.UNLOCK_EMOTES, 1);
	}
	
	/// <summary>Updates the achievement when a user has a full gear score.</summary>
	/// <returns>Unlocked emblems.</returns>
	public static List<Emblem> AchievedFullGearScore()
	{
		if (instance == null) return noEmblems; 
		return instance.AddOrIncrementStatistic(E_ACH_GOAL.FULL_GEAR_SCORE, 1);
	}
	
	/// <summary>Updates the achievement when a user has used an emote.</summary>
	/// <returns>Unlocked emblems.</returns>
	public static List<Emblem> UpdateEmoteUses(int amount)
	{
		if (instance == null) return noEmblems;
		return instance.AddOrIncrementStatistic(E_ACH_GOAL.USE_EMOTE, amount);
	}
	
	/// <summary>
	/// Only the goal is set, so emblem locking matches on goal alone.
	/// </summary>
	static void UndoAchievement(E_ACH_GOAL type)
	{
		AchievementDefinition achDef = new AchievementDefinition();
		achDef.goal = type;
		
		EmblemsMenu menu = EmblemsMenu.instance;
		if (menu == null || !menu.isActiveAndEnabled)
		{
			PrefabFactory.Instance.UndoAchievement(achDef);
		}
		else 
		{
			menu.UndoAchievement(achDef);
		}
	}
	
	/// <summary>
	/// Reports go to the menu only while it is active and enabled; otherwise PrefabFactory handles
	/// them, so there is always a receiver.
	/// </summary>
	static List<Emblem> ProcessAchievement(AchievementDefinition ach)
	{
		List<Emblem> emblems = new List<Emblem>();
		
		EmblemsMenu menu = EmblemsMenu.instance;
		if (menu == null || !menu.isActiveAndEnabled)
		{
			emblems.AddRange(PrefabFactory.Instance.ProcessAchievement(ach));
		}
		else 
		{
			emblems.AddRange(menu.ProcessAchievement(ach));
		}
		return emblems;
	}

	/// <summary>
	/// This returns the highest stored value for the goal among entries whose modifier is listed.
	/// Example: KILLS entries NONE 40 and CHARACTER_ROBOT 12 give 12 for [CHARACTER_ROBOT] and 40
	/// for an empty array. Starting from 0 means a missing goal or only negative values read as 0.
	/// </summary>
	public static float GetProgress(E_ACH_GOAL type, E_ACH_MOD[] modifiers)
	{
		float progress = 0.0f;
		
		if (instance == null) return progress;
		
		foreach (Statistic s in instance.statistics)
		{
			if (s.statType == type)
			{
				if (modifiers.Length == 0)
				{
					progress = Mathf.Max(progress, s.statValue);
				}
				else 
				{
					foreach (E_ACH_MOD mod in modifiers)
					{
						if (s.statModifier == mod) 
						{
							progress = Mathf.Max(progress, s.statValue);
						}
					}
				}
			}
		}
		return progress;
	}
	
	/// <summary>
	/// Static so that entry points can return it without allocating when no tracker exists.
	/// </summary>
	static List<Emblem> noEmblems = new List<Emblem>();

	/// <summary>
	/// Compares modifier arrays element by element so that arrays with equal contents act as one
	/// dictionary key; equal arrays always get equal hashes.
	/// </summary>
	private class ModArrayComparer : IEqualityComparer<E_ACH_MOD[]>
	{
		public bool Equals(E_ACH_MOD[] a, E_ACH_MOD[] b)
		{
			if (a == b) return true;
			if (a == null || b == null || a.Length != b.Length) return false;
			for (int i = 0; i < a.Length; i++)
			{
				if (a[i] != b[i]) return false;
			}
			return true;
		}

		public int GetHashCode(E_ACH_MOD[] a)
		{
			if (a == null) return 0;
			int h = 17;
			foreach (E_ACH_MOD m in a)
			{
				// unchecked lets the hash wrap on overflow instead of throwing when the project
				// checks arithmetic.
				h = unchecked(h * 31 + (int)m);
			}
			return h;
		}
	}

	
	
	/// <summary>
	/// With no tracker this does nothing, and the call counts as neither cloud nor local
	/// processing.
	/// </summary>
	public static void ProcessPreexistingData(bool fromCloud)
	{
		if (instance == null) return;
		instance._processPreexistingData(fromCloud);
	}
	
	void _processPreexistingData(bool fromCloud)
	{
		if (	(fromCloud && processedFromCloud) ||
				(!fromCloud && processedFromLocal))
			return;
		
		// Replace mode applies the max of stored and game-side counts. Example: onlineFirstPlaces
		// 25 over a stored ONLINE_WINS of 20 gives 25, while a stored 30 stays 30.
		AddOrUpdateStatistic(E_ACH_GOAL.UNLOCK_CHARACTERS, PrefabFactory.Instance.UnlockedCharacterCount());
		AddOrUpdateStatistic(E_ACH_GOAL.UNLOCK_EMOTES, PrefabFactory.Instance.UnlockedEmoteCount());
		
		AddOrUpdateStatistic(E_ACH_GOAL.ONLINE_WINS, GameController.playerStats.onlineFirstPlaces);
		// Offline and online kills are summed into the single unmodified KILLS entry.
		AddOrUpdateStatistic(E_ACH_GOAL.KILLS, GameController.playerStats.offlineKills + GameController.playerStats.onlineKills);
		
		AddOrUpdateStatistic(E_ACH_GOAL.OFFLINE_MATCHES, GameController.playerStats.offlineMatches);
		AddOrUpdateStatistic(E_ACH_GOAL.ONLINE_MATCHES, GameController.playerStats.onlineMatches);
		
		// This rechecks every stored statistic at TOTAL scope so that earlier progress can unlock
		// emblems; the returned emblems are discarded.
		foreach (Statistic s in statistics)
		{
			AchievementDefinition achDef = new AchievementDefinition();
			achDef.goal = s.statType;
			achDef.modifiers = new E_ACH_MOD[] { s.statModifier };
			achDef.scope = E_ACH_SCOPE.TOTAL;
			achDef.amount = s.statValue;
				
			ProcessAchievement(achDef);
		}
		
		if (fromCloud)
			processedFromCloud = true;
		else 
			processedFromLocal = true;
	}
}

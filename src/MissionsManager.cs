/*
 * Runs three timed mission slots that are stored as JSON in PlayerPrefs. Start seeds per-slot
 * end-time keys, then loads each slot or generates a new mission for it. RandomMission makes a
 * weighted pick from the constraint table and sets scope, amount and reward. Gameplay calls feed
 * progress in through ProgressMissions, EquippedItem and the HitPlayer/KilledPlayer pair.
 * SaveMissions persists every slot, and DoNotifications schedules a local notification for the
 * soonest mission end.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public partial class MissionsManager : MonoBehaviour {
	/// <summary>
	/// The array index is the slot number and also the suffix of the "activeMission" PlayerPrefs
	/// key.
	/// </summary>
	private MissionsManager.Mission[] activeMissions = new MissionsManager.Mission[3];
	private int numCompletedMissions;
	/// <summary>
	/// The key is "UserId:aiPhotonViewId" and the value is the goal of the latest hit. KilledPlayer
	/// reads it so that a kill credits the weapon type that landed the hit.
	/// </summary>
	private Dictionary<string, MissionGoal> hitPlayers = new Dictionary<string, MissionGoal>();
	/// <summary>
	/// Item ids already counted during the current match. ResetTracking clears it.
	/// </summary>
	private HashSet<int> equippedIds = new HashSet<int>();
	private static MissionsManager missionsManager;
	/// <summary>
	/// Weight is a relative pick chance; the weights total 31, or 29 when both WIN_HARD and WIN_PRO
	/// are filtered out. The min/max goal values are inclusive. Run goals apply to MATCH scope, and
	/// globalScopeOnly forces GLOBAL scope.
	/// </summary>
	public MissionConstraint[] missionConstraints = {
		new MissionConstraint { goal = MissionGoal.KILLS, weight = 5, minGlobalGoal = 5, maxGlobalGoal = 15, minRunGoal = 2, maxRunGoal = 5 },
		new MissionConstraint { goal = MissionGoal.PISTOL_KILLS, weight = 2, minGlobalGoal = 2, maxGlobalGoal = 6, minRunGoal = 1, maxRunGoal = 2 },
		new MissionConstraint { goal = MissionGoal.SMG_KILLS, weight = 2, minGlobalGoal = 2, maxGlobalGoal = 6, minRunGoal = 1, maxRunGoal = 2 },
		new MissionConstraint { goal = MissionGoal.SHOTGUN_KILLS, weight = 2, minGlobalGoal = 2, maxGlobalGoal = 6, minRunGoal = 1, maxRunGoal = 2 },
		new MissionConstraint { goal = MissionGoal.RIFLE_KILLS, weight = 2, minGlobalGoal = 2, maxGlobalGoal = 6, minRunGoal = 1, maxRunGoal = 2 },
		new MissionConstraint { goal = MissionGoal.GRENADE_KILLS, weight = 1, minGlobalGoal = 1, maxGlobalGoal = 3, minRunGoal = 1, maxRunGoal = 1 },
		new MissionConstraint { goal = MissionGoal.HEALS, weight = 2, minGlobalGoal = 3, maxGlobalGoal = 8, minRunGoal = 1, maxRunGoal = 3 },
		new MissionConstraint { goal = MissionGoal.WIN_EASY, weight = 2, globalScopeOnly = true, minGlobalGoal = 1, maxGlobalGoal = 3 },
		new MissionConstraint { goal = MissionGoal.WIN_MEDIUM, weight = 2, globalScopeOnly = true, minGlobalGoal = 1, maxGlobalGoal = 2 },
		new MissionConstraint { goal = MissionGoal.WIN_HARD, weight = 1, globalScopeOnly = true, minGlobalGoal = 1, maxGlobalGoal = 2 },
		new MissionConstraint { goal = MissionGoal.WIN_PRO, weight = 1, globalScopeOnly = true, minGlobalGoal = 1, maxGlobalGoal = 1 },
		new MissionConstraint { goal = MissionGoal.COINS, weight = 3, globalScopeOnly = true, minGlobalGoal = 50, maxGlobalGoal = 150 },
		new MissionConstraint { goal = MissionGoal.EQUIP_RARE, weight = 2, minGlobalGoal = 2, maxGlobalGoal = 5, minRunGoal = 1, maxRunGoal = 2 },
		new MissionConstraint { goal = MissionGoal.EQUIP_SMG, weight = 1, minGlobalGoal = 2, maxGlobalGoal = 4, minRunGoal = 1, maxRunGoal = 2 },
		new MissionConstraint { goal = MissionGoal.EQUIP_HEALTH, weight = 2, minGlobalGoal = 3, maxGlobalGoal = 8, minRunGoal = 1, maxRunGoal = 3 },
		new MissionConstraint { goal = MissionGoal.OPEN_LOOT, weight = 1, globalScopeOnly = true, minGlobalGoal = 1, maxGlobalGoal = 2 },
	};
	public GameObject notificationPrompt;

	private void Awake() {
		missionsManager = this;
	}

	void Start(){
		// Missing end-time keys are seeded at now minus 17, 11 and 5 hours. NextEndTime adds 23
		// hours to these, so the first missions end 6, 12 and 18 hours from now.
		DateTime now = UnbiasedTime.Instance.Now();
		for(int i=0;i<3;++i){
			string keyEnd = string.Format("lastMissionEndTime{0}", i);
			if(!PlayerPrefs.HasKey(keyEnd))
				PlayerPrefs.SetString(keyEnd, now.AddHours(-6*(2-i)-5).ToFileTime().ToString());
		}

		DontDestroyOnLoad(gameObject);
		if (PlayerPrefs.HasKey("numCompletedMissions"))
			numCompletedMissions = PlayerPrefs.GetInt("numCompletedMissions");
		else
			numCompletedMissions = 0;
		
		// A slot gets a fresh, started mission when its key is absent or its JSON unmarshals to
		// null. SetTimer saves while this slot is still null, so the full save follows the loop.
		for (int i = 0; i < activeMissions.Length; i++) {
			Mission m = null;
			if (PlayerPrefs.HasKey("activeMission" + i.ToString())) {
				m = Mission.UnMarshal(PlayerPrefs.GetString("activeMission" + i.ToString()));
			}

			if (m == null) {
				m = RandomMission (i, 0);
				m.SetTimer ();
				m.Start ();
			}

			activeMissions [i] = m;
		}
		SaveMissions();

		// Rescheduling at startup happens only when the flag is exactly 1.
		if (PlayerPrefs.GetInt ("notificationsAccepted", 0) == 1) {
			DoNotifications ();
		}
	}

	public class Mission {
		public Mission(int slot, MissionGoal goal, MissionScope scope, int goalAmount, int goalProgress=0){
			this.slot = slot;
			this.goal = goal;
			this.scope = scope;
			this.goalAmount = goalAmount;
			this.goalProgress = goalProgress;
			this.started = false;
			this.claimed = false;
			// The accept value is chosen by Util.WeightedChoice from 3, 5, 7 and 9 with weights 2,
			// 4, 0.5 and 0.25.
			this.acceptValue = Util.WeightedChoice<int>(new float[]{ 2, 4, 0.5f, 0.25f }, new int[]{ 3, 5, 7, 9 });
		}

		public void SetTimer(){
			// Saves through the singleton immediately, so Awake must already have set Instance().
			_endDate = MissionsManager.NextEndTime(this.slot);
			MissionsManager.Instance().SaveMissions();
		}

		public void Start(){
			if(!this.started){
				this.started = true;
			}
		}

		public void Reset(){
			// Only unfinished MATCH missions lose their progress at the start of a run. Completed
			// ones keep it, and GLOBAL missions carry over.
			if (this.scope == MissionScope.MATCH && !this.IsCompleted()) {
				this.goalProgress = 0;
			}
		}

		/// <summary>
		/// The default reward is 30 without gems. MATCH missions return early and stay that way.
		/// For the listed global goals, drawing the table's maximum amount pays 3 gems; for
		/// example, global KILLS at 15 pays 3. Any other global mission has a 1-in-5 chance of 1
		/// gem, because Range(0, 5) yields 0 to 4.
		/// </summary>
		public void SetReward(MissionConstraint[] missionConstraints)
		{
			this.isRewardGems = false;
			this.rewardValue = 30;
			if(this.scope != MissionScope.GLOBAL){
				return;
			}
			switch(this.goal)
			{
			case MissionGoal.KILLS:
			case MissionGoal.PISTOL_KILLS:
			case MissionGoal.SMG_KILLS:
			case MissionGoal.SHOTGUN_KILLS:
			case MissionGoal.RIFLE_KILLS:
			case MissionGoal.GRENADE_KILLS:
			case MissionGoal.WIN_ONLINE:
			case MissionGoal.WIN_HARD:
			case MissionGoal.WIN_PRO:
				foreach (MissionConstraint missionConstraint in missionConstraints) {
					if (missionConstraint.goal != this.goal)
						continue;
					if (this.goalAmount == missionConstraint.maxGlobalGoal)
						this.isRewardGems = true;
					break;
				}
				break;
			}

			if(!this.isRewardGems)
			{
				//slight chance of random gem reward
				if (UnityEngine.Random.Range(0, 5) == 0) {
					this.isRewardGems = true;
					this.rewardValue = 1;
					return;
				}
			}
			else
			{
				this.rewardValue = 3;
				return;
			}
		}

		public void Progress(int amount)
		{
			this.goalProgress += amount;
			// Progress is clamped to goalAmount, so the display never shows more than the goal.
			if(this.goalProgress >= this.goalAmount)
			{
				this.goalProgress = this.goalAmount;
			}
		}

		public bool IsCompleted()
		{
			return (this.goalProgress >= this.goalAmount);
		}

		public bool TimeIsUp()
		{
			DateTime now = UnbiasedTime.Instance.Now();
			if (now > _endDate)
				return true;
			else
				return false;
		}

		/// <summary>
		/// Returns true only on the first claim. Later calls return false but still save.
		/// </summary>
		public bool Claim()
		{
			bool retValue = false;
			if (!claimed) {
				retValue = true;
			}
			claimed = true;
			Instance().SaveMissions();
			return retValue;
		}

		public string Marshal()
		{
			// _endDate is NonSerialized, so it is copied into the serializable file-time long
			// before JsonUtility writes the public fields.
			endDate = _endDate.ToFileTime ();
			return JsonUtility.ToJson (this);
		}
			
		public static Mission UnMarshal(string jsonStr){
			Mission mission = JsonUtility.FromJson<Mission>(jsonStr);
			// Rebuilds the DateTime from the stored file time, because JsonUtility restores only
			// the long.
			if(mission!=null)
				mission._endDate=DateTime.FromFileTime(mission.endDate);
			return mission;
		}

		/// <summary>
		/// Maps the goal to a localization key. Goals not in the switch leave the key empty and
		/// produce empty text.
		/// </summary>
		public string Stringify(bool current = true) {
			string r = string.Empty;
			switch (this.goal) {
			case MissionGoal.KILLS:
				r = "gr_227";
				break;
			case MissionGoal.PISTOL_KILLS:
				r = "gr_228";
				break;
			case MissionGoal.SMG_KILLS:
				r = "gr_231";
				break;
			case MissionGoal.SHOTGUN_KILLS:
				r = "gr_229";
				break;
			case MissionGoal.RIFLE_KILLS:
				r = "gr_230";
				break;
			case MissionGoal.GRENADE_KILLS:
				r = "gr_232";
				break;
			case MissionGoal.HEALS:
				r = "gr_233";
				break;
			case MissionGoal.WIN_ONLINE:
				r = "gr_234";
				break;
			case MissionGoal.WIN_EASY:
				r = "gr_235";
				break;
			case MissionGoal.WIN_MEDIUM:
				r = "gr_236";
				break;
			case MissionGoal.WIN_HARD:
				r = "gr_237";
				break;
			case MissionGoal.WIN_PRO:
				r = "gr_238";
				break;
			case MissionGoal.GEAR_SCORE:
				r = "gr_239";
				break;
			case MissionGoal.XP:
				r = "gr_240";
				break;
			case MissionGoal.EQUIP_RARE:
				r = "gr_241";
				break;
			case MissionGoal.EQUIP_PISTOL:
				r = "gr_228";
				break;
			case MissionGoal.EQUIP_SMG:
				r = "gr_242";
				break;
			case MissionGoal.EQUIP_SHOTGUN:
				r = "gr_243";
				break;
			case MissionGoal.EQUIP_RIFLE:
				r = "gr_244";
				break;
			case MissionGoal.COINS:
				r = "gr_245";
				break;
			case MissionGoal.EQUIP_HEAD:
				r = "gr_246";
				break;
			case MissionGoal.EQUIP_FACE:
				r = "gr_247";
				break;
			case MissionGoal.EQUIP_CHEST:
				r = "gr_248";
				break;
			case MissionGoal.EQUIP_LEGS:
				r = "gr_249";
				break;
			case MissionGoal.EQUIP_FEET:
				r = "gr_250";
				break;
			case MissionGoal.EQUIP_BACKPACK:
				r = "gr_251";
				break;
			case MissionGoal.EQUIP_HEALTH:
				r = "gr_252";
				break;
			case MissionGoal.EQUIP_GRENADE:
				r = "gr_253";
				break;
			case MissionGoal.OPEN_LOOT:
				r = "gr_254";
				break;
			case MissionGoal.PLAY_TUTORIAL:
				r = "gr_260";
				break;
			}

			string numberStr = string.Empty;
			if (!string.IsNullOrEmpty(r)) {
				if (Localizer.CurrentSystemLanguage () == SystemLanguage.English) {
					switch (this.goal) {
					case MissionGoal.KILLS:
					case MissionGoal.PISTOL_KILLS:
					case MissionGoal.SMG_KILLS:
					case MissionGoal.SHOTGUN_KILLS:
					case MissionGoal.RIFLE_KILLS:
					case MissionGoal.GRENADE_KILLS:
					case MissionGoal.HEALS:
					case MissionGoal.WIN_ONLINE:
					case MissionGoal.WIN_EASY:
					case MissionGoal.WIN_MEDIUM:
					case MissionGoal.WIN_HARD:
					case MissionGoal.WIN_PRO:
					case MissionGoal.EQUIP_RARE:
					case MissionGoal.EQUIP_PISTOL:
					case MissionGoal.EQUIP_SMG:
					case MissionGoal.EQUIP_SHOTGUN:
					case MissionGoal.EQUIP_RIFLE:
					case MissionGoal.COINS:
					case MissionGoal.EQUIP_BACKPACK:
					case MissionGoal.EQUIP_HEALTH:
					case MissionGoal.EQUIP_GRENADE:
					case MissionGoal.OPEN_LOOT:
						// English has plural variants marked with a "p" suffix. For example, KILLS
						// with goalAmount 5 uses "gr_227p".
						if (this.goalAmount > 1)
							r = string.Format ("{0}p", r); //make the 'p' specific text
						break;
					}
				}
				numberStr = Localizer.String (r, false, new string[]{ this.goalAmount.ToString () });
			}

			if (this.scope == MissionScope.MATCH) {
				// MATCH missions are wrapped in the gr_255 template, and the goal text replaces
				// the "_nest_" placeholder.
				string matchMissionStr = Localizer.String ("gr_255", false, new string[]{ "_nest_" });
				if (!string.IsNullOrEmpty (matchMissionStr)) {
					numberStr = matchMissionStr.Replace ("_nest_", numberStr);
				}
			}
			return numberStr;
		}

		public int slot;
		public MissionGoal goal;
		public int goalAmount;
		public int goalProgress;
		public MissionScope scope;
		public bool isRewardGems;
		public int rewardValue;
		public bool started;
		public int acceptValue;
		public bool claimed;
		[NonSerialized]
		public DateTime _endDate;
		public long endDate;
	}

	public static MissionsManager Instance()
	{
		return MissionsManager.missionsManager;
	}

	public Mission GetActiveMission(int num)
	{
		// An out-of-range slot returns null instead of throwing.
		if(num < 0 || num >= activeMissions.Length)
			return null;

		return activeMissions[num];
	}

	/// <summary>
	/// Saves when the app is paused, since progress is otherwise held only in memory.
	/// </summary>
	void OnApplicationPause(bool pausing) {
		if (pausing) {
			SaveMissions();
		}
	}

	void OnApplicationQuit() {
		SaveMissions();
	}
 	
	/// <summary>
	/// The new mission is not started here, so ProgressMissions skips it until its Start is called.
	/// </summary>
	public Mission ReplaceMission(int slot)
	{
		if(slot < 0 || slot >= activeMissions.Length)
			return null;

		activeMissions[slot] = RandomMission(slot, 0);
		activeMissions[slot].SetTimer();

		//Since we just changed our mission list we need to update our notifications if the player wants them
		if (PlayerPrefs.HasKey ("notificationsAccepted")) {
			MissionsManager.Instance ().DoNotifications ();
		}

		SaveMissions();
		return activeMissions[slot];
	}
	
	public void SaveMissions()
	{
		PlayerPrefs.SetInt("numCompletedMissions", numCompletedMissions);
		for(int i=0;i<activeMissions.Length;i++)
		{
			// Null slots are skipped, which is what happens during Start before every slot is
			// filled.
			if(activeMissions[i] == null)
				continue;

			string mission_json = activeMissions[i].Marshal();
			if(String.IsNullOrEmpty(mission_json))
				continue;

			PlayerPrefs.SetString("activeMission"+i.ToString(), mission_json);
		}

		GameController.Save();
    }

	public Mission RandomMission(int slot, int recursion)
	{
		Mission m;
		// first mission
		if(slot == 0 && !PlayerPrefs.HasKey("activeMission0"))
        {
			if (!GameController.HasDoneTutorial()) {
				m = new Mission(slot, MissionGoal.PLAY_TUTORIAL, MissionScope.GLOBAL, 1);
			} else {
				m = new Mission(slot, MissionGoal.EQUIP_RARE, MissionScope.GLOBAL, 1);
			}
			m.isRewardGems = false;
			m.rewardValue = 30;
			m.goalAmount = 1;
			return m;
		}
		else if(slot == 1 && !PlayerPrefs.HasKey("activeMission1"))
		{
			m = new Mission(slot, MissionGoal.OPEN_LOOT, MissionScope.GLOBAL, 1);
			m.isRewardGems = false;
			m.rewardValue = 30;
			m.goalAmount = 1;
			return m;
		}
		else if(slot == 2 && !PlayerPrefs.HasKey("activeMission2"))
		{
			m = new Mission(slot, MissionGoal.KILLS, MissionScope.GLOBAL, 1);
			m.isRewardGems = true;
			m.rewardValue = 1;
			m.goalAmount = 3;
			return m;
		}

		int weightTotal = 0;
		List<MissionConstraint> availableConstraints = new List<MissionConstraint> ();

		//if you are lower level, you do not see any 'win' challenges you cannot equip.
		foreach (MissionConstraint mc in missionConstraints) {
			// Hides WIN_HARD below level 1 and WIN_PRO below level 4.
			if ((mc.goal == MissionGoal.WIN_HARD && ExperienceManager.Instance().CurLevel() < 1) ||
			    (mc.goal == MissionGoal.WIN_PRO && ExperienceManager.Instance().CurLevel() < 4))
				continue;
			availableConstraints.Add (mc);
		}

		foreach(MissionConstraint mc in availableConstraints)
			weightTotal += mc.weight;

		// Range over ints excludes the upper bound, so the value falls in 0 to total-1. Against
		// the cumulative weights, 0–4 picks KILLS and 5–6 picks PISTOL_KILLS.
		int value = UnityEngine.Random.Range(0, weightTotal);
		weightTotal = 0;
		MissionConstraint choice = availableConstraints[availableConstraints.Count-1];
		foreach(MissionConstraint mc in availableConstraints)
		{
			weightTotal+=mc.weight;
			if( value < weightTotal)
			{
				choice = mc;
				break;
			}
		}

		// Range(0, 2) yields 0 or 1, which is cast straight to MissionScope.
		int scope;
		if(choice.globalScopeOnly)
			scope = (int)MissionScope.GLOBAL;
		else
			scope = UnityEngine.Random.Range(0,2);

		MissionScope ms = (MissionScope)scope;
		// Adding 1 to the max makes the top amount reachable. For example, MATCH KILLS draws from
		// 2 to 5.
		m = new Mission(slot, choice.goal, ms, UnityEngine.Random.Range((ms == MissionScope.MATCH)? choice.minRunGoal : choice.minGlobalGoal, (ms == MissionScope.MATCH)? choice.maxRunGoal+1 : choice.maxGlobalGoal+1));
		//need to change the m.scope depending on number of needed objects. if the number is too small, change to global. this is so we don't get quests like 'Equip a smg in this run!'
		if (m.goalAmount == 1)
			m.scope = MissionScope.GLOBAL;
			
		//if less than 10 tries what we generated a mission already exists
		if (recursion < 10) {
			foreach (Mission am in activeMissions) {
				if (am != null && am.goal == m.goal) {
					return RandomMission (slot, recursion + 1);
				}
			}
		}

		// The reward is set last, because it depends on the final scope and amount.
		m.SetReward(missionConstraints);
		return m;
	}

	/// <summary>
	/// Call this at the start of a run: it clears MATCH progress and the per-match hit and equip
	/// tracking.
	/// </summary>
	public void SetupRun()
	{
		foreach(MissionsManager.Mission m in activeMissions)
		{
			m.Reset();
		}
		
		ResetTracking ();
	}

	public void ProgressMissions(MissionGoal goalType, int amount=1)
	{
		// Zero or negative amounts are ignored. During the tutorial only PLAY_TUTORIAL counts.
		if (amount <= 0)
			return;
		//while in tutorial, you can only complete the tutorial mission, this is to prevent complex logic watching what's happening
		MatchManager mm = MatchManager.Instance ();
		if (mm != null && MatchManager.isInTutorial && goalType != MissionGoal.PLAY_TUTORIAL) {
			return;
		}
			
		List<MissionsManager.Mission> ms = new List<MissionsManager.Mission>();
		foreach(MissionsManager.Mission m in activeMissions)
		{
			if(!m.started)
				continue;
			if(m.goal != goalType)
				continue;
			if(m.IsCompleted())
				continue;
			
			m.Progress(amount);
			
			ms.Add(m);
			
			// The completion counter rises once per mission, because already completed missions
			// are skipped above. Nothing is saved here.
			if(m.IsCompleted())
			{
				numCompletedMissions++;
			}
		}
	}

	/// <summary>
	/// The base is the slot's last stored end, or now plus 6 × (slot+1) hours if none is stored.
	/// The result is stepped forward in 23-hour increments until it lies in the future. For
	/// example, a stored end 30 hours ago gives 7 hours ago, then 16 hours from now, and that value
	/// is stored.
	/// </summary>
	static DateTime NextEndTime(int slot)
	{
		DateTime now = UnbiasedTime.Instance.Now();
		DateTime next = now.AddHours(6 * (slot+1));
		string keyEnd = string.Format("lastMissionEndTime{0}", slot);
		long endDateRaw;
		if (PlayerPrefs.HasKey(keyEnd) && long.TryParse(PlayerPrefs.GetString(keyEnd), out endDateRaw)) {
			next = DateTime.FromFileTime (endDateRaw);
		}
		DateTime endDate = next.AddHours(23);

		while(endDate <= UnbiasedTime.Instance.Now())
		{
			endDate = endDate.AddHours(23);
		}
		PlayerPrefs.SetString(keyEnd, endDate.ToFileTime().ToString());
		return endDate;
	}

	public void ResetTracking()
	{
		equippedIds.Clear ();
		hitPlayers.Clear ();
	}

	/// <summary>
	/// Each item id counts once per match. A rare item also advances EQUIP_RARE before its own
	/// type.
	/// </summary>
	public void EquippedItem(MissionGoal type, Rarity rarity, int id)
	{
		//make sure to not count duplicate equip calls for the same item id during the same match
		if (equippedIds.Contains (id))
			return;

		equippedIds.Add (id);

		if (rarity == Rarity.RARE) {
			ProgressMissions (MissionGoal.EQUIP_RARE);
		}
		ProgressMissions (type);
	}

	public void HitPlayer(PhotonPlayer player, int aiPhotonViewId, MissionGoal type)
	{
		if (player == null)
			return;

		// A later hit on the same target overwrites the recorded weapon type.
		string key = string.Format ("{0}:{1}", player.UserId, aiPhotonViewId);
		hitPlayers [key] = type;
	}

	public void KilledPlayer(PhotonPlayer player, int aiPhotonViewId)
	{
		if (player == null)
			return;

		string key = string.Format ("{0}:{1}", player.UserId, aiPhotonViewId);
		MissionGoal type;
		// A kill with no recorded hit credits nothing. The entry stays until ResetTracking.
		if (hitPlayers.TryGetValue(key, out type)) {
			ProgressMissions (type);
			ProgressMissions (MissionGoal.KILLS);
		}
	}

	public void PromptNotifications(){
		notificationPrompt.SetActive(true);
	}

	public void AcceptNotifications(){
		PlayerPrefs.SetInt ("notificationsAccepted", 1);
		DoNotifications ();
	}

	/// <summary>
	/// Existing notifications are cancelled before any are rescheduled, so calling this again does
	/// not stack them.
	/// </summary>
	public void DoNotifications()
	{
		Notifications.RegisterForNotifications ();
		Notifications.CancelAllNotifications ();
		Notifications.SetUpReturnNotifications ();

		//mission notification
		if (activeMissions != null) {
			DateTime now = UnbiasedTime.Instance.Now ();
			// The current time doubles as the "none found" marker. Only mission ends still in the
			// future are considered.
			DateTime soonestTimeDay = now;
			foreach (Mission m in activeMissions) {
				if (m._endDate > now) {
					if (soonestTimeDay == now || m._endDate < soonestTimeDay) {
						soonestTimeDay = m._endDate;
					}
				}
			}
			if (soonestTimeDay != now) {
				// The delay is truncated to whole minutes; for example, an end 90.5 minutes away
				// schedules at 90.
				Notifications.SetLocalNotification ("You have a new mission available!", (int)soonestTimeDay.Subtract (now).TotalMinutes, true);
			}
		}
	}
}

/*
 * Holds game configuration and social content fetched from two JSON endpoints and exposes them
 * through static accessors. Awake creates default Settings and points both the global slot and the
 * room slot at that one object; Start then forces a settings fetch and a social fetch. A fetched
 * payload replaces only the global copy, while ParseRoomSettings fills a separate room copy that
 * CurrentSettings prefers inside a Photon room. Social data drives the news list and its unread
 * badge, an update prompt and a sequence of alerts, with read and dismissed ids stored in
 * PlayerPrefs.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public partial class ServerSideSettings : MonoBehaviour {
	/// <summary>
	/// Replaced as a whole on each successfully parsed social fetch; until then it is the empty
	/// instance made in Awake, whose arrays are null.
	/// </summary>
	public ServerSideSettings.Social social;
	public static ServerSideSettings.Settings settings;
	/// <summary>
	/// Room-scoped copy returned by CurrentSettings while in a room; set by Awake and
	/// ParseRoomSettings only.
	/// </summary>
	private static ServerSideSettings.Settings roomSettings;
	public static ServerSideSettings _instance;


	// server urls: data is stored in JSON format but URL doesn't have to end in ".json"
	const string settingsUrl = "https://config.example/dbr/settings";
	const string socialUrl = "https://config.example/dbr/social";

	// preferred syntax for conditional definitions: "if USE_OBFUSCATION" rather than "#if USE_OBFUSCATION"
	const bool USE_OBFUSCATION = true;

	// limit the number of times we fetch this json from the server
	float lastFetchTime = -1000;
	/// <summary>
	/// Seconds between unforced fetches; lastFetchTime starts at -1000, so the first call always
	/// passes.
	/// </summary>
	public float fetchLimitSeconds = 600; // 10 minutes

	void Awake() {
		_instance = this;
		settings = new Settings();
		// Both fields now share one object. A later global fetch replaces settings only, so
		// roomSettings keeps this default object until ParseRoomSettings runs.
		roomSettings = settings;
		social = new Social();
		DontDestroyOnLoad(gameObject);
	}

	public static ServerSideSettings Instance() {
		return _instance;
	}

	/// <summary>
	/// Prefers the room copy when in a room, then the global copy, then fresh defaults, so callers
	/// never receive null.
	/// </summary>
	public static Settings CurrentSettings() {
		if (PhotonNetwork.inRoom && roomSettings != null) {
			return roomSettings;
		}
		else if (settings != null) {
			return settings;
		}
		else {
			return new Settings();
		}
	}

	public static void ParseRoomSettings(string settingsJson) {
		Settings newSettings = JsonUtility.FromJson<Settings>(settingsJson);
		if (newSettings != null) {
			roomSettings = newSettings;
		}
		else {
			roomSettings = settings;
		}
	}

	[Serializable]
	public partial class Settings {
		public bool allowRequestSetup;
		public float ammoDropRate;
		public float healthDropRate;
		public float smgDropRate;
		public float shotgunDropRate;
		public float rifleDropRate;
		public bool alternateGameEndMethod;
		public bool lootSetupRecovery_onJoin;
		public float extra_commonDropRate;
		public float extra_uncommonDropRate;
		public float extra_rareDropRate;
		public string[] sms;
		public float extra_weaponDropRate;
		public float extra_clothingDropRate;
		public float extra_consumableDropRate;
		public bool lootSetupRecovery;
		/// <summary>
		/// Pairs of strings swapped by ToJson and FromJson; each entry needs at least two elements,
		/// because index 1 is read.
		/// </summary>
		public static string[][] obfuscators;
		public bool crossPlay;
		public bool allowRequestOnComparison;
		public bool allowTeamBasedModes;
		public float weaponDropRate;
		public float clothingDropRate;
		public float consumableDropRate;
		public float healAmount;
		public bool resurrect;
		public bool safeResurrect;
		public bool antiPickupPooling;
		public int extra_numDrops;
		public bool closeFullRooms;
		public bool forceSpawns;
		public bool safeForceSpawns;
		public bool masterLootRecovery;
		public bool otherLootRecovery;
		public bool safeLootRecovery;
		public int offlineMatchmakingLength;
		public int onlineMatchmakingLength;
		public float pistolDamageMultiplier;
		public float smgDamageMultiplier;
		public float shotgunDamageMultiplier;
		public float rifleDamageMultiplier;
		public string[] itemBlacklist;
		public float[] zoneDamages;
		public float[] zoneStartTimes;
		public float[] zoneShrinkTimes;
		public float[] zoneRadii;
		public int maxPlayers_map1;
		public int maxPlayers_map2;
		public int maxPlayers_map3;
		public int maxPlayers_map4;
		public bool doJoinPrompts;
		public bool pa_and;
		public float hitSpeedPenalty;
		public bool ammoRecovery;
		public bool networkKeepAlive;
		public bool chatKeepAlive;
		public float pistolDropRate;
		public float backpackDropRate;
		public float shoesDropRate;
		public float beltDropRate;
		public float legArmorDropRate;
		public float maskDropRate;
		public float headArmorDropRate;
		public float jacketDropRate;
		public float bodyArmorDropRate;
		public float glovesDropRate;
		public float grenadeDropRate;
		public int maxPlayers;
		public int maxAiPlayers;
		public int maxAiPlayers_map1;
		public int maxAiPlayers_map2;
		public int maxAiPlayers_map3;
		public int maxAiPlayers_map4;
		public bool sm;
		public bool sm2;
		public float performanceCutoff;
		public bool shouldShowXmasOffer;
		public bool allowSharing2;
		public bool closeOnResurrect;

		static Settings() {
			// An empty array makes the swap loops run zero times until something assigns pairs.
			obfuscators = new string[0][];
		}

		public Settings() {
			// instantiate some default values, if we only get a partial JSON set, they won't all get clobbered
			pistolDamageMultiplier = 1.0f;
			smgDamageMultiplier = 1.0f;
			shotgunDamageMultiplier = 1.0f;
			rifleDamageMultiplier = 1.0f;

			weaponDropRate = 2.2f;
			clothingDropRate = 3.0f;
			consumableDropRate = 2.0f;

			pistolDropRate = .7f;
			smgDropRate = 3.0f;
			shotgunDropRate = 2.0f;
			rifleDropRate = 1.0f;

			backpackDropRate = 1.2f;
			shoesDropRate = 0.22f;
			beltDropRate = 0.75f;
			legArmorDropRate = 0.75f;
			maskDropRate = 0.4f;
			headArmorDropRate = 0.4f;
			jacketDropRate = 0.5f;
			bodyArmorDropRate = 0.5f;
			glovesDropRate = 0.3f;

			ammoDropRate = 1.0f;
			healthDropRate = 2.0f;
			grenadeDropRate = 2.0f;

			extra_weaponDropRate = 1.0f;
			extra_clothingDropRate = 3.0f;
			extra_consumableDropRate = 2.0f;

			extra_commonDropRate = 3.0f;
			extra_uncommonDropRate = 2.0f;
			extra_rareDropRate = 1.0f;

			itemBlacklist = new string[0];

			// safe zone settings - global defaults
			zoneDamages = new float[] { 0.01f, 0.018f, 0.025f, 0.04f, 0.08f, 0.12f, 0.20f };
			// Array lengths differ (7 damages, 6 start times, 5 shrink times, 8 radii), and a JSON
			// array replaces the whole default array.
			zoneStartTimes = new float[] { 30, 20, 20, 30, 45, 45 };
			zoneShrinkTimes = new float[] { 30, 25, 20, 15, 10 };
			zoneRadii = new float[] { 120f, 80f, 60f, 32f, 12f, 6f, 3f, 0f };
			onlineMatchmakingLength = 20;
			offlineMatchmakingLength = 12;
			maxPlayers = 14;
			maxAiPlayers = 13;

			maxPlayers_map1 = 16;
			maxAiPlayers_map1 = 15;

			maxPlayers_map2 = 16;
			maxAiPlayers_map2 = 15;

			maxPlayers_map3 = 16;
			maxAiPlayers_map3 = 15;

			maxPlayers_map4 = 16;
			maxAiPlayers_map4 = 15;

			doJoinPrompts = true;

			sm = true;
			sm2 = true;
			pa_and = true;
			sms = new string[] {"gr1.06"};
			closeFullRooms = true;

			// used to control our resurrection behavior with flags
			resurrect = true;
			safeResurrect = true;

			// network and lootRecovery - flags for both of these!
			forceSpawns = true;
			safeForceSpawns = true;
			masterLootRecovery = true;
			otherLootRecovery = true;
			safeLootRecovery = true;

			healAmount = 0.4f;

			crossPlay = true;

			hitSpeedPenalty = 0.3f;

			lootSetupRecovery = true;
			lootSetupRecovery_onJoin = true;

			ammoRecovery = true;

			networkKeepAlive = true;
			chatKeepAlive = true;

			allowTeamBasedModes = true;

			performanceCutoff = 10000f;

			antiPickupPooling = true;

			alternateGameEndMethod = true;

			allowRequestSetup = true;
			allowRequestOnComparison = true;
		}

		public string ToJson() {
			string serialized = JsonUtility.ToJson(this, true);
			if (USE_OBFUSCATION) {
				foreach (string[] obfuscator in obfuscators) {
					// Pairs are applied in list order, replacing each entry's first string with
					// its second; FromJson uses the same order with the two sides swapped.
					serialized = serialized.Replace(obfuscator[0], obfuscator[1]);
				}
			}
			return serialized;
		}

		public static Settings FromJson(string json) {
			if (USE_OBFUSCATION) {
				foreach (string[] obfuscator in obfuscators) {
					json = json.Replace(obfuscator[1], obfuscator[0]);
				}
			}
			return JsonUtility.FromJson<Settings>(json);
		}

		public bool UsePopupAds() {
			return pa_and;
		}

		public bool UseStealthMode() {
			// A null or empty list disables the mode without querying the game version.
			if (sms == null || sms.Length == 0) {
				return false;
			}
			string versionReq = NetworkManagerTorrinex.Instance().GameVersion();
			// Exact, case-sensitive match of the running game version against any listed entry.
			foreach (string smVersion in sms) {
				if (string.Equals(smVersion, versionReq)) {
					return true;
				}
			}
			return false;
		}

		public int MaxGameLobbyCapacity() {
			int maxCapacity = 100;
			// Takes the smallest SOLO capacity over level indices 0 to 4, starting from 100, and
			// reads each value through CurrentSettings(), so inside a room the room copy is used.
			for (int i = 0; i < 5; i++) {
				maxCapacity = Mathf.Min(
					maxCapacity,
					CurrentSettings().MaxPlayers(i, GameType.SOLO)
				);
			}
			return maxCapacity;
		}

		public int MaxPlayers(int forLevel, GameType andGameType) {
			// Map 1's value is the default for any level index that is not MAP2, MAP3 or MAP4.
			int maxPlayers = maxPlayers_map1;
			switch((Level)forLevel) {
				case Level.MAP2:
					maxPlayers = maxPlayers_map2;
					break;
				case Level.MAP3:
					maxPlayers = maxPlayers_map3;
					break;
				case Level.MAP4:
					maxPlayers = maxPlayers_map4;
					break;
			}
			maxPlayers = 20;
			// Rounds down to whole teams using integer division; for example, 18 for SQUAD gives
			// 18/4 = 4, then 4*4 = 16, and for DUO 18 stays 18.
			if (andGameType == GameType.DUO) {
				maxPlayers = Mathf.FloorToInt(maxPlayers / 2) * 2;
			}
			else if (andGameType == GameType.SQUAD) {
				maxPlayers = Mathf.FloorToInt(maxPlayers / 4) * 4;
			}
			return maxPlayers;
		}

		public int MaxAiPlayers(int forLevel) {
			return 20;
		}

		public bool ShouldShowXmasOffer() {
			return shouldShowXmasOffer;
		}

		public bool AllowSharing(bool forReward = false) {
			// Sharing for a reward is refused whatever allowSharing2 holds.
			if (forReward) {
				return false;
			}
			return allowSharing2;
		}
	}

	public void FetchSettings (bool force = false) {
		// The timestamp is taken when the request starts, so a failed fetch still blocks retries;
		// for example, a fetch at t=100 allows the next unforced one only after t=700.
		if (force || Time.time > lastFetchTime + fetchLimitSeconds) {
			StartCoroutine(_fetchSettings());
			lastFetchTime = Time.time;
		}
	}

	private IEnumerator _fetchSettings() {
		// set all possible caching headers to zero
		Dictionary<string, string> headers = new Dictionary<string, string>();
		headers.Add("Cache-Control", "no-cache, no-store, must-revalidate");	// HTTP 1.1.
		headers.Add("Pragma", "no-cache");	// HTTP 1.0.
		headers.Add("Expires", "0");		// Proxies.
		// attach a random number to the URL to completely avoid caching
		WWW www = new WWW(string.Format("{0}?t={1}", settingsUrl, UnityEngine.Random.value), new byte[1], headers);
		yield return Util.WWWTimeout(www, delegate() {
			Settings newSettings = Settings.FromJson(www.text);
			if (newSettings != null) {
				settings = newSettings;

				NetworkManagerTorrinex.Instance().SplitPlay(!settings.crossPlay);
			}
		}, delegate() {
		});
	}

	// social interface!

	public GameObject updateWindow;
	public Text updateTitle;
	public Text updateBody;

	public GameObject alertWindow;
	public Text alertTitle;
	public Text alertBody;
	int currentAlertId = -1;

	public GameObject newsNotification;
	public Text newsBody;
	public Text notificationCount;
	int highestNewsId = -1;

	bool dismissedThisRun = false;

	void Start() {
		FetchSettings(true);
		FetchSocial();
	}

	public void FetchSocial () {
		StartCoroutine(_fetchSocial());
	}

	private IEnumerator _fetchSocial() {
		// set all possible caching headers to zero
		Dictionary<string, string> headers = new Dictionary<string, string>();
		headers.Add("Cache-Control", "no-cache, no-store, must-revalidate");	// HTTP 1.1.
		headers.Add("Pragma", "no-cache");	// HTTP 1.0.
		headers.Add("Expires", "0");		// Proxies.
		// attach a random number to the URL to completely avoid caching
		WWW www = new WWW(string.Format("{0}?t={1}", socialUrl, UnityEngine.Random.value), new byte[1], headers);
		yield return Util.WWWTimeout(www, delegate() {
			// After the social data is replaced, news is refreshed first, and alerts are shown
			// only when no update prompt was opened.
			Social newSocial = Social.FromJson(www.text);
			if (newSocial != null) {
				social = newSocial;
				UpdateNews();
				if (!DoUpdatePrompts()) {
					DoAlerts();
				}
			}
		}, delegate() {
		});
	}

	public bool DoUpdatePrompts() {
		// Once the prompt is dismissed, it stays hidden for the rest of this run, because the
		// object survives scene loads.
		if (dismissedThisRun || social == null || social.updatePrompt == null) {
			return false;
		}
		Social.UpdatePrompt prompt = social.updatePrompt;
		float thisVersionNum;
		float targetVersionNum;
		// Both version strings lose any leading 'd' and 'r' characters before float parsing; for
		// example, "dr1.07" against a game version "dr1.05" compares 1.07 > 1.05 and shows the
		// prompt. A missing field or a parse failure shows nothing.
		if (!string.IsNullOrEmpty(prompt.version) && prompt.title != null && prompt.body != null &&
			float.TryParse(NetworkManagerTorrinex.Instance().GameVersion().TrimStart('d', 'r'), out thisVersionNum) &&
			float.TryParse(prompt.version.TrimStart('d', 'r'), out targetVersionNum) &&
			targetVersionNum > thisVersionNum) {

			updateTitle.text = Localizer.Translate(prompt.title);
			updateBody.text = string.Format("\n{0}", Localizer.Translate(prompt.body));
			updateWindow.SetActive(true);
			return true;
		}
		return false;
	}

	public void DismissUpdatePrompt(bool goToStore) {
		dismissedThisRun = true;
		SoundManager.PlaySound2D(GameSound.Menu_Forward);
		updateWindow.SetActive(false);
		if (goToStore) {
			Application.OpenURL("https://play.google.com/store/apps/details?id=com.garsarel.dinosbattleroyale");
		}
		// Alerts held back while the prompt was open are shown after a short wait.
		StartCoroutine(WaitThenDoAlerts());
	}

	public void DoAlerts() {
		if (social == null || social.alerts == null || social.alerts.Length == 0) {
			return;
		}
		List<Social.Alert> allAlerts = new List<Social.Alert>(social.alerts);
		// Sorted by ascending id, so the oldest undismissed alert is shown first.
		allAlerts.Sort(
			delegate(Social.Alert a1, Social.Alert a2) {
				return a1.id.CompareTo(a2.id);
			}
		);
		int highestAlertId = PlayerPrefs.GetInt("dismissedAlertId", -1);
		// Example: ids 3, 5 and 7 with stored 3 show 5; dismissing stores 5 and the next pass
		// shows 7; after 7 nothing is shown.
		foreach (Social.Alert a in allAlerts) {
			if (a.id > highestAlertId) {
				currentAlertId = a.id;
				alertTitle.text = Localizer.Translate(a.title);
				alertBody.text = string.Format("\n{0}", Localizer.Translate(a.body));
				alertWindow.SetActive(true);
				break;
			}
		}
	}

	public void DismissAlert() {
		// The stored id only ever increases.
		if (currentAlertId > PlayerPrefs.GetInt("dismissedAlertId", -1)) {
			PlayerPrefs.SetInt("dismissedAlertId", currentAlertId);
		}
		StartCoroutine(WaitThenDoAlerts());
	}

	private IEnumerator WaitThenDoAlerts() {
		yield return Util.WaitForSeconds(0.5f, 0.1f);
		DoAlerts();
	}

	public void UpdateNews() {
		if (social == null || social.news == null || social.news.Length == 0) {
			return;
		}
		List<Social.News> allNews = new List<Social.News>(social.news);
		allNews.Sort(
			delegate(Social.News n1, Social.News n2) {
				// Newest date first.
				return DateTime.Compare(n2._date, n1._date);
			}
		);

		// The highest id across stored and fetched news is kept in memory only and is persisted
		// later by MarkNewsRead.
		highestNewsId = PlayerPrefs.GetInt("highestNewsId", -1);
		foreach (Social.News n in allNews) {
			if (n.id > highestNewsId) {
				highestNewsId = n.id;
			}
		}

		// set the news screen text
		string newsText = "\n";
		foreach (Social.News n in allNews) {
			newsText = string.Format("{0}{1}\n", newsText, n.Stringify());
		}
		newsBody.text = newsText;

		// show the notification if necessary
		int highestSeenId = PlayerPrefs.GetInt("highestNewsId", -1);
		int unreadCount = 0;
		foreach (Social.News n in allNews) {
			// Example: stored id 4 with news ids 3, 5 and 6 gives an unread count of 2 and
			// highestNewsId 6.
			if (n.id > highestSeenId) {
				unreadCount++;
			}
		}
		if (unreadCount > 0) {
			newsNotification.SetActive(true);
			notificationCount.text = unreadCount.ToString();
		}
		else {
			newsNotification.SetActive(false);
		}
	}

	public void MarkNewsRead() {
		// Persists only while the badge is visible, and never lowers the stored id.
		if (newsNotification.activeSelf) {
			newsNotification.SetActive(false);
			if (highestNewsId > PlayerPrefs.GetInt("highestNewsId", -1)) {
				PlayerPrefs.SetInt("highestNewsId", highestNewsId);
			}
		}
	}

	[Serializable]
	public partial class Social {
		/// <summary>
		/// Fields are filled by JsonUtility; a missing array stays null, which the news, alert and
		/// prompt code each check.
		/// </summary>
		public ServerSideSettings.Social.News[] news;
		public ServerSideSettings.Social.Alert[] alerts;
		public ServerSideSettings.Social.UpdatePrompt updatePrompt;

		public Social() {

		}

		[Serializable]
		public partial class News {
			/// <summary>
			/// JsonUtility does not serialize DateTime, so the value travels in date as a Windows
			/// file time, and ToJson and FromJson convert between the two.
			/// </summary>
			public System.DateTime _date;
			public int id;
			public long date;
			public string title;
			public string body;

			public News() {

			}

			public string Stringify() {
				DateTime now = UnbiasedTime.Instance.Now();
				TimeSpan elapsed = now.Subtract(_date);
				string dateStr;
				// A date in the future also gives zero or negative days and shows "(Today)".
				if (elapsed.Days <= 0) {
					dateStr = "(Today)";
				}
				else if (elapsed.Days == 1) {
					dateStr = "(Yesterday)";
				}
				else {
					dateStr = string.Format("({0} days ago)", elapsed.Days);
				}

				string newsTitle = Localizer.Translate(title);
				// The size tags are rich-text markup interpreted by the UI Text component.
				string newsBody = string.Format("<size=20>{0}</size>", Localizer.Translate(body));

				return string.Format("{0} <size=12>{1}</size>\n\n{2}\n", newsTitle, dateStr, newsBody);
			}
		}

		[Serializable]
		public partial class Alert {
			public int id;
			public string title;
			public string body;

			public Alert() {

			}
		}

		[Serializable]
		public partial class UpdatePrompt {
			public string version;
			public string title;
			public string body;

			public UpdatePrompt() {

			}
		}

		public string ToJson() {
			foreach (News n in news) {
				if (n == null) {
					continue;
				}
				// Copies each date into the serializable field before writing, skipping null
				// entries.
				n.date = n._date.ToFileTime();
			}
			return JsonUtility.ToJson(this, true);
		}

		public static Social FromJson(string json) {
			Social social = JsonUtility.FromJson<Social>(json);
			if (social != null && social.news != null) {
				foreach (News n in social.news) {
					if (n == null) {
						continue;
					}
					// FromFileTime returns local time, which Stringify compares against the
					// current time.
					n._date = System.DateTime.FromFileTime(n.date);
				}
			}
			return social;
		}
	}

}

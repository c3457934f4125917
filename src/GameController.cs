/*
 * Holds the player's persistent progress in static fields mirrored to PlayerPrefs, loads it in
 * Awake, and repairs cosmetic selections that point at locked items in DoSanityCheck after Start
 * or a data reload. Mutators such as GetCoins, the Upgrade methods and the Select methods write
 * PlayerPrefs immediately. Save flushes PlayerPrefs, takes a snapshot and flags it dirty when it
 * differs from the last one, and CloudSaveLoop uploads flagged data every three seconds outside
 * matches. A separate manual backup and restore path signs the user in through Unity's Social API,
 * confirms through one shared prompt panel, and sends DynamoDB-style JSON through DDBHelper, then
 * writes restored fields back into the statics and PlayerPrefs. XP and level conversion uses
 * cumulative thresholds that Awake builds from levelXpSteps.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using System.Collections.Generic;
using System;
using System.Text;

public partial class GameController : MonoBehaviour
{
    /// <summary>
    /// Loaded from the JSON stored under the playerStats PlayerPrefs key; Awake puts a fresh Stats
    /// here when that parse yields null, while ReloadValuesFromPlayerPrefs keeps the current object
    /// in that case.
    /// </summary>
    public static GameController.Stats playerStats;
    public static int armorLevel;
    public static int speedLevel;
    public static int coinMultLevel;
    public static int numGems;
    public static int ammoLevel;
    /// <summary>
    /// Cumulative XP needed to reach each level index, filled in Awake as running sums of
    /// levelXpSteps; XpToLevel, LevelToXp and ProgressToNextLevelNormalized need Awake to have run
    /// first.
    /// </summary>
    private static int[] levelXpTotals;
    public static int selectedEmblemId;
    public static int matchesRun;
    public static int selectedEmoteType;
    public static int earnableCoins;
    /// <summary>
    /// Upper bound enforced by AddEarnableCoins, and the value used when no earnableCoins entry is
    /// stored yet.
    /// </summary>
    public static int earnableCoinsLimit = 100;
    public static int menuTutorialStatus;
    public static int numCoins;
    public static string defaultHeadId;
    /// <summary>
    /// Stored as 0 or 1 by SetEarnableCoinsBonus; IsEarnableCoinsBonusEnabled treats only 1 as on.
    /// </summary>
    private static int earnableCoinsBonus;
    /// <summary>
    /// Hardware score computed once in Awake by blending memory and CPU figures.
    /// </summary>
    public static int performanceRating;
    /// <summary>
    /// Callback for the single shared cloud prompt; each ShowCloudPrompt call replaces it, and
    /// OnCloudPromptAccept runs whichever was stored last.
    /// </summary>
    private System.Action cloudPromptAcceptAction;
    /// <summary>
    /// Inspector-set clothing ids that Awake marks as unlocked by writing 1 to each key that is not
    /// stored yet.
    /// </summary>
    public string[] defaultUnlockedShirtIds = new string[0];
    public string[] defaultUnlockedPantIds = new string[0];
    /// <summary>
    /// Static copies of the inspector fields below, written in Awake so code without a
    /// GameController reference can read them.
    /// </summary>
    public static float GlobalWeaponRangeMultiplier = 1f;
    public static float GlobalWeaponSpeedMultiplier = 1f;
    public static Material arStencilMaterial;
    public float globalWeaponRangeMultiplier = 1f;
    public float globalWeaponSpeedMultiplier = 1f;
    public Material _arStencilMaterial;
    public BestScoresUI bestScoresUI;
    public GameObject cloudPrompt;
    public GameObject cloudMessage;
    public Text cloudPromptText;
    public Text cloudMessageText;

    static GameController _instance;
    /// <summary>
    /// Cached after the first lookup; FindObjectOfType runs again only while the cache is null, and
    /// the getter returns null when no GameController is loaded.
    /// </summary>
    public static GameController Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = FindObjectOfType<GameController>();
            }

            return _instance;
        }
    }

    /// <summary>
    /// JsonUtility needs the Serializable attribute and public fields to map this class; counters
    /// absent from the stored JSON keep their default of 0.
    /// </summary>
    [System.Serializable]
    public class Stats
    {
        public int onlineFirstPlaces;
        public int onlineSecondPlaces;
        public int onlineThirdPlaces;
        public int onlineKills;
        public int onlineMatches;
        public int offlineEasyWins;
        public int offlineMediumWins;
        public int offlineHardWins;
        public int offlineProWins;
        public int offlineKills;
        public int offlineMatches;

        public Stats()
        {
        }
    }

    /// <summary>
    /// Reloads the statics from PlayerPrefs before refreshing the menu, so MenuStart redraws from
    /// the new values rather than the old ones.
    /// </summary>
    public void DidUpdateGameData()
    {
        ReloadValuesFromPlayerPrefs();
        MenuStart.Instance.Refresh();
    }

    /// <summary>
    /// Rereads the keys that Awake reads, reloads trophy and achievement data, and ends with
    /// DoSanityCheck, passing fromCloud true on to AchievementTracker.ProcessPreexistingData.
    /// </summary>
    void ReloadValuesFromPlayerPrefs()
    {
        aimAssist = PlayerPrefs.GetInt("aimAssist", 1) == 1;
        enabledHaptics = PlayerPrefs.GetInt("enabledHaptics", 1) == 1;
        gameInvites = PlayerPrefs.GetInt("gameInvites", 0) == 1;

        numCoins = PlayerPrefs.GetInt("numCoins", 40);
        earnableCoins = PlayerPrefs.GetInt("earnableCoins", earnableCoinsLimit);
        earnableCoinsBonus = PlayerPrefs.GetInt("earnableCoinsBonus", 0);
            numGems = PlayerPrefs.GetInt("numGems", 100);
        speedLevel = PlayerPrefs.GetInt("speedLevel", 0);
        armorLevel = PlayerPrefs.GetInt("armorLevel", 0);
        ammoLevel = PlayerPrefs.GetInt("ammoLevel", 0);
        coinMultLevel = PlayerPrefs.GetInt("coinMultLevel", 0);
        matchesRun = PlayerPrefs.GetInt("matchesRun", 0);
        selectedEmoteType = PlayerPrefs.GetInt("selectedEmoteType", 0);
        selectedEmblemId = PlayerPrefs.GetInt("selectedEmblem", 0);
        menuTutorialStatus = PlayerPrefs.GetInt("menuTutorialStatus", 0);

        TrophyRoadManager.Load();
        AchievementTracker.ReloadStatsFromPlayerPrefs();

        // When FromJson yields null, the current playerStats object is kept instead of being
        // replaced.
        Stats p = JsonUtility.FromJson<Stats>(PlayerPrefs.GetString("playerStats", string.Empty));
        if (p != null)
        {
            playerStats = p;
        }

        DoSanityCheck(fromCloud: true);
    }

    /// <summary>
    /// Replaces selections that point at locked items: the head falls back to defaultHeadId, the
    /// emote to type 5 and the emblem to id 0. SelectEmoteType and SelectEmblem each end in Save,
    /// so an emote or emblem repair also flushes PlayerPrefs and may mark the cloud data dirty.
    /// </summary>
    void DoSanityCheck(bool fromCloud = false)
    {
        if (!BodyPart.IsUnlocked(Head.SelectedHeadId()))
        {
            // Writes the key directly instead of going through a select method, so a head repair
            // alone triggers no Save.
            PlayerPrefs.SetString("selectedHead", defaultHeadId);
        }

        if (!Emote.IsUnlocked(selectedEmoteType))
        {
            SelectEmoteType(5);
        }

        // Runs after the emote check and before the emblem check, so it sees the emote already
        // repaired but the emblem as stored.
        AchievementTracker.ProcessPreexistingData(fromCloud);

        if (!Emblem.IsUnlocked(selectedEmblemId))
        {
            SelectEmblem(0);
        }

        TrophyRoadManager.VerifyUnlocks();
    }

    public static GameType SelectedGameType
    {
        get
        {
            return _selectedGameType;
        }
        set
        {
            _selectedGameType = value;
        }
    }

    /// <summary>
    /// When no user is signed in, accepting the first prompt starts sign-in, and a successful
    /// sign-in shows a second confirmation before StoreSaveState runs; a user who is already signed
    /// in sees only that second confirmation.
    /// </summary>
    public void OnBackupUnlockablesPressed()
    {
        SoundManager.PlaySound2D(GameSound.Menu_Forward);

        if (Social.Active.localUser == null || !Social.Active.localUser.authenticated)
        {
            ShowCloudPrompt(Localizer.String("gr_194", false, "Google Play") + " " + Localizer.String("gr_198"), () => {
                AuthenticateForBackup();
            });
        }
        else
        {
            OnAuthenticatedForBackup();
        }
    }

    /// <summary>
    /// Follows the same two-step flow as backup but ends in RestoreSaveState.
    /// </summary>
    public void OnRestoreUnlockablesPressed()
    {
        SoundManager.PlaySound2D(GameSound.Menu_Forward);

        if (Social.Active.localUser == null || !Social.Active.localUser.authenticated)
        {
            ShowCloudPrompt(Localizer.String("gr_195", false, "Google Play") + " " + Localizer.String("gr_198"), () => {
                AuthenticateForRestore();
            });
        }
        else
        {
            OnAuthenticatedForRestore();
        }
    }

    /// <summary>
    /// Matches the typed attribute JSON of a DynamoDB GetItem response so that JsonUtility can map
    /// it: each attribute is an object whose single field names its type, and numbers arrive as
    /// strings.
    /// </summary>
    [System.Serializable]
    public class DBRestoreResponse
    {
        public ItemData Item;

        public DBRestoreResponse() { }

        [System.Serializable]
        public class ItemData
        {
            public Integer ammoLevel;
            public Integer armorLevel;
            public Integer coinMultLevel;
            public Integer speedLevel;
            public StringSet clothingList;
            public StringSet friendsList;
            public Integer coins;
            public Integer gems;
            public Integer xp;
            public String friendId;

            public ItemData() { }

            /// <summary>
            /// Inside ItemData the name String refers to this wrapper, not System.String.
            /// </summary>
            [System.Serializable]
            public class String
            {
                public string S;

                public String() { }
            }

            /// <summary>
            /// N holds the number as text; OnSaveStateRestored converts it with int.Parse.
            /// </summary>
            [System.Serializable]
            public class Integer
            {
                public string N;

                public Integer() { }
            }

            [System.Serializable]
            public class StringSet
            {
                public string[] SS;

                public StringSet() { }
            }
        }
    }

    /// <summary>
    /// Signs in through Social.localUser; a reported success whose id equals "1000" is handled like
    /// a failed sign-in and shows the error message instead of continuing.
    /// </summary>
    public void AuthenticateForBackup() 
    {
        Social.localUser.Authenticate((bool success) =>
        {
            if (success && !string.Equals(Social.localUser.id, "1000"))
            {
                OnAuthenticatedForBackup();
            }
            else
            {
                ShowCloudMessage(Localizer.String("gr_199"));
            }
        });
    }
    public void AuthenticateForRestore()
    {
        Social.localUser.Authenticate((bool success) =>
        {
            if (success && !string.Equals(Social.localUser.id, "1000"))
            {
                OnAuthenticatedForRestore();
            }
            else
            {
                ShowCloudMessage(Localizer.String("gr_199"));
            }
        });
    }

    public void OnAuthenticatedForBackup() {
        ShowCloudPrompt(Localizer.String("gr_200"), () =>
        {
            StoreSaveState();
        });
    }

    public void OnAuthenticatedForRestore()
    {
        ShowCloudPrompt(Localizer.String("gr_200"), () =>
        {
            RestoreSaveState();
        });
    }

    /// <summary>
    /// Stores the action before showing the panel, so the accept button runs the action that
    /// belongs to the text on screen.
    /// </summary>
    void ShowCloudPrompt(string message, Action acceptAction) {
        cloudPromptText.text = message;
        cloudPromptAcceptAction = acceptAction;
        cloudPrompt.SetActive(true);
    }

    void ShowCloudMessage(string message)
    {
        cloudMessageText.text = message;
        cloudMessage.SetActive(true);
    }

    /// <summary>
    /// Closes both panels before invoking the action, so a prompt or message that the action opens
    /// stays visible instead of being closed right away.
    /// </summary>
    public void OnCloudPromptAccept()
    {
        SoundManager.PlaySound2D(GameSound.Menu_Forward);
        CloseCloudPanels();
        if (cloudPromptAcceptAction != null)
        {
            cloudPromptAcceptAction();
        }
    }

    public void OnCloudPromptCancel()
    {
        SoundManager.PlaySound2D(GameSound.Menu_Back);
        CloseCloudPanels();
    }

    /// <summary>
    /// Hides both panels together, so accepting or cancelling also dismisses any result message
    /// still showing.
    /// </summary>
    void CloseCloudPanels()
    {
        cloudPrompt.SetActive(false);
        cloudMessage.SetActive(false);
    }

    /// <summary>
    /// Builds a PutItem-style request by hand: user-supplied strings go through JsonEscape, numbers
    /// are inserted as text in N fields, and the item key is "AND:" followed by the social user id,
    /// the same key RestoreSaveState reads.
    /// </summary>
    public void StoreSaveState()
    {
        // Inserted as-is as the SS value, so it has to be a JSON array already; a value equal to
        // "[]" leaves the attribute out.
        string friendsList = NetworkManagerTorrinex.Instance().FriendsListMarshalled();

        string prefix = "EDITOR";
        string userId = "0";
        string userName = PlayerPrefs.GetString("playerName", "unknown");
        // Captured before userName is overwritten below, so displayName keeps the local playerName
        // while userName takes the social account name.
        string displayName = userName;

        userId = Social.localUser.id;
        userName = Social.Active.localUser.userName;
        prefix = "AND";

        // Placeholder {13} receives either the whole friendsList attribute with its trailing comma
        // or an empty string, and the object stays valid either way. The xp attribute comes from
        // the highScore key.
        string data = string.Format("{{\"Item\": {{\"userId\" : {{ \"S\": \"{0}\" }}," +
            "{13}" +
            "\"ammoLevel\" : {{ \"N\": \"{2}\" }}," +
            "\"armorLevel\" : {{ \"N\": \"{3}\" }}," +
            "\"coinMultLevel\" : {{ \"N\": \"{4}\" }}," +
            "\"speedLevel\" : {{ \"N\": \"{5}\" }}," +
            "\"userName\" : {{ \"S\": \"{6}\" }}," +
            "\"displayName\" : {{ \"S\": \"{12}\" }}," +
            "\"coins\" : {{ \"N\": \"{7}\" }}," +
            "\"gems\" : {{ \"N\": \"{8}\" }}," +
            "\"xp\" : {{ \"N\": \"{9}\" }}," +
            "\"trophyUnlocked\" : {{ \"N\": \"{10}\" }}," +
            "\"friendId\" : {{ \"S\": \"{11}\" }}" +
            "}},\"TableName\": \"GunsRoyale\"}}",
            JsonEscape(prefix + ":" + userId),
            "",
            ammoLevel,
            armorLevel,
            coinMultLevel,
            speedLevel,
            JsonEscape(userName),
            numCoins,
            numGems,
            PlayerPrefs.GetInt("highScore", 0),
            PlayerPrefs.GetInt("trophyUnlocked", 0),
            JsonEscape(PlayerPrefs.GetString("friendId")),
            JsonEscape(displayName),
            (!string.Equals(friendsList, "[]") ? string.Format("{0}", string.Format("\"friendsList\" : {{ \"SS\": {0} }},", friendsList)) : string.Empty)
            );
        
        // The result arrives later, through the OnSaveStateStored callback.
        DDBHelper.DynamoDBHTTP.Instance().SendWWWRequest(DDBHelper.DBOperation.PUT, data, OnSaveStateStored);
    }

    public void RestoreSaveState()
    {
        string prefix = "EDITOR";
        string userId = "0";
        userId = Social.localUser.id;
        prefix = "AND";

        // A key-only request; the doubled braces are string.Format escapes that produce literal
        // braces.
        string data = string.Format("{{\"Key\": {{\"userId\" : {{ \"S\": \"{0}\" }}}},\"TableName\": \"GunsRoyale\"}}", JsonEscape(prefix + ":" + userId));

        DDBHelper.DynamoDBHTTP.Instance().SendWWWRequest(DDBHelper.DBOperation.GET, data, OnSaveStateRestored);
    }

    private static string JsonEscape(string value)
    {
        if (value == null)
        {
            return string.Empty;
        }

        StringBuilder sb = new StringBuilder(value.Length);
        foreach (char c in value)
        {
            switch (c)
            {
                case '"': sb.Append("\\\""); break;
                case '\\': sb.Append("\\\\"); break;
                default:
                    if (c < 0x20)
                    {
                        sb.AppendFormat("\\u{0:x4}", (int)c);
                    }
                    else
                    {
                        sb.Append(c);
                    }
                    break;
            }
        }
        return sb.ToString();
    }

    /// <summary>
    /// A null response or any status other than 200 counts as a failure.
    /// </summary>
    void OnSaveStateStored(WWW response)
    {
        if (response != null && Util.GetResponseCode(response) == 200)
        {
            SoundManager.PlaySound2D(GameSound.Menu_Results_Regular);
            ShowCloudMessage(Localizer.String("gr_211"));
        }
        else
        {
            SoundManager.PlaySound2D(GameSound.Menu_Error);
            ShowCloudMessage(Localizer.String("gr_212"));
        }
    }

    /// <summary>
    /// Success requires status 200 and a non-empty body. Each attribute is applied only when it is
    /// present and non-empty, so attributes missing from the stored item leave local values
    /// unchanged. Attributes are written one at a time, so if int.Parse throws on non-numeric text,
    /// the ones applied before it stay written.
    /// </summary>
    void OnSaveStateRestored(WWW response)
    {
        if (response != null && Util.GetResponseCode(response) == 200 && !string.IsNullOrEmpty(response.text))
        {
            DBRestoreResponse dbResponse = JsonUtility.FromJson<DBRestoreResponse>(response.text);

            if (dbResponse != null)
            {
                if (dbResponse.Item != null)
                {
                    if (dbResponse.Item.ammoLevel != null && !string.IsNullOrEmpty(dbResponse.Item.ammoLevel.N))
                    {
                        ammoLevel = int.Parse(dbResponse.Item.ammoLevel.N);
                        PlayerPrefs.SetInt("ammoLevel", ammoLevel);
                    }
                    if (dbResponse.Item.armorLevel != null && !string.IsNullOrEmpty(dbResponse.Item.armorLevel.N))
                    {
                        armorLevel = int.Parse(dbResponse.Item.armorLevel.N);
                        PlayerPrefs.SetInt("armorLevel", armorLevel);
                    }
                    if (dbResponse.Item.coinMultLevel != null && !string.IsNullOrEmpty(dbResponse.Item.coinMultLevel.N))
                    {
                        coinMultLevel = int.Parse(dbResponse.Item.coinMultLevel.N);
                        PlayerPrefs.SetInt("coinMultLevel", coinMultLevel);
                    }
                    if (dbResponse.Item.speedLevel != null && !string.IsNullOrEmpty(dbResponse.Item.speedLevel.N))
                    {
                        speedLevel = int.Parse(dbResponse.Item.speedLevel.N);
                        PlayerPrefs.SetInt("speedLevel", speedLevel);
                    }

                    // Each restored id is passed to AddFriend; nothing here clears the existing
                    // list first.
                    if (dbResponse.Item.friendsList != null && dbResponse.Item.friendsList.SS != null)
                    {
                        foreach (string s in dbResponse.Item.friendsList.SS) {
                            NetworkManagerTorrinex.Instance().AddFriend(s, null);
                        }
                    }

                    if (dbResponse.Item.coins != null && !string.IsNullOrEmpty(dbResponse.Item.coins.N))
                    {
                        numCoins = int.Parse(dbResponse.Item.coins.N);
                        PlayerPrefs.SetInt("numCoins", numCoins);
                    }
                    if (dbResponse.Item.gems != null && !string.IsNullOrEmpty(dbResponse.Item.gems.N))
                    {
                        numGems = int.Parse(dbResponse.Item.gems.N);
                        PlayerPrefs.SetInt("numGems", numGems);
                    }
                    if (dbResponse.Item.xp != null && !string.IsNullOrEmpty(dbResponse.Item.xp.N))
                    {
                        // Restored XP goes into highScore, the key StoreSaveState reads it from.
                        int xp = int.Parse(dbResponse.Item.xp.N);
                        PlayerPrefs.SetInt("highScore", xp);
                    }
                    if (dbResponse.Item.friendId != null && !string.IsNullOrEmpty(dbResponse.Item.friendId.S))
                    {
                        PlayerPrefs.SetString("friendId", dbResponse.Item.friendId.S);
                    }
                    // Refreshes visible UI from the new values; bestScoresUI gets OnEnable called
                    // directly because it is already active and would not receive that callback
                    // again.
                    CurrencyUI.Instance().UpdateUI();
                    if (bestScoresUI != null && bestScoresUI.gameObject.activeSelf)
                    {
                        bestScoresUI.OnEnable();
                    }

                    SoundManager.PlaySound2D(GameSound.Menu_Results_Regular);
                    ShowCloudMessage(Localizer.String("gr_213"));
                }
                else
                {
                    // A response with no Item, as for a key without a stored record, gets its own
                    // message; a bad status or an unparseable body leads to the gr_215 message
                    // instead.
                    SoundManager.PlaySound2D(GameSound.Menu_Error);
                    ShowCloudMessage(Localizer.String("gr_214"));
                }
            }
            else
            {
                SoundManager.PlaySound2D(GameSound.Menu_Error);
                ShowCloudMessage(Localizer.String("gr_215"));
            }
        }
        else
        {
            SoundManager.PlaySound2D(GameSound.Menu_Error);
            ShowCloudMessage(Localizer.String("gr_215"));
        }
    }

    public static Difficulty difficulty = Difficulty.MEDIUM;

    public static int gamesPlayed = 0;

    static GameType _selectedGameType = GameType.SOLO;

    public static bool aimAssist = true;
    public static bool enabledHaptics = true;
    public static bool gameInvites = false;

    public static bool arMode = false;
    public static float arTwistAngle = 0;

    /// <summary>
    /// XP needed to advance from each level to the next; entry 0 is 0 so that level 0 starts at 0
    /// XP. Past the last entry, each further level costs the last step, 2000.
    /// </summary>
    public static readonly int[] levelXpSteps = new int[] {
        0,  100, 105, 115, 125, 140, 165, 200, 250, 325, 
        400, 500, 650, 775, 900, 1200, 1500, 2000
    };

    /// <summary>
    /// Above the last cumulative total (9450 at index 17), levels continue linearly: 13450 XP gives
    /// 17 + 4000 / 2000 = 19. Below it, the loop returns the first index whose next total exceeds
    /// xp, so 250 XP, which is below 320 at index 3, gives level 2. Negative XP gives 0.
    /// </summary>
    public static int XpToLevel(int xp)
    {
        if (xp >= levelXpTotals[levelXpTotals.Length - 1])
        {
            return levelXpTotals.Length - 1 + (xp - levelXpTotals[levelXpTotals.Length - 1]) / levelXpSteps[levelXpSteps.Length - 1];
        }

        for (int i = 0; i < levelXpTotals.Length - 1; i++)
        {
            if (xp < levelXpTotals[i + 1])
            {
                return i;
            }
        }

        return 0;
    }

    /// <summary>
    /// Inverse of XpToLevel: level 2 gives 205, and level 19 gives 9450 + 2 * 2000 = 13450. The
    /// level must not be negative, because it is used directly as an array index.
    /// </summary>
    public static int LevelToXp(int level)
    {
        if (level > levelXpTotals.Length - 1)
        {
            return levelXpTotals[levelXpTotals.Length - 1] + (level - (levelXpTotals.Length - 1)) * levelXpSteps[levelXpSteps.Length - 1];
        }

        return levelXpTotals[level];
    }

    /// <summary>
    /// Fraction of the way from the current level's threshold to the next: 250 XP is level 2,
    /// between 205 and 320, so (250 - 205) / 115 ≈ 0.39.
    /// </summary>
    public static float ProgressToNextLevelNormalized(int xp)
    {
        int level = XpToLevel(xp);
        int levelXp = LevelToXp(level);
        int nextLevelXp = LevelToXp(level + 1);
        return Mathf.InverseLerp(levelXp, nextLevelXp, xp);
    }

    /// <summary>
    /// Loads every persisted static and writes first-run defaults; DoSanityCheck in Start relies on
    /// the values set here.
    /// </summary>
    void Awake()
    {
        GlobalWeaponRangeMultiplier = globalWeaponRangeMultiplier;
        GlobalWeaponSpeedMultiplier = globalWeaponSpeedMultiplier;
        arStencilMaterial = _arStencilMaterial;

        aimAssist = PlayerPrefs.GetInt("aimAssist", 1) == 1;
        enabledHaptics = PlayerPrefs.GetInt("enabledHaptics", 1) == 1;
        gameInvites = PlayerPrefs.GetInt("gameInvites", 0) == 1;

        // Running sum: steps 0, 100, 105 give totals 0, 100, 205.
        levelXpTotals = new int[levelXpSteps.Length];
        int totalXp = 0;
        for (int i = 0; i < levelXpTotals.Length; i++)
        {
            totalXp += levelXpSteps[i];
            levelXpTotals[i] = totalXp;
        }

        Application.targetFrameRate = 60;
        // Keeps this object alive across scene loads, so CloudSaveLoop and the application
        // lifecycle callbacks keep running.
        DontDestroyOnLoad(this.gameObject);

        if (!PlayerPrefs.HasKey("friendId"))
        {
            // Created once per install as a 32-character hex id, a GUID with its hyphens removed;
            // later runs reuse the stored value.
            PlayerPrefs.SetString("friendId", System.Guid.NewGuid().ToString().Replace("-", string.Empty));
        }

        if (!PlayerPrefs.HasKey("defaultHeadId"))
        {
            // Picked once with equal weights and then stored, so DoSanityCheck always falls back
            // to the same head.
            defaultHeadId = Util.WeightedChoice(
                new float[] { 1, 1 }, "gary_head", "barbarian_head");
            PlayerPrefs.SetString("defaultHeadId", defaultHeadId);
        }
        else
        {
            defaultHeadId = PlayerPrefs.GetString("defaultHeadId");
        }

        // Only missing keys are set, so any stored value, including an explicit 0, is left as it
        // is.
        foreach (string shirt in defaultUnlockedShirtIds)
        {
            if (!PlayerPrefs.HasKey(shirt))
            {
                PlayerPrefs.SetInt(shirt, 1);
            }
        }

        foreach (string pant in defaultUnlockedPantIds)
        {
            if (!PlayerPrefs.HasKey(pant))
            {
                PlayerPrefs.SetInt(pant, 1);
            }
        }

        numCoins = PlayerPrefs.GetInt("numCoins", 40);
        earnableCoins = PlayerPrefs.GetInt("earnableCoins", earnableCoinsLimit);
        earnableCoinsBonus = PlayerPrefs.GetInt("earnableCoinsBonus", 0);
        numGems = PlayerPrefs.GetInt("numGems", 100);
        speedLevel = PlayerPrefs.GetInt("speedLevel", 0);
        armorLevel = PlayerPrefs.GetInt("armorLevel", 0);
        ammoLevel = PlayerPrefs.GetInt("ammoLevel", 0);
        coinMultLevel = PlayerPrefs.GetInt("coinMultLevel", 0);

        // Clamps each upgrade level to 0..5 after loading, so a stored 7 becomes 5; the clamped
        // value is not written back to PlayerPrefs.
        if (speedLevel < 0) { speedLevel = 0; }
        else if (speedLevel > 5) { speedLevel = 5; }

        if (armorLevel < 0) { armorLevel = 0; }
        else if (armorLevel > 5) { armorLevel = 5; }

        if (ammoLevel < 0) { ammoLevel = 0; }
        else if (ammoLevel > 5) { ammoLevel = 5; }

        if (coinMultLevel < 0) { coinMultLevel = 0; }
        else if (coinMultLevel > 5) { coinMultLevel = 5; }

        matchesRun = PlayerPrefs.GetInt("matchesRun", 0);
        // Seeds emote 5 and emblem 0 only on first run, the same fallbacks DoSanityCheck uses, so
        // the default 0 in the reads below is never used for these two keys.
        if (!PlayerPrefs.HasKey("selectedEmoteType"))
        {
            PlayerPrefs.SetInt("selectedEmoteType", 5);
        }
        if (!PlayerPrefs.HasKey("selectedEmblem"))
        {
            PlayerPrefs.SetInt("selectedEmblem", 0);
        }

        selectedEmoteType = PlayerPrefs.GetInt("selectedEmoteType", 0);
        selectedEmblemId = PlayerPrefs.GetInt("selectedEmblem", 0);
        menuTutorialStatus = PlayerPrefs.GetInt("menuTutorialStatus", 0);

        //  Rate Hardware
        {
            // Blends memory sizes in MB with clock speed times core count. Example: 4000 MB system
            // and 1000 MB graphics memory give 4000 + (1000 - 4000) * 0.4 = 2800; 2000 MHz on 8
            // cores gives 16000; then 2800 + (16000 - 2800) * 0.7 = 12040.
            int ram = Mathf.RoundToInt(Mathf.Lerp(SystemInfo.systemMemorySize, SystemInfo.graphicsMemorySize, 0.4f));
            int cpu = SystemInfo.processorFrequency * SystemInfo.processorCount;
            performanceRating = Mathf.RoundToInt(Mathf.Lerp(ram, cpu, 0.7f));
            Util.LogFormat("DEVICE PERFORMANCE RATING: {0}", performanceRating);
        }

        // Falls back to a new Stats when FromJson yields null, so playerStats is not left null
        // here.
        Stats p = JsonUtility.FromJson<Stats>(PlayerPrefs.GetString("playerStats", string.Empty));
        if (p == null)
        {
            playerStats = new Stats();
        }
        else
        {
            playerStats = p;
        }
    }

    /// <summary>
    /// Sends an analytics event only when the network manager exists, then stores the choice and
    /// calls Save, which flushes PlayerPrefs and may mark the cloud data dirty.
    /// </summary>
    public static void SelectEmoteType(int emoteType)
    {
        Debug.LogFormat("<color=red>SELECT EMOTE TYPE {0}</color>", emoteType);
        
        if (NetworkManagerTorrinex.Instance() != null)
        {
            Dictionary<string, object> emoteSelectInfo = new Dictionary<string, object>();
            emoteSelectInfo.Add("emoteId", emoteType);
            AnalyticsManager.CustomEvent("selectedEmote", emoteSelectInfo);
        }

        selectedEmoteType = emoteType;
        PlayerPrefs.SetInt("selectedEmoteType", selectedEmoteType);

        Save();
    }

    public static void SelectEmblem(int emblemId)
    {
        if (NetworkManagerTorrinex.Instance() != null)
        {
            Dictionary<string, object> emblemSelectInfo = new Dictionary<string, object>();
            emblemSelectInfo.Add("emblemId", emblemId);
            AnalyticsManager.CustomEvent("selectedEmblem", emblemSelectInfo);
        }

        selectedEmblemId = emblemId;
        PlayerPrefs.SetInt("selectedEmblem", selectedEmblemId);

        // Updates every loaded EmblemIcon right away, so open menus show the new emblem without a
        // refresh.
        foreach (EmblemIcon emblemIcon in GameObject.FindObjectsOfType<EmblemIcon>())
        {
            emblemIcon.SetEmblem(selectedEmblemId);
        }

        Save();
    }

    /// <summary>
    /// Flips and stores the setting, then returns the new value; there is no Save call here, so the
    /// write reaches disk at the next Save or when Unity flushes PlayerPrefs on its own.
    /// </summary>
    public static bool ToggleInvites()
    {
        gameInvites = !gameInvites;
        PlayerPrefs.SetInt("gameInvites", (gameInvites) ? 1 : 0);

        return gameInvites;
    }

    public static bool ToggleAimAssist()
    {
        aimAssist = !aimAssist;
        PlayerPrefs.SetInt("aimAssist", (aimAssist) ? 1 : 0);

        return aimAssist;
    }

    public static void SetDoneTutorial()
    {
        PlayerPrefs.SetInt("didTutorial", 1);
    }

    /// <summary>
    /// Checks only whether the key exists, so any stored value, including 0, counts as done.
    /// </summary>
    public static bool HasDoneTutorial()
    {
        return PlayerPrefs.HasKey("didTutorial");
    }

    public static void SetEarnableCoinsBonus(bool isOn)
    {
        earnableCoinsBonus = (isOn) ? 1 : 0;
        PlayerPrefs.SetInt("earnableCoinsBonus", earnableCoinsBonus);
    }

    public static bool IsEarnableCoinsBonusEnabled()
    {
        return earnableCoinsBonus == 1;
    }

    public static void IncrementMenuTutorialStatus()
    {
        menuTutorialStatus++;
        PlayerPrefs.SetInt("menuTutorialStatus", menuTutorialStatus);
    }

    static float _shadowDistance;

    /// <summary>
    /// Captures the quality-setting shadow distance once, from Start, as the value that
    /// SetShadowDistance(false) restores.
    /// </summary>
    void InitShadows()
    {
        _shadowDistance = QualitySettings.shadowDistance;
    }

    /// <summary>
    /// AR mode uses a fixed 4; otherwise the captured value is restored, which is 0 if InitShadows
    /// has not run yet.
    /// </summary>
    public static void SetShadowDistance(bool ar)
    {
        if (ar)
        {
            QualitySettings.shadowDistance = 4f;
        }
        else
        {
            QualitySettings.shadowDistance = _shadowDistance;
        }
    }

    IEnumerator PlayerCountCheck()
    {
        while (true)
        {
            yield return new WaitForSeconds(5f);
            Util.LogFormat("{0} CONCURRENT USERS", PhotonNetwork.countOfPlayers);
        }
    }

    /// <summary>
    /// Starts the cloud save loop, captures the shadow baseline and subscribes to scene loads, then
    /// makes sure a player name exists before the first Save. The static flag makes leaderboard
    /// Init run once per process, and DoSanityCheck runs last with fromCloud false.
    /// </summary>
    void Start()
    {
        StartCoroutine(CloudSaveLoop());
        InitShadows();
        // Fires on every later scene load for as long as this persistent object exists.
        SceneManager.sceneLoaded += OnSceneLoaded;

        if (!PlayerPrefs.HasKey("playerName"))
        {
            PlayerPrefs.SetString("playerName", RandomName());
        }

        AppAdvisory.social.LeaderboardManager.LEADERBOARDID = "YOUR_LEADERBOARD_ID";
        GameController.Save();

        if (!AppAdvisory.social.LeaderboardManager.LEADERBOARD_INIT_IS_INITIALIZED)
        {
            AppAdvisory.social.LeaderboardManager.Init();
        }
        AppAdvisory.social.LeaderboardManager.LEADERBOARD_INIT_IS_INITIALIZED = true;

        DoSanityCheck();
    }

    /// <summary>
    /// Negative amounts spend coins; only gains count toward coin missions.
    /// </summary>
    public static void GetCoins(int num)
    {
        numCoins += num;
        PlayerPrefs.SetInt("numCoins", numCoins);

        if (num > 0)
        {
            MissionsManager.Instance().ProgressMissions(MissionGoal.COINS, num);
        }
    }

    /// <summary>
    /// Adds, then clamps to 0..earnableCoinsLimit: 90 + 30 gives 100 and 20 - 50 gives 0. The limit
    /// itself is also written to PlayerPrefs.
    /// </summary>
    public static void AddEarnableCoins(int num, bool increaseLimit = true)
    {
        earnableCoins += num;
        if (earnableCoins < 0)
        {
            earnableCoins = 0;
        }
        if (earnableCoins > earnableCoinsLimit) {
            earnableCoins = earnableCoinsLimit;
        }
        
        PlayerPrefs.SetInt("earnableCoins", earnableCoins);
        PlayerPrefs.SetInt("earnableCoinsLimit", earnableCoinsLimit);
    }

    /// <summary>
    /// A negative amount is a spend and is reported to AchievementTracker as a positive count
    /// before the balance changes; for example, -30 reports 30.
    /// </summary>
    public static void GetGems(int num)
    {
        if (num < 0)
        {
            AchievementTracker.SpentGems(Mathf.Abs(num));
        }
        numGems += num;
        PlayerPrefs.SetInt("numGems", numGems);
    }

    /// <summary>
    /// Stores the new level right away; Awake's 0..5 clamp applies to it on the next launch.
    /// </summary>
    public static void UpgradeSpeed()
    {
        speedLevel++;
        PlayerPrefs.SetInt("speedLevel", speedLevel);
    }

    public static void UpgradeArmor()
    {
        armorLevel++;
        PlayerPrefs.SetInt("armorLevel", armorLevel);
    }

    public static void UpgradeAmmo()
    {
        ammoLevel++;
        PlayerPrefs.SetInt("ammoLevel", ammoLevel);
    }

    public static void UpgradeCoinMult()
    {
        coinMultLevel++;
        PlayerPrefs.SetInt("coinMultLevel", coinMultLevel);
    }

    /// <summary>
    /// Set by Save when the snapshot changes, and cleared by CloudSaveLoop when it starts an
    /// upload.
    /// </summary>
    static bool isCloudSaveDirty = false;
    /// <summary>
    /// Last snapshot that Save compared against; it lives in memory only, so the first Save of a
    /// run compares against null.
    /// </summary>
    static CloudSaveDataController.CloudGameData lastCloudGameData = null;
    public static void IncrementMatchRun()
    {
        matchesRun++;
        PlayerPrefs.SetInt("matchesRun", matchesRun);
    }

    /// <summary>
    /// Flushes trophy data and PlayerPrefs, then builds a snapshot from PlayerPrefs and marks the
    /// cloud copy dirty when CloudGameData.Equals reports a difference from the previous snapshot.
    /// The stored snapshot is replaced on every call, so repeated Saves with no changes leave the
    /// flag as it was.
    /// </summary>
    public static void Save()
    {
        TrophyRoadManager.Save();

        PlayerPrefs.Save();

        CloudSaveDataController.CloudGameData data = new CloudSaveDataController.CloudGameData();
        data.FillFromPlayerPrefs();

        if (!data.Equals(lastCloudGameData))
        {
            isCloudSaveDirty = true;
            Util.LogFormat("SET CLOUD DATA DIRTY");

        }
        lastCloudGameData = data;
    }

    /// <summary>
    /// Every three seconds, outside a match and only once the menu has opened, uploads if the data
    /// is dirty. The flag is cleared before the upload call, so a Save during the upload sets it
    /// again and causes another pass.
    /// </summary>
    IEnumerator CloudSaveLoop()
    {
        while (true)
        {
            yield return new WaitForSeconds(3f);

            if (MatchManager.InGame())
            {
                continue;
            }

            if (isCloudSaveDirty && MenuStart.hasOpened)
            {
                isCloudSaveDirty = false;
                CloudSaveDataController.Instance.SaveDataToGoogleCloud();
            }
        }
    }

    static string lastProcessedUrl = string.Empty;


    void OnApplicationQuit()
    {
        GameController.Save();
    }

    /// <summary>
    /// Saves when focus is lost, which covers mobile cases where the app is backgrounded and then
    /// killed without OnApplicationQuit.
    /// </summary>
    void OnApplicationFocus(bool hasFocus)
    {
        if (!hasFocus)
        {
            GameController.Save();
        }
    }

    /// <summary>
    /// Saves on pause as well, which mobile platforms send when the app is backgrounded.
    /// </summary>
    void OnApplicationPause(bool pauseStatus)
    {
        if (pauseStatus)
        {
            GameController.Save();
        }
    }

    // Update is called once per frame
    void Update () {
        // Unity also reports the Android back button as Escape. Among active BackButtons the
        // highest priority wins; on a tie the first one found is kept, because the comparison is
        // strict.
        if (Input.GetKeyUp(KeyCode.Escape))
        {
            BackButton pressable = null;

            foreach (BackButton b in FindObjectsOfType<BackButton>())
            {
                if (!b.gameObject.activeInHierarchy)
                {
                    continue;
                }

                if (pressable == null || b.priority > pressable.priority)
                {
                    pressable = b;
                }
            }

            if (pressable != null)
            {
                pressable.Press();
            }
        }
    }

    /// <summary>
    /// Clears name generation constraints on each scene load, so names from an earlier scene do not
    /// constrain the new one.
    /// </summary>
    void OnSceneLoaded(Scene scene, LoadSceneMode mode)
    {
        ClearNameConstraints();
    }

    public static void ClearNameConstraints()
    {
        NameGenerator.Reset();
    }

    /// <summary>
    /// Bots get a generated name, with the extra outputs discarded; players get a localized word
    /// plus a zero-padded number from 000 to 999, so 7 becomes 007, since Range's upper bound is
    /// exclusive for integers.
    /// </summary>
    public static string RandomName(bool bot = false)
    {
        if (bot)
        {
            string color_name;
            string country_code;
            return NameGenerator.RandomName(out color_name, out country_code);
        }

        return String.Format("{0} {1}", Localizer.String("gr_138"), UnityEngine.Random.Range(0, 1000).ToString("D3"));
    }

    public static bool ParseFriendInvite(out string friendId, out string displayName)
    {
        friendId = null;
        displayName = null;

        return false;
    }

    public static bool ParseLobbyInvite(out string lobbyId)
    {
        lobbyId = null;
        return false;
    }

    public static void PostToLeaderboard(int trophies)
    {
        AppAdvisory.social.LeaderboardManager.ReportScore(trophies);
    }
}

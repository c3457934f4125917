/*
 * Reads the player's progress from PlayerPrefs into a serializable snapshot, turns it into JSON
 * and writes that JSON as UTF-8 bytes to a Google Play Games saved game. CloudGameData does the
 * reading and the serializing. Its equality and its hash both come from the JSON text, so
 * comparing two snapshots shows whether any value differs. SaveDataToGoogleCloud builds a fresh
 * snapshot on each call. It then opens the saved game and commits the bytes only after the open
 * succeeds, and both steps finish in callbacks after the call returns.
 */
using System;
using System.Collections.Generic;
using System.Text;
using GooglePlayGames;
using GooglePlayGames.BasicApi;
using GooglePlayGames.BasicApi.SavedGame;
using UnityEngine;

/// <summary>
/// Keeps a copy of the player's progress in the platform's cloud save, under the signed-in
/// account. GameController gathers the progress (CloudGameData) on every save and calls
/// SaveDataToGoogleCloud when it changed. Without a signed-in account nothing is sent: the
/// progress stays on the device.
/// </summary>
public class CloudSaveDataController : MonoBehaviour
{
    /// <summary>
    /// The saved progress, read from the PlayerPrefs keys the game keeps it under. Two copies are
    /// equal when every field is.
    /// </summary>
    [Serializable]
    public class CloudGameData
    {
        public int numCoins;
        public int numGems;
        public int earnableCoins;
        public int speedLevel;
        public int armorLevel;
        public int ammoLevel;
        public int coinMultLevel;
        public int matchesRun;
        public int highScore;
        public int trophyUnlocked;
        public int menuTutorialStatus;
        public int selectedEmoteType;
        public int selectedEmblem;
        public int numShares;
        public int vidUnlock;
        public bool didTutorial;
        public string selectedHead;
        public string playerName;
        public string friendId;
        public string playerStats;
        public string leagueInfo;
        public string trackedStats;
        /// <summary>
        /// Created with the object so FillFromPlayerPrefs can clear and refill these lists without
        /// null checks; JsonUtility writes them as JSON arrays.
        /// </summary>
        public List<string> unlockedHeads = new List<string>();
        public List<string> claimedMilestones = new List<string>();

        public CloudGameData()
        {
        }

        public void FillFromPlayerPrefs()
        {
            numCoins = PlayerPrefs.GetInt("numCoins", 0);
            numGems = PlayerPrefs.GetInt("numGems", 0);
            earnableCoins = PlayerPrefs.GetInt("earnableCoins", 0);
            speedLevel = PlayerPrefs.GetInt("speedLevel", 0);
            armorLevel = PlayerPrefs.GetInt("armorLevel", 0);
            ammoLevel = PlayerPrefs.GetInt("ammoLevel", 0);
            coinMultLevel = PlayerPrefs.GetInt("coinMultLevel", 0);
            matchesRun = PlayerPrefs.GetInt("matchesRun", 0);
            highScore = PlayerPrefs.GetInt("highScore", 0);
            trophyUnlocked = PlayerPrefs.GetInt("trophyUnlocked", 0);
            menuTutorialStatus = PlayerPrefs.GetInt("menuTutorialStatus", 0);
            selectedEmoteType = PlayerPrefs.GetInt("selectedEmoteType", 0);
            selectedEmblem = PlayerPrefs.GetInt("selectedEmblem", 0);
            numShares = PlayerPrefs.GetInt("numShares", 0);
            vidUnlock = PlayerPrefs.GetInt("vidUnlock", 0);
            // True whenever the key exists, whatever value it holds, unlike the integer fields,
            // which read the stored number.
            didTutorial = PlayerPrefs.HasKey("didTutorial");
            selectedHead = PlayerPrefs.GetString("selectedHead", string.Empty);
            playerName = PlayerPrefs.GetString("playerName", string.Empty);
            friendId = PlayerPrefs.GetString("friendId", string.Empty);
            playerStats = PlayerPrefs.GetString("playerStats", string.Empty);
            leagueInfo = PlayerPrefs.GetString("leagueInfo", string.Empty);
            trackedStats = PlayerPrefs.GetString("trackedStats", string.Empty);

            // Cleared first so that filling the same object twice does not duplicate entries.
            unlockedHeads.Clear();
            if (PrefabFactory.Instance != null && PrefabFactory.Instance.headEntries != null)
            {
                foreach (PrefabFactory.PrefabEntry e in PrefabFactory.Instance.headEntries)
                {
                    // A head counts as unlocked only when the int stored under its own id is
                    // exactly 1. Entries with no id are skipped, and a missing factory leaves the
                    // list empty.
                    if (e != null && !string.IsNullOrEmpty(e.id) && PlayerPrefs.GetInt(e.id, 0) == 1)
                    {
                        unlockedHeads.Add(e.id);
                    }
                }
            }

            claimedMilestones.Clear();
            if (TrophyRoadManager.Milestones != null)
            {
                foreach (Milestone m in TrophyRoadManager.Milestones)
                {
                    // The claim is read from the milestone's key_claimed key, but the milestone's
                    // name is what gets stored.
                    if (m != null && PlayerPrefs.GetInt(m.key_claimed, 0) == 1)
                    {
                        claimedMilestones.Add(m.name);
                    }
                }
            }
        }

        public string ToJson()
        {
            return JsonUtility.ToJson(this);
        }

        public override bool Equals(object obj)
        {
            CloudGameData other = obj as CloudGameData;
            if (other == null)
            {
                return false;
            }

            // Both sides serialize their fields in declaration order, so equal values give equal
            // text. For example, two snapshots that differ only in numCoins, 10 against 11, give
            // different JSON and compare unequal. GetHashCode hashes the same text, which keeps it
            // consistent with this.
            return string.Equals(ToJson(), other.ToJson());
        }

        public override int GetHashCode()
        {
            return ToJson().GetHashCode();
        }
    }

    private static CloudSaveDataController _instance;

    /// <summary>
    /// The one in the scene, or else one made on a new object, so it is never null.
    /// </summary>
    public static CloudSaveDataController Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = FindObjectOfType<CloudSaveDataController>();
            }
            if (_instance == null)
            {
                // AddComponent runs Awake at once, which already sets _instance and keeps the new
                // object across scene loads.
                _instance = new GameObject("CloudSaveDataController").AddComponent<CloudSaveDataController>();
            }
            return _instance;
        }
    }

    void Awake()
    {
        DontDestroyOnLoad(gameObject);
        // The last controller to wake replaces any earlier one as the instance.
        _instance = this;
    }

    public void SaveDataToGoogleCloud()
    {
        CloudGameData data = new CloudGameData();
        data.FillFromPlayerPrefs();

        if (Social.localUser == null || !Social.localUser.authenticated)
        {
            Debug.LogFormat("Cloud save skipped: not signed in to the cloud service; the progress ({0} characters) stays on this device.", data.ToJson().Length);
            return;
        }

        // A signed-in account: the progress goes to the platform's saved games, replacing the last save.
        byte[] bytes = Encoding.UTF8.GetBytes(data.ToJson());
        ISavedGameClient savedGames = PlayGamesPlatform.Instance.SavedGame;
        // Opens the saved game named progress; when the cloud holds conflicting copies, the one
        // with the longest playtime is kept. The callbacks capture the byte array and run after
        // this method has returned.
        savedGames.OpenWithAutomaticConflictResolution("progress", DataSource.ReadCacheOrNetwork, ConflictResolutionStrategy.UseLongestPlaytime, (status, game) =>
        {
            // On any other status nothing is written.
            if (status == SavedGameRequestStatus.Success)
            {
                // An empty metadata update writes the bytes without changing the saved game's
                // metadata.
                savedGames.CommitUpdate(game, new SavedGameMetadataUpdate(), bytes, (written, saved) => { });
            }
        });
    }
}

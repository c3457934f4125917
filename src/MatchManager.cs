/*
 * Runs one networked match on each client. It tracks the networked players and their spawn, death
 * and team state, keeps a replicated scoreboard through Photon RPCs, and on the master client
 * assigns teams, fills the room with AI players and spawns loot during a pre-match countdown.
 * Start launches the coroutines for team assignment, arrival, ping reporting, master switching and
 * resurrection. The master's RegisterStartMatch RPC then starts the StartMatch countdown on every
 * client, and that countdown ends with a DoSpawn RPC to each player. Kill, death and join events
 * flow into UpdateMatchScoreboard, which every client applies to its own scoreboardEntries list.
 * Several recovery paths let a client take over as master when the match stalls, and EndMatch or
 * LeaveEarly freeze the players and leave the room.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System.Text;
using UnityEngine.UI;
using PhotonHashtable = ExitGames.Client.Photon.Hashtable;
using UnityEngine.Analytics;

public partial class MatchManager : Photon.PunBehaviour
{
    /// <summary>
    /// Regular team slots, sized in Start from the game type. Each TeamDefinition holds an id, a
    /// capacity, an occupancy count and the party ids placed on it. Occupancy is only filled in on
    /// the master, and RecoverTeams rebuilds it after a master switch.
    /// </summary>
    private TeamDefinition[] teams;
    /// <summary>
    /// Count of loot spawns done so far. While it is below lootAreas.Length it doubles as the index
    /// of the next loot area, and after that it counts extra drops. It is replicated in
    /// OnPhotonSerializeView so a new master can continue from it.
    /// </summary>
    private int lootDropped;
    /// <summary>
    /// Overflow teams used when no regular team has room. Their ids start at teams.Length so they
    /// never clash with a regular team id.
    /// </summary>
    private TeamDefinition[] extraTeams;
    public GameType gameType;
    /// <summary>
    /// Set in Awake from the runtime type of the manager, so every static reader sees whether the
    /// current match is the tutorial.
    /// </summary>
    public static bool isInTutorial;
    /// <summary>
    /// Humans plus AIs as counted during the startup countdown. It is replicated to other clients
    /// and returned by TotalPlayers unless the alternate end method is enabled.
    /// </summary>
    protected int totalPlayers;
    /// <summary>
    /// The local human's own scoreboard row, copied out of scoreboardEntries whenever an update
    /// targets the local player with a negative AI id.
    /// </summary>
    public ScoreboardEntry _myScore = new ScoreboardEntry();
    /// <summary>
    /// Becomes true once the master has sent DoSpawn to everyone, or a recovery path has forced
    /// spawns. Other clients receive it through OnPhotonSerializeView.
    /// </summary>
    protected bool matchStarted;
    /// <summary>
    /// Singleton reference assigned in Awake. The most recently awoken manager wins.
    /// </summary>
    private static MatchManager matchManager;
    /// <summary>
    /// Map index read from the room's "map" property in Start. It is also used to look up the
    /// per-map AI limit.
    /// </summary>
    private int mapId;
    /// <summary>
    /// Number of teams with at least one occupant. The master computes it when team assignment
    /// completes, clients receive it by serialization, and Totalteams fills it lazily when it is
    /// still zero.
    /// </summary>
    private int totalTeams;
    /// <summary>
    /// Time at which Update next pushes the scoreboard to the player list. Every scoreboard change
    /// also pushes this five seconds ahead.
    /// </summary>
    private float nextPlayerListRefresh;
    /// <summary>
    /// One random normalized board position per team id, covering regular and extra teams, used as
    /// the base point for spawning that team.
    /// </summary>
    private UnityEngine.Vector2[] teamSpawns;
    /// <summary>
    /// Set by EndMatch and LeaveEarly. It makes EndMatch run only once, stops MasterSwitchLoop and
    /// makes PlayersLeft report -1.
    /// </summary>
    private bool hasLeftMatch;
    /// <summary>
    /// True once any RegisterStartMatch RPC has arrived. Resurrect and OnMasterClientSwitched use
    /// it to decide whether the countdown still needs starting.
    /// </summary>
    private bool registeredStartMatch;
    /// <summary>
    /// Reused result buffer of the physics overlap test in AntiPickupPooling.
    /// </summary>
    private UnityEngine.Collider[] pooledPickupColliders;
    /// <summary>
    /// Layer mask for the "Pickups" layer, computed on first use.
    /// </summary>
    private int pickupPoolMask;
    /// <summary>
    /// Time of the last unforced EvaluateGameState call, used for throttling.
    /// </summary>
    private float _lastEvaluate;
    public UnityEngine.Color joinColor;
    private float startTime;
    /// <summary>
    /// Makes the startup framerate analytics event fire once per match.
    /// </summary>
    private bool reportedStartupFps;
    /// <summary>
    /// Earliest time of the next expected-users pass. Passes are spaced at least half a second
    /// apart.
    /// </summary>
    private float nextExpectedUsersUpdate;
    /// <summary>
    /// Holds the Job running the latest StartMatch coroutine.
    /// </summary>
    private Job startMatchJob;
    /// <summary>
    /// Master client seen on the previous MasterSwitchLoop pass. A change resets the candidate
    /// streak.
    /// </summary>
    private PhotonPlayer lastMaster;
    /// <summary>
    /// Counts of human and AI scoreboard entries, recomputed by every SortScores call.
    /// </summary>
    private int numRealPlayers;
    private int numFakePlayers;
    public Arena arena;
    public Transform joinLeavePanel;
    public Text joinLeaveEntry;
    public Text gameText;
    public Text numPlayersText;
    public Text playersText;
    public Text numBotsText;
    public Text botsText;
    public GameObject inputManager;
    public GameObject gameplayCanvas;
    /// <summary>
    /// Minimum seconds between unforced game-state evaluations. It is also the interval between
    /// pickup-pooling scans.
    /// </summary>
    public float _minEvaluatePeriod;
    /// <summary>
    /// Frame count and summed frame time between countdown registration and match start, used for
    /// the average startup framerate.
    /// </summary>
    private int totalStartupFrames;
    private float totalStartupTime;
    /// <summary>
    /// Number of expected-users passes still queued. Each call to IncrementExpectedUsersUpdate adds
    /// one, and Update consumes them one at a time.
    /// </summary>
    private int expectedUsersUpdateCounter;
    /// <summary>
    /// Count of pooling scans that found fewer than five pickups at the origin. Once it exceeds
    /// five, AntiPickupPooling stops scanning.
    /// </summary>
    private int numCleanPools;
    private float nextAntiPickupPooling;

    /// <summary>
    /// Snapshot of a player's identity and loadout, kept after the NetworkedPlayer object may be
    /// gone so that killer panels and kill tracking can still read it.
    /// </summary>
    [System.Serializable]
    public class CachedPlayerInfo
    {
        public PhotonPlayer owner;
        /// <summary>
        /// Negative for a human player; otherwise the view id of the AI, which alone identifies the
        /// AI in lookups.
        /// </summary>
        public int aiPhotonViewId;
        public NetworkedPlayer networkedPlayer;
        public string name;
        public string characterId;
        public string weaponId;
        public string armorId_head;
        public string armorId_body;
        public string armorId_legs;
        public string armorId_feet;
        public int emblemId;
        public int emoteId;
        public int level;
        public int trophies;
        /// <summary>
        /// True only for the local human's own record. AI records owned by this client carry a
        /// non-negative view id and are excluded.
        /// </summary>
        public bool IsMe() { return (owner == PhotonNetwork.player) && (aiPhotonViewId < 0); }
    }

    // These are keyed on local NetworkedPlayer objects
    public class PlayerState
    {
        public bool hasSpawned;
        public bool isDead;
        public int teamId;

        /// <summary>
        /// Starts from the player's current flags so that a player first seen mid-match is not
        /// counted as unspawned. A null player gets team -1 and both flags false.
        /// </summary>
        public PlayerState(NetworkedPlayer np)
        {
            teamId = -1;
            if (np != null)
            {
                hasSpawned = np.hasSpawned;
                isDead = np.isDead;
                teamId = np.teamId;
            }
        }
        public void Spawned()
        {
            hasSpawned = true;
        }
        public void Died()
        {
            isDead = true;
        }
        public void JoinedTeam(int id)
        {
            teamId = id;
        }
    }

    /// <summary>
    /// Scoreboard rows for players still in the match. ReportKill removes a row when its player is
    /// killed, so the row count doubles as the number of players left. Rows are read, changed as a
    /// copy and written back by index.
    /// </summary>
    protected List<ScoreboardEntry> scoreboardEntries = new List<ScoreboardEntry>();
    /// <summary>
    /// Minimal rows, holding only player and AI id, for everyone reported killed or out of bounds.
    /// They are used to avoid double-recording a death and to refuse kill credit to a killer who is
    /// already dead.
    /// </summary>
    protected List<ScoreboardEntry> deadPlayers = new List<ScoreboardEntry>();
    /// <summary>
    /// Identity snapshots, one per NetworkedPlayer reference, that are never removed during the
    /// match.
    /// </summary>
    protected List<CachedPlayerInfo> cachedPlayerInfo = new List<CachedPlayerInfo>();
    /// <summary>
    /// Kills waiting to be handed to AchievementTracker by RecordKills.
    /// </summary>
    protected List<TrackedKill> trackedKills = new List<TrackedKill>();
    /// <summary>
    /// Scratch buffer reused by each kill-tracking call. It is cleared before use and copied into
    /// an array per kill.
    /// </summary>
    protected List<E_ACH_MOD> killMods = new List<E_ACH_MOD>();
    /// <summary>
    /// Spawn, death and team state for every player ever added. Entries are not removed when a
    /// player leaves, so spawned and dead counts still include departed players.
    /// </summary>
    protected Dictionary<NetworkedPlayer, PlayerState> playerStates = new Dictionary<NetworkedPlayer, PlayerState>();
    /// <summary>
    /// Live list of player objects known to this client. Entries can become destroyed objects, so
    /// callers check them against null.
    /// </summary>
    protected List<NetworkedPlayer> networkedPlayers = new List<NetworkedPlayer>();
    /// <summary>
    /// -1 guarantees that the first in-game Update sends a status update.
    /// </summary>
    protected int lastPlayerCount = -1;
    /// <summary>
    /// Starts at 100 and is lowered to the slowest frame seen during the countdown.
    /// </summary>
    protected float worstStartupFps = 100f;
    /// <summary>
    /// Open flag used when there is no online room. CloseRoom clears it.
    /// </summary>
    protected bool isOpen_offline = true;
    protected bool android_applicationInFocus = true;

    /// <summary>
    /// Hands the pending kills to AchievementTracker and then clears them, so each kill is reported
    /// only once.
    /// </summary>
    public void RecordKills()
    {
        AchievementTracker.UpdateKills(trackedKills);
        trackedKills.Clear();
    }

    /// <summary>
    /// RPC for a dinosaur kill. It records a tracked kill only when the killer's view and cached
    /// info exist on this client.
    /// </summary>
    [PunRPC]
    protected void KilledDino(int killerId, int killerAiPhotonViewId)
    {
        PhotonView view = PhotonView.Find(killerId);

        if (view == null)
        {
            return;
        }

        CachedPlayerInfo cachedInfo = GetCachedPlayerInfo(view.owner, killerAiPhotonViewId);
        if (cachedInfo == null)
        {
            return;
        }

        // The modifiers come from the local player's head and weapon, not the killer's. Example:
        // if both lookups succeed, the kill carries three modifiers, with KILLED_DINO last.
        killMods.Clear();

        E_ACH_MOD eMod;
        if (NetworkedPlayer.myPlayer != null)
        {
            if (AchievementTracker.GetModifierFromCharacterId(NetworkedPlayer.myPlayer.HeadId(), out eMod))
            {
                killMods.Add(eMod);
            }
            if (AchievementTracker.GetModifierFromWeaponId(NetworkedPlayer.myPlayer.SelectedWeaponId(), out eMod))
            {
                killMods.Add(eMod);
            }
        }
        killMods.Add(E_ACH_MOD.KILLED_DINO);

        TrackedKill k = new TrackedKill(killMods.ToArray());
        trackedKills.Add(k);

        // Builds a log line such as "[ A B KILLED_DINO]" by appending each modifier after a space.
        string s = "<color=magenta>Tracked kill with modifiers [";
        foreach (E_ACH_MOD m in killMods)
        {
            s = string.Format("{0} {1}", s, m);
        }
        s = string.Format("{0}]</color>", s);
        Util.Log(s);
    }

    /// <summary>
    /// Records a kill by the local human. The argument identifies the victim, and the kill is
    /// dropped when no cached info exists for that victim. The modifiers are the local player's
    /// character and weapon, as in KilledDino but without the dino flag.
    /// </summary>
    protected void TrackKill(PhotonPlayer player, int playerAiPhotonViewId)
    {
        CachedPlayerInfo cachedInfo = GetCachedPlayerInfo(player, playerAiPhotonViewId);
        if (cachedInfo == null)
        {
            return;
        }

        killMods.Clear();

        E_ACH_MOD eMod;
        if (NetworkedPlayer.myPlayer != null)
        {
            if (AchievementTracker.GetModifierFromCharacterId(NetworkedPlayer.myPlayer.HeadId(), out eMod))
            {
                killMods.Add(eMod);
            }
            if (AchievementTracker.GetModifierFromWeaponId(NetworkedPlayer.myPlayer.SelectedWeaponId(), out eMod))
            {
                killMods.Add(eMod);
            }
        }

        TrackedKill k = new TrackedKill(killMods.ToArray());
        trackedKills.Add(k);

        string s = "<color=magenta>Tracked kill with modifiers [";
        foreach (E_ACH_MOD m in killMods)
        {
            s = string.Format("{0} {1}", s, m);
        }
        s = string.Format("{0}]</color>", s);
        Util.Log(s);
    }

    /// <summary>
    /// Returns the manager registered by the last Awake, or null before any manager has awoken.
    /// </summary>
    public static MatchManager Instance()
    {
        return matchManager;
    }

    // returns a normalized XZ position on the game board, relative to origin at lower left point of the board
    public Vector2 GetNormalizedSpawnBasis(int teamId)
    {
        // Any id outside the table, including -1 for a player without a team, gets a fresh random
        // point on each call, so such players do not share a base.
        if (teamId < 0 || teamId >= teamSpawns.Length)
        {
            return new Vector2(UnityEngine.Random.value, UnityEngine.Random.value);
        }
        return teamSpawns[teamId];
    }

    /// <summary>
    /// False when no manager exists; otherwise whether spawning has happened.
    /// </summary>
    public static bool InGame()
    {
        if (matchManager == null)
        {
            return false;
        }
        return matchManager.matchStarted;
    }

	/// <summary>
	/// Counts the game, prepares missions and registers this object as the singleton. Subclasses
	/// that override it need to call it to keep those steps.
	/// </summary>
	protected virtual void Awake ()
	{
        GameController.gamesPlayed++;
        MissionsManager.Instance().SetupRun();

        // The flag follows the runtime type, so a TutorialManager subclass switches tutorial
        // behaviour on for every static reader.
        if (this is TutorialManager)
        {
            isInTutorial = true;
        }
        else
        {
            isInTutorial = false;
        }

        matchManager = this;
        InputManager.Unfreeze();
	}

    /// <summary>
    /// Linear scan comparing squared distances, which ranks players the same as true distance
    /// without a square root. It skips the player itself, null entries, teammates and dead players,
    /// and returns null when nobody qualifies.
    /// </summary>
    public NetworkedPlayer GetNearestEnemy(NetworkedPlayer toPlayer)
    {
        if (toPlayer == null)
        {
            return null;
        }

        NetworkedPlayer nearest = null;
        float bestScore = float.PositiveInfinity;
        float score;
        foreach (NetworkedPlayer otherPlayer in networkedPlayers)
        {
            if (otherPlayer == toPlayer || otherPlayer == null || otherPlayer.IsTeammate(toPlayer) || !otherPlayer.IsAlive())
            {
                continue;
            }
            score = (otherPlayer.transform.position - toPlayer.transform.position).sqrMagnitude;
            if (nearest == null || score < bestScore)
            {
                nearest = otherPlayer;
                bestScore = score;
            }
        }
        return nearest;
    }

    /// <summary>
    /// The local player is out: the view follows the living members of the local player's team.
    /// </summary>
    public void GoSpectate()
    {
        // Only players on a real team (myTeam of 0 or more) other than the local player and still
        // alive are followed. In solo play, or when every mate is dead, the list passed on is
        // empty.
        List<NetworkedPlayer> mates = new List<NetworkedPlayer>();
        foreach (NetworkedPlayer np in networkedPlayers)
        {
            if (np != null && np != NetworkedPlayer.myPlayer && NetworkedPlayer.myTeam >= 0 && np.teamId == NetworkedPlayer.myTeam && np.IsAlive())
            {
                mates.Add(np);
            }
        }
        if (UIManager.Instance() != null)
        {
            UIManager.Instance().Spectate(mates);
        }
    }

    /// <summary>
    /// Starts a coroutine that ends the match once every listed teammate is dead or gone.
    /// </summary>
    public void WaitForTeamToDie(List<NetworkedPlayer> teammates)
    {
        StartCoroutine(teamDieLoop(teammates));
    }

    /// <summary>
    /// Polls about once a second. It leaves the loop when the list is empty or no entry is both
    /// non-null and alive, then shows the match-over screen and ends the match three seconds later.
    /// </summary>
    private IEnumerator teamDieLoop(List<NetworkedPlayer> teammates)
    {
        bool stillSpectating = false;
        while (true)
        {
            yield return Util.WaitForSeconds(1.0f, 0.1f);
            if (teammates.Count == 0)
            {
                break;
            }

            stillSpectating = false;
            for (int i = 0; i < teammates.Count; i++)
            {
                if (teammates[i] != null && teammates[i].IsAlive())
                {
                    stillSpectating = true;
                    break;
                }
            }
            if (!stillSpectating)
            {
                break;
            }
        }

        UIManager.Instance().HideGameplayUI();
        // The local team is out and no longer alive, so its place is one past the teams still
        // alive. Example: with 3 teams still standing, this team places 4th.
        MenuMatchOverMP.Instance().Populate(Instance().RemainingTeams() + 1, Instance().Totalteams());
        yield return Util.WaitForSeconds(3f, 0.1f);
        DebugCanvas.LogFormat("TeamDieLoop");
        EndMatch();
    }

    /// <summary>
    /// Master-only placement of an AI's spawn point, chosen once when the AI joins.
    /// </summary>
    public void PlaceAINearHumanTeammate(NetworkedPlayer player)
    {
        if (!PhotonNetwork.isMasterClient || player == null)
        {
            return;
        }

        Vector2 normBasis, normCandidate, normFinalPos;
        Vector2 finalPos;

        // try to place the AI near its human teammates
        foreach (NetworkedPlayer np in networkedPlayers)
        {
            if (np == null || np is AIPlayer || !np.IsTeammate(player))
            {
                continue;
            }
            normBasis = Arena.Current().WorldPositionToNormalizedPosition(np.nextSpawnPosition);
            Util.LogFormat("Setting AI {0} initial position near player {1}", player.name, np.name);
            normCandidate = new Vector2(UnityEngine.Random.Range(-1.0f, 1.0f), UnityEngine.Random.Range(-1.0f, 1.0f));
            normFinalPos = normCandidate.normalized * UnityEngine.Random.Range(0.075f, 0.1f);
            player.SetSpawnPosition(Arena.Current().NormalizedPositionToWalkablePosition(normBasis + normFinalPos, out finalPos, E_NAV_GROUP.SMALL));
            return;
        }

        // not next to a teammate; find a position on my side of the board
        normBasis = GetNormalizedSpawnBasis(player.teamId);
        normCandidate = new Vector2(UnityEngine.Random.Range(-1.0f, 1.0f), UnityEngine.Random.Range(-1.0f, 1.0f));
        normFinalPos = normCandidate.normalized * UnityEngine.Random.Range(0.02f, 0.05f);
        player.SetSpawnPosition(Arena.Current().NormalizedPositionToWalkablePosition(normBasis + normFinalPos, out finalPos, E_NAV_GROUP.SMALL));
    }

    /// <summary>
    /// Master-only. When a human moves its spawn point, each AI teammate whose spawn is more than
    /// 0.2 board units away is moved to a random point 0.075–0.1 units around the human's new spot.
    /// Every qualifying AI is handled, not just the first one.
    /// </summary>
    public void InformAIsOfSpawnChange(NetworkedPlayer player)
    {
        if (!PhotonNetwork.isMasterClient || player == null)
        {
            return;
        }

        Vector2 normBasis = Arena.Current().WorldPositionToNormalizedPosition(player.nextSpawnPosition);
        Vector2 finalPos;

        // try to place the AI near its human teammates
        Vector2 normCandidate, normFinalPos;
        foreach (NetworkedPlayer np in networkedPlayers)
        {
            if (np == null || !(np is AIPlayer))
            {
                continue;
            }

            if (np.IsTeammate(player) && Vector3.Distance(Arena.Current().WorldPositionToNormalizedPosition(np.nextSpawnPosition), Arena.Current().WorldPositionToNormalizedPosition(player.nextSpawnPosition)) > 0.2f)
            {
                normCandidate = new Vector2(UnityEngine.Random.Range(-1.0f, 1.0f), UnityEngine.Random.Range(-1.0f, 1.0f));
                normFinalPos = normCandidate.normalized * UnityEngine.Random.Range(0.075f, 0.1f);
                // The move is delayed by a random 0.1–0.8 seconds per AI through
                // WaitThenSetSpawnPosition, so the AIs do not all update in the same frame.
                StartCoroutine(WaitThenSetSpawnPosition(np, Arena.Current().NormalizedPositionToWalkablePosition(normBasis + normFinalPos, out finalPos, E_NAV_GROUP.SMALL)));
            }
        }
    }
    private IEnumerator WaitThenSetSpawnPosition(NetworkedPlayer np, Vector3 position)
    {
        yield return Util.WaitForSeconds(UnityEngine.Random.Range(0.1f, 0.8f), 0.2f);
        // The AI can be destroyed during the wait; Unity's null check catches that case.
        if (np != null)
        {
            np.SetSpawnPosition(position);
        }
    }

    /// <summary>
    /// Counts the entries in networkedPlayers whose type is AIPlayer.
    /// </summary>
    public int NumAiPlayers()
    {
        int numAiPlayers = 0;
        foreach (NetworkedPlayer np in networkedPlayers)
        {
            if (np is AIPlayer)
            {
                numAiPlayers++;
            }
        }
        return numAiPlayers;
    }

    /// <summary>
    /// -1 means unknown: no manager, a match that has ended, or no scoreboard. Otherwise it returns
    /// the scoreboard row count, which drops as killed players' rows are removed.
    /// </summary>
    public static int PlayersLeft()
    {
        if (matchManager == null)
        {
            return -1;
        }

        if (matchManager.GameHasEnded())
        {
            return -1;
        }

        if (matchManager.ScoresList() != null)
        {
            return matchManager.ScoresList().Count;
        }

        return -1;
    }
	
	/// <summary>
	/// Adds a snapshot once per NetworkedPlayer reference; a repeated call is a no-op. The AI id
	/// stored here never changes afterwards.
	/// </summary>
	protected void AddCachedPlayer(NetworkedPlayer player)
    {
        if (player == null)
        {
            return;
        }

        foreach (CachedPlayerInfo c in cachedPlayerInfo)
        {
            if (c.networkedPlayer == player)
            {
                return;
            }
        }

        CachedPlayerInfo i = new CachedPlayerInfo();
        i.owner = player.photonView.owner;
        i.aiPhotonViewId = player.AiPhotonViewId();
        i.networkedPlayer = player;
        i.name = player.name;
        i.emblemId = player.emblemId;
        i.emoteId = player.selectedEmote;
        i.characterId = player.HeadId();
        i.weaponId = player.SelectedWeaponId();
        i.armorId_head = player.ArmorId_Head();
        i.armorId_body = player.ArmorId_Body();
        i.armorId_legs = player.ArmorId_Legs();
        i.armorId_feet = player.ArmorId_Feet();
        i.level = player.Level();
        i.trophies = player.Trophies();

        cachedPlayerInfo.Add(i);
    }

    /// <summary>
    /// AIs are matched by view id alone, and humans by owner among the non-AI records. The first
    /// match wins, and the result is null when nothing matches.
    /// </summary>
    public CachedPlayerInfo GetCachedPlayerInfo(PhotonPlayer owner, int aiPhotonViewId)
    {
        CachedPlayerInfo i = null;
        foreach (CachedPlayerInfo c in cachedPlayerInfo)
        {
            if (aiPhotonViewId >= 0)
            {
                if (c.aiPhotonViewId == aiPhotonViewId)
                {
                    i = c;
                    break;
                }
            }
            else
            {
                if (c.owner == owner && c.aiPhotonViewId < 0)
                {
                    i = c;
                    break;
                }
            }
        }
        return i;
    }

    /// <summary>
    /// Refreshes the snapshot only while the player is alive, so a dead player keeps the loadout it
    /// died with. An unknown player is added instead.
    /// </summary>
    public void UpdateCachedPlayer(NetworkedPlayer player)
    {
        if (player == null)
        {
            return;
        }

        foreach (CachedPlayerInfo c in cachedPlayerInfo)
        {
            if (c.networkedPlayer == player)
            {
                if (player.IsAlive())
                {
                    c.owner = player.photonView.owner;
                    // c.aiPhotonViewId can't change
                    c.name = player.name;
                    c.emblemId = player.emblemId;
                    c.emoteId = player.selectedEmote;
                    c.characterId = player.HeadId();
                    c.weaponId = player.SelectedWeaponId();
                    c.armorId_head = player.ArmorId_Head();
                    c.armorId_body = player.ArmorId_Body();
                    c.armorId_legs = player.ArmorId_Legs();
                    c.armorId_feet = player.ArmorId_Feet();
                    c.level = player.Level();
                    c.trophies = player.Trophies();
                }
                return;
            }
        }

        AddCachedPlayer(player);
    }

    /// <summary>
    /// Safe to call repeatedly: the list, the state dictionary and the cache each gain the player
    /// at most once. PlayerState copies the player's flags at the moment of the first add.
    /// </summary>
    public void AddNetworkedPlayer(NetworkedPlayer np, bool evaluateGameState = true)
    {
        if (!networkedPlayers.Contains(np))
        {
            networkedPlayers.Add(np);
        }
        if (!playerStates.ContainsKey(np))
        {
            playerStates.Add(np, new PlayerState(np));
        }
        AddCachedPlayer(np);
        if (evaluateGameState)
        {
            EvaluateGameState(true);
        }
    }
    /// <summary>
    /// Only the list entry is dropped. The PlayerState and cached info stay, so spawn and death
    /// counts keep the player.
    /// </summary>
    public void RemoveNetworkedPlayer(NetworkedPlayer np)
    {
        if (networkedPlayers.Contains(np))
        {
            networkedPlayers.Remove(np);
        }
        EvaluateGameState(true);
    }
    /// <summary>
    /// AddNetworkedPlayer runs first, with evaluation off, so the dictionary is sure to have the
    /// key before the indexer. The state change is then evaluated once with force.
    /// </summary>
    public void NetworkedPlayerSpawned(NetworkedPlayer np)
    {
        if (np == null)
        {
            return;
        }
        AddNetworkedPlayer(np, false);
        playerStates[np].Spawned();
        EvaluateGameState(true);
    }
    /// <summary>
    /// Same order as NetworkedPlayerSpawned: register, mark dead, then force an evaluation.
    /// </summary>
    public void NetworkedPlayerDied(NetworkedPlayer np)
    {
        if (np == null)
        {
            return;
        }
        AddNetworkedPlayer(np, false);
        playerStates[np].Died();
        EvaluateGameState(true);
    }
    /// <summary>
    /// Same order again, copying the team id the player now holds.
    /// </summary>
    public void NetworkedPlayerJoinedTeam(NetworkedPlayer np)
    {
        if (np == null)
        {
            return;
        }
        AddNetworkedPlayer(np, false);
        playerStates[np].JoinedTeam(np.teamId);
        EvaluateGameState(true);
    }

    /// <summary>
    /// Unforced calls are throttled to one per _minEvaluatePeriod; forced calls bypass the throttle
    /// and do not reset it. Example: with a period of 0.5 and the last evaluation at 10.0, an
    /// unforced call at 10.3 returns without evaluating.
    /// </summary>
    protected void EvaluateGameState(bool force)
    {
        if (!force)
        {
            if (Time.time < _lastEvaluate + _minEvaluatePeriod)
            {
                return;
            }

            _lastEvaluate = Time.time;
        }

        UIManager.Instance().EvaluateGameState(playerStates);
    }

    // Returns all networked players
    public List<NetworkedPlayer> NetworkedPlayers()
    {
        // Returns the live list itself, not a copy.
        return networkedPlayers;
    }

    // Returns all the AI teammates of this AI on its team
    public List<AIPlayer> AITeammates(AIPlayer aiPlayer)
    {
        // Returns null for a missing or teamless AI; otherwise a new list of every AIPlayer that
        // IsTeammate reports for it.
        if (aiPlayer == null || !aiPlayer.HasTeam())
        {
            return null;
        }
        List<AIPlayer> list = new List<AIPlayer>();
        foreach (NetworkedPlayer np in networkedPlayers)
        {
            if (np == null || !(np is AIPlayer) || !np.IsTeammate(aiPlayer))
            {
                continue;
            }
            list.Add((AIPlayer)np);
        }
        return list;
    }

    /// <summary>
    /// Waits one frame, then a non-master broadcasts its arrival. Only the master acts on
    /// DeclareArrival, replying with the remaining countdown.
    /// </summary>
    private IEnumerator WaitThenDeclareArrival()
    {
        yield return null;

        if (!PhotonNetwork.isMasterClient)
        {
            photonView.RPC("DeclareArrival", PhotonTargets.All, PhotonNetwork.player);
            PhotonNetwork.SendOutgoingCommands();
        }
    }

    /// <summary>
    /// Runs every frame outside the tutorial until every player has a team and the AI count is met.
    /// The master assigns teams; other clients only wait for completion.
    /// </summary>
    private IEnumerator TeamAssignmentLoop()
    {
        if (isInTutorial)
        {
            yield break;
        }

        bool everyoneHasTeam = false;
        bool wasMasterClient = false;
        while (true)
        {
            if (PhotonNetwork.isMasterClient)
            {
                // On the first frame as master, whether at start or after a switch, occupancy is
                // rebuilt from the teams players already hold.
                if (!wasMasterClient)
                {
                    RecoverTeams();
                }

                int numHasTeam = 0;
                foreach (NetworkedPlayer np in networkedPlayers)
                {
                    // AIs are skipped while the room is still open, so they get teams only after
                    // humans can no longer join.
                    if (np == null || np.photonView == null ||
                        ((np is AIPlayer) && IsOpen()))
                    {
                        continue;
                    }
                    if (np.HasTeam())
                    {
                        numHasTeam++;
                        continue;
                    }
                    if (np is AIPlayer)
                    {
                        // fill the fullest team that still has room
                        int bestIndex = 0;
                        bool foundOpen = false;
                        int randomStart = UnityEngine.Random.Range(0, teams.Length);
                        for (int i = randomStart; i < teams.Length + randomStart; i++)
                        {
                            int index = i % teams.Length;
                            if (teams[index].occupancy < teams[index].capacity)
                            {
                                if (!foundOpen)
                                {
                                    bestIndex = index;
                                    foundOpen = true;
                                }
                                else if (teams[index].occupancy > teams[bestIndex].occupancy)
                                {
                                    bestIndex = index;
                                }
                            }
                        }
                        if (!foundOpen)
                        {
                            bestIndex = 0;
                            for (int i = 0; i < extraTeams.Length; i++)
                            {
                                if (extraTeams[i].occupancy < extraTeams[i].capacity)
                                {
                                    if (!foundOpen)
                                    {
                                        bestIndex = i;
                                        foundOpen = true;
                                    }
                                    else if (extraTeams[i].occupancy > extraTeams[bestIndex].occupancy)
                                    {
                                        bestIndex = i;
                                    }
                                }
                            }
                            AssignTeam(np, extraTeams[bestIndex].id);
                            extraTeams[bestIndex].occupancy += 1;
                        }
                        else
                        {
                            AssignTeam(np, teams[bestIndex].id);
                            teams[bestIndex].occupancy += 1;
                        }
                        // At most one AI is placed per frame. The break also leaves numHasTeam
                        // short, so completion cannot be detected on a frame that placed an AI.
                        break;
                    }

                    string partyId;
                    int partySize;
                    // A party counts as a group only when both partyId and partySize are present.
                    if (ParseCustomProperties(np.photonView.owner, out partyId, out partySize))
                    {
                        // look for a team with room for this party without splitting up
                        bool found = false;
                        int foundId = 0;
                        TeamDefinition d = new TeamDefinition();
                        for (int i = 0; i < teams.Length; i++)
                        {
                            // A party member whose party already sits on a team joins that team
                            // without adding occupancy, because the party's full size was added
                            // when its first member was placed.
                            if (teams[i].parties.Contains(partyId))
                            {
                                foundId = teams[i].id;
                                found = true;
                                break;
                            }
                        }
                        if (!found)
                        {
                            for (int i = 0; i < extraTeams.Length; i++)
                            {
                                if (extraTeams[i].parties.Contains(partyId))
                                {
                                    foundId = extraTeams[i].id;
                                    found = true;
                                    break;
                                }
                            }
                        }
                        if (found)
                        {
                            AssignTeam(np, foundId);
                            continue;
                        }

                        // random search for open slots
                        int randomSearch = UnityEngine.Random.Range(0, teams.Length);
                        bool done = false;
                        // even spread search
                        for (int i = randomSearch; i < teams.Length + randomSearch; i++)
                        {
                            int index = i % teams.Length;
                            if ((teams[index].capacity - teams[index].occupancy) >= partySize)
                            {
                                d = teams[index];
                                AssignTeam(np, d.id);
                                teams[index].occupancy += partySize;
                                if (!(teams[index].parties.Contains(partyId)))
                                {
                                    teams[index].parties.Add(partyId);
                                }
                                done = true;
                                break;
                            }
                        }
                        // If no regular team fits, the extra teams are tried in order. If none
                        // fits either, the player stays teamless and is retried next frame.
                        if (!done)
                        {
                            for (int i = 0; i < extraTeams.Length; i++)
                            {
                                if ((extraTeams[i].capacity - extraTeams[i].occupancy) >= partySize)
                                {
                                    d = extraTeams[i];
                                    AssignTeam(np, d.id);
                                    extraTeams[i].occupancy += partySize;
                                    if (!(extraTeams[i].parties.Contains(partyId)))
                                    {
                                        extraTeams[i].parties.Add(partyId);
                                    }
                                    done = true;
                                    break;
                                }
                            }
                        }
                    }
                    else
                    {
                        // A player outside a party takes the first team with one free slot from a
                        // random start, then the first extra team with room.
                        int randomSearch = UnityEngine.Random.Range(0, teams.Length);
                        bool done = false;
                        int index;
                        TeamDefinition d;
                        // even spread search
                        for (int i = randomSearch; i < teams.Length + randomSearch; i++)
                        {
                            index = i % teams.Length;
                            if ((teams[index].capacity - teams[index].occupancy) >= 1)
                            {
                                d = teams[index];
                                AssignTeam(np, d.id);
                                teams[index].occupancy += 1;
                                done = true;
                                break;
                            }
                        }
                        if (!done)
                        {
                            for (int i = 0; i < extraTeams.Length; i++)
                            {
                                if ((extraTeams[i].capacity - extraTeams[i].occupancy) >= 1)
                                {
                                    d = extraTeams[i];
                                    AssignTeam(np, d.id);
                                    extraTeams[i].occupancy += 1;
                                    done = true;
                                    break;
                                }
                            }
                        }
                    }
                }

                // everyone has a team?
                if (!IsOpen())
                {
                    // The AI target is the smaller of the map's AI cap and the free room slots.
                    // Example: MaxPlayers 20, 14 humans and a cap of 10 give 6.
                    int numAIsRequired = Mathf.RoundToInt(Mathf.Min(ServerSideSettings.CurrentSettings().MaxAiPlayers(mapId), PhotonNetwork.room.MaxPlayers - PhotonNetwork.room.PlayerCount));
                    // Completion needs the AI target met and every listed player counted as having
                    // a team. Occupied regular and extra teams are then counted into totalTeams.
                    if (NumAiPlayers() >= numAIsRequired && numHasTeam >= networkedPlayers.Count)
                    {
                        int totalTeams = 0;
                        foreach (TeamDefinition td in teams)
                        {
                            if (td.occupancy > 0)
                            {
                                totalTeams++;
                            }
                        }
                        foreach (TeamDefinition td in extraTeams)
                        {
                            if (td.occupancy > 0)
                            {
                                totalTeams++;
                            }
                        }
                        this.totalTeams = totalTeams;

                        PrintTeams();
                        break;
                    }
                }

                wasMasterClient = true;
            }
            else
            {
                // Non-masters check the same completion rule using the team flags on the players.
                // totalTeams reaches them through OnPhotonSerializeView.
                if (!IsOpen())
                {
                    int numAIsRequired = Mathf.RoundToInt(Mathf.Min(ServerSideSettings.CurrentSettings().MaxAiPlayers(mapId), PhotonNetwork.room.MaxPlayers - PhotonNetwork.room.PlayerCount));
                    int numHasTeam = 0;
                    foreach (NetworkedPlayer np in networkedPlayers)
                    {
                        if (np != null && np.HasTeam())
                        {
                            numHasTeam++;
                        }
                    }
                    if (NumAiPlayers() >= numAIsRequired && numHasTeam >= networkedPlayers.Count)
                    {
                        int totalTeams = 0;
                        foreach (TeamDefinition td in teams)
                        {
                            if (td.occupancy > 0)
                            {
                                totalTeams++;
                            }
                        }
                        foreach (TeamDefinition td in extraTeams)
                        {
                            if (td.occupancy > 0)
                            {
                                totalTeams++;
                            }
                        }

                        PrintTeams();
                        break;
                    }
                }
                wasMasterClient = false;
            }

            yield return null;
        }
    }

    private void PrintTeams()
    {
    }

    /// <summary>
    /// Broadcasts the team to the player's own view, then resets the player's scoreboard row to
    /// that team with zero kills and deaths. AI rows are keyed under the master client.
    /// </summary>
    private void AssignTeam(NetworkedPlayer toPlayer, int teamId)
    {
        if (toPlayer == null || toPlayer.photonView == null)
        {
            return;
        }
        toPlayer.photonView.RPC("AssignTeam", PhotonTargets.All, teamId);
        photonView.RPC("UpdateMatchScoreboard", PhotonTargets.All, (int)ScoreboardOp.UpdateScores, (toPlayer is AIPlayer) ? PhotonNetwork.masterClient : toPlayer.photonView.owner, toPlayer.AiPhotonViewId(), teamId, 0, 0);
    }

    /// <summary>
    /// Rebuilds occupancy on a newly promoted master. Regular team counts and party lists are
    /// cleared first. Each human with a team then adds one slot, or its full party size the first
    /// time that party is seen on the team. AI players are not counted.
    /// </summary>
    private void RecoverTeams()
    {
        for (int i = 0; i < teams.Length; i++)
        {
            teams[i].occupancy = 0;
            teams[i].parties.Clear();
        }
        string partyId;
        int partySize;
        foreach (NetworkedPlayer np in networkedPlayers)
        {
            if (np == null || np.photonView == null)
            {
                continue;
            }
            if (!np.HasTeam() || np is AIPlayer)
            {
                continue;
            }
            for (int i = 0; i < teams.Length; i++)
            {
                if (teams[i].id == np.teamId)
                {
                    if (ParseCustomProperties(np.photonView.owner, out partyId, out partySize))
                    {
                        if (!teams[i].parties.Contains(partyId))
                        {
                            teams[i].parties.Add(partyId);                            
                            teams[i].occupancy += partySize;
                        }
                    }
                    else
                    {
                        teams[i].occupancy += 1;
                    }
                    break;
                }
            }
            for (int i = 0; i < extraTeams.Length; i++)
            {
                if (extraTeams[i].id == np.teamId)
                {
                    if (ParseCustomProperties(np.photonView.owner, out partyId, out partySize))
                    {
                        if (!extraTeams[i].parties.Contains(partyId))
                        {
                            extraTeams[i].parties.Add(partyId);
                            extraTeams[i].occupancy += partySize;
                        }
                    }
                    else
                    {
                        extraTeams[i].occupancy += 1;
                    }
                    break;
                }
            }
        }
    }

    /// <summary>
    /// Sets up the match from the room properties, builds the team tables and spawn bases, starts
    /// the background coroutines and announces this player to the scoreboard.
    /// </summary>
    protected virtual void Start ()
	{
        GameController.SetShadowDistance(false);
        GameController.ClearNameConstraints();
        Screen.sleepTimeout = SleepTimeout.NeverSleep;

        // The map id is read from the "map" room property and also selects the footstep level.
        mapId = (int)PhotonNetwork.room.CustomProperties["map"];
        FootstepZone.level = (Level)mapId;
        PhotonHashtable customProperties = PhotonNetwork.room.CustomProperties;
        if ((customProperties != null) && (customProperties.ContainsKey("gameType")))
        {
            gameType = (GameType)customProperties["gameType"];
        }
        else
        {
            gameType = GameController.SelectedGameType;
        }

        // Online players who have finished a game before are switched to hard difficulty. The flag
        // is set after every non-tutorial match start.
        if (!NetworkManagerTorrinex.IsInOfflineMode() && !isInTutorial && PlayerPrefs.HasKey("hasPlayedFirstGame"))
        {
            GameController.difficulty = Difficulty.HARD;
        }
        if (!isInTutorial)
        {
            PlayerPrefs.SetInt("hasPlayedFirstGame", 1);
        }

        string partyId;
        int partySize;
        foreach (PhotonPlayer p in PhotonNetwork.playerList)
        {
            ParseCustomProperties(p, out partyId, out partySize);
        }

        // Team count follows the game type: SOLO has MaxPlayers teams of 1, DUO has MaxPlayers/2
        // teams of 2, and SQUAD has MaxPlayers/4 teams of 4. Example: 20 players in SQUAD gives 5
        // teams of 4 plus 20 extra teams with ids 5–24.
        int numPerTeam = 1;
        switch (this.gameType)
        {
            case GameType.SOLO:
                teams = new TeamDefinition[PhotonNetwork.room.MaxPlayers];
                break;
            case GameType.DUO:
                teams = new TeamDefinition[PhotonNetwork.room.MaxPlayers / 2];
                numPerTeam = 2;
                break;
            case GameType.SQUAD:
                teams = new TeamDefinition[PhotonNetwork.room.MaxPlayers / 4];
                numPerTeam = 4;
                break;
            default:
                Util.LogErrorFormat("NO GAMETYPE?");
                break;
        }

        extraTeams = new TeamDefinition[PhotonNetwork.room.MaxPlayers];
        for (int i = 0; i < teams.Length; i++)
        {
            TeamDefinition t = new TeamDefinition();
            t.id = i;
            t.capacity = numPerTeam;
            t.occupancy = 0;
            t.parties = new List<string>();
            teams[i] = t;
        }
        for (int i = 0; i < extraTeams.Length; i++)
        {
            TeamDefinition t = new TeamDefinition();
            t.id = i + teams.Length;            // offset IDs to avoid collision with real teams
            t.capacity = numPerTeam;
            t.occupancy = 0;
            t.parties = new List<string>();
            extraTeams[i] = t;
        }

        // Each regular and extra team id gets its own random base point in the unit square.
        teamSpawns = new Vector2[teams.Length + extraTeams.Length];
        for (int i = 0; i < teamSpawns.Length; i++)
        {
            teamSpawns[i] = new Vector2(UnityEngine.Random.value, UnityEngine.Random.value);
        }

        // Team assignment runs only for team modes; SOLO and AR skip it.
        if (this.gameType != GameType.SOLO && this.gameType != GameType.AR)
        {
            StartCoroutine(TeamAssignmentLoop());
        }

        // game/arena UI
        if (joinLeavePanel != null && joinLeaveEntry)
        {
            // Each join entry fades earlier the later its player appears in the list. Example:
            // with 4 players, entry 0 lasts 4 s and entry 2 lasts 3.5 s.
            for (int i = 0; i < PhotonNetwork.playerList.Length; i++)
            {
                PhotonPlayer p = PhotonNetwork.playerList[i];
                if (p != null)
                {
                    Text t = Instantiate(joinLeaveEntry, joinLeavePanel);
                    if (p == PhotonNetwork.player)
                    {
                        t.text = Localizer.String("gr_76", false, string.Format("<color=#CCFFFF>{0}</color>", p.NickName));
                    }
                    else
                    {
                        t.text = Localizer.String("gr_76", false, p.NickName);
                    }
                    t.color = joinColor;
                    t.gameObject.SetActive(true);
                    Destroy(t.gameObject, 4.0f - Mathf.InverseLerp(0, PhotonNetwork.playerList.Length, i));
                }
            }
        }

        StartCoroutine(WaitThenDeclareArrival());
        startTime = Time.time;
        MenuMatchOverMP.Instance().ClearDonePopulate();
        ConnectionOverlay.Instance().HideAll();
        MenuMatchOverMP.xpCoins = 0;
        PhotonNetwork.player.name = PlayerPrefs.GetString("playerName");
        StartCoroutine(ReportPingLoop(5f));
        StartCoroutine(MasterSwitchLoop());
        MenusManager.Instance().CloseAllMenus();
        // Every client adds itself to the scoreboard with AI id -1. The master sends this a second
        // time, which only rewrites the same row.
        photonView.RPC("UpdateMatchScoreboard", PhotonTargets.All, (int)ScoreboardOp.UpdateScores, PhotonNetwork.player, -1, 0, 0, 0);
        if (PhotonNetwork.isMasterClient)
        {
            photonView.RPC("UpdateMatchScoreboard", PhotonTargets.All, (int)ScoreboardOp.UpdateScores, PhotonNetwork.player, -1, 0, 0, 0);
            // The master starts everyone's countdown, taking its own ping off the full timer
            // length. Each receiver then subtracts its own ping.
            photonView.RPC("RegisterStartMatch", PhotonTargets.All, StartTimerLength() - PhotonNetwork.GetPing() / 1000.0f, StartTimerLength());
        }
        arena.Initialize();

        CaptureManager.Reset();

		PhotonNetwork.SendOutgoingCommands();

        UpdatePlayerCounts();

        if (gameText != null)
        {
            if (PhotonNetwork.room != null &&
                !string.IsNullOrEmpty(PhotonNetwork.room.Name) &&
                PhotonNetwork.room.Name.Length >= 5)
            {
                // Shows the last five characters of the room name, upper-cased, through a
                // localized format. Shorter names show nothing.
                gameText.text = Localizer.String("gr_81", true, PhotonNetwork.room.Name.Substring(PhotonNetwork.room.Name.Length - 5).ToUpper());
            }
            else
            {
                gameText.text = string.Empty;
            }
        }
        // Resurrect checks later whether the countdown ever started, and
        // IncrementExpectedUsersUpdate queues one expected-users pass.
        StartCoroutine(Resurrect());
        IncrementExpectedUsersUpdate();
	}

    /// <summary>
    /// Recovery for a countdown that never started: after five seconds with no RegisterStartMatch,
    /// one client makes itself master and restarts the countdown at half length.
    /// </summary>
    private IEnumerator Resurrect()
    {
        if (!ServerSideSettings.CurrentSettings().resurrect)
        {
            yield break;
        }

        yield return Util.WaitForSeconds(5.0f, 0.1f);

        if (registeredStartMatch ||
            PhotonNetwork.player == null)
        {
            yield break;
        }

        // maybe we need to resurrect!!!

        // make sure no one with a higher ID is still in the game
        if (ServerSideSettings.CurrentSettings().safeResurrect)
        {
            // With safe resurrect on, a client gives up if any non-master player has a higher ID,
            // so only the highest-ID non-master client goes on.
            foreach (PhotonPlayer pp in PhotonNetwork.playerList)
            {
                if (pp.ID > PhotonNetwork.player.ID && !pp.IsMasterClient)
                {
                    yield break;
                }
            }
        }

        // give another client a chance to take over
        if (PhotonNetwork.isMasterClient)
        {
            yield return Util.WaitForSeconds(2.0f, 0.1f);

            // oh well, we made the right choice
            if (!PhotonNetwork.isMasterClient)
            {
                yield break;
            }
        }

        PhotonNetwork.SetMasterClient(PhotonNetwork.player);
        if (ServerSideSettings.CurrentSettings().closeOnResurrect)
        {
            CloseRoom();
        }
        photonView.RPC("RegisterStartMatch", PhotonTargets.All, StartTimerLength() / 2 - PhotonNetwork.GetPing() / 1000.0f, StartTimerLength() / 2);
    }

    /// <summary>
    /// From countdown registration until the match starts, it sums frame times and keeps the
    /// slowest frame rate. On the first frame after the start it reports the average and minimum
    /// once. Example: 120 frames over 4 s give an average of 30 fps.
    /// </summary>
    protected void CalculateStartupFps()
    {
        if (registeredStartMatch)
        {
            if (!matchStarted)
            {
                totalStartupTime += Time.deltaTime;
                totalStartupFrames += 1;
                // Zero-length frames are skipped to avoid dividing by zero.
                if (Time.deltaTime > 0)
                {
                    worstStartupFps = Mathf.Min(worstStartupFps, 1.0f / Time.deltaTime);
                }
            }
            else if (!reportedStartupFps)
            {
                float avgFrameRate = 0;
                if (totalStartupFrames > 0)
                {
                    float avgTime = totalStartupTime / totalStartupFrames;
                    if (avgTime <= 0)
                    {
                        avgFrameRate = 0;
                    }
                    else
                    {
                        avgFrameRate = 1.0f / avgTime;
                    }
                }
                Dictionary<string, object> parms = new Dictionary<string, object>();
                parms.Add("avgFramerate", avgFrameRate);
                parms.Add("minFramerate", worstStartupFps);
                parms.Add("isMasterClient", PhotonNetwork.isMasterClient);
                parms.Add("gamesThisSession", GameController.gamesPlayed);
                AnalyticsManager.CustomEvent("StartupFramerate", parms);
                reportedStartupFps = true;
            }
        }
    }

	protected virtual void Update ()
	{
        CalculateStartupFps();
        // The player list is refreshed at least every five seconds even without scoreboard
        // changes.
        if (Time.time >= nextPlayerListRefresh)
        {
            UIManager.Instance().RefreshPlayerList(scoreboardEntries);
            nextPlayerListRefresh = Time.time + 5.0f;
        }

        if (InGame())
        {
            // While the match runs, a change in scoreboard rows triggers one status update.
            if (scoreboardEntries.Count != lastPlayerCount)
            {
                NetworkManagerTorrinex.Instance().UpdateStatus(null);
                lastPlayerCount = scoreboardEntries.Count;
            }
        }
        // Each queued expected-users pass runs at least half a second after the previous one.
        if (expectedUsersUpdateCounter > 0 && Time.time > nextExpectedUsersUpdate)
        {
            UpdateExpectedUsers();
            expectedUsersUpdateCounter--;
            nextExpectedUsersUpdate = Time.time + 0.5f;
        }

        AntiPickupPooling();

        // monitor game state loop
        EvaluateGameState(false);
    }

    /// <summary>
    /// Master-only. Periodically checks whether five or more pickups have gathered at the world
    /// origin and scatters them. Scanning stops for good once more than five checks have come back
    /// clean.
    /// </summary>
    protected void AntiPickupPooling()
    {
        if (!PhotonNetwork.isMasterClient || numCleanPools > 5)
        {
            return;
        }

        if (matchStarted && Time.time > nextAntiPickupPooling && ServerSideSettings.CurrentSettings().antiPickupPooling)
        {
            if (pickupPoolMask == 0)
            {
                // The mask is built on first use from the "Pickups" layer.
                pickupPoolMask = 1 << LayerMask.NameToLayer("Pickups");
            }

            pooledPickupColliders = Physics.OverlapSphere(Vector3.zero, 2f, pickupPoolMask, QueryTriggerInteraction.Collide);

            // Five or more pickup colliders within 2 units of the origin count as a pile. Each
            // pickup is moved to a position from NonZeroScenePosition and given a random yaw.
            if (pooledPickupColliders.Length >= 5)
            {
                // it's time to scatter
                WorldPickup wp;
                Vector3 result;
                for (int i = 0; i < pooledPickupColliders.Length; i++)
                {
                    wp = pooledPickupColliders[i].GetComponentInParent<WorldPickup>();
                    if (wp != null)
                    {
                        result = wp.NonZeroScenePosition();
                        wp.transform.position = result;
                        wp.transform.rotation = Quaternion.Euler(0, UnityEngine.Random.Range(0f, 360f), 0);
                        Util.LogFormat("Scatter {0} to {1}", wp.name, result);
                    }
                }
            }
            else
            {
                Util.LogFormat("Clean pools ++");
                numCleanPools++;
            }

            // The next check waits _minEvaluatePeriod, whether or not pickups were scattered.
            nextAntiPickupPooling = Time.time + _minEvaluatePeriod;
        }
    }

    /// <summary>
    /// Queues one expected-users pass, which Update runs later.
    /// </summary>
    protected void IncrementExpectedUsersUpdate()
    {
        expectedUsersUpdateCounter++;
    }

    /// <summary>
    /// Shows the human count and the number of bots that will fill the room. Example: MaxPlayers
    /// 20, 12 humans and an AI cap of 6 show 6 bots. Singular and plural labels are picked when the
    /// count is 1.
    /// </summary>
    protected void UpdatePlayerCounts()
    {
        if (PhotonNetwork.room == null)
        {
            return;
        }
        if (numPlayersText != null && playersText != null)
        {
            numPlayersText.text = PhotonNetwork.room.PlayerCount.ToString();
            playersText.text = (PhotonNetwork.room.PlayerCount == 1) ? Localizer.String("gr_138", false) : Localizer.String("gr_71", false);
        }
        if (numBotsText != null && botsText != null)
        {
            int numBots = Mathf.Min(PhotonNetwork.room.MaxPlayers - PhotonNetwork.room.PlayerCount, ServerSideSettings.CurrentSettings().MaxAiPlayers(mapId));
            numBotsText.text = numBots.ToString();
            botsText.text = (numBots == 1) ? Localizer.String("gr_169", false) : Localizer.String("gr_72", false);
        }
    }

    /// <summary>
    /// RPC that starts the pre-match countdown on this client. The sender already took off its own
    /// ping, and this client also subtracts its own. A negative result is clamped to zero so the
    /// match starts at once.
    /// </summary>
    [PunRPC]
	protected void RegisterStartMatch (float timeToStart, float totalTime)
	{
        registeredStartMatch = true;
        timeToStart -= PhotonNetwork.GetPing() / 1000.0f;
        if (timeToStart >= 0)
        {
            startMatchJob = new Job(StartMatch(timeToStart, totalTime), true);
        }
        else
        {
            startMatchJob = new Job(StartMatch(0, totalTime), true);
        }
	}

    /// <summary>
    /// The pre-match timeline. It counts down, fills the room with AIs and spawns loot on the
    /// master, closes the room, spawns every player, then runs the spawn and loot recovery checks.
    /// Only the master changes the game state; other clients mostly show the countdown.
    /// </summary>
    protected virtual IEnumerator StartMatch (float waitTime, float totalTime)
	{
        int numExtraDrops = ServerSideSettings.CurrentSettings().extra_numDrops;
        // Extra drops are capped at 300.
        if (numExtraDrops > 300)
        {
            numExtraDrops = 300;
        }

        LootArea[] lootAreas = Arena.Current().lootAreas;
        int totalDrops = lootAreas.Length + numExtraDrops;
        bool wasMasterClient = PhotonNetwork.isMasterClient;

        if (!matchStarted)
        {
            // enough time for everyone to get in before filling with bots
            float endTime = Time.time + waitTime;
            float startTime = endTime - totalTime;
            float closeTime = endTime - 4.0f;
            float nextAiAddTime = Time.time + UnityEngine.Random.Range(1f, 5f);
            // The loot interval uses the uncapped extra-drop setting. Example: 30 s over 10 areas
            // and 20 extras gives one drop per second.
            float lootAddInterval = waitTime / (lootAreas.Length + ServerSideSettings.CurrentSettings().extra_numDrops);
            float nextLootAddTime = Time.time + lootAddInterval;
            DebugWindow.PrintMessage(string.Format("startTime={0}, closeTime={1}, endTime={2}", startTime, closeTime, endTime), Color.Lerp(Color.yellow, Color.red, 0.5f));

            int maxPlayersForAi = ServerSideSettings.CurrentSettings().MaxAiPlayers(mapId);
            totalPlayers = 1;
            int aiPlayers = 0;

            wasMasterClient = PhotonNetwork.isMasterClient;
            // Phase one runs until four seconds before the end, while the room may still accept
            // players.
            while (Time.time <= closeTime)
            {
                UIManager.Instance().UpdateCountdownTimer(totalTime - (Time.time - startTime), totalTime);
                yield return null;

                if (PhotonNetwork.room == null)
                {
                    yield break;
                }

                // A full room is closed early when closeFullRooms is set.
                if (ServerSideSettings.CurrentSettings().closeFullRooms && IsOpen() && PhotonNetwork.room.PlayerCount == PhotonNetwork.room.MaxPlayers)
                {
                    CloseRoom();
                    yield return Util.WaitForSeconds(0.5f, 0.1f);
                }

                if (PhotonNetwork.isMasterClient)
                {
                    if (PhotonNetwork.room == null)
                    {
                        yield break;
                    }

                    // The master adds one AI at a time while the room has free slots and the AI
                    // cap is not reached. The first AI comes after 1–5 s and later ones every
                    // 0.1–5 s.
                    if (Time.time >= nextAiAddTime)
                    {
                        aiPlayers = NumAiPlayers();
                        totalPlayers = aiPlayers + PhotonNetwork.room.PlayerCount;
                        if (totalPlayers < PhotonNetwork.room.MaxPlayers && aiPlayers < maxPlayersForAi)
                        {
                            CreateAIs(1);
                        }
                        nextAiAddTime = Time.time + UnityEngine.Random.Range(0.1f, 5f);
                    }

                    // A client that has just become master takes the larger of its count and the
                    // number of pickups in the scene, so loot the old master spawned is not
                    // spawned again.
                    if (!wasMasterClient)
                    {
                        lootDropped = Mathf.Max(lootDropped, FindObjectsOfType<WorldPickup>().Length);
                    }
                    // Each loot tick spawns the next loot area by index, then extra loot, until
                    // totalDrops is reached.
                    if (Time.time >= nextLootAddTime)
                    {
                        if (lootDropped < lootAreas.Length)
                        {
                            Arena.Current().SpawnAreaLoot(lootDropped);
                            lootDropped += 1;
                        }
                        else if (lootDropped < totalDrops)
                        {
                            Arena.Current().SpawnExtraLoot();
                            lootDropped += 1;
                        }
                        nextLootAddTime = Time.time + lootAddInterval;
                    }

                    wasMasterClient = true;
                }
                else
                {
                    wasMasterClient = false;
                }
            }

            DebugWindow.PrintMessage("Time to close the room...", Color.cyan);

            // Phase two covers the last four seconds. The room is closed and AIs are added faster,
            // every 0.1–0.5 s.
            CloseRoom();

            while (Time.time <= endTime)
            {
                if (PhotonNetwork.room == null)
                {
                    yield break;
                }

                UIManager.Instance().UpdateCountdownTimer(totalTime - (Time.time - startTime), totalTime);
                yield return null;

                if (PhotonNetwork.isMasterClient)
                {
                    if (Time.time >= nextAiAddTime)
                    {
                        aiPlayers = NumAiPlayers();
                        if (PhotonNetwork.room == null)
                        {
                            yield break;
                        }
                        totalPlayers = aiPlayers + PhotonNetwork.room.PlayerCount;
                        if (totalPlayers < PhotonNetwork.room.MaxPlayers && aiPlayers < maxPlayersForAi)
                        {
                            CreateAIs(1, false);
                        }
                        nextAiAddTime = Time.time + UnityEngine.Random.Range(0.1f, 0.5f);
                    }

                    if (!wasMasterClient)
                    {
                        lootDropped = Mathf.Max(lootDropped, FindObjectsOfType<WorldPickup>().Length);
                    }
                    if (Time.time >= nextLootAddTime)
                    {
                        if (lootDropped < lootAreas.Length)
                        {
                            Arena.Current().SpawnAreaLoot(lootDropped);
                            lootDropped += 1;
                        }
                        else if (lootDropped < totalDrops)
                        {
                            Arena.Current().SpawnExtraLoot();
                            lootDropped += 1;
                        }
                        nextLootAddTime = Time.time + lootAddInterval;
                    }

                    wasMasterClient = true;
                }
                else
                {
                    wasMasterClient = false;
                }
            }

            if (PhotonNetwork.room == null)
            {
                yield break;
            }

            if (PhotonNetwork.isMasterClient)
            {
                aiPlayers = NumAiPlayers();
                if (PhotonNetwork.room == null)
                {
                    yield break;
                }
                totalPlayers = aiPlayers + PhotonNetwork.room.PlayerCount;

                // fill remaining player openings with AI
                while (totalPlayers < PhotonNetwork.room.MaxPlayers &&  aiPlayers < maxPlayersForAi)
                {
                    if (PhotonNetwork.room == null)
                    {
                        yield break;
                    }
                    CreateAIs(1, false);
                    yield return null;
                    aiPlayers = NumAiPlayers();
                    if (PhotonNetwork.room == null)
                    {
                        yield break;
                    }
                    totalPlayers = aiPlayers + PhotonNetwork.room.PlayerCount;
                }
            }
            if (PhotonNetwork.isMasterClient)
            {
                if (!wasMasterClient)
                {
                    lootDropped = Mathf.Max(lootDropped, FindObjectsOfType<WorldPickup>().Length);
                }
                // Any loot not yet spawned is spawned one drop per frame.
                while (lootDropped < totalDrops)
                {
                    yield return null;
                    if (PhotonNetwork.room == null)
                    {
                        yield break;
                    }
                    if (lootDropped < lootAreas.Length)
                    {
                        Arena.Current().SpawnAreaLoot(lootDropped);
                        lootDropped += 1;
                    }
                    else if (lootDropped < totalDrops)
                    {
                        Arena.Current().SpawnExtraLoot();
                        lootDropped += 1;
                    }
                }
            }

            if (PhotonNetwork.room == null)
            {
                yield break;
            }

            totalPlayers = PhotonNetwork.room.PlayerCount + FindObjectsOfType<AIPlayer>().Length;
            UIManager.Instance().UpdateCountdownTimer(0f, waitTime);
            yield return null;

            CloseRoom();

            if (!matchStarted)
            {
                // final check: do I have too many players?
                if (PhotonNetwork.room != null)
                {
                    if (PhotonNetwork.isMasterClient)
                    {
                        totalPlayers = PhotonNetwork.room.PlayerCount + NumAiPlayers();
                        // Late joins can push humans plus AIs past MaxPlayers, so the surplus AIs
                        // are removed one per frame.
                        if (totalPlayers > PhotonNetwork.room.MaxPlayers)
                        {
                            int aiPlayersToRemove = totalPlayers - PhotonNetwork.room.MaxPlayers;
                            AIPlayer aiPlayerToRemove = FindObjectOfType<AIPlayer>();
                            while (aiPlayerToRemove != null && aiPlayersToRemove > 0)
                            {
                                if (PhotonNetwork.room == null)
                                {
                                    yield break;
                                }
                                aiPlayerToRemove.photonView.RPC("Remove", PhotonTargets.All);
                                aiPlayersToRemove--;
                                yield return null;
                                aiPlayerToRemove = FindObjectOfType<AIPlayer>();
                            }
                        }

                        DebugWindow.PrintMessage("Time to spawn the players...", Color.cyan);
                        if (PhotonNetwork.room == null)
                        {
                            yield break;
                        }
                        // Every player is told to spawn: AIs through the master, humans through
                        // their owners. matchStarted is then set and replicated.
                        NetworkedPlayer[] players = FindObjectsOfType<NetworkedPlayer>();
                        for (int i = 0; i < players.Length; i++)
                        {
                            NetworkedPlayer np = players[i];
                            if (np != null && np.photonView != null)
                            {
                                np.photonView.RPC("DoSpawn", (np is AIPlayer) ? PhotonNetwork.masterClient : np.photonView.owner);
                            }
                        }
                        if (PhotonNetwork.room == null)
                        {
                            yield break;
                        }
                        totalPlayers = PhotonNetwork.room.PlayerCount + FindObjectsOfType<AIPlayer>().Length;

                        matchStarted = true;
                    }
                }
            }
        }

        CloseRoom();
        yield return Util.WaitForSeconds(3f, 0.1f);

        // Spawn recovery, three seconds after start: if the local player never spawned, a client
        // makes itself master and resends DoSpawn to everyone.
        if (ServerSideSettings.CurrentSettings().forceSpawns && NetworkedPlayer.myPlayer != null && !NetworkedPlayer.myPlayer.hasSpawned)
        {
            DebugWindow.PrintMessage("CONSIDER RECOVERY...", Color.red);
            if (PhotonNetwork.player != null)
            {
                // if everyone with a lower ID is gone, resurrect this match
                bool recover = true;
                // With safe force spawns on, any non-master player with a lower ID blocks
                // recovery, so only the lowest-ID non-master client goes on.
                if (ServerSideSettings.CurrentSettings().safeForceSpawns)
                {
                    foreach (PhotonPlayer pp in PhotonNetwork.playerList)
                    {
                        if (pp.ID < PhotonNetwork.player.ID && !pp.IsMasterClient)
                        {
                            recover = false;
                            break;
                        }
                    }
                }

                if (recover)
                {
                    DebugWindow.PrintMessage("TRY RECOVERY...", Color.red);
                    bool skip = false;

                    // A client that is already master waits two seconds and drops out if
                    // mastership moved. Otherwise it claims mastership, waits two seconds, and
                    // then spawns everyone.
                    if (PhotonNetwork.isMasterClient)
                    {
                        yield return Util.WaitForSeconds(2.0f, 0.1f);
                        if (!PhotonNetwork.isMasterClient)
                        {
                            skip = true;
                        }
                    }

                    if (!skip)
                    {
                        PhotonNetwork.SetMasterClient(PhotonNetwork.player);
                        yield return Util.WaitForSeconds(2.0f, 0.1f);
                        NetworkedPlayer[] players = FindObjectsOfType<NetworkedPlayer>();
                        for (int i = 0; i < players.Length; i++)
                        {
                            NetworkedPlayer np = players[i];
                            if (np != null && np.photonView != null)
                            {
                                np.photonView.RPC("DoSpawn", (np is AIPlayer) ? PhotonNetwork.masterClient : np.photonView.owner);
                            }
                        }
                        matchStarted = true;
                    }
                }
            }
        }

        // The loot count is remembered here so the later check can tell whether any loot arrived
        // in the following three seconds.
        int oldLootCount = lootDropped;
        // The master can re-run setup on every pickup and finish any loot drops still missing.
        if (ServerSideSettings.CurrentSettings().masterLootRecovery && PhotonNetwork.isMasterClient)
        {
            if (ServerSideSettings.CurrentSettings().lootSetupRecovery)
            {
                WorldPickup[] lotsOLoot = FindObjectsOfType<WorldPickup>();
                for (int i = 0; i < lotsOLoot.Length; i++)
                {
                    lotsOLoot[i].RecoverSetup();
                }
            }
            while (lootDropped < totalDrops)
            {
                yield return null;
                if (PhotonNetwork.room == null)
                {
                    yield break;
                }
                if (lootDropped < lootAreas.Length)
                {
                    Arena.Current().SpawnAreaLoot(lootDropped);
                    lootDropped += 1;
                }
                else if (lootDropped < totalDrops)
                {
                    Arena.Current().SpawnExtraLoot();
                    lootDropped += 1;
                }
            }
        }

        // loot recovery
        yield return Util.WaitForSeconds(3f, 0.1f);

        DebugWindow.PrintMessage(string.Format("loot={0}, totalDrops={1}...", lootDropped, totalDrops), Color.yellow);
        // Loot recovery by another client starts when a pickup is not set up, or when the
        // replicated loot count has stalled below the total.
        if (ServerSideSettings.CurrentSettings().otherLootRecovery)
        {
            bool needsLootSetup = false;
            if (ServerSideSettings.CurrentSettings().lootSetupRecovery)
            {
                WorldPickup[] lotsOLoot = FindObjectsOfType<WorldPickup>();
                for (int i = 0; i < lotsOLoot.Length; i++)
                {
                    if (!lotsOLoot[i].IsSetUp())
                    {
                        needsLootSetup = true;
                        break;
                    }
                }
            }
            if (needsLootSetup || (lootDropped == oldLootCount && lootDropped < totalDrops))
            {
                // if everyone with a higher ID is gone, recover the loot
                if (PhotonNetwork.player != null)
                {
                    bool recover = true;
                    // With safe loot recovery on, any non-master player with a higher ID blocks
                    // it, so only the highest-ID non-master client goes on.
                    if (ServerSideSettings.CurrentSettings().safeLootRecovery)
                    {
                        foreach (PhotonPlayer pp in PhotonNetwork.playerList)
                        {
                            if (pp.ID > PhotonNetwork.player.ID && !pp.IsMasterClient)
                            {
                                recover = false;
                                break;
                            }
                        }
                    }

                    if (recover)
                    {
                        DebugWindow.PrintMessage("TRY LOOT RECOVERY...", Color.red);
                        bool skip = false;

                        if (PhotonNetwork.isMasterClient)
                        {
                            yield return Util.WaitForSeconds(2.0f, 0.1f);
                            if (!PhotonNetwork.isMasterClient)
                            {
                                skip = true;
                            }
                        }

                        // The recovering client claims mastership, waits two seconds, repairs
                        // pickup setup if needed, and then spawns the remaining drops one per
                        // frame.
                        if (!skip)
                        {
                            PhotonNetwork.SetMasterClient(PhotonNetwork.player);
                            yield return Util.WaitForSeconds(2.0f, 0.1f);
                            if (needsLootSetup)
                            {
                                WorldPickup[] lotsOLoot = FindObjectsOfType<WorldPickup>();
                                for (int i = 0; i < lotsOLoot.Length; i++)
                                {
                                    lotsOLoot[i].RecoverSetup();
                                }
                            }
                            while (lootDropped < totalDrops)
                            {
                                yield return null;
                                if (PhotonNetwork.room == null)
                                {
                                    yield break;
                                }
                                if (lootDropped < lootAreas.Length)
                                {
                                    Arena.Current().SpawnAreaLoot(lootDropped);
                                    lootDropped += 1;
                                }
                                else if (lootDropped < totalDrops)
                                {
                                    Arena.Current().SpawnExtraLoot();
                                    lootDropped += 1;
                                }
                            }
                        }
                    }
                }
            }
        }
	}

    public void ForceMatchStarted()
    {
        matchStarted = true;
    }

    /// <summary>
    /// Closes the online room when there is one and always clears the offline flag, so IsOpen
    /// reports closed in both modes.
    /// </summary>
    public void CloseRoom()
    {
        if (!PhotonNetwork.offlineMode && PhotonNetwork.room != null)
        {
            PhotonNetwork.room.IsOpen = false;
        }
        isOpen_offline = false;
    }

    /// <summary>
    /// Uses the online room's flag when online; offline or without a room it uses the local flag.
    /// </summary>
    public bool IsOpen()
    {
        if (!PhotonNetwork.offlineMode && PhotonNetwork.room != null)
        {
            return PhotonNetwork.room.IsOpen;
        }
        else
        {
            return isOpen_offline;
        }
    }

    public bool MatchStarted()
    {
        return matchStarted;
    }

    /// <summary>
    /// With the alternate end method it counts every state that ever spawned, including players who
    /// have left. Otherwise it returns the count taken during startup or received by serialization.
    /// </summary>
    public int TotalPlayers()
    {
        if (ServerSideSettings.CurrentSettings().alternateGameEndMethod)
        {
            int rtn = 0;
            foreach (KeyValuePair<NetworkedPlayer, PlayerState> kv in playerStates)
            {
                if (kv.Value.hasSpawned)
                {
                    rtn++;
                }
            }
            return rtn;
        }

        return totalPlayers;
    }

    /// <summary>
    /// Computes lazily when still zero: in DUO and SQUAD it counts the distinct team ids of spawned
    /// players and caches the result. In other modes it stays at zero unless a value was received.
    /// </summary>
    public int Totalteams()
    {
        if (totalTeams == 0)
        {
            if (gameType == GameType.DUO || gameType == GameType.SQUAD)
            {
                List<int> teamIds = new List<int>();
                foreach (KeyValuePair<NetworkedPlayer, PlayerState> kv in playerStates)
                {
                    if (kv.Value.teamId >= 0 && !teamIds.Contains(kv.Value.teamId) && kv.Value.hasSpawned)
                    {
                        teamIds.Add(kv.Value.teamId);
                    }
                }
                totalTeams = teamIds.Count;
            }
        }
        return totalTeams;
    }

    /// <summary>
    /// With the alternate end method it counts spawned, not-dead states whose player object still
    /// exists; a destroyed Unity object compares equal to null. Otherwise it returns the scoreboard
    /// rows, which shrink as kills remove them.
    /// </summary>
    public int RemainingPlayers()
    {
        if (ServerSideSettings.CurrentSettings().alternateGameEndMethod)
        {
            int rtn = 0;
            foreach (KeyValuePair<NetworkedPlayer, PlayerState> kv in playerStates)
            {
                if (kv.Key != null && !kv.Value.isDead && kv.Value.hasSpawned)
                {
                    rtn++;
                }
            }
            return rtn;
        }

        return scoreboardEntries.Count;
    }

    /// <summary>
    /// Counts the distinct team ids among living players that have a team.
    /// </summary>
    public int RemainingTeams()
    {
        List<int> teamIds = new List<int>();
        foreach (NetworkedPlayer np in networkedPlayers)
        {
            if (np != null && np.HasTeam() && !teamIds.Contains(np.teamId) && np.IsAlive())
            {
                teamIds.Add(np.teamId);
            }
        }
        return teamIds.Count;
    }

    /// <summary>
    /// Countdown length from the server settings, with separate offline and online values.
    /// </summary>
    public static float StartTimerLength()
    {
        if (NetworkManagerTorrinex.IsInOfflineMode())
        {
            return ServerSideSettings.CurrentSettings().offlineMatchmakingLength;
        }
        else
        {
            return ServerSideSettings.CurrentSettings().onlineMatchmakingLength;
        }
    }

    /// <summary>
    /// Hands mastership to a client with clearly better ping. Checks start after the countdown
    /// length and run every three seconds; the current master only tracks changes.
    /// </summary>
    private IEnumerator MasterSwitchLoop()
    {
        int loopsAsBestCandidate = 0;
        yield return Util.WaitForSeconds(StartTimerLength(), 0.1f);
        while (true)
        {
            yield return Util.WaitForSeconds(3.0f, 0.1f);
            if (hasLeftMatch)
            {
                yield break;
            }

            if (PhotonNetwork.masterClient != lastMaster)
            {
                loopsAsBestCandidate = 0;
            }
            lastMaster = PhotonNetwork.masterClient;

            if (PhotonNetwork.isMasterClient)
            {
                continue;
            }

            // am I a good candidate?
            int myPing = 0;
            int myPerformanceRating = 0;
            int bestOtherPing = 1000;
            int bestOtherPerformanceRating = 0;
            // Finds this client's own ping and rating, and the lowest positive ping among the
            // other rows. Rows with no ping report, such as AI rows, are skipped.
            foreach (ScoreboardEntry e in scoreboardEntries)
            {
                if (e.player == PhotonNetwork.player && e.aiPhotonViewId < 0)
                {
                    myPing = e.ping;
                    myPerformanceRating = e.performanceRating;
                }
                else if (e.ping > 0 && e.ping < bestOtherPing)
                {
                    bestOtherPing = e.ping;
                    bestOtherPerformanceRating = e.performanceRating;
                }
            }
            // A zero own ping or rating means nothing has been reported yet, and 1000 means no
            // other client has reported, so no decision is made.
            if (myPing != 0 && myPerformanceRating != 0 && bestOtherPing != 1000)
            {
                // A check qualifies when this client is 50 ms faster with at least 40% of the
                // other rating, or 20 ms faster with at least 60%. Example: 40 ms against 100 ms,
                // with rating 50 against 100, qualifies.
                if ((myPing <= bestOtherPing - 50 && myPerformanceRating >= bestOtherPerformanceRating * 0.4f) || 
                    (myPing <= bestOtherPing - 20 && myPerformanceRating >= bestOtherPerformanceRating * 0.6f))
                {
                    loopsAsBestCandidate++;
                }
                else
                {
                    loopsAsBestCandidate = 0;
                }
                // Three qualifying checks in a row, about nine seconds, make this client take
                // mastership. Any failed check resets the streak.
                if (loopsAsBestCandidate >= 3)
                {
                    if (!PhotonNetwork.isMasterClient)
                    {
                        PhotonNetwork.SetMasterClient(PhotonNetwork.player);
                    }
                    loopsAsBestCandidate = 0;
                }
            }
        }
    }

    /// <summary>
    /// Every period seconds while in an online room, broadcasts this client's ping and performance
    /// rating as a human row (-1) and updates the ping warning.
    /// </summary>
    private IEnumerator ReportPingLoop(float period)
    {
        while (true)
        {
            yield return Util.WaitForSeconds(period, 0.1f);
            if (!PhotonNetwork.inRoom || NetworkManagerTorrinex.IsInOfflineMode())
            {
                yield break;
            }

            int ping = PhotonNetwork.GetPing();
            photonView.RPC("ReportPing", PhotonTargets.All, PhotonNetwork.player, -1, ping, GameController.performanceRating);
            UIManager.Instance().ShowHidePingWarning(ping);
        }
    }

    public List<ScoreboardEntry> ScoresList()
    {
        return scoreboardEntries;
    }

    /// <summary>
    /// Master-only RPC that adds one death to the matching scoreboard row through a broadcast.
    /// Players without a row are ignored.
    /// </summary>
    [PunRPC]
    protected void ReportDeath(PhotonPlayer player, int aiPhotonViewId)
    {
        if (!PhotonNetwork.isMasterClient)
        {
            return;
        }
        ScoreboardEntry deadPlayerEntry = new ScoreboardEntry();
        bool found = false;

        foreach (ScoreboardEntry e in scoreboardEntries)
        {
            if (e.player == player && e.aiPhotonViewId == aiPhotonViewId)
            {
                deadPlayerEntry = e;
                found = true;
                break;
            }
        }
        if (found)
        {
            photonView.RPC("UpdateMatchScoreboard", PhotonTargets.All, (int)ScoreboardOp.UpdateScores, player, aiPhotonViewId, deadPlayerEntry.team, deadPlayerEntry.kills, deadPlayerEntry.deaths + 1);
            PhotonNetwork.SendOutgoingCommands();
        }
    }

    /// <summary>
    /// RPC run on every client. The local killer or victim handles its own side, everyone records
    /// the death, and the master updates the scoreboard and kill feed.
    /// </summary>
    [PunRPC]
    protected void ReportKill(PhotonPlayer killer, int killerAiPhotonViewId, PhotonPlayer killee, int killeeAiPhotonViewId, int killType)
    {
        // The local human's killer is shown, unless it was a self-kill; IsMe excludes the local
        // human's own record.
        if (killee == PhotonNetwork.player && killeeAiPhotonViewId < 0)
        {
            Util.LogFormat("{0} killed {1}", killerAiPhotonViewId, killeeAiPhotonViewId);
            CachedPlayerInfo killerInfo = GetCachedPlayerInfo(killer, killerAiPhotonViewId);
            if (killerInfo != null && !killerInfo.IsMe())
            {
                UIManager.Instance().ShowKillerInfo(killerInfo);
            }
        }
        if (killer == PhotonNetwork.player && killerAiPhotonViewId < 0)
        {
            MissionsManager.Instance().KilledPlayer(killee, killeeAiPhotonViewId);
            TrackKill(killee, killeeAiPhotonViewId);
        }
        bool selfKill = (killer == killee && killerAiPhotonViewId == killeeAiPhotonViewId);
        string name = string.Empty;
        string killeeName = string.Empty;

        // The victim is added to deadPlayers once. AIs are matched by view id and humans by
        // player.
        bool isAlreadyDead = false;
        foreach (ScoreboardEntry e in deadPlayers)
        {
            if (killeeAiPhotonViewId >= 0)
            {
                if (e.aiPhotonViewId == killeeAiPhotonViewId)
                {
                    isAlreadyDead = true;
                    break;
                }
            }
            else if (killeeAiPhotonViewId < 0)
            {
                if (e.aiPhotonViewId < 0)
                {
                    if (killee == e.player)
                    {
                        isAlreadyDead = true;
                        break;
                    }
                }
            }
        }
        if (!isAlreadyDead)
        {
            ScoreboardEntry e = new ScoreboardEntry();
            e.player = killee;
            e.aiPhotonViewId = killeeAiPhotonViewId;
            deadPlayers.Add(e);
        }

        if (!PhotonNetwork.isMasterClient)
        {
            // not master    
            return;
        }

        // is master
        ScoreboardEntry killerEntry = new ScoreboardEntry();
        ScoreboardEntry killeeEntry = new ScoreboardEntry();
        bool foundKiller = false;

        // Both rows are looked up before any broadcast. The names stay empty if a row is missing.
        foreach (ScoreboardEntry e in scoreboardEntries)
        {
            if (e.player == killer && e.aiPhotonViewId == killerAiPhotonViewId)
            {
                killerEntry = e;
                foundKiller = true;
                name = killerEntry.name;
                break;
            }
        }
        
        ScoreboardEntry tmpKilleeEntry = new ScoreboardEntry();
        bool foundKilleeEntry = false;

        foreach (ScoreboardEntry e in scoreboardEntries)
        {
            if (e.player == killee && e.aiPhotonViewId == killeeAiPhotonViewId)
            {
                tmpKilleeEntry = e;
                foundKilleeEntry = true;
                killeeName = tmpKilleeEntry.name;
                break;
            }
        }

        // The victim's row leaves the scoreboard; the deaths argument plays no part in a removal.
        if (foundKilleeEntry)
        {
            photonView.RPC("UpdateMatchScoreboard", PhotonTargets.All, (int)ScoreboardOp.Remove, killee, killeeAiPhotonViewId, 0, 0, 1);
        }

        // A killer with a row gets one more kill unless it was a self-kill.
        if (foundKiller)
        {
            if (!selfKill)
            {
                photonView.RPC("UpdateMatchScoreboard", PhotonTargets.All, (int)ScoreboardOp.UpdateScores, killer, killerAiPhotonViewId, killerEntry.team, killerEntry.kills + 1, killerEntry.deaths);
            }            
        }
        else if (killer != null)
        {
            // A killer with no row gets a new one with one kill, but only if it is not recorded
            // dead and it was not a self-kill.
            bool isKillerAlreadyDead = false;
            foreach (ScoreboardEntry e in deadPlayers)
            {
                if (killerAiPhotonViewId >= 0)
                {
                    if (e.aiPhotonViewId == killerAiPhotonViewId)
                    {
                        isKillerAlreadyDead = true;
                        break;
                    }
                }
                else if (killerAiPhotonViewId < 0)
                {
                    if (e.aiPhotonViewId < 0)
                    {
                        if (killer == e.player)
                        {
                            isKillerAlreadyDead = true;
                            break;
                        }
                    }
                }
            }

            if (!isKillerAlreadyDead && !selfKill)
            {
                photonView.RPC("UpdateMatchScoreboard", PhotonTargets.All, (int)ScoreboardOp.UpdateScores, killer, killerAiPhotonViewId, 0, 1, 0);
            }
        }  

        // The kill feed goes out only when both names came from scoreboard rows.
        if (killer != null && !string.IsNullOrEmpty(name) && !string.IsNullOrEmpty(killeeName))
        {
            UIManager uimanager = UIManager.Instance();
            uimanager.photonView.RPC("ReportKill", PhotonTargets.All, name, killeeName);
        }
        PhotonNetwork.SendOutgoingCommands();
    }

    /// <summary>
    /// Records an out-of-bounds death once in deadPlayers on every client. The master then
    /// broadcasts the notice when the player has a named scoreboard row.
    /// </summary>
    [PunRPC]
    protected void ReportBoundsDeath(PhotonPlayer player, int aiPhotonViewId)
    {
        string name = string.Empty;

        bool isAlreadyDead = false;
        foreach (ScoreboardEntry e in deadPlayers)
        {
            if (aiPhotonViewId >= 0)
            {
                if (e.aiPhotonViewId == aiPhotonViewId)
                {
                    isAlreadyDead = true;
                    break;
                }
            }
            else if (aiPhotonViewId < 0)
            {
                if (e.aiPhotonViewId < 0)
                {
                    if (player == e.player)
                    {
                        isAlreadyDead = true;
                        break;
                    }
                }
            }
        }
        if (!isAlreadyDead)
        {
            ScoreboardEntry e = new ScoreboardEntry();
            e.player = player;
            e.aiPhotonViewId = aiPhotonViewId;
            deadPlayers.Add(e);
        }

        if (!PhotonNetwork.isMasterClient)
        {
            // not master    
            return;
        }

        // is master
        ScoreboardEntry playerEntry = new ScoreboardEntry();
        bool found = false;

        foreach (ScoreboardEntry e in scoreboardEntries)
        {
            if (e.player == player && e.aiPhotonViewId == aiPhotonViewId)
            {
                playerEntry = e;
                found = true;
                name = playerEntry.name;
                break;
            }
        }

        if (player != null && !string.IsNullOrEmpty(name))
        {
            UIManager uimanager = UIManager.Instance();
            uimanager.photonView.RPC("ReportBoundsDeath", PhotonTargets.All, name);
        }
        PhotonNetwork.SendOutgoingCommands();
    }

    /// <summary>
    /// A new master takes over every AI row under its own player and rebroadcasts all rows so every
    /// client agrees. If no countdown was ever registered, it starts one.
    /// </summary>
    protected virtual void OnMasterClientSwitched(PhotonPlayer newMaster)
    {
        DebugCanvas.LogFormat("Master client switched ({0})", newMaster.NickName);
        
        if (PhotonNetwork.player == newMaster)
        {
            for (int i = 0; i < scoreboardEntries.Count; i++)
            {
                if (scoreboardEntries[i].aiPhotonViewId >= 0)
                {
                    ScoreboardEntry se = scoreboardEntries[i];
                    se.player = PhotonNetwork.player;
                    scoreboardEntries[i] = se;
                }

                ScoreboardEntry e = scoreboardEntries[i];
                photonView.RPC("UpdateMatchScoreboard", PhotonTargets.All, (int)ScoreboardOp.UpdateScores, e.player, e.aiPhotonViewId, e.team, e.kills, e.deaths);
            }

            if (!registeredStartMatch)
            {
                photonView.RPC("RegisterStartMatch", PhotonTargets.All, StartTimerLength() - PhotonNetwork.GetPing() / 1000.0f, StartTimerLength());
            }
        }

        SortScores();
        UIManager.Instance().RefreshPlayerList(scoreboardEntries);
        nextPlayerListRefresh = Time.time + 5.0f;
    }

    /// <summary>
    /// Master-only reply to an arriving player, sent just to that player. It carries the time left:
    /// the length, minus the time since the master's Start, minus the master's ping. Example: a
    /// length of 30 s, started 12 s ago, with 80 ms ping gives 17.92 s.
    /// </summary>
    [PunRPC]
    protected void DeclareArrival(PhotonPlayer newPlayer)
    {
        if (PhotonNetwork.isMasterClient)
        {
            photonView.RPC("RegisterStartMatch", newPlayer, StartTimerLength() - (Time.time - startTime) - PhotonNetwork.GetPing() / 1000.0f, StartTimerLength());
            PhotonNetwork.SendOutgoingCommands();
        }
    }

    /// <summary>
    /// Master-only. Drops every player already in the room from the room's expected-users list and
    /// writes the rest back.
    /// </summary>
    private void UpdateExpectedUsers()
    {
        if (!PhotonNetwork.isMasterClient || PhotonNetwork.room.ExpectedUsers == null)
        {
            return;
        }

        List<string> expected = new List<string>(PhotonNetwork.room.ExpectedUsers);
        foreach (PhotonPlayer player in PhotonNetwork.playerList)
        {
            if (expected.Contains(player.UserId))
            {
                expected.Remove(player.UserId);
            }
        }

        PhotonNetwork.room.SetExpectedUsers(expected.ToArray());
    }

    /// <summary>
    /// Returns true only when the player has a non-empty partyId and a partySize. Both outputs
    /// start as empty and zero.
    /// </summary>
    private bool ParseCustomProperties(PhotonPlayer player, out string partyId, out int partySize)
    {
        partyId = string.Empty;
        partySize = 0;
        PhotonHashtable customProperties = player.CustomProperties;
        if (customProperties != null)
        {
            object val;
            if (customProperties.TryGetValue("partyId", out val))
            {
                partyId = (string)val;
                if (string.IsNullOrEmpty(partyId))
                {
                    return false;
                }
            }
            else
            {
                return false;
            }

            if (customProperties.TryGetValue("partySize", out val))
            {
                partySize = (int)val;
            }
            else
            {
                return false;
            }
        }
        else
        {
            return false;
        }

        return true;
    }

    /// <summary>
    /// Adds a join line that disappears after four seconds. The local player's name is tinted.
    /// </summary>
    public void ShowPlayerJoin(string playerName, bool isMe = false)
    {
        if (joinLeavePanel != null && joinLeaveEntry)
        {
			Text t = Instantiate(joinLeaveEntry, joinLeavePanel);
            if (isMe)
            {
                t.text = Localizer.String("gr_76", false, string.Format("<color=#CCFFFF>{0}</color>", playerName));
            }
            else
            {
                t.text = Localizer.String("gr_76", false, playerName);
            }
			t.color = joinColor;
			t.gameObject.SetActive(true);
			Destroy(t.gameObject, 4.0f);
        }
    }

    /// <summary>
    /// Each client sends the newcomer the rows whose player is itself. On the master this includes
    /// the AI rows, which are keyed under the master. The master also broadcasts a fresh row for
    /// the newcomer.
    /// </summary>
    public override void OnPhotonPlayerConnected(PhotonPlayer newPlayer)
    {
        string partyId;
        int partySize;

        ParseCustomProperties(newPlayer, out partyId, out partySize);

        IncrementExpectedUsersUpdate();
        ShowPlayerJoin(newPlayer.NickName, newPlayer == PhotonNetwork.player);

		// inform the new player about others:
		foreach (ScoreboardEntry scoreboardEntry in this.scoreboardEntries)
		{
            if (scoreboardEntry.player == PhotonNetwork.player)
            {
                Util.LogFormat("*** informing {0} of {1}", newPlayer.NickName, scoreboardEntry.name);
			    this.photonView.RPC ("UpdateMatchScoreboard", newPlayer, (int)ScoreboardOp.UpdateScores, scoreboardEntry.player, scoreboardEntry.aiPhotonViewId, scoreboardEntry.team, scoreboardEntry.kills, scoreboardEntry.deaths);
            }
		}

		// inform all about this new player:
		if (PhotonNetwork.isMasterClient)
        {
            Util.LogFormat("*** adding {0}", newPlayer.NickName);
			this.photonView.RPC ("UpdateMatchScoreboard", PhotonTargets.All, (int)ScoreboardOp.UpdateScores, newPlayer, -1, 0, 0, 0);// new player initialized
		}
        PhotonNetwork.SendOutgoingCommands();

        UpdatePlayerCounts();
    }

	/// <summary>
	/// Removes the leaver's human row locally at once, since a departed player's RPCs no longer
	/// arrive. The master also broadcasts the removal.
	/// </summary>
	public override void OnPhotonPlayerDisconnected (PhotonPlayer player)
	{
        UpdateMatchScoreboard((int)ScoreboardOp.Remove, player, -1, 0, 0, 0);

        if (!PhotonNetwork.isMasterClient)
        {
            return;
        }
        
        photonView.RPC ("UpdateMatchScoreboard", PhotonTargets.All, (int)ScoreboardOp.Remove, player, -1, 0, 0, 0);
        PhotonNetwork.SendOutgoingCommands();

        UpdatePlayerCounts();
    }

    /// <summary>
    /// Master-only removal of an AI's row. The master is passed as the player because AI rows are
    /// keyed under it.
    /// </summary>
    public virtual void OnAILeft(AIPlayer aiPlayer)
	{
        if (PhotonNetwork.isMasterClient)
        {
            photonView.RPC("UpdateMatchScoreboard", PhotonTargets.All, (int)ScoreboardOp.Remove, PhotonNetwork.player, aiPlayer.AiPhotonViewId(), 0, 0, 0);
        }
	}

    /// <summary>
    /// Creates numAIs AIs, one AIPlayer.Create call each.
    /// </summary>
    protected virtual void CreateAIs(int numAIs, bool start = false)
    {
        for (int i = 0; i < numAIs; i++)
        {
            AIPlayer.Create(start);
        }
    }

    public void PrintScoreboard()
    {
    }

    /// <summary>
    /// Flags the game as over if the player leaves the game. Does not apply to AR mode.
    /// </summary>
    protected virtual void OnApplicationPause(bool pause)
    {
        if (ArMatchManager.inArMode)
        {
            // no make this happen in AR mode
            return;
        }

        // Pausing records the current standings and ends the match; EndMatch makes repeated calls
        // harmless.
        if (pause)
        {
            MenuMatchOverMP.Instance().Populate(RemainingPlayers(), TotalPlayers());
            EndMatch();
        }
    }

    /// <summary>
    /// Flags the game as over if the player leaves the game.
    /// Note: do not want this functionality for AR mode.
    /// </summary>
    protected virtual void OnApplicationFocus(bool focus)
    {
        if (ArMatchManager.inArMode)
        {
            // no make this happen in AR mode
            return;
        }

        // Losing focus is handled the same way as a pause.
        if (!focus)
        {
            MenuMatchOverMP.Instance().Populate(RemainingPlayers(), TotalPlayers());
            EndMatch();
        }
    }

    /// <summary>
    /// Keeps every row but sets its team to -1 and its kills and deaths to 0.
    /// </summary>
    [PunRPC]
    protected void ResetMatchScoreboard()
    {
        for (int i = 0; i < scoreboardEntries.Count; i++)
        {
            ScoreboardEntry scoreboardEntry = scoreboardEntries[i];
            scoreboardEntry.team = -1;
            scoreboardEntry.kills = 0;
            scoreboardEntry.deaths = 0;
            scoreboardEntries[i] = scoreboardEntry;
        }
    }

    /// <summary>
    /// Updates ping and rating on the row matching both the player and the AI id, then stops.
    /// </summary>
    [PunRPC]
    protected void ReportPing(PhotonPlayer player, int playerAiPhotonViewId, int ping, int performanceRating)
    {
        if (player == null)
        {
            return;
        }
        for (int i = 0; i < scoreboardEntries.Count; i++)
        {
            if (scoreboardEntries[i].player == player)
            {
                if (scoreboardEntries[i].aiPhotonViewId == playerAiPhotonViewId)
                {
                    ScoreboardEntry se = scoreboardEntries[i];
                    se.ping = ping;
                    se.performanceRating = performanceRating;
                    scoreboardEntries[i] = se;
                    return;
                }
            }
        }
    }

    /// <summary>
    /// Updates only the human row of the player.
    /// </summary>
    [PunRPC]
    protected void UpdatePerformanceRating(PhotonPlayer player, int performanceRating)
    {
        for (int i = 0; i < scoreboardEntries.Count; i++)
        {
            if (scoreboardEntries[i].player == player)
            {
                if (scoreboardEntries[i].aiPhotonViewId < 0)
                {
                    ScoreboardEntry se = scoreboardEntries[i];
                    se.performanceRating = performanceRating;
                    scoreboardEntries[i] = se;
                    return;
                }
            }
        }
    }

    /// <summary>
    /// Applies one scoreboard operation on this client: add or update a row, or remove it. Rows are
    /// identified by player plus AI id, and AI rows also match by AI id alone.
    /// </summary>
    [PunRPC]
    protected void UpdateMatchScoreboard(int scoreboardOp, PhotonPlayer player, int playerAiPhotonViewId, int team, int kills, int deaths)
    {
        // With no player, only removal does anything: it removes every row with no player and the
        // given AI id.
        if (player == null)
        {
            // if the player has been destroyed, and the ScoreboardOp is removal, go ahead and remove all AI entries
            if (scoreboardOp == (int)ScoreboardOp.Remove)
            {
                List<ScoreboardEntry> purge = new List<ScoreboardEntry>();
                foreach (ScoreboardEntry e in scoreboardEntries)
                {
                    if (e.player == null && e.aiPhotonViewId == playerAiPhotonViewId)
                    {
                        purge.Add(e);
                    }
                }
                foreach (ScoreboardEntry e in purge)
                {
                    scoreboardEntries.Remove(e);
                }
            }
            return;
        }

        switch ((ScoreboardOp)scoreboardOp)
        {
            case ScoreboardOp.UpdateScores:
                for (int i = 0; i < scoreboardEntries.Count; i++)
                {
                    // A row matches on the exact pair, or on the AI id alone for AI rows. The
                    // player is overwritten, which is how AI rows move to a new master.
                    if ((scoreboardEntries[i].player == player && scoreboardEntries[i].aiPhotonViewId == playerAiPhotonViewId) ||
                        (scoreboardEntries[i].aiPhotonViewId >= 0 && scoreboardEntries[i].aiPhotonViewId == playerAiPhotonViewId))
                    {
                        ScoreboardEntry scoreboardEntry = scoreboardEntries[i];
                        scoreboardEntry.player = player;
                        scoreboardEntry.team = team;
                        scoreboardEntry.kills = kills;
                        scoreboardEntry.deaths = deaths;
                        scoreboardEntries[i] = scoreboardEntry;
                        SortScores();

                        if (player == PhotonNetwork.player && playerAiPhotonViewId < 0)
                        {
                            _myScore.player = player;
                            _myScore.aiPhotonViewId = playerAiPhotonViewId;
                            _myScore.team = team;
                            _myScore.kills = kills;
                            _myScore.deaths = deaths;
                            _myScore.name = player.NickName;
                            _myScore.ping = scoreboardEntry.ping;
                            _myScore.performanceRating = scoreboardEntry.performanceRating;
                        }

                        UIManager.Instance().RefreshPlayerList(scoreboardEntries);
                        nextPlayerListRefresh = Time.time + 5.0f;

                        return;
                    }
                }
                // No row matched, so a new one is built. Humans take their nickname. AIs take
                // fakeName from their view, and an AI whose view is not on this client yet gets no
                // name and is not added.
                ScoreboardEntry toAdd = new ScoreboardEntry();
                toAdd.player = player;
                toAdd.aiPhotonViewId = playerAiPhotonViewId;
                toAdd.team = team;
                toAdd.kills = kills;
                toAdd.deaths = deaths;
                toAdd.ping = 0;
                if (playerAiPhotonViewId < 0)
                {
                    toAdd.name = player.NickName;
                }
                else
                {
                    PhotonView view = PhotonView.Find(playerAiPhotonViewId);
                    if (view != null)
                    {
                        AIPlayer aiPlayer = view.GetComponent<AIPlayer>();
                        if (aiPlayer != null)
                        {
                            toAdd.name = aiPlayer.fakeName;
                        }
                    }
                }
                if (!string.IsNullOrEmpty(toAdd.name))
                {
                    scoreboardEntries.Add(toAdd);
                    SortScores();

                    UIManager.Instance().RefreshPlayerList(scoreboardEntries);
                    nextPlayerListRefresh = Time.time + 5.0f;
                }

                // The local copy is updated even when the row was not added.
                if (player == PhotonNetwork.player && playerAiPhotonViewId < 0)
                {
                    _myScore.player = player;
                    _myScore.aiPhotonViewId = playerAiPhotonViewId;
                    _myScore.team = team;
                    _myScore.kills = kills;
                    _myScore.deaths = deaths;
                    _myScore.name = player.NickName;
                }
                break;
            case ScoreboardOp.Remove:
                
                // Removes only the first matching row, using the same matching rule as updates.
                for (int i = 0; i < scoreboardEntries.Count; i++)
                {
                    if (scoreboardEntries[i].player == player && scoreboardEntries[i].aiPhotonViewId == playerAiPhotonViewId ||
                        (scoreboardEntries[i].aiPhotonViewId >= 0 && scoreboardEntries[i].aiPhotonViewId == playerAiPhotonViewId))
                    {
                        scoreboardEntries.RemoveAt(i);
                        SortScores();

                        UIManager.Instance().RefreshPlayerList(scoreboardEntries);
                        nextPlayerListRefresh = Time.time + 5.0f;
                        return;
                    }
                }
                break;
        }
    }
    
    /// <summary>
    /// Counts human and AI rows, then replaces scoreboardEntries with a sorted copy. Anyone still
    /// holding the old list, such as a caller of ScoresList, keeps the unsorted one.
    /// </summary>
    private void SortScores()
    {
        numRealPlayers = 0;
        numFakePlayers = 0;
        if (scoreboardEntries.Count > 0)
        {
            List<PhotonPlayer> playerList = new List<PhotonPlayer>(PhotonNetwork.playerList);
            List<ScoreboardEntry> newList = new List<ScoreboardEntry>();
            foreach (ScoreboardEntry e in scoreboardEntries)
            {
                if (e.aiPhotonViewId < 0)
                {
                    numRealPlayers++;
                }
                else
                {
                    numFakePlayers++;
                }
                newList.Add(e);
            }
            // Order: kills descending, deaths ascending, AI id descending (so AIs come before
            // humans, whose id is -1), rows with no player first, then player name. Example: two
            // 3-kill rows with 1 and 2 deaths keep that order.
            newList.Sort((ScoreboardEntry e1, ScoreboardEntry e2) => {
                // kills descending
                if (e1.kills > e2.kills)
                {
                    return -1;
                }
                if (e1.kills < e2.kills)
                {
                    return 1;
                }

                // deaths ascending
                if (e1.deaths < e2.deaths)
                {
                    return -1;
                }
                if (e1.deaths > e2.deaths)
                {
                    return 1;
                }

                // aiPhotonViewId descending
                if (e1.aiPhotonViewId > e2.aiPhotonViewId)
                {
                    return -1;
                }
                if (e1.aiPhotonViewId < e2.aiPhotonViewId)
                {
                    return 1;
                }

                // entries without a player first, then by player name
                if (e1.player == null && e2.player != null)
                {
                    return -1;
                }
                if (e1.player != null && e2.player == null)
                {
                    return 1;
                }
                if (e1.player == null && e2.player == null)
                {
                    return 0;
                }

                return e1.player.name.CompareTo(e2.player.name);
            });
            scoreboardEntries = newList;
        }
    }

    public override void OnLeftRoom()
	{
    }

    public bool GameHasEnded()
    {
        return hasLeftMatch;
    }

    /// <summary>
    /// Ends the match once: freezes players, leaves the room, hides gameplay UI and input, stops AI
    /// jobs and every script on player objects, then shows the match-over menu and empties the
    /// object pools.
    /// </summary>
    public virtual void EndMatch()
    {
        if (hasLeftMatch)
        {
            return;
        }
        DebugCanvas.LogFormat("EndMatch");
        Util.LogFormat("ENDMATCH");

        Freeze();
        PhotonNetwork.LeaveRoom(true);
        hasLeftMatch = true;
        inputManager.SetActive(false);
        gameplayCanvas.SetActive(false);
        if (UIManager.Instance() != null)
        {
            UIManager.Instance().HideGameplayUI();
        }

        // disable animations and such on all the NetworkPlayers
        foreach (NetworkedPlayer np in networkedPlayers)
        {
            if (np == null)
            {
                continue;
            }
            AIController[] ais = np.GetComponentsInChildren<AIController>();
            for (int i = 0; i < ais.Length; i++)
            {
                ais[i].KillAllJobs();
            }

            MonoBehaviour[] monos = np.GetComponentsInChildren<MonoBehaviour>();
            for (int i = 0; i < monos.Length; i++)
            {
                monos[i].enabled = false;
            }
        }

        // show the menu
        if (!UIManager.Instance().ShowingKillerInfo())
        {
            MenusManager.Instance().OpenMenu(MenuType.MP_MATCH_OVER);
        }
        ObjectPoolManager.Instance.Purge();
    }

    /// <summary>
    /// Stops animation, fire effects and body scripts on every player. Each body is re-parented
    /// under this manager, so destroying its player object in CleanUp does not destroy the body.
    /// </summary>
    public void Freeze()
    {
        foreach (NetworkedPlayer np in networkedPlayers)
        {
            if (np != null)
            {
                Animator[] animators = np.GetComponentsInChildren<Animator>();
                for (int i = 0; i < animators.Length; i++)
                {
                    animators[i].enabled = false;
                }

                FireEffect[] fireEffects = np.GetComponentsInChildren<FireEffect>();
                for (int i = 0; i < fireEffects.Length; i++)
                {
                    fireEffects[i].enabled = false;
                }

                Body body = np.GetBody();
                if (body != null)
                {
                    MonoBehaviour[] monos = body.GetComponentsInChildren<MonoBehaviour>();
                    for (int i = 0; i < monos.Length; i++)
                    {
                        if (monos[i] != null)
                        {
                            monos[i].enabled = false;
                        }
                    }
                    body.transform.SetParent(transform);
                }
            }
        }
    }

    /// <summary>
    /// Destroys every NetworkedPlayer object in the scene, not only the ones in networkedPlayers.
    /// </summary>
    public void CleanUp()
    {
        NetworkedPlayer[] players = FindObjectsOfType<NetworkedPlayer>();
        for (int i = 0; i < players.Length; i++)
        {
            Destroy(players[i].gameObject);
        }
    }

    /// <summary>
    /// Always succeeds and hands out the local copy of this player's row.
    /// </summary>
    public bool MyScore(out ScoreboardEntry myScore)
    {
        myScore = _myScore;
        return true;
    }

    #region IPunObservable implementation
    /// <summary>
    /// Write order and read order must match: matchStarted, totalPlayers, totalTeams, lootDropped.
    /// The client that writes the stream sets these values on all others.
    /// </summary>
    protected void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info)
    {
        if (stream.isWriting)
        {
            stream.SendNext(matchStarted);
            stream.SendNext(totalPlayers);
            stream.SendNext(totalTeams);
            stream.SendNext(lootDropped);
        }
        else
        {
            matchStarted = (bool)stream.ReceiveNext();
            totalPlayers = (int)stream.ReceiveNext();
            totalTeams = (int)stream.ReceiveNext();
            lootDropped = (int)stream.ReceiveNext();
        }
    }
    #endregion

    /// <summary>
    /// Quits mid-match: stops this manager's coroutines, freezes and removes the players, leaves
    /// the room and loads the "Empty" scene.
    /// </summary>
    public void LeaveEarly()
    {
        Util.LogFormat("LeaveEarly");

        StopAllCoroutines();
        Freeze();
        PhotonNetwork.LeaveRoom(true);
        hasLeftMatch = true;
        MatchManager mm = Instance();
        if (mm != null)
        {
            mm.CleanUp();
        }
        else
        {
            NetworkedPlayer[] players = FindObjectsOfType<NetworkedPlayer>();
            for (int i = 0; i < players.Length; i++)
            {
                if (players[i] != null)
                {
                    Destroy(players[i].gameObject);
                }
            }
        }
        // The menu coroutine runs on MenusManager because this component's coroutines were just
        // stopped and the scene load follows.
        MenusManager.Instance().StartCoroutine(WaitThenOpenMenu(MenuType.START));
        Application.LoadLevel("Empty");
    }

    /// <summary>
    /// Waits one frame so the menu opens after the scene change has started.
    /// </summary>
    private IEnumerator WaitThenOpenMenu(MenuType menuType)
    {
        Util.LogFormat("WaitThenOpenMenu start");
        yield return null;
        MenusManager.Instance().OpenMenu(menuType);
        Util.LogFormat("WaitThenOpenMenu end");
    }

    /// <summary>
    /// Master-only RPC, outside SOLO. Once both views resolve to players, the victim's living AI
    /// teammates learn who attacked, and the attacker's living AI teammates learn whom their mate
    /// is fighting.
    /// </summary>
    [PunRPC]
    protected void ReportHit(int hitPlayerId, int hittingPlayerId)
    {
        if (!PhotonNetwork.isMasterClient)
        {
            return;
        }
        if (gameType == GameType.SOLO)
        {
            return;
        }
        PhotonView hitView = PhotonView.Find(hitPlayerId);
        if (hitView == null)
        {
            return;
        }
        PhotonView hitterView = PhotonView.Find(hittingPlayerId);
        if (hitterView == null)
        {
            return;
        }
        NetworkedPlayer hitter;
        NetworkedPlayer hitee;
        if (NetworkedPlayer.TryGetFromPhotonView(hitView, out hitee) && NetworkedPlayer.TryGetFromPhotonView(hitterView, out hitter))
        {
            foreach (NetworkedPlayer np in networkedPlayers)
            {
                if (np != hitee && np.IsAlive() && np.IsTeammate(hitee) && np is AIPlayer)
                {
                    np.InformOfAttackedTeammate(hitter);
                }
                if (np != hitter && np.IsAlive() && np.IsTeammate(hitter) && np is AIPlayer)
                {
                    np.InformOfAttackingTeammate(hitee);
                }
            }
        }
    }

    /// <summary>
    /// Master-only RPC, outside SOLO. The living AI teammates of the targeting player are told
    /// which player it has targeted.
    /// </summary>
    [PunRPC]
    protected void ReportTarget(int targetingPlayerId, int targetedPlayerId)
    {
        if (!PhotonNetwork.isMasterClient)
        {
            return;
        }
        if (gameType == GameType.SOLO)
        {
            return;
        }
        PhotonView targetingView = PhotonView.Find(targetingPlayerId);
        if (targetingView == null)
        {
            return;
        }
        PhotonView targetedView = PhotonView.Find(targetedPlayerId);
        if (targetedView == null)
        {
            return;
        }
        NetworkedPlayer targeting;
        NetworkedPlayer targeted;
        if (NetworkedPlayer.TryGetFromPhotonView(targetingView, out targeting) && NetworkedPlayer.TryGetFromPhotonView(targetedView, out targeted))
        {
            foreach (NetworkedPlayer np in networkedPlayers)
            {
                if (np != targeting && np.IsAlive() && np.IsTeammate(targeting) && np is AIPlayer)
                {
                    np.InformOfAttackingTeammate(targeted);
                }
            }
        }
    }
}

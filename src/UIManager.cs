/*
 * Runs the in-match HUD as a scene-wide singleton. Other systems call its public methods to fill
 * the weapon, clothing, health and ammo slots, drive the dino and emote buttons and run the
 * pre-match countdown, and Photon RPCs add kill lines and messages. After the local player is out,
 * Spectate stores the team list in spectateMates, and Update, SpectatePrev and SpectateNext move
 * the camera between the teammates still alive. End-of-match detection runs in one of two paths,
 * EvaluateGameState or RefreshPlayerList, and both cache the latest counts so OnConnectionFail can
 * still fill the result menu. Winning or quitting starts WaitThenEndGame, which hides the gameplay
 * UI and calls EndMatch after a short delay.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using TMPro;
using UnityEngine.Purchasing;


public partial class UIManager : Photon.PunBehaviour {
    /// <summary>
    /// Team list handed to Spectate. It stays null until spectating starts, and Update only checks
    /// the spectate buttons once it is set.
    /// </summary>
    private System.Collections.Generic.List<NetworkedPlayer> spectateMates;
    /// <summary>
    /// Colour for each teammate slot index. Every lookup falls back to grey when the index is past
    /// the end, so a short or empty array is allowed.
    /// </summary>
    public UnityEngine.Color[] teammateIconColors = new Color[0];
    private NetworkedPlayer curSpectateMate;
    /// <summary>
    /// Recomputed every frame in Update and compared with _emote_enabled_last, so the animator is
    /// only touched when visibility changes.
    /// </summary>
    private bool _emote_enabled;
    /// <summary>
    /// Static time stamp, set in Awake and on each UpdateCountdownTimer call whose time is smaller
    /// than the previous one.
    /// </summary>
    public static float lastMatchmakingChange;
    /// <summary>
    /// Set once the countdown reaches 7 s and the menu music stops, so HideStartPanel does not stop
    /// it again. HideStartPanel clears it for the next countdown.
    /// </summary>
    private bool stoppedMusic;
    /// <summary>
    /// Refreshed on every EvaluateGameState call while the match has not started, so it holds the
    /// time of the last evaluation before the start.
    /// </summary>
    private float _matchStartTime;
    private CameraShake cameraShake;
    /// <summary>
    /// Dino most recently passed to SetDinoPrompt, even when null. OnDinoButtonPressed asks this
    /// dino to mount.
    /// </summary>
    private WorldDinosaur promptDino;
    public GameObject[] spectateButtons = new GameObject[0];
    /// <summary>
    /// Last player and team counts seen while in a Photon room; the fields ending in T hold teams.
    /// OnConnectionFail reads them because they stop being updated once the room is gone.
    /// </summary>
    private int _lastValidRem;
    private int _lastValidTot;
    private int _lastValidRemT;
    private int _lastValidTotT;
    /// <summary>
    /// Previous countdown value, compared with the next one to detect the timer going down.
    /// </summary>
    private float lastTime;
    public static UIManager instance;
    /// <summary>
    /// Time.time after which Update next recounts living teammates. It moves one second ahead after
    /// each check.
    /// </summary>
    private float nextButtonCheck;
    /// <summary>
    /// Turns true only when SetUpEmoteButton had an icon image to set. Until then Update keeps the
    /// emote button hidden.
    /// </summary>
    private bool _emote_set_up;
    private int xpLevel;
    public KillerInfoPanel killerInfoPanel;
    public DeathMessageQueue deathMessageQueue;
    public MessageQueue messageQueue;
    public GameObject gameUI;
    public GameObject gameplayUI;
    public CanvasGroup gameplayGroup;
    public CanvasGroup spectateGroup;
    public CanvasGroup screenCover;
    public CanvasGroup whiteOut;
    public GameObject startPanel;
    public Image startProgressBar;
    public AnimationCurve progressCurve = AnimationCurve.Linear(0f, 0f, 1f, 1f);
    public RectTransform clouds;
    // Scene tuning value: seconds after the match start before EvaluateGameState may call a winner (the
    // players spawn over the first frames); the start bar fills when the room closes, 4 s before the end.
    public float killReportSpeed = 4f;
    public GameObject countDown;
    public Text countDownTimer;
    public GameObject battleHeader;
    public GameObject onlineLoadingMessage;
    public GameObject offlineLoadingMessage;
    public GameObject solosImage;
    public GameObject duosImage;
    public GameObject connectionFailureObj;
    public GameObject badPingObj;
    public GameObject needsReloadObj;
    public Text playerCountRemaining;
    public Text nextLevelText;
    public Text healthText;
    public Animator dinoButtonAnimator;
    public Button dinoAttackButton;
    public Image attackOriginUI;
    public Image attackOriginUArrows;
    public Animator emote_animator;
    public Image emote_icon;
    public Animator miniMapAnimator;
    public WeaponSlot pistolSlot;
    public WeaponSlot smgSlot;
    public WeaponSlot shotgunSlot;
    public WeaponSlot rifleSlot;
    public GameObject pistolHighlight;
    public GameObject smgHighlight;
    public GameObject shotgunHighlight;
    public GameObject rifleHighlight;
    public ClothingSlot headSlot;
    public ClothingSlot faceSlot;
    public ClothingSlot bodySlot;
    public ClothingSlot legSlot;
    public ClothingSlot footSlot;
    public ClothingSlot backpackSlot;
    public HealthSlot healthSlot;


    /// <summary>
    /// Thin wrapper around one NetworkedPlayer whose members forward to player. Only IsAlive
    /// tolerates a null player; the properties and AiPhotonViewId need player to be set.
    /// </summary>
    public class TopDog{
        // The player the top-dog indicator points at.
        public NetworkedPlayer player;

        public PhotonView photonView { get { return player.photonView; } }

        public Transform transform { get { return player.transform; } }

        public int AiPhotonViewId() {
            return player.AiPhotonViewId();
        }

        public bool IsAlive() {
            return player != null && player.IsAlive();
        }


    }

    /// <summary>
    /// Scratch list rebuilt on each SpectatePrev or SpectateNext call. Its order follows
    /// spectateMates.
    /// </summary>
    private List<NetworkedPlayer> livingTeammates = new List<NetworkedPlayer>();
    /// <summary>
    /// Starts true while _emote_enabled starts false, so the first Update that leaves the button
    /// disabled sees a change and hides it.
    /// </summary>
    private bool _emote_enabled_last = true;

    public Color teammateNameColor = new Color32(204, 255, 255, 255);
    public Color teammateDeadColor = Color.grey;

    
    private int lastSeconds = -1;
    private bool first = true;
    /// <summary>
    /// Last second value that beeped. It starts at 1000 so the first second at or below 10 beeps,
    /// and each later beep needs a smaller value, so repeated calls within one second stay silent.
    /// </summary>
    private int lastTimeInt = 1000;

    /// <summary>
    /// Distinct team ids filled by EvaluateGameState: _totalTeams holds spawned teams and
    /// _remainingTeams holds teams with a living spawned player.
    /// </summary>
    private List<int> _totalTeams = new List<int>();
    private List<int> _remainingTeams = new List<int>();
    private List<int> remainingTeams = new List<int>();


    /// <summary>
    /// Returns the instance set in Awake, or null before any UIManager has woken.
    /// </summary>
    public static UIManager Instance()
    {
        return instance;
    }


    /// <summary>
    /// Opens the killer panel in its non-winner form unless the match-over menu is already current.
    /// It does nothing when there is no panel.
    /// </summary>
    public void ShowKillerInfo(MatchManager.CachedPlayerInfo playerInfo) {

        Debug.Log("被杀信息");

        if(killerInfoPanel == null) {
            return;
        }

        if(MenusManager.Instance().GetCurMenuType() != MenuType.MP_MATCH_OVER) {
            killerInfoPanel.Present(playerInfo, false);
        }
    }

    /// <summary>
    /// Shows the same panel in winner form with the local Photon player's cached info. It stays
    /// hidden when that info is missing or the match-over menu is already up.
    /// </summary>
    public void ShowWinnerInfo() {

        Debug.Log("被杀信息1");

        if (killerInfoPanel == null) {
            return;
        }

        MatchManager.CachedPlayerInfo playerInfo = MatchManager.Instance().GetCachedPlayerInfo(PhotonNetwork.player, -1);

        if (playerInfo == null) {
            return;
        }

        if (MenusManager.Instance().GetCurMenuType() != MenuType.MP_MATCH_OVER) {
            killerInfoPanel.Present(playerInfo, true);
        }
    }

    public void SetKillerInfoRank(int rank) {

        Debug.Log("被杀信息2");

        if (killerInfoPanel == null) {
                return;
            }

        killerInfoPanel.SetRank(rank);
    }

    /// <summary>
    /// coverScreen reads this on every frame, and an active killer panel cancels the fade-to-black
    /// cover.
    /// </summary>
    public bool ShowingKillerInfo() {

        Debug.Log("被杀信息3");

        if (killerInfoPanel == null) {
            return false;
        }
        return killerInfoPanel.gameObject.activeSelf;
    }
    
    public void HideTeamSpawn(int index) {
        SpawnSelector.Instance.HideMarker(index);
    }

    public void ShowTeamSpawn(int index, Vector3 position, string playerName) {
        // The marker takes the teammate slot colour, or grey when index is past
        // teammateIconColors.
        SpawnSelector.Instance.SetMarker(index, position, (index >= teammateIconColors.Length ? Color.grey : teammateIconColors[index]), playerName);
    }


    /// <summary>
    /// 历史观战
    /// </summary>
    public void SpectatePrev() {
        // Only non-null, living teammates are candidates, kept in their spectateMates order.
        livingTeammates.Clear();

        for (int i = 0; i < spectateMates.Count; ++i) {
            if (spectateMates[i] != null && spectateMates[i].IsAlive()) {
                livingTeammates.Add(spectateMates[i]);
            }
        }

        // Finds the current target's position and steps one back with wrap-around. With three
        // living mates and the current one at index 0, (0 - 1 + 3) % 3 = 2 picks the last. If the
        // target is null or dead, the test passes at i = 0 and the last living mate is chosen. A
        // live target not in spectateMates matches nothing, so the view stays as it is. With no
        // living mates nothing happens.
        for (int i = 0; i < livingTeammates.Count; ++i) {
            if (curSpectateMate == null || !curSpectateMate.IsAlive() || livingTeammates[i] == curSpectateMate) {
                Spectate(livingTeammates[(i - 1 + livingTeammates.Count) % livingTeammates.Count]);
                break;
            }
        }
    }
    /// <summary>
    /// 下个观战
    /// </summary>
    public void SpectateNext() {
        livingTeammates.Clear();

        for (int i = 0; i < spectateMates.Count; ++i) {
            if (spectateMates[i] != null && spectateMates[i].IsAlive()) {
                livingTeammates.Add(spectateMates[i]);
            }
        }

        // Same search as SpectatePrev, but it steps forward: with the current mate at index 2 of
        // 3, (2 + 1) % 3 = 0. With a dead or missing target the test passes at i = 0, so index 1
        // is chosen, or index 0 when only one mate lives.
        for (int i = 0; i < livingTeammates.Count; ++i) {
            if (curSpectateMate == null || !curSpectateMate.IsAlive() || livingTeammates[i] == curSpectateMate) {
                Spectate(livingTeammates[(i + 1) % livingTeammates.Count]);
                break;
            }
        }
    }

    /// <summary>
    /// Hides the gameplay canvas, keeps the list for later cycling and starts on the first living
    /// teammate. If none is alive, only the list is stored.
    /// </summary>
    public void Spectate(List<NetworkedPlayer> teammates) {
        gameplayGroup.alpha = 0;
        gameplayGroup.gameObject.SetActive(false);
        spectateMates = teammates;

        for(int i = 0; i < teammates.Count; ++i) {
            if(teammates[i] != null && teammates[i].IsAlive()) {
                Spectate(teammates[i]);
                break;
            }
        }
    }

    public void Spectate(NetworkedPlayer player) {
        if(player == null) {
            return;
        }
        // Every client is told over an RPC that this AI player is being watched.
        if (player is AIPlayer && player.photonView != null) {
            player.photonView.RPC("MarkSpectated", PhotonTargets.All);
        }
        curSpectateMate = player;

        // Both the camera follow and the network observer move to the new target.
        FollowPlayer.Instance().SetPlayer(player);

        NetworkedPlayer.SetObserver(player);

        spectateGroup.alpha = 1;
        spectateGroup.gameObject.SetActive(true);

        // With one or no living mates there is nothing to cycle to, so the prev and next buttons
        // are hidden. Update shows them again on its next check if more mates are alive.
        int living = 0;
        foreach (NetworkedPlayer other in spectateMates) {
            if (other != null && other.IsAlive()) {
                ++living;
            }
        }

        if (living <= 1) {
            foreach(GameObject go in spectateButtons) {
                go.SetActive(false);
            }
        }

    }

    void Update() {

        // Runs at most once per second, throttled by nextButtonCheck.
        if (spectateMates != null && Time.time > nextButtonCheck) {
            int living = 0;
            foreach (NetworkedPlayer other in spectateMates) {
                if (other != null && other.IsAlive()) {
                    ++living;
                }
            }
            if (living <= 1) {
                foreach (GameObject go in spectateButtons) {
                    go.SetActive(false);
                }
            } else {
                foreach (GameObject go in spectateButtons) {
                    go.SetActive(true);
                }
            }

            // When the watched mate dies or is destroyed, the view moves to another living mate
            // automatically.
            if (curSpectateMate == null || !curSpectateMate.IsAlive()) {
                if (living > 0) {
                    SpectateNext();
                }
            }
            nextButtonCheck = Time.time + 1.0f;
        }


        // The emote button is allowed only after SetUpEmoteButton, for a living local player who
        // is not on a dino.
        if (!_emote_set_up || NetworkedPlayer.myPlayer == null || !NetworkedPlayer.myPlayer.IsAlive() || NetworkedPlayer.myPlayer.IsOnDino()) {
            _emote_enabled = false;
        } else {
            _emote_enabled = true;
        }

        // Changes are pushed only on transitions. Re-enabling also fires "Reset" so the button
        // animation starts fresh.
        if (_emote_enabled != _emote_enabled_last) {
            if (emote_animator != null) {
                emote_animator.SetBool("Hidden", !_emote_enabled);
                if (_emote_enabled) {
                    emote_animator.SetTrigger("Reset");
                }
            }
            _emote_enabled_last = _emote_enabled;
        }
    }

    /// <summary>
    /// Team modes only. Each non-null teammate gets the same slot colour on its health bar
    /// (numbered from 1), the edge marker and, for the local player, the spawn selector's main
    /// marker. A null entry still takes up its index, so later teammates keep their slot colours.
    /// </summary>
    public void PopulateTeammateUI(List<NetworkedPlayer> teammates) {

        if(MatchManager.Instance().gameType == GameType.Individual) {
            return;
        }

        if (TeammateList.Instance != null){
            TeammateList.Instance.Populate(teammates, teammateIconColors, teammateNameColor, teammateDeadColor);
        }


        for(int i = 0; i < teammates.Count; ++i) {
            if (teammates[i] != null) {
                // Requires every teammate to carry a HealthBar in its children.
                teammates[i].GetComponentInChildren<HealthBar>().MarkAsTeamMember(i + 1, (i >= teammateIconColors.Length ? Color.grey : teammateIconColors[i]));

                if (teammates[i] == NetworkedPlayer.myPlayer) {
                    SpawnSelector.Instance.SetMainMarkerColor(i >= teammateIconColors.Length ? Color.grey : teammateIconColors[i], NetworkedPlayer.myPlayer.name);
                }
                EdgeMarkerController.Instance.SetUp(teammates[i], i, (i >= teammateIconColors.Length ? Color.grey : teammateIconColors[i]));
            }
        }

        MiniMap.Instance().SetTeammates(teammates, teammateIconColors);
    }

    /// <summary>
    /// Without an emote_icon the button is never marked as set up, so Update keeps it hidden.
    /// </summary>
    public void SetUpEmoteButton(Sprite sprite) {
        if (emote_icon != null) {
            emote_icon.sprite = sprite;
            _emote_set_up = true;
        }
    }

    /// <summary>
    /// Shows the spectate panel, fading it in from transparent over fadeTime seconds.
    /// </summary>
    public void ShowSpectateCanvas(float fadeTime) {
        if (spectateGroup == null) {
            return;
        }
        StartCoroutine(FadeInSpectateCanvas(fadeTime));
    }

    /// <summary>
    /// Alpha rises by Time.deltaTime / fadeTime per frame. With fadeTime 0.5 at 60 fps each step is
    /// about 0.033, so full opacity takes about 30 frames. A fadeTime of zero or less jumps
    /// straight to 1 on the first frame.
    /// </summary>
    IEnumerator FadeInSpectateCanvas(float fadeTime) {
        spectateGroup.alpha = 0;
        spectateGroup.gameObject.SetActive(true);
        while (spectateGroup.alpha < 1) {
            spectateGroup.alpha = fadeTime > 0 ? Mathf.MoveTowards(spectateGroup.alpha, 1, Time.deltaTime / fadeTime) : 1;
            yield return null;
        }
    }

    /// <summary>
    /// Shows or hides the reload hint for the equipped gun.
    /// </summary>
    public void SetNeedsReload(bool needsReload) {
        if (needsReloadObj != null) {
            needsReloadObj.SetActive(needsReload);
        }
    }

    /// <summary>
    /// Only plays the switch sound; the minimap animation is triggered by ShowMiniMap.
    /// </summary>
    public void ShowHideMiniMap() {

        SoundManager.PlaySound2D(GameSound.Menu_Switch, 1.0f);

    }

    public void ShowGameplayUI() {
        gameplayUI.SetActive(true);

        ShowGameUI();
    }

    public void HideGameplayUI() {
        gameplayUI.SetActive(false);

        HideGameUI();
    }

    public void ShowGameUI() {
        if (gameUI != null) {
            gameUI.SetActive(true);
        }
    }

    public void HideGameUI() {
        if (gameUI != null) {
            gameUI.SetActive(false);
        }
    }

    /// <summary>
    /// The failure popup is skipped inside the tutorial. The match-over menu is filled from the
    /// counts cached while in the room (players for Individual and AR, teams otherwise), and the
    /// match ends 5 s later.
    /// </summary>
    public void OnConnectionFail() {

        if(TutorialManager.Current() == null) {
            connectionFailureObj.SetActive(true);
        }


        if (MatchManager.Instance().gameType == GameType.Individual || MatchManager.Instance().gameType == GameType.AR) {

            MenuMatchOverMP.Instance().Populate(_lastValidRem, _lastValidTot);

        } else {

            MenuMatchOverMP.Instance().Populate(_lastValidRemT, _lastValidTotT);

        }
        StartCoroutine(WaitThenQuit(5f));
    }

    IEnumerator WaitThenQuit( float waitTime ) {
        yield return new WaitForSeconds( waitTime );
        DebugCanvas.LogFormat("UIManager WaitThenQuit");
        MatchManager.Instance().EndMatch();
    }


    /// <summary>
    /// The warning shows only above 350 ms and only after the local player has spawned. Inside the
    /// tutorial, or without the object, nothing changes.
    /// </summary>
    public void ShowHidePingWarning(int ping) {
        if(badPingObj == null || TutorialManager.Current() != null) {
            return;
        }
        if (NetworkedPlayer.myPlayer != null && NetworkedPlayer.myPlayer.hasSpawned && ping > 350) {
            badPingObj.SetActive(true);
        } else {
            badPingObj.SetActive(false);
        }
    }
    
    public void UpdateCountdownTimer(float time, float totalTime) {
        // Any drop in time compared with the previous call stamps lastMatchmakingChange.
        if (time < lastTime) {
            lastMatchmakingChange = Time.time;
        }
        lastTime = time;
        if (startProgressBar == null) {
            return;
        }

        if(clouds == null) {
            return;
        }

        // A non-positive totalTime leaves no wait to show, so the bar is full and the clouds are
        // placed directly.
        if (totalTime <= 0) {
            startProgressBar.fillAmount = 1.0f;
            clouds.anchoredPosition = new Vector2(-550, 550);
        } else {
            // The bar fills over the wait minus its last killReportSpeed seconds. With totalTime
            // 60, killReportSpeed 4 and time 32, (32 - 4) / (60 - 4) = 0.5, so the curve is
            // evaluated at 0.5. At time 4 the input reaches 1.
            startProgressBar.fillAmount = progressCurve.Evaluate(1 - ((time - killReportSpeed) / (totalTime - killReportSpeed)));


            float cloudScale = Mathf.Lerp(0.5f, 1.1f, startProgressBar.fillAmount);
            // Clouds slide out along the diagonal in proportion to elapsed time. At time 30 of 60,
            // 1 - 0.5 gives a distance of 150, placing them at (-150, 150).
            float cloudDist = Mathf.Lerp(0, 300, 1 - (time/ totalTime));

            clouds.localPosition = (new Vector2(cloudDist * -1, cloudDist));
        }

        // In the last ten seconds the bar is forced full and the digit counter shows. The value is
        // rounded up, so 9.2 s displays 10.
        int secs = Mathf.CeilToInt(time);
        if (secs <= 10) {

            startProgressBar.fillAmount = 1.0f;


            countDown.SetActive(true);

            countDownTimer.text = secs.ToString();
            // Beeps once per new second and never at 0. The menu music stops the first time the
            // count is 7 or lower.
            if (secs < lastTimeInt && secs != 0) {
                SoundManager.PlaySound2D(GameSound.Tutorial_LongBeep, 1.0f);
                lastTimeInt = secs;
                if ( ! stoppedMusic && secs <= 7) {
                    SoundManager.StopMenuMusic();
                    stoppedMusic = true;
                }
            }
        } else {
            countDown.SetActive(false);
        }
    }

    /// <summary>
    /// Acts only while the start panel is visible, so the stinger and the StartedMatch analytics
    /// event fire once per showing. The bar and clouds are reset for the next countdown.
    /// </summary>
    public void HideStartPanel() {
        if(startPanel == null || !startPanel.gameObject.activeSelf) {
            return;
        }
        startPanel.gameObject.SetActive(false);
        if (!stoppedMusic) {
            SoundManager.StopMenuMusic();
        }
        stoppedMusic = false;

        whiteOut.alpha = 0;


        battleHeader.SetActive(true);
        SoundManager.PlaySound2D(GameSound.Gameplay_StartStinger, 0.1f);
        AnalyticsManager.CustomEvent("StartedMatch", null);

        if (startProgressBar != null) {
            startProgressBar.fillAmount = 0;
        }
        if (clouds != null) {
            clouds.anchoredPosition = new Vector2(0, 0);
        }
    }

    /// <summary>
    /// Registers the singleton and shows the start panel before any Start method runs.
    /// </summary>
    void Awake()
    {
        lastMatchmakingChange = Time.time;
        instance = this;
        startPanel.SetActive(true);
    }

    void Start() {
        // Requires an object tagged UICamera with a Camera in its children. The first child canvas
        // renders through that camera.
        Camera cam = GameObject.FindGameObjectWithTag("UICamera").GetComponentInChildren<Camera>();
        Canvas canvas = GetComponentInChildren<Canvas>();
        canvas.worldCamera = cam;

        SoundManager.PlaySound2D(GameSound.Menu_TitleShotgun, 1.0f);

        xpLevel = 0;

        // Only the loading message matching the network mode stays active.
        if (NetworkManagerTorrinex.IsInOfflineMode()) {
            onlineLoadingMessage.SetActive(false);
        } else {
            offlineLoadingMessage.SetActive(false);
        }

        // Mirrors whichever mode image, solos or duos, is active on the start menu.
        if(solosImage != null) {
            solosImage.SetActive(MenuStart.Instance.solosObj.activeSelf);
        }
        if (duosImage != null) {
            duosImage.SetActive(MenuStart.Instance.duosObj.activeSelf);
        }
    }

    public void ChangeLevelText() {
        nextLevelText.text = xpLevel.ToString();
    }

    /// <summary>
    /// Acts only outside AR when alternateGameEndMethod is on. RefreshPlayerList's guard is the
    /// exact opposite, so only one of the two acts under any given setting.
    /// </summary>
    public void EvaluateGameState(Dictionary<NetworkedPlayer, MatchManager.PlayerState> state) {

        if(MatchManager.Instance().gameType == GameType.AR || ! ServerSideSettings.CurrentSettings().alternateGameEndMethod) {
            return;
        }

        // Until the match starts, the start time keeps moving forward, so the grace window below
        // counts from the last evaluation before the start.
        if(!MatchManager.Instance().MatchStarted()) {
            _matchStartTime = Time.time;
            Util.LogFormat("MatchStartTime is {0}", _matchStartTime);
        }

        _totalTeams.Clear();
        _remainingTeams.Clear();

        int total = 0;
        int remaining = 0;
        // Totals count every spawned entry. A remaining player also needs a non-null key and must
        // not be dead, and the team sets only take team ids of 0 or more. Example: four spawned
        // entries in teams 0, 0, 1, 1, with both team 1 players dead, give total 4, remaining 2,
        // total teams 2 and remaining teams 1.
        foreach(var kvp in state) {

            if(kvp.Value.teamId >= 0) {
                if (kvp.Value.hasSpawned && ! _totalTeams.Contains(kvp.Value.teamId)) {
                    _totalTeams.Add(kvp.Value.teamId);
                }
                if (kvp.Key != null && kvp.Value.hasSpawned && !kvp.Value.isDead && !_remainingTeams.Contains(kvp.Value.teamId)) {
                    _remainingTeams.Add(kvp.Value.teamId);
                }
            }

            if(kvp.Value.hasSpawned) {
                total++;
                if (kvp.Key != null && !kvp.Value.isDead ) {
                    remaining++;
                }
            }
        }

        // Without the counter text, nothing further is evaluated, including the end of the match.
        if (playerCountRemaining == null) {
            return; 
        }
        playerCountRemaining.text = Localizer.String("gr_53", true, remaining.ToString());

        Util.LogFormat("***Evaluated game state with {0} total teams, {1} remaining teams, {2} total players, {3} remaining players", _totalTeams.Count, _remainingTeams.Count, total, remaining);

        // Counts are cached only while in a room, so the last in-room values remain for
        // OnConnectionFail.
        if(PhotonNetwork.inRoom) {
            _lastValidRem = remaining;
            _lastValidTot = total;

            _lastValidRemT = _remainingTeams.Count;
            _lastValidTotT = _totalTeams.Count;
        }

        // No winner is called until killReportSpeed seconds after _matchStartTime.
        if (Time.time < _matchStartTime + killReportSpeed) {
            return;
        }

        DebugCanvas.LogFormat("Game has {0} players ({1} remaining)", total, remaining);

        Util.LogFormat("Time >= {0}", (_matchStartTime + killReportSpeed).ToString());

            // A local player still alive gets rank 1, otherwise rank 2. Solo modes end at one
            // remaining player and team modes at one remaining team. The end coroutine starts only
            // if MatchManager reports the game has not ended. This path expects
            // NetworkedPlayer.myPlayer to be set.
            if (MatchManager.Instance().MatchStarted()) {
                if (MatchManager.Instance().gameType == GameType.Individual || MatchManager.Instance().gameType == GameType.AR) {
                    if (MatchManager.Instance().MatchStarted() && remaining <= 1) {

                        if (NetworkedPlayer.myPlayer.IsAlive()) {
                            MenuMatchOverMP.Instance().Populate(1, total);
                        } else {
                            MenuMatchOverMP.Instance().Populate(2, total);
                        }

                        if(!MatchManager.Instance().GameHasEnded()) {
                            Util.LogFormat("*** WAITTHENENDMATCH");
                            DebugCanvas.LogFormat("UIManager EvaluateGameState");
                            StartCoroutine(WaitThenEndGame(3.0f));
                        }                    
                    }
                } else {
                    // In the example above, one remaining team ends the match even though that
                    // team still has two players.
                    if (_remainingTeams.Count <= 1) {

                        if (NetworkedPlayer.myPlayer.IsAlive()) {
                            MenuMatchOverMP.Instance().Populate(1, _totalTeams.Count);
                        } else {
                            MenuMatchOverMP.Instance().Populate(2, _totalTeams.Count);
                        }

                        if (!MatchManager.Instance().GameHasEnded()) {
                            Util.LogFormat("*** WAITTHENENDMATCH");
                            DebugCanvas.LogFormat("UIManager EvaluateGameState");
                            StartCoroutine(WaitThenEndGame(3.0f));
                        }
                    }
                }
            }
        }

    /// <summary>
    /// Acts in AR, or when alternateGameEndMethod is off. Each scoreboard entry counts as one
    /// remaining player.
    /// </summary>
    public void RefreshPlayerList(List<ScoreboardEntry> scores) {

        if (MatchManager.Instance().gameType != GameType.AR && ServerSideSettings.CurrentSettings().alternateGameEndMethod) {
            return;
        }

        int total = MatchManager.Instance().TotalPlayers();
        int totalT = MatchManager.Instance().Totalteams();

        // Is we fall behind the matchmaking server, it's possible that we'll have more people connected than the maximum
        // number that are supposed to spawn in. Let's prevent the text "N of M remaining" to not have N > M.
        int remaining = scores.Count;
        // For example, 52 entries against a maximum of 50 display 50.
        if (remaining > total) {
            remaining = total;
        }

        // Before the start, the scoreboard defines both counts, so the counter shows everyone
        // connected.
        if(!MatchManager.Instance().MatchStarted()) {
            total = scores.Count;
            remaining = scores.Count;
        }

        playerCountRemaining.text = Localizer.String("gr_53", true, remaining.ToString());

        if (PhotonNetwork.inRoom) {
            _lastValidRem = remaining;
            _lastValidTot = total;

            _lastValidRemT = remainingTeams.Count;
            _lastValidTotT = totalT;
        }

        DebugCanvas.LogFormat("Game has {0} total players with {1} remaining", total, remaining);

        if (MatchManager.Instance().MatchStarted()) {
            if (MatchManager.Instance().gameType == GameType.Individual || MatchManager.Instance().gameType == GameType.AR) {
                if (MatchManager.Instance().MatchStarted() && remaining <= 1) {
                    // Rank 1 requires exactly one entry left, belonging to the local Photon
                    // player, with a negative aiPhotonViewId. Any other case, including an empty
                    // scoreboard, gives rank 2.
                    if (scores.Count == 1) {
                        ScoreboardEntry winner = scores[0];
                        if (winner.player == PhotonNetwork.player) {
                            if (scores[0].aiPhotonViewId < 0) {
                                MenuMatchOverMP.Instance().Populate(1, total);
                            } else {
                                MenuMatchOverMP.Instance().Populate(2, total);
                            }
                        } else {
                            MenuMatchOverMP.Instance().Populate(2, total);
                        }
                    } else {
                        MenuMatchOverMP.Instance().Populate(2, total);
                    }
                    if (!MatchManager.Instance().GameHasEnded()) {
                        Util.LogFormat("*** WAITTHENENDMATCH");
                        DebugCanvas.LogFormat("UIManager RefreshPlayerList");
                        StartCoroutine(WaitThenEndGame(3.0f));
                    }
                }

            } else {
                // Distinct team ids among the remaining entries, ignoring negative ids. At most
                // one id means a single team or none is left. The local team wins only if its id
                // is 0 or more and appears in the list.
                List<int> winningTeams = new List<int>();
                foreach (ScoreboardEntry entry in scores) {
                    if (entry.team >= 0 && !winningTeams.Contains(entry.team)) {
                        winningTeams.Add(entry.team);
                    }
                }
                if (winningTeams.Count <= 1) {

                    if (NetworkedPlayer.myTeam >= 0 && winningTeams.Contains(NetworkedPlayer.myTeam)) {
                        MenuMatchOverMP.Instance().Populate(1, totalT);
                    } else {
                        MenuMatchOverMP.Instance().Populate(2, totalT);
                    }

                    if (!MatchManager.Instance().GameHasEnded()) {
                        Util.LogFormat("*** WAITTHENENDMATCH");
                        DebugCanvas.LogFormat("UIManager RefreshPlayerList");
                        StartCoroutine(WaitThenEndGame(3.0f));
                    }
                }
            }
        }
    }

    IEnumerator WaitThenEndMatch(float waitTime) {
        yield return new WaitForSeconds(waitTime);
        DebugCanvas.LogFormat("UIManager WaitThenEndMatch");
        MatchManager.Instance().EndMatch();
    }

    /// <summary>
    /// RPC: queues a kill line on every client that receives it.
    /// </summary>
    [PunRPC]
    public void ReportKill(string killerName, string killeeName) {
        deathMessageQueue.Enqueue(killerName, killeeName);
    }
    
    [PunRPC]
    public void ReportBoundsDeath(string playerName) {
        deathMessageQueue.EnqueueBoundsDeath(playerName);
    }


    public void GameExitAD() {
        Debug.Log("此处骑恐龙界面弹出");
    }



    /// <summary>
    /// End Game Button
    /// </summary>
    public void EndGameButtonClicked() {
        // Before the start the player leaves without a result, and in the tutorial the tutorial
        // quits. Otherwise the screen is covered and the result menu filled with current counts. A
        // living local player is then killed through a Die RPC to all clients, and the match ends
        // after 2 s.
        if (!MatchManager.Instance().MatchStarted()) {
            MatchManager.Instance().LeaveEarly();
            return;
        }
        if (TutorialManager.Current() != null) {
            TutorialManager.Current().QuitTutorial(false);
            return;
        }
        CoverScreen();

        // Force showing the MATCH OVER menu in lieu of exit game
        if (MatchManager.Instance().gameType == GameType.Individual) {
            MenuMatchOverMP.Instance().Populate(MatchManager.Instance().RemainingPlayers(), MatchManager.Instance().TotalPlayers());
        } else {
            MenuMatchOverMP.Instance().Populate(MatchManager.Instance().RemainingTeams(), MatchManager.Instance().Totalteams());
        }
        if (NetworkedPlayer.myPlayer != null && NetworkedPlayer.myPlayer.IsAlive() ) {
            NetworkedPlayer.myPlayer.photonView.RPC("Die", PhotonTargets.All, Vector3.up, 0.0f);
        }

        Util.LogFormat("*** WAITTHENENDMATCH");
        DebugCanvas.LogFormat("UIManager EndGameButtonClicked");
        StartCoroutine(WaitThenEndGame(2.0f));
    }

    /// <summary>
    /// The gameplay UI hides at once; EndMatch runs only after the wait.
    /// </summary>
    IEnumerator WaitThenEndGame(float waitTime) {
        Instance().HideGameplayUI();
        yield return new WaitForSeconds(waitTime);
        DebugCanvas.LogFormat("UIManager WaitThenEndGame");
        MatchManager.Instance().EndMatch();

        
    }

    /// <summary>
    /// No shake in AR mode. The CameraShake component is looked up lazily, and the lookup is
    /// retried on later calls while it is missing.
    /// </summary>
    public void ShakeCamera(float strength, float duration) {
        if(GameController.arMode ) {
            return;
        }
        if (cameraShake == null) {
            cameraShake = GetComponent<CameraShake>();
        }
        if (cameraShake != null) {
            cameraShake.Shake(strength, duration);
        }
    }

    public void CoverScreen() {
        StartCoroutine(coverScreen());
    }

    /// <summary>
    /// Waits one second first, so a killer panel opened by then cancels the cover. Each frame,
    /// alpha closes 2 * Time.deltaTime of the remaining gap, about 3.3 % at 60 fps. A panel opening
    /// mid-fade switches the cover off.
    /// </summary>
    IEnumerator coverScreen() {
        yield return new WaitForSeconds(1);
        if(ShowingKillerInfo()) {
            yield break;
        }

        screenCover.gameObject.SetActive(true);

        while (screenCover.alpha != 1) {

            if (ShowingKillerInfo()) {
                screenCover.gameObject.SetActive(false);
                yield break;
            }

            screenCover.alpha = Mathf.Lerp(screenCover.alpha, 1, 2 * Time.deltaTime);

            yield return null;
        }
    }

    public void UncoverScreen() {
        StartCoroutine(KeepScreenUncovered(1.0f));
    }

    /// <summary>
    /// Switches the cover off on every frame for the whole duration, so a cover activated during
    /// that window is turned off again.
    /// </summary>
    IEnumerator KeepScreenUncovered(float duration) {
        float endTime = Time.time + duration;
        while(Time.time < endTime) {
            if (screenCover.gameObject.activeSelf) {
                screenCover.gameObject.SetActive(false);
            }
            yield return null;
        }
    }

    public void GunButtonPressed(int gunType) {
        if (NetworkedPlayer.myPlayer != null) {
            // The int comes from the UI and is cast straight to Weapon.Type.
            NetworkedPlayer.myPlayer.SwitchToGun((Weapon.Type)gunType);
        }
    }

    /// <summary>
    /// Each weapon type maps to one slot and one equip goal; MELEE fills the pistol slot. Unmatched
    /// types update no slot.
    /// </summary>
    public void DidGetWeapon(Weapon.WeaponDescriptor withDescriptor, bool alreadyCarrying, bool equip) {
        
        MissionGoal missionGoal = MissionGoal.EQUIP_PISTOL;
        switch (withDescriptor.type) {
        case Weapon.Type.MELEE:
            pistolSlot.Populate(withDescriptor, alreadyCarrying);
            missionGoal = MissionGoal.EQUIP_PISTOL;
            break;
        case Weapon.Type.LIGHT:
            smgSlot.Populate(withDescriptor, alreadyCarrying);
            missionGoal = MissionGoal.EQUIP_SMG;
            break;
        case Weapon.Type.MEDIUM:
            shotgunSlot.Populate(withDescriptor, alreadyCarrying);
            missionGoal = MissionGoal.EQUIP_SHOTGUN;
            break;
        case Weapon.Type.HEAVY:
            rifleSlot.Populate(withDescriptor, alreadyCarrying);
            missionGoal = MissionGoal.EQUIP_RIFLE;
            break;
        default:
            break;
        }

        // Only newly picked weapons that differ from the default descriptor count toward missions.
        if(!alreadyCarrying && withDescriptor != Weapon.defaultDescriptor) {
            MissionsManager.Instance().EquippedItem(missionGoal, withDescriptor.rarity, withDescriptor.worldCounterpartId);
        }

        // Equipping goes through the same path as a gun button press.
        if(equip) {
            GunButtonPressed((int)withDescriptor.type);
        }
    }

    public void DidGetClothing(Clothing.ClothingComboDescriptor withDescriptor) {
        // Unmatched types keep the EQUIP_FEET goal. The mission is reported on every call, even
        // when no slot matched.
        MissionGoal missionGoal = MissionGoal.EQUIP_FEET;
        switch (withDescriptor.type) {
        case Clothing.Type.HEAD_ARMOR:
            headSlot.Populate(withDescriptor);
            missionGoal = MissionGoal.EQUIP_HEAD;
            break;
        case Clothing.Type.MASK:
            faceSlot.Populate(withDescriptor);
            missionGoal = MissionGoal.EQUIP_FACE;
            break;
        case Clothing.Type.BODY_ARMOR:
            bodySlot.Populate(withDescriptor);
            missionGoal = MissionGoal.EQUIP_CHEST;
            break;
        case Clothing.Type.LEG_ARMOR:
            legSlot.Populate(withDescriptor);
            missionGoal = MissionGoal.EQUIP_LEGS;
            break;
        case Clothing.Type.SHOES:
            footSlot.Populate(withDescriptor);
            missionGoal = MissionGoal.EQUIP_FEET;
            break;
        case Clothing.Type.BACKPACK:
            backpackSlot.Populate(withDescriptor);
            missionGoal = MissionGoal.EQUIP_BACKPACK;
            break;
        default:
            break;
        }
        MissionsManager.Instance().EquippedItem(missionGoal, withDescriptor.rarity, withDescriptor.worldCounterpartId);
    }

    public void DidChangeHealthPickups(int count) {
        healthSlot.Populate(count);
    }

    public void HighlightWeapon(Weapon.Type ofType) {
        pistolHighlight.SetActive(false);
        smgHighlight.SetActive(false);
        shotgunHighlight.SetActive(false);
        rifleHighlight.SetActive(false);

        switch (ofType) {
        case Weapon.Type.MELEE:
            pistolHighlight.SetActive(true);
            break;
        case Weapon.Type.LIGHT:
            smgHighlight.SetActive(true);
            break;
        case Weapon.Type.MEDIUM:
            shotgunHighlight.SetActive(true);
            break;
        case Weapon.Type.HEAVY:
            rifleHighlight.SetActive(true);
            break;
        default:
            break;
        }
    }

    /// <summary>
    /// By default the button is off and the attack-origin indicators are on; only a player already
    /// riding a dino flips them. Checks run in order: no local player hides the prompt, riding
    /// shows DINO_READY, and otherwise the passed dino decides between FREE_DINO and HIDDEN.
    /// </summary>
    public void SetDinoPrompt(WorldDinosaur dino) {
        promptDino = dino;

        dinoAttackButton.enabled = false;
        attackOriginUI.enabled = true;
        attackOriginUArrows.enabled = true;

        if (NetworkedPlayer.myPlayer == null) {
            dinoButtonAnimator.SetInteger("state", (int)PromptState.HIDDEN);
        } else if (NetworkedPlayer.myPlayer.currentDino != null) {
            dinoButtonAnimator.SetInteger("state", (int)PromptState.DINO_READY);

            dinoAttackButton.enabled = true;
            attackOriginUI.enabled = false;
            attackOriginUArrows.enabled = false;
        } else if (dino == null) {
            dinoButtonAnimator.SetInteger("state", (int)PromptState.HIDDEN);
        } else if (dino != null) {
            dinoButtonAnimator.SetInteger("state", (int)PromptState.FREE_DINO);
        }
    }

    public void OnDinoButtonPressed() {

        GameExitAD();

        if (NetworkedPlayer.myPlayer == null) {
            return;
        }

        // A rider dismounts locally. Otherwise the stored dino is asked through the master client
        // to mount this player's view id.
        if (NetworkedPlayer.myPlayer.currentDino != null) {
            Debug.Log("下马");
            NetworkedPlayer.myPlayer.DoDinoDismount();
        } else if (promptDino != null && promptDino.photonView != null) {
            promptDino.photonView.RPC("Mount", PhotonTargets.MasterClient, NetworkedPlayer.myPlayer.photonView.viewID);
        }
    }


    /// <summary>
    /// Clears Purchaser.GGIsReward, then calls the Java method GGinit on the current Android
    /// activity through UnityPlayer.
    /// </summary>
    public void androidGGinit() {
        Purchaser.GGIsReward = false;
        AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer");

        AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity");

        jo.Call("GGinit");
    }


    public void QiShangAD() {
        Debug.Log("此处骑上恐龙界面广告");

        // When GGInt is "2", a PlayerPrefs flag alternates between 0 and 1, so androidGGinit runs
        // on every second call. When GGInt is "3", it runs on every call.
        bool result = Purchaser.GGInt == "2";
        if (result) {
            bool result1 = PlayerPrefs.GetInt("wQiShang", 0) == 0;
            if (result1) {
                PlayerPrefs.SetInt("wQiShang", 1);
            } else {
                bool result2 = PlayerPrefs.GetInt("wQiShang", 0) == 1;
                if (result2) {
                    androidGGinit();
                    PlayerPrefs.SetInt("wQiShang", 0);
                }
            }
        }

        bool result3 = Purchaser.GGInt == "3";
        if (result3) {
            androidGGinit();
        }
    }



    public void OnEmoteButtonPressed() {


        if (NetworkedPlayer.myPlayer == null) {
            return;
        }

        NetworkedPlayer.myPlayer.OnPressedEmoteButton();


    }

    /// <summary>
    /// Casts 0 through 11 to Clothing.Type; values that match no case in SetClothingComparison are
    /// ignored. Then all four weapon slots and the health slot are cleared.
    /// </summary>
    public void ClearAllComparisons() {
        for (int i = 0; i < 12; ++i) {
            SetClothingComparison((Clothing.Type)i, null);
        }

        SetWeaponComparison(Weapon.Type.MELEE, null);
        SetWeaponComparison(Weapon.Type.LIGHT, null);
        SetWeaponComparison(Weapon.Type.MEDIUM, null);
        SetWeaponComparison(Weapon.Type.HEAVY, null);

        SetHealthPickupComparison(null);
    }

    public void SetClothingComparison(Clothing.Type ofType, ClothingPickup forPickup) {
        switch (ofType) {
        case Clothing.Type.HEAD_ARMOR:
            headSlot.SetComparison(forPickup);
            break;
        case Clothing.Type.MASK:
            faceSlot.SetComparison(forPickup);
            break;
        case Clothing.Type.BODY_ARMOR:
            bodySlot.SetComparison(forPickup);
            break;
        case Clothing.Type.LEG_ARMOR:
            legSlot.SetComparison(forPickup);
            break;
        case Clothing.Type.SHOES:
            footSlot.SetComparison(forPickup);
            break;
        case Clothing.Type.BACKPACK:
            backpackSlot.SetComparison(forPickup);
            break;
        default:
            break;
        }
    }

    public void SetWeaponComparison(Weapon.Type ofType, WeaponPickup forPickup) {
        switch (ofType) {
        case Weapon.Type.MELEE:
            pistolSlot.SetComparison(forPickup);
            break;
        case Weapon.Type.LIGHT:
            smgSlot.SetComparison(forPickup);
            break;
        case Weapon.Type.MEDIUM:
            shotgunSlot.SetComparison(forPickup);
            break;
        case Weapon.Type.HEAVY:
            rifleSlot.SetComparison(forPickup);
            break;
        default:
            break;
        }

    }
    public void SetHealthPickupComparison(HealthPickup forPickup) {
        healthSlot.SetComparison(forPickup);
    }

    /// <summary>
    /// Shown as amount/capacity, for example 2 and 5 display "2/5".
    /// </summary>
    public void UpdateHealthPacks(int amount, int capacity) {
        healthText.text = String.Format("{0}/{1}", amount, capacity);
    }

    /// <summary>
    /// Only the three ammo-using slots are updated, and MELEE and other types are ignored. The ammo
    /// handlers below follow the same mapping.
    /// </summary>
    public void UpdateAmmo(Weapon.Type type, int ammo, int capacity, int bonusCapacity) {
        switch (type) {
        case Weapon.Type.LIGHT:
            smgSlot.UpdateAmmo(ammo, capacity, bonusCapacity);
            break;
        case Weapon.Type.MEDIUM:
            shotgunSlot.UpdateAmmo(ammo, capacity, bonusCapacity);
            break;
        case Weapon.Type.HEAVY:
            rifleSlot.UpdateAmmo(ammo, capacity, bonusCapacity);
            break;
        default:
            break;
        }
    }

    /// <summary>
    /// Each ammo type plays its own pickup sound before notifying its slot.
    /// </summary>
    public void DidGetAmmo(Weapon.Type ammoType) {
        switch (ammoType) {
        case Weapon.Type.LIGHT:
            SoundManager.PlaySound2D(GameSound.Gameplay_Pickup_SMG, 1.0f);
            smgSlot.GotAmmo();
            break;
        case Weapon.Type.MEDIUM:
            SoundManager.PlaySound2D(GameSound.Gameplay_Pickup_SHOTGUN, 1.0f);
            shotgunSlot.GotAmmo();
            break;
        case Weapon.Type.HEAVY:
            SoundManager.PlaySound2D(GameSound.Gameplay_Pickup_RIFLE, 1.0f);
            rifleSlot.GotAmmo();
            break;
        default:
            break;
        }
    }
    public void DidDenyAmmo(Weapon.Type ammoType) {
        switch (ammoType) {
        case Weapon.Type.LIGHT:
            smgSlot.DeniedAmmo();
            break;
        case Weapon.Type.MEDIUM:
            shotgunSlot.DeniedAmmo();
            break;
        case Weapon.Type.HEAVY:
            rifleSlot.DeniedAmmo();
            break;
        default:
            break;
        }
    }

    public void DidDenyAmmoNoWeapon(Weapon.Type ammoType) {
        switch (ammoType) {
        case Weapon.Type.LIGHT:
            smgSlot.DeniedAmmoNoWeapon();
            break;
        case Weapon.Type.MEDIUM:
            shotgunSlot.DeniedAmmoNoWeapon();
            break;
        case Weapon.Type.HEAVY:
            rifleSlot.DeniedAmmoNoWeapon();
            break;
        default:
            break;
        }
    }

    public void DidDryFire(Weapon.Type ammoType) {
        switch (ammoType) {
        case Weapon.Type.LIGHT:
            smgSlot.DryFired();
            break;
        case Weapon.Type.MEDIUM:
            shotgunSlot.DryFired();
            break;
        case Weapon.Type.HEAVY:
            rifleSlot.DryFired();
            break;
        default:
            break;
        }
    }

    public void ShowMiniMap() {
        if (miniMapAnimator != null) {
            miniMapAnimator.SetTrigger("Press");
        }
    }

    /// <summary>
    /// RPC: localizes messageId with replacementText and queues the result for messageDuration
    /// seconds.
    /// </summary>
    [PunRPC]
    protected void PostMessage(string messageId, string replacementText, float messageDuration) {
        
        messageQueue.Enqueue(Localizer.String(messageId, false, replacementText), messageDuration);
    }

    /// <summary>
    /// The dino button's state, passed to its animator as the int "state".
    /// </summary>
    public enum PromptState {
        HIDDEN,
        DINO_READY,
        FREE_DINO
    }
}

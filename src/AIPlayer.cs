/*
 * Runs a bot player whose brain and navigation live only on the client that is both master and
 * owner; other clients just replay its synced movement and pose. Create spawns the bot as a Photon
 * scene object, broadcasts its look and name, and adds it to the scoreboard.
 * OnMasterClientSwitched moves the NavMeshAgent, AIController and fire authority to whichever
 * client becomes master. On the owning client each Update runs AIMovement, which moves the
 * transform after the agent's simulated position, turns toward a lagged aim point and starts or
 * stops firing through RPCs. Start sets the difficulty-dependent aim strength, heal threshold and
 * fire delay that those per-frame checks read.
 */
using System.Collections;
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.AI;

public class AIPlayer : NetworkedPlayer
{
    /// <summary>
    /// Hides the base class's path; Create passes it to PhotonNetwork.InstantiateSceneObject as the
    /// resource to spawn.
    /// </summary>
    public new static string prefabPath = "Prefabs/AIPlayer";
    /// <summary>
    /// Position and rotation updates are switched off, so the agent only simulates; AIMovement
    /// reads navAgent.nextPosition and moves the transform itself.
    /// </summary>
    public UnityEngine.AI.NavMeshAgent navAgent;
    /// <summary>
    /// -1 means the bot has no wish to fire; otherwise it holds the Time.time when the wish began,
    /// and firing starts once FireDelay() has passed since then.
    /// </summary>
    private float fireIntentStart;
    private float fireDelay;
    /// <summary>
    /// Lagged aim point that chases the target's position at a noisy speed; the aim rotation and
    /// the clear-line check both come from it.
    /// </summary>
    private UnityEngine.Vector3 smoothedTarget;
    /// <summary>
    /// ShouldHeal compares healthTarget with this; Start overwrites it per difficulty (0.3, 0.6 or
    /// 0.8).
    /// </summary>
    private float healThreshold;
    /// <summary>
    /// Scales the agent speed; AIMovement eases it back to 1 at one unit per second, so 0.5
    /// recovers in half a second.
    /// </summary>
    public float stutterStepMultiplier;
    /// <summary>
    /// Multiplies the Perlin-based smoothSpeed; the larger it is, the more often the aim point
    /// snaps straight onto the target.
    /// </summary>
    private float aimStrength;
    public string fakeName;
    private float smoothSpeed;
    private float actualRange;
    /// <summary>
    /// Together with numAimBreaks this counts how often the clear line to the same human target
    /// turns blocked; the third time triggers Berzerk.
    /// </summary>
    private NetworkedPlayer lastAimBreakTarget;
    private int numAimBreaks;
    /// <summary>
    /// Random value in 0..1 from Start, compared with a time ramp in ViolentOffScreen.
    /// </summary>
    private float violentOffScreenThreshold;
    private bool easyPause;
    public bool nearRealPeople;
    private bool violentOffScreen;
    private float violentOffScreenStart;
    /// <summary>
    /// Smoothed per-frame horizontal gap between agent and transform; HavingTroublePathing treats a
    /// value under 0.01 as being stuck.
    /// </summary>
    private float avgTravel;
    /// <summary>
    /// Both offsets pick a per-bot point in the Perlin noise field so each bot's aim speed varies
    /// on its own curve; zero means not yet chosen.
    /// </summary>
    private float smoothTimeOffset;
    private float smoothPerlinOffset;
    private UnityEngine.Quaternion noAimRotation;
    private bool isMelee;
    private bool aimIsBroken;
    /// <summary>
    /// Result Aimcast returns instead of a new raycast while Time.time is below nextAimcast.
    /// </summary>
    private bool lastAimCastResult;
    /// <summary>
    /// Squared distance, so 400 means 20 metres.
    /// </summary>
    private float realPeopleSqrDist;
    private float surfaceCheckCadence;
    private int pickupsNavMask;
    /// <summary>
    /// Created lazily by Violent on easy difficulty; runs EasyPauseCycle, which flips easyPause on
    /// and off.
    /// </summary>
    private Job easyPauseJob;
    private bool checkedTeamMode;
    private bool inTeamMode;
    /// <summary>
    /// Set in Start to 210 seconds after violentOffScreenStart; the end of the ViolentOffScreen
    /// ramp.
    /// </summary>
    private float fullViolenceTime;
    private float nextCheckForRealPeople;
    /// <summary>
    /// Refreshed every frame the fire effect keeps playing; HavingTroublePathing ignores low travel
    /// for 5 seconds after it.
    /// </summary>
    private float lastFiring;
    private float nextBestWeaponCheck;
    private float sqrMag;
    /// <summary>
    /// Set by PauseFiring; while Time.time is below it, AIMovement blocks firing unless the bot is
    /// in melee.
    /// </summary>
    private float pauseFiringUntil;
    /// <summary>
    /// Transform position at the start of AIMovement, used at the end to get moveVelocity.
    /// </summary>
    private UnityEngine.Vector3 lastAiPosition;
    private float maxAimOffset;
    private float aimOffsetChangeSpeed;
    private float behaviour;
    private float nextSurfaceCheck;
    private string state;
    public bool spectated;
    private int regularNavMask;
    /// <summary>
    /// Set when a new destination arrives while the agent is crossing an off-mesh link.
    /// </summary>
    private bool cancelOffMeshLink;
    public AIController aiController;
    private bool firstNavOp;
    private float nextAimcast;

    /// <summary>
    /// Field defaults; Start replaces fireDelay, healThreshold, surfaceCheckCadence and
    /// violentOffScreenThreshold with difficulty-based or random values.
    /// </summary>
    public AIPlayer()
    {
        fireDelay = 2f;
        maxAimOffset = 30f;
        aimOffsetChangeSpeed = 1f;
        behaviour = 0.5f;
        fakeName = string.Empty;
        violentOffScreenThreshold = 0.5f;
        realPeopleSqrDist = 400f;
        fireIntentStart = -1f;
        surfaceCheckCadence = 0.7f;
        nextSurfaceCheck = 0.25f;
        stutterStepMultiplier = 1f;
        healThreshold = 0.6f;
    }

    public void SetStateString(string str)
    {
        state = str;
    }

    /// <summary>
    /// Keeps the stored navRadius and UpdateRadius in step even when there is no agent on this
    /// object.
    /// </summary>
    protected override void SetNavRadius(float radius)
    {
        if (navAgent != null)
        {
            navAgent.radius = radius;
        }
        navRadius = radius;
        UpdateRadius(radius);
    }

    protected override void SetNavGroup(E_NAV_GROUP grp)
    {
        base.SetNavGroup(grp);
        if (navAgent != null)
        {
            // The agent only paths over the NavMesh areas allowed for the new nav group.
            navAgent.areaMask = NavMeshHandler.AreaMask(navGroup);
        }
    }

    [PunRPC]
    void MarkSpectated()
    {
        spectated = true;
    }

    public NetworkedPlayer GetNearestEnemy()
    {
        return MatchManager.Instance().GetNearestEnemy(this);
    }

    /// <summary>
    /// Melee has no wind-up, so the delay is 0 with the melee weapon out; otherwise it is the
    /// difficulty delay, e.g. 1 second on medium.
    /// </summary>
    float FireDelay()
    {
        if (currentWeaponDescriptor == meleeDescriptor)
        {
            return 0f;
        }
        else
        {
            return fireDelay;
        }
    }

    public static NetworkedPlayer Create(bool start = false)
    {
        // Only the master client creates bots; every other client gets null.
        if (PhotonNetwork.isMasterClient == false)
        {
            return null;
        }
        Vector3 startPosition = Vector3.zero;
        NavMeshHit hit;
        // Snaps the origin onto the nearest NavMesh point with no distance limit; if sampling
        // fails the bot is spawned at the origin.
        if (NavMeshHandler.SamplePosition(startPosition, out hit, float.PositiveInfinity))
        {
            startPosition = hit.position;
        }
        // A scene object belongs to the room and is controlled by the master client, not by a
        // player who could leave.
        GameObject aiPlayerObj = PhotonNetwork.InstantiateSceneObject(prefabPath, startPosition, Quaternion.identity, 0, new object[0]);
        AIPlayer ai = aiPlayerObj.GetComponent<AIPlayer>();
        ai.hasSpawned = false;
        ai.fireEffect.isAuthority = true;
        
        ai.navAgent = aiPlayerObj.GetComponent<NavMeshAgent>();
        if (ai.navAgent != null)
        {
            ai.navAgent.enabled = true;
            // The agent plans paths but does not move or turn the transform; AIMovement does that
            // by hand.
            ai.navAgent.updateRotation = ai.navAgent.updatePosition = false;
        }
        ai.aiController.enabled = true;

        NetworkedPlayer player = aiPlayerObj.GetComponent<NetworkedPlayer>();

        if (player.photonView.isMine)
        {
            // A random point in the unit square is mapped by the arena to a walkable spawn
            // position.
            Vector2 normPos = new Vector2(Random.Range(0f, 1f), Random.Range(0f, 1f));
            player.SetSpawnPosition(Arena.Current().NormalizedPositionToWalkablePosition(normPos, out normPos));
        }

        PlayerSetupInfo setupInfo = new PlayerSetupInfo();
        setupInfo.headId = PrefabFactory.Instance.WeightedHeadPrefabId();
        setupInfo.emblemId = PrefabFactory.Instance.SelectRandomEmblemId();
        setupInfo.emoteType = PrefabFactory.Instance.SelectRandomEmoteId();
        setupInfo.name = GameController.RandomName(true);
        string json = JsonUtility.ToJson(setupInfo);

        // The second argument is the slot OnPhotonPlayerConnected fills with IsAlive(); a new bot
        // goes out as not alive.
        player.photonView.RPC("SetUpPlayer", PhotonTargets.All, json, false);
        // Flushes queued messages now rather than on the next send tick.
        PhotonNetwork.SendOutgoingCommands();

        // Adds the bot to every scoreboard with zeroed counters, keyed by its AI photon view id.
        MatchManager.Instance().photonView.RPC("UpdateMatchScoreboard", PhotonTargets.All, 0, PhotonNetwork.player, ai.AiPhotonViewId(), 0, 0, 0);

        player.MakeDrops();

        return player;
    }

    /// <summary>
    /// A player who joins late receives this bot's stored look, name and alive state, sent only to
    /// that player.
    /// </summary>
    public override void OnPhotonPlayerConnected(PhotonPlayer newPlayer)
    {
        if (this.photonView.isMine)
        {
            PlayerSetupInfo setupInfo = new PlayerSetupInfo();
            setupInfo.headId = this.headId;
            setupInfo.name = fakeName;
            setupInfo.emblemId = this.emblemId;
            setupInfo.emoteType = selectedEmote;

            var json = JsonUtility.ToJson(setupInfo);

            this.photonView.RPC("SetUpPlayer", newPlayer, json, IsAlive());
        }

        base.OnPhotonPlayerConnected(newPlayer);
    }

    /// <summary>
    /// Authority follows the master: the new master turns on fire authority, the agent and the
    /// controller, and every other client turns them off.
    /// </summary>
    public override void OnMasterClientSwitched(PhotonPlayer newMaster)
    {
        if (PhotonNetwork.player == newMaster)
        {
            fireEffect.isAuthority = true;

            navAgent = GetComponent<NavMeshAgent>();
            if (navAgent != null)
            {
                navAgent.enabled = true;
                // Same setup as in Create: the agent simulates and AIMovement moves the transform.
                navAgent.updateRotation = navAgent.updatePosition = false;
            }

            if (aiController != null)
            {
                aiController.enabled = true;
            }
            
        }
        else
        {
            fireEffect.isAuthority = false;

            navAgent = GetComponent<NavMeshAgent>();
            if (navAgent != null)
            {
                navAgent.enabled = false;
            }

            if (aiController != null)
            {
                aiController.enabled = false;
            }
        }

        // Re-applies the current dino after the authority change.
        SetDino(currentDino);
    }

    /// <summary>
    /// Waits frame by frame until this client both owns the view and is master; the Unity null
    /// checks end the wait quietly if the object is destroyed first.
    /// </summary>
    IEnumerator WaitThenDestroyOnceMaster()
    {
        while (this != null && gameObject != null && photonView != null && (photonView.isMine == false || PhotonNetwork.isMasterClient == false))
        {
            yield return null;
        }

        if (this != null && gameObject != null && photonView != null)
        {
            PhotonNetwork.Destroy(gameObject);
        }
    }

    public void WaitThenDestroy(float waitTime)
    {
        StartCoroutine(WaitThenDestroyCR(waitTime));
    }

    /// <summary>
    /// Destroys the networked object after the given wait.
    /// </summary>
    IEnumerator WaitThenDestroyCR(float waitTime)
    {
        yield return Util.WaitForSeconds(waitTime);
        PhotonNetwork.Destroy(gameObject);
    }

    public bool IsFiring()
    {
        if (fireEffect == null)
        {
            return false;
        }
        return fireEffect.IsPlaying();
    }

    [PunRPC]
    protected override void HitCheck(float damage, Vector3 hitPosition, Vector3 hitDirection, int shooterId, int shooterAiPhotonViewId, Weapon.Effect weaponEffect)
    {
        if (ArMatchManager.inArMode)
        {
            damage *= 1f;
        }

        // The base applies the damage first; only a bot still alive then tells its controller who
        // hit it.
        base.HitCheck(damage, hitPosition, hitDirection, shooterId, shooterAiPhotonViewId, weaponEffect);
        if (isDead)
        {
            return;
        }
        if (aiController != null)
        {
            // The shooter is found by photon view id; unknown views or non-player views are
            // ignored.
            PhotonView shooterView = PhotonView.Find(shooterId);
            NetworkedPlayer shooter;
            if (shooterView != null && NetworkedPlayer.TryGetFromPhotonView(shooterView, out shooter) && shooter != null)
            {
                aiController.Hit(shooter);
            }
        }
    }

    [PunRPC]
    protected override void MeleeHitCheck(float damage, Vector3 hitPosition, Vector3 hitDirection, int shooterId, int shooterAiPhotonViewId, int effectType, Weapon.Effect weaponEffect)
    {
        if (ArMatchManager.inArMode)
        {
            damage *= 1f;
        }

        base.MeleeHitCheck(damage, hitPosition, hitDirection, shooterId, shooterAiPhotonViewId, effectType, weaponEffect);

        if (isDead)
        {
            return;
        }
        if (aiController != null)
        {
            PhotonView shooterView = PhotonView.Find(shooterId);
            NetworkedPlayer shooter;
            if (shooterView != null && NetworkedPlayer.TryGetFromPhotonView(shooterView, out shooter) && shooter != null)
            {
                aiController.Hit(shooter);
            }
        }
    }

    /// <summary>
    /// The bot outlives scene loads and starts hidden.
    /// </summary>
    protected override void Awake()
    {
        navAgent = GetComponent<NavMeshAgent>();

        modifiedRunSpeed = runSpeed;

        DontDestroyOnLoad(gameObject);
        Hide();

        pickupsNavMask = -1;
        // -1 has every bit set, so XOR clears only the Pickups area bit; if Pickups were area 3,
        // bit 8 would be the one removed.
        regularNavMask = pickupsNavMask ^ (1 << (NavMesh.GetAreaFromName("Pickups")));
    }

    /// <summary>
    /// Decides whether the bot may fire this frame. On easy difficulty against a human target
    /// (AiPhotonViewId below 0) EasyPauseCycle opens and closes firing windows. Otherwise it fires
    /// when a real player is near, when it has turned violent off screen, or when its AI target
    /// has.
    /// </summary>
    bool Violent()
    {
        if (GameController.difficulty == Difficulty.EASY && aiController != null && aiController.target != null && aiController.target.AiPhotonViewId() < 0)
        {
            if (easyPauseJob == null)
            {
                easyPauseJob = new Job(EasyPauseCycle());
            }

            if (easyPause)
            {
                return false;
            }
        }

        if (nearRealPeople || ViolentOffScreen() || aiController != null && aiController.target != null && aiController.target is AIPlayer && ((AIPlayer)aiController.target).ViolentOffScreen())
        {
            return true;
        }
        else
        {
            return false;
        }

    }
    /// <summary>
    /// Loops forever: firing allowed for fireDelay plus 0.5–2 seconds, then blocked for 0–2
    /// seconds.
    /// </summary>
    IEnumerator EasyPauseCycle()
    {
        while (true)
        {
            yield return Util.WaitForSeconds(fireDelay + UnityEngine.Random.Range(0.5f, 2f), 0.5f);
            easyPause = true;
            yield return Util.WaitForSeconds(UnityEngine.Random.Range(0f, 2f), 1f);
            easyPause = false;
        }
    }


    /// <summary>
    /// Team modes are read once and always count as violent. Otherwise a ramp climbs from 0.5 to 1
    /// over the 210 seconds after Start and latches true once above the bot's threshold: a
    /// threshold of 0.8 is passed after 60% of the span, 126 seconds; one under 0.5 is passed at
    /// once.
    /// </summary>
    bool ViolentOffScreen()
    {
        if (!checkedTeamMode)
        {
            inTeamMode = MatchManager.Instance().gameType == GameType.DUO || MatchManager.Instance().gameType == GameType.SQUAD;
            checkedTeamMode = true;
        }
        if (inTeamMode)
        {
            return true;
        }
        if (!violentOffScreen)
        {
            violentOffScreen = violentOffScreenThreshold < Mathf.Lerp(0.5f, 1f, Mathf.InverseLerp(violentOffScreenStart, fullViolenceTime, Time.time));
        }
        return violentOffScreen;
    }

    void Start()
    {
        if (navAgent != null)
        {
            navAgent.areaMask = NavMeshHandler.AreaMask(navGroup);
        }
        // Registers the view only once, so a repeat Start cannot add a duplicate key.
        if (NetworkedPlayer.photonViewDictionary.ContainsKey(photonView) == false)
        {
            NetworkedPlayer.photonViewDictionary.Add(photonView, this);
        }
        MatchManager.Instance().AddNetworkedPlayer(this, true);
        // Starts in the dead state without destroying, which also disables the agent; Spawn turns
        // it back on.
        DieStuff(false);
        surfaceCheckCadence = UnityEngine.Random.Range( 0.25f, 0.3f );
        // Difficulty table. On the default branch aimStrength 12 makes smoothSpeed reach the snap
        // value of 6 whenever the noise is at least 0.05.
        switch( GameController.difficulty )
        {
            case Difficulty.EASY:
            {
                aimStrength = 0.9f;
                healThreshold = 0.3f;
                fireDelay = 2f;
                break;
            }
            case Difficulty.MEDIUM:
            {
                aimStrength = 1f;
                healThreshold = 0.6f;
                fireDelay = 1f;
                break;
            }
            case Difficulty.HARD:
            {
                aimStrength = 2f;
                healThreshold = 0.8f;
                fireDelay = 0.5f;
                break;
            }
            default:
            {
                aimStrength = 12f;
                healThreshold = 0.8f;
                fireDelay = 0f;
                break;
            }
        }

        // Per-bot threshold, so bots turn violent off screen at different times.
        violentOffScreenThreshold = UnityEngine.Random.value;

        violentOffScreenStart = Time.time;
        fullViolenceTime = violentOffScreenStart + 210f;

        if (MatchManager.isInTutorial == false)
        {
            StartCoroutine(CleanupLoop());
        }
    }

    /// <summary>
    /// On the owning client, polls every 5 seconds until the match starts, then kills the bot by
    /// RPC every 5 seconds while it is neither spawned nor dead, and ends once either holds.
    /// Non-owners keep polling every 5 seconds.
    /// </summary>
    IEnumerator CleanupLoop()
    {
        bool matchHasStarted = false;
        while (true)
        {
            if (photonView == null || photonView.isMine == false)
            {
                yield return Util.WaitForSeconds(5f);
            }
            else if (matchHasStarted == false)
            {
                matchHasStarted = MatchManager.Instance() != null && MatchManager.Instance().MatchStarted();
                yield return Util.WaitForSeconds(5f);
            }
            else if (matchHasStarted != false)
            {
                if (hasSpawned == false && isDead == false)
                {
                    photonView.RPC("Die", PhotonTargets.All, Vector3.down, 0f);
                    yield return Util.WaitForSeconds(5f);
                }
                else
                {
                    break;
                }
            }
        }
    }

    /// <summary>
    /// Cached info, state and team bookkeeping run even while dead; only live bots move. The owner
    /// simulates, other clients follow the synced state.
    /// </summary>
    protected override void Update()
    {
        ManageCachedInfo();
        UpdatePlayerState();

        TryRegisterAsMyTeammate();

        TryShowTeamSpawn();

        if (!IsAlive())
        {
            return;
        }

        UpdateFootstepSurface(true);
        
        if (photonView.isMine)
        {
            // Recent damage decays toward zero at dmgFalloff per second.
            avgDmg = Mathf.MoveTowards(avgDmg, 0f, dmgFalloff * Time.deltaTime);

            UpdateRunSpeed();

            CheckForRealPeople();
            ProcessPlayArea();
            AIMovement();

            ProcessHealth();
        }
        else
        {
            SyncedMovement();
        }

        PosePlayer();
        AimUpOrDown();
    }

    /// <summary>
    /// Sets nearRealPeople when any live human player is within 20 metres; the random 1–2 second
    /// interval spreads checks across frames.
    /// </summary>
    void CheckForRealPeople()
    {
        if (Time.time >= nextCheckForRealPeople)
        {
            nearRealPeople = false;
            foreach (NetworkedPlayer player in MatchManager.Instance().NetworkedPlayers())
            {
                if (player != null)
                {
                    if (player.AiPhotonViewId() < 0 && player.IsAlive() && Vector3.SqrMagnitude(player.transform.position - transform.position) < realPeopleSqrDist)
                    {
                        nearRealPeople = true;
                        break;
                    }
                }
            }
            nextCheckForRealPeople = Time.time + UnityEngine.Random.Range(1f, 2f);
        }
    }

    /// <summary>
    /// The master re-enables the agent, which DieStuff switched off, and warps it to the spawn
    /// position so its simulated position matches the transform.
    /// </summary>
    protected override void Spawn()
    {
        base.Spawn();

        if (PhotonNetwork.isMasterClient)
        {
            if (navAgent != null)
            {
                navAgent.enabled = true;
                navAgent.Warp(transform.position);
            }
        }
    }

    public Vector3 Destination()
    {
        if (navAgent != null)
        {
            return navAgent.destination;
        }
        else
        {
            return transform.position;
        }
    }

    /// <summary>
    /// While movement is locked the path is cleared instead; a destination is only set when the
    /// agent is active and on the NavMesh.
    /// </summary>
    public void SetDestination(Vector3 destination)
    {
        if (MovementLocked())
        {
            if (navAgent != null)
            {
                navAgent.ResetPath();
            }
            return;
        }

        if (navAgent != null && navAgent.isActiveAndEnabled && navAgent.isOnNavMesh)
        {
            if (navAgent.isOnOffMeshLink)
            {
                cancelOffMeshLink = true;
            }
            navAgent.destination = destination;
        }
    }

    /// <summary>
    /// True when the path is partial or invalid, or when more than 5 seconds have passed since the
    /// last firing and the bot barely moves (avgTravel under 0.01).
    /// </summary>
    public bool HavingTroublePathing()
    {
        if (navAgent != null && navAgent.isActiveAndEnabled && navAgent.isOnNavMesh)
        {
            if (navAgent.pathStatus != NavMeshPathStatus.PathComplete || Time.time > lastFiring + 5f && avgTravel < 0.01f)
            {
                return true;
            }
        }
        return false;
    }

    [PunRPC]
    protected void Remove()
    {
        if (PhotonNetwork.isMasterClient && this != null && photonView != null)
        {
            PhotonNetwork.Destroy(gameObject);
        }
    }

    public void DoDie()
    {
        if (aiController != null)
        {
            aiController.Die();
        }
    }

    /// <summary>
    /// Disables the agent so a dead bot stops pathing; with destroy set, the master removes it 3
    /// seconds later.
    /// </summary>
    protected override void DieStuff(bool destroy = false)
    {
        base.DieStuff(destroy);

        if (navAgent != null)
        {
            navAgent.enabled = false;
        }

        if (destroy)
        {
            StartCoroutine(WaitThenDestroy());
        }
    }

    IEnumerator WaitThenDestroy()
    {
        yield return Util.WaitForSeconds( 3f );

        if (PhotonNetwork.isMasterClient && this != null && photonView != null)
        {
            PhotonNetwork.Destroy(gameObject);
        }
    }

    /// <summary>
    /// Resets the lagged aim point so later AIMovement frames lerp from here toward the target.
    /// </summary>
    public void ZeroSmoothedTarget() //not ZERO, just  6m forward in current direction
    {
        if (body != null && body.bodyPivot != null)
        {
            smoothedTarget = transform.position + (body.bodyPivot.forward.normalized * 6f);
        }
        else
        {
            smoothedTarget = transform.position
                + (Quaternion.Euler(0f, UnityEngine.Random.Range(0f, 360f), 0f) * Vector3.forward) * 6f; // 6m forward in random dir
        }
    }

    /// <summary>
    /// Runs every 0.5–1 seconds. It picks the first armed slot in the order heavy, medium, light,
    /// then melee. With a target closer than 2 metres it switches to melee, unless the current
    /// weapon is one of the listed ones, which skip the distance check. Example: target at 1.5 m
    /// gives sqrMag 2.25, under 4, so melee unless holding e.g. a crossbow.
    /// </summary>
    void SelectBestWeapon()
    {
        if (Time.time >= nextBestWeaponCheck)
        {
            if (aiController.target != null)
            {
                bool checkDist = true;
                switch (currentWeaponDescriptor.baseId)
                {
                    case "bolaLauncher":
                    case "boomerang":
                    case "crossbow":
                    case "grenadeLauncher":
                    case "revolver":
                    case "sniperRifle":
                    case "throwingKnife":
                    case "throwingSpear":
                    case "throwingStar":
                    {
                        checkDist = false;
                        break;
                    }
                }

                // Squared distance avoids a square root; 4 stands for 2 metres.
                sqrMag = Vector3.SqrMagnitude(transform.position - aiController.target.transform.position);
                if (sqrMag >= 4f || !checkDist)
                {
                    if (heavyDescriptor != null && heavyAmmo > 0)
                    {
                        if (currentWeaponDescriptor != heavyDescriptor)
                        {
                            SwitchToGun(Weapon.Type.HEAVY);
                        }
                    }
                    else if(mediumDescriptor != null && mediumAmmo > 0)
                    {
                        if (currentWeaponDescriptor != mediumDescriptor)
                        {
                            SwitchToGun(Weapon.Type.MEDIUM);
                        }
                    }
                    else if (lightDescriptor != null && lightAmmo > 0)
                    {
                        if (currentWeaponDescriptor != lightDescriptor)
                        {
                            SwitchToGun(Weapon.Type.LIGHT);
                        }
                    }
                    else if (currentWeaponDescriptor != meleeDescriptor)
                    {
                        SwitchToGun(Weapon.Type.MELEE);
                    }
                }
                else
                {
                    if (currentWeaponDescriptor != meleeDescriptor)
                    {
                        SwitchToGun(Weapon.Type.MELEE);
                    }
                }
            }
            else
            {
                if (heavyDescriptor != null && heavyAmmo > 0)
                {
                    if (currentWeaponDescriptor != heavyDescriptor)
                    {
                        SwitchToGun(Weapon.Type.HEAVY);
                    }
                }
                else if (mediumDescriptor != null && mediumAmmo > 0)
                {
                    if (currentWeaponDescriptor != mediumDescriptor)
                    {
                        SwitchToGun(Weapon.Type.MEDIUM);
                    }
                }
                else if (lightDescriptor != null && lightAmmo > 0)
                {
                    if (currentWeaponDescriptor != lightDescriptor)
                    {
                        SwitchToGun(Weapon.Type.LIGHT);
                    }
                }
                else if (currentWeaponDescriptor != meleeDescriptor)
                {
                    SwitchToGun(Weapon.Type.MELEE);
                }
            }

            nextBestWeaponCheck = Time.time + UnityEngine.Random.Range(0.5f, 1f);
        }
    }

    public void PauseFiring()
    {
        pauseFiringUntil = Time.time + UnityEngine.Random.Range(0.1f, 0.3f);
    }

    void AIMovement()
    {
        // While locked, pins the agent to the transform with no velocity, speed or path, and
        // returns before weapon selection.
        if (navAgent != null)
        {
            if ( MovementLocked() )
            {
                navAgent.nextPosition = transform.position;
                navAgent.velocity = Vector3.zero;
                if ( navAgent.destination != transform.position )
                {
                    navAgent.destination = transform.position;
                }
                navAgent.speed = 0f;
                return;
            }
        }
        
        SelectBestWeapon();

        if (aiController == null || navAgent == null)
        {
            return;
        }

        lastAiPosition = transform.position;

        // smooth target setup
        if (smoothTimeOffset == 0f)
        {
            smoothTimeOffset = UnityEngine.Random.Range(0f, 100f);
        }
        if (smoothPerlinOffset == 0f)
        {
            smoothPerlinOffset = UnityEngine.Random.Range(0f, 100f);
        }
        
        // The agent's simulated position; the transform trails it further down.
        Vector3 agentPos = navAgent.nextPosition;

        Vector3 positionDelta = agentPos - transform.position;
        positionDelta.y = 0f;
        if (firstNavOp && positionDelta == Vector3.zero)
        {
            Util.LogFormat("First nav op PositionDelta is zero");
        }
        // Halves the weight of the old value each frame: after stopping, 0.2 becomes 0.1, then
        // 0.05.
        avgTravel = Mathf.Lerp(avgTravel, positionDelta.magnitude, 0.5f);

        // Degrees per second: 240 by default, 480 on hard, 960 on pro.
        float turnSpeed = 240f;

        switch (GameController.difficulty)
        {
            case Difficulty.HARD:
            {
                turnSpeed *= 2f;
                break;
            }
            case Difficulty.PRO:
            {
                turnSpeed *= 4f;
                break;
            }
        }

        // Faces the direction of travel; with no horizontal movement it keeps the current
        // rotation, since LookRotation needs a non-zero vector.
        Quaternion aiRotation = positionDelta == Vector3.zero ? bodyRotation : Quaternion.LookRotation(positionDelta.normalized, Vector3.up);
        noAimRotation = aiRotation;
        
        navAgent.speed = SpeedMultiplier() * RunSpeed() * stutterStepMultiplier;
        if (stutterStepMultiplier != 1f)
        {
            stutterStepMultiplier = Mathf.MoveTowards(stutterStepMultiplier, 1f, Time.deltaTime);
        }

        // Despite its name this only carries a signal: it is non-zero only when the line to the
        // target is clear and the bot may aim, and the firing block below checks just that.
        Vector2 agentVelocity = new Vector2();

        if (aiController.target != null && aiController.target.IsAlive())
        {
            // Perlin noise along time gives a smoothly varying 0..10 speed, clamped by
            // InverseLerp, then scaled by aimStrength; on medium the aim snaps when the noise
            // reaches 0.6.
            smoothSpeed = Mathf.Lerp(0f, 10f, Mathf.InverseLerp(0f, 1f, Mathf.PerlinNoise(smoothPerlinOffset, Time.time + smoothTimeOffset)));
            smoothSpeed *= aimStrength;

            if (smoothSpeed >= 6f)
            {
                smoothedTarget = aiController.target.transform.position;
            }
            else
            {
                smoothedTarget = Vector3.Lerp(smoothedTarget, aiController.target.transform.position, smoothSpeed * Time.deltaTime);
            }



            Vector3 targetPositionDelta = aiController.target.transform.position - transform.position;
            Vector3 smoothedPositionDelta = smoothedTarget - transform.position;

            // Distance is taken before y is zeroed, so it is the full 3D distance while the
            // raycast direction is horizontal.
            float distance = targetPositionDelta.magnitude;

            targetPositionDelta.y = 0f;

            // In melee the weapon's reach is tripled for engaging; otherwise the gun's range is
            // used.
            isMelee = MeleeDistance(out actualRange);

            if (!isMelee)
            {
                actualRange = range;
            }
            else
            {
                actualRange *= 3f;
            }

            if (distance < actualRange)
            {
                // A false Aimcast means no collider on the cast layer lies between a point half a
                // metre up and the target.
                if (!Aimcast(transform.position + Vector3.up * 0.5f, targetPositionDelta.normalized, distance))
                {
                    aiRotation = smoothedPositionDelta == Vector3.zero ? bodyRotation : Quaternion.LookRotation(smoothedPositionDelta.normalized, Vector3.up);
                    noAimRotation = aiRotation;

                    // On a dino the bot holds fire until the target is within 20 degrees of its
                    // facing.
                    if (IsOnDino() && body != null && body.bodyPivot != null && Vector3.Angle(targetPositionDelta, body.bodyPivot.forward) > 20f)
                    {
                        agentVelocity = Vector3.zero;
                    }
                    else
                    {
                        agentVelocity = new Vector2(smoothedPositionDelta.x, smoothedPositionDelta.z).normalized;

                        // Aiming bots walk and turn at 200 degrees per second; the clear line
                        // resets aimIsBroken and records this target.
                        navAgent.speed = WalkSpeed();

                        turnSpeed = 200f;

                        aimIsBroken = false;

                        if (aiController != null)
                        {
                            lastAimBreakTarget = aiController.target;
                        }
                        
                    }
                }
                else
                {
                    // Only human targets are counted. Each change from clear to blocked on the
                    // same target adds one; repeated blocked frames do not, since aimIsBroken
                    // stays set. A new human target is recorded without counting, and an AI target
                    // resets the count.
                    if (aiController != null)
                    {
                        if (aiController.target != null && aiController.target.AiPhotonViewId() < 0)
                        {
                            if (aiController.target == lastAimBreakTarget)
                            {
                                if (!aimIsBroken)
                                {
                                    numAimBreaks++;
                                    if (numAimBreaks >= 3)
                                    {
                                        if (aiController != null)
                                        {
                                            aiController.Berzerk();
                                        }
                                        numAimBreaks = 0;
                                    }
                                }
                            }
                            else
                            {
                                lastAimBreakTarget = aiController.target;
                            }
                            aimIsBroken = true;
                        }
                        else
                        {
                            lastAimBreakTarget = null;
                            numAimBreaks = 0;
                        }
                    }
                }
            }
        }
        else
        {
            // With no live target the aim point moves with the bot, keeping its offset.
            smoothedTarget += positionDelta;
        }

        if (Time.time < pauseFiringUntil && !isMelee)
        {
            agentVelocity = Vector2.zero;
        }

        // Fire state: the wish to fire starts the clock, and after FireDelay the effect starts on
        // all clients. While it plays, lastFiring is refreshed. Losing the aim stops the effect
        // and clears the wish. Example on medium: aim clear at t=10, first StartFireEffect after
        // t=11.
        if (agentVelocity != Vector2.zero && Violent())
        {
            if (fireIntentStart == -1f)
            {
                fireIntentStart = Time.time;
            }
            if (Time.time > fireIntentStart + FireDelay())
            {
                if (fireEffect.IsPlaying() == false)
                {
                    photonView.RPC("StartFireEffect", PhotonTargets.All);
                }
                else
                {
                    lastFiring = Time.time;
                }
            }
            lastAim = Time.time;
        }
        else if (fireEffect.IsPlaying())
        {
            fireIntentStart = -1f;
            photonView.RPC("StopFireEffect", PhotonTargets.All);
        }
        else if(fireIntentStart != -1f)
        {
            fireIntentStart = -1f;
        }

        if (fireIntentStart != -1f)
        {
            // Turns slower while intending to fire.
            turnSpeed = 200f;
        }

        // The transform covers 7×deltaTime of the gap to the agent each frame, about 12% at 60
        // fps.
        transform.position = Vector3.Lerp(transform.position, agentPos, 7f * Time.deltaTime);


        // On a dino the turn uses the dino's turn rate instead of turnSpeed.
        bodyRotation = Quaternion.RotateTowards(bodyRotation, IsOnDino() ? noAimRotation : aiRotation, Time.deltaTime * (IsOnDino() ? baseDinoObj.turnRate : turnSpeed));
        // Velocity from this frame's actual displacement.
        moveVelocity = ((transform.position - lastAiPosition) / Time.deltaTime);
    }

    /// <summary>
    /// True once the bot's wish to fire has lasted past its fire delay, i.e. its attack is under way.
    /// </summary>
    public bool HasAttacked()
    {
        return fireIntentStart != -1f && Time.time > fireIntentStart + FireDelay();
    }

    /// <summary>
    /// The layer mask 1024 is 1 &lt;&lt; 10, so only colliders on layer 10 count as blocking; true
    /// means the ray hit one.
    /// </summary>
    bool Aimcast(Vector3 origin, Vector3 direction, float magnitude)
    {
        if (Time.time < nextAimcast)
        {
            return lastAimCastResult;
        }
        lastAimCastResult = Physics.Raycast(origin, direction, magnitude, 1024);
        return lastAimCastResult;
    }

    /// <summary>
    /// Builds animation and pivot rotations from the frame's horizontal displacement, treating
    /// moves under 0.01 as standing still.
    /// </summary>
    protected override void PosePlayer()
    {
        Vector3 currentVelocity = transform.position - lastPos;
        currentVelocity.y = 0f;
        if (currentVelocity.magnitude < 0.01f)
        {
            currentVelocity = Vector3.zero;
        }
        moveDirection = Vector3.Lerp(moveDirection, currentVelocity, 0.2f);
        if (_mounting)
        {
            AnimTransition(AnimationState.IDLE);
            lastPos = transform.position;
            return;
        }

        // Only the owner writes its simulated bodyRotation onto the body pivot.
        if (photonView.isMine && body != null  && body.bodyPivot != null )
        {
            body.bodyPivot.rotation = bodyRotation;
        }
        
        // clear head pivot
        if (body != null && body.headPivot != null)
        {
            body.headPivot.localRotation = Quaternion.identity;
        }

        // Hidden bots skip animation and leg work; the head pivot is reset either way.
        if (!isVisible)
        {
            return;
        }
        
        if (currentVelocity != Vector3.zero)
        {
            if (body != null && body.bodyPivot != null)
            {
                targetLegDirection = ComputeLegDirection(moveDirection, body.bodyPivot.forward);
            }
        }
        else
        {
            if (fireEffect.IsPlaying())
            {
                AnimTransition(AnimationState.IDLE_SHOOT);
            }
            else
            {
                AnimTransition(AnimationState.IDLE);
            }
            if (body != null && body.bodyPivot != null)
            {
                targetLegDirection = body.bodyPivot.forward;
            }
        }

        const float legSpeed = 40f;

        if (body != null && body.legsPivot != null)
        {
            if (_mounting || IsOnDino())
            {
                body.legsPivot.forward = body.bodyPivot.forward;
            }
            else
            {
                // Legs swing toward the move direction by at most 40×deltaTime per frame; mounted
                // or dino bots keep legs aligned with the body.
                body.legsPivot.forward = Vector3.MoveTowards(body.legsPivot.forward, targetLegDirection, legSpeed * Time.deltaTime);
            }
        }

        if (baseDinoObj != null && body != null && body.bodyPivot != null)
        {
            baseDinoObj.transform.rotation = body.bodyPivot.rotation;
        }
        // Saved for the next frame's displacement.
        lastPos = transform.position;
    }

    /// <summary>
    /// Tells the match manager the bot left, if one still exists.
    /// </summary>
    protected override void OnDestroy()
    {
        base.OnDestroy();

        if (MatchManager.Instance() != null)
        {
            MatchManager.Instance().OnAILeft(this);
        }
    }

    /// <summary>
    /// The test is inclusive: on hard a healthTarget of exactly 0.8 with at least one pack already
    /// triggers healing.
    /// </summary>
    public bool ShouldHeal()
    {
        if (healthTarget <= healThreshold && healthPacks > 0)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// True only off a dino with no light, medium or heavy weapon and no melee weapon other than
    /// unarmed.
    /// </summary>
    public bool NeedsGun()
    {
        if (IsOnDino())
        {
            return false;
        }

        if (heavyDescriptor != null)
        {
            return false;
        }

        if (mediumDescriptor != null)
        {
            return false;
        }

        if (lightDescriptor != null)
        {
            return false;
        }

        if (meleeDescriptor != null && !meleeDescriptor.IsUnarmed())
        {
            return false;
        }

        return true;
    }

    /// <summary>
    /// An empty slot counts as needed; melee also counts when only unarmed. Other types return
    /// false.
    /// </summary>
    public bool NeedsGunType(Weapon.Type gunType)
    {
        switch (gunType)
        {
            case Weapon.Type.LIGHT:
            {
                if (lightDescriptor == null)
                {
                    return true;
                }
                break;
            }

            case Weapon.Type.MEDIUM:
            {
                if (mediumDescriptor == null)
                {
                    return true;
                }
                break;
            }

            case Weapon.Type.HEAVY:
            {
                if (heavyDescriptor == null)
                {
                    return true;
                }
                break;
            }

            case Weapon.Type.MELEE:
            {
                if (meleeDescriptor == null || meleeDescriptor.IsUnarmed())
                {
                    return true;
                }
                break;
            }
        }

        return false;
    }

    /// <summary>
    /// True when any weapon in the crate fills a slot NeedsGunType reports as needed; non-weapon
    /// contents are skipped and a null crate gives false.
    /// </summary>
    public bool NeedsGunFromCrate(CratePickup crate)
    {
        if (crate == null)
        {
            return false;
        }

        WeaponPickup weaponPickup;
        foreach (WorldPickup worldPickup in crate.contents)
        {
            weaponPickup = worldPickup as WeaponPickup;
            if (weaponPickup != null && NeedsGunType(weaponPickup.GetGunType()))
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Forwards to the controller when one exists, as do the teammate, dino and zone methods below.
    /// </summary>
    public override void InformOfAttackedTeammate(NetworkedPlayer attacker)
    {
        if (aiController != null)
        {
            aiController.TeammateHit(attacker);
        }
    }

    public virtual void InformOfAttackingTeammate(NetworkedPlayer target)
    {
        if (aiController != null)
        {
            aiController.TeammateAttacking(target);
        }
    }

    public bool TargetingDino()
    {
        if (aiController == null)
        {
            return false;
        }

        return aiController.TargetingDino();
    }

    public void TookZoneDamage(float rawDamage)
    {
        if (aiController != null)
        {
            aiController.TookZoneDamage(rawDamage);
        }
    }
}

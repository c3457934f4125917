using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.Purchasing;
using UnityEngine.Rendering.PostProcessing;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using Multiplay.Mod;
using Mod;
using UnityEngine.AI;
#if UNITY_EDITOR
using UnityEditor;
#endif

public partial class NetworkedPlayer : Photon.PunBehaviour
{
    public NetworkedPlayer()
    {
        teamId = -1;
        leaderAiPhotonViewId_last = -2;
        health = 1f;
        healthTarget = 1f;
        maxHealth = 1f;
        initialRegenWait = 4f;
        walkSpeed_melee = 6f;
        walkSpeed_range = 4f;
        runSpeed = 10f;
        meleeDescriptor = Weapon.defaultDescriptor;
        lightAmmo = 30;
        mediumAmmo = 30;
        heavyAmmo = 30;
        smgCapacity = 90;
        shotgunCapacity = 12;
        rifleCapacity = 45;
        healthPackCapacity = 2;
        grenadeCapacity = 1;
        speedMultiplier = 1f;
        visibilityMultiplier = 1f;
        moveDirection = Vector3.zero;
        headId = string.Empty;
        defaultLocalScale = Vector3.zero;
        smgAmmoPickupIds = new List<int>();
        shotgunAmmoPickupIds = new List<int>();
        rifleAmmoPickupIds = new List<int>();
        healthPickupIds = new List<int>();
        grenadePickupIds = new List<int>();
        crateId = -1;
        navGroup = E_NAV_GROUP.HUMAN;
        navRadius = 0.6f;
        heavyAmmoDropId = -1;
        xpMultiplier = 1f;
        range = 10f;
        nextSpawnPosition = Vector3.zero;
        spawnRotation = Quaternion.identity;
        lastHitDirection = Vector3.zero;
        lastReportedHittingPlayerId = -1;
        teammates = new List<NetworkedPlayer>();
        shownSpawn = Vector3.up * 1000f;
        _cached_aiPhotonViewId = -100;
        nextCacheUpdate = 10f;
        dmgFalloff = shootAimWidth;
        lastAimVisualAlpha = -1f;
        lastAimVisualAutoAim = -1f;
        _ps_teamId = -1;
        _idleTrigger = "idleUnarmed";
        _runTrigger = "RunUnarmed";
        delayedFire = Vector3.zero;
        lastArea = -1;
        aimAssistTargets = new Collider[20];
        aimAssistHits = new RaycastHit[20];
        aimSpeed = 15f;
        emblemId = -1;
        selectedEmote = -1;
        skipHoldAngle = true;
        moveOffset = Vector3.zero;
        attackOffset = Vector3.zero;
        dismountAttemptPositions = new Vector3[3];
        bodyRotation = Quaternion.identity;
        ammoColliders = new Collider[6];
        grabbedAmmoPickups = new List<AmmoPickup>();
        proximalDinos = new List<WorldDinosaur>();
        proximalClothingPickups = new Dictionary<Clothing.Type, List<ClothingPickup>>();
        proximalWeaponPickups = new Dictionary<Weapon.Type, List<WeaponPickup>>();
        proximalHealthPickups = new List<HealthPickup>();
    }

    public bool HasTeam() { return teamId >= 0; }

    [PunRPC]
    protected void AssignTeam(int teamId)
    {
        Util.LogErrorFormat("Assigning {0} to team {1}", name, teamId);
        this.teamId = teamId;
        if (this is AIPlayer) { MatchManager.Instance().PlaceAINearHumanTeammate(this); }
        if (this == myPlayer) { myTeam = teamId; }
    }

    public bool EverPickedUpWeapons()
    {
        if (everRodeDino) { return true; }
        if (meleeDescriptor != null && !string.Equals(meleeDescriptor.baseId, "unarmed")) { return true; }
        if (lightDescriptor != null) { return true; }
        if (mediumDescriptor != null) { return true; }
        if (heavyDescriptor != null) { return true; }
        return false;
    }

    public bool EverPickedUpArmor()
    {
        if (headDescriptor != null) { return true; }
        if (bodyDescriptor != null) { return true; }
        if (legsDescriptor != null) { return true; }
        if (feetDescriptor != null) { return true; }
        return false;
    }

    public float SqrVisRadius() { return visRadius * visRadius; }

    protected LayerMask visCastMask = default(LayerMask);
    private void UpdateVisRadius()
    {
        if (Camera.main == null) { return; }
        if (visCastMask == default(LayerMask))
        {
            visCastMask = 1 << LayerMask.NameToLayer("VisVolume");
        }
        if (Time.time >= nextVisCast)
        {
            visCastVector = (transform.position + Vector3.up) - Camera.main.transform.position;
            if (IsAlive() && Physics.Raycast(Camera.main.transform.position, visCastVector.normalized, visCastVector.magnitude, visCastMask, QueryTriggerInteraction.Collide))
            {
                visRadiusTarget = fullVisRadius;
            }
            else
            {
                visRadiusTarget = 0f;
            }
            nextVisCast = Time.time + .1f;
        }
        if (visRadius != visRadiusTarget)
        {
            visRadius = Mathf.Lerp(visRadius, visRadiusTarget, 3f * Time.deltaTime);
        }
    }

    protected void SetDino(WorldDinosaur dino)
    {
        currentDino = dino;
        if (dino != null)
        {
            if (this == myPlayer)
            {
                UIManager.Instance().ClearAllComparisons();
            }
            SetNavGroup(dino.basePrefab.navGroup);
            SetNavRadius(dino.basePrefab.navRadius);
            SetHitboxRadius(dino.basePrefab.hitboxRadius);
            everRodeDino = true;
        }
        else
        {
            SetNavGroup(E_NAV_GROUP.HUMAN);
            SetNavRadius(.6f);
            SetHitboxRadius(.63f);
        }
        ConfigureAimVisual();
    }

    public bool IsOnDino()
    {
        return currentDino != null && baseDinoObj != null;
    }

    protected float NavRadius()
    {
        return navRadius;
    }

    protected CapsuleCollider capsuleCollider
    {
        get
        {
            if (_capsuleCollider == null)
            {
                _capsuleCollider = GetComponent<CapsuleCollider>();
            }
            return _capsuleCollider;
        }
    }

    protected void SetHitboxRadius(float radius)
    {
        capsuleCollider.radius = radius;
    }

    protected virtual void SetNavRadius(float radius)
    {
        GetComponent<NavMeshObstacle>().radius = radius;
        navRadius = radius;
        UpdateRadius(radius);
    }

    protected virtual void SetNavGroup(E_NAV_GROUP grp) { navGroup = grp; }

    protected float SpeedMultiplier()
    {
        if (baseDinoObj != null) { return baseDinoObj.movementMultiplier; }
        return speedMultiplier;
    }

    public string SelectedWeaponId()
    {
        if (IsOnDino())
        {
            switch (currentDino.dinoType)
            {
                case E_DINO_TYPE.RAPTOR: return "dino_raptor";
                case E_DINO_TYPE.TRI: return "dino_tri";
                case E_DINO_TYPE.REX: return "dino_trex";
            }
        }
        if (currentWeaponDescriptor != null) { return currentWeaponDescriptor.baseId; }
        return string.Empty;
    }

    public string ArmorId_Head()
    {
        return headDescriptor == null ? string.Empty : headDescriptor.Id();
    }

    public string ArmorId_Body()
    {
        return bodyDescriptor == null ? string.Empty : bodyDescriptor.Id();
    }

    public string ArmorId_Legs()
    {
        return legsDescriptor == null ? string.Empty : legsDescriptor.Id();
    }

    public string ArmorId_Feet()
    {
        return feetDescriptor == null ? string.Empty : feetDescriptor.Id();
    }

    public static void SetObserver(NetworkedPlayer np)
    {
        if (observerPlayer != null)
        {
            CapsuleCollider cc = observerPlayer.GetComponent<CapsuleCollider>();
            RaycastHit[] hits = Physics.SphereCastAll(observerPlayer.transform.position + (Vector3.up * 5f), cc.radius, Vector3.down, 10f, 1 << LayerMask.NameToLayer("RoofTrigger"), QueryTriggerInteraction.Collide);
            foreach(RaycastHit hit in hits)
            {
                RoofTrigger rt = hit.collider.GetComponent<RoofTrigger>();
                if (rt != null) { rt.OnTriggerExit(cc); }
            }
        }
        if (np == null) { return; }
        observerPlayer = np;
        observerTransform = np.transform;
        CapsuleCollider c = np.GetComponent<CapsuleCollider>();
        RaycastHit[] hts = Physics.SphereCastAll(c.transform.position + (Vector3.up * 5f), c.radius, Vector3.down, 10f, 1 << LayerMask.NameToLayer("RoofTrigger"), QueryTriggerInteraction.Collide);
        foreach (RaycastHit hit in hts)
        {
            RoofTrigger rt = hit.collider.GetComponent<RoofTrigger>();
            if (rt != null) { rt.OnTriggerEnter(c); }
        }
    }

    public static bool TryGetFromPhotonView(PhotonView view, out NetworkedPlayer player)
    {
        return photonViewDictionary.TryGetValue(view, out player);
    }

    protected void UpdateRadius(float radius)
    {
        if (this != myPlayer)
        {
            radii[this] = radius;
        }
    }

    protected void RegisterColliders()
    {
        ColliderDictionaryManager cdm = ColliderDictionaryManager.Instance;
        foreach (Collider col in colliders)
        {
            cdm.Register<NetworkedPlayer>(col, this);
            if (this is AIPlayer)
            {
                cdm.Register<AIPlayer>(col, (AIPlayer)this);
            }
        }
        if (this != myPlayer && !radii.ContainsKey(this)) { radii.Add(this, NavRadius()); }
    }

    protected void DeregisterColliders()
    {
        ColliderDictionaryManager cdm = ColliderDictionaryManager.Instance;
        foreach (Collider col in colliders)
        {
            if (Application.isEditor && (cdm == null || col == null)) { continue; }
            cdm.Deregister<NetworkedPlayer>(col);
            if (this is AIPlayer)
            {
                cdm.Deregister<AIPlayer>(col);
            }
        }
        radii.Remove(this);
    }

    protected Collider[] _colliders;
    public Collider[] colliders
    {
        get
        {
            if (_colliders == null) { _colliders = GetComponentsInChildren<Collider>(true); }
            return _colliders;
        }
    }

    public static void SetMySpawnPosition(Vector3 pos)
    {
        mySpawnPosition = pos;
        myPlayer.nextSpawnPosition = pos;
        MatchManager.Instance().InformAIsOfSpawnChange(myPlayer);
    }

    public void SetSpawnPosition(Vector3 pos)
    {
        nextSpawnPosition = pos;
    }

    public static NetworkedPlayer Create()
    {
        GameObject player = PhotonNetwork.Instantiate
            (
                prefabPath,
                new Vector3(0, -100, 0),
                Quaternion.identity,
                0
            );

        NetworkedPlayer newPlayer = player.GetComponent<NetworkedPlayer>();
        newPlayer.hasSpawned = false;
        newPlayer.isDead = false;
        newPlayer.fireEffect.isAuthority = true;

        if (newPlayer.photonView.isMine)
        {
            myPlayer = newPlayer;
            VisibilityController.SetMainPlayer(newPlayer);
            newPlayer.CreateAimVisual();
        }

        PlayerSetupInfo setupInfo = new PlayerSetupInfo();
        setupInfo.headId = Head.SelectedHeadId();
        setupInfo.emoteType = GameController.selectedEmoteType;
        setupInfo.emblemId = GameController.selectedEmblemId;
        setupInfo.name = string.Empty;
        string json = JsonUtility.ToJson(setupInfo);
        newPlayer.photonView.RPC("SetUpPlayer", PhotonTargets.AllBuffered, new object[] { json, false });
        PhotonNetwork.SendOutgoingCommands();
        PlayerIndicators.myPlayer = newPlayer;
        myClothingDescriptors = null;
        myGunDescriptors = null;
        SetObserver(newPlayer);

        if (PlayerPrefs.HasKey("StartBonusDescriptor"))
        {
            string descriptorJson = PlayerPrefs.GetString("StartBonusDescriptor");
            if (!string.IsNullOrEmpty(descriptorJson))
            {
                Arena.Current().photonView.RPC("GiveBonusGun", PhotonTargets.MasterClient, new object[] { descriptorJson, newPlayer.photonView.viewID });
                newPlayer.StartCoroutine(newPlayer.GuaranteeBonusGun());
            }
        }

        newPlayer.MakeDrops();

        return newPlayer;
    }

    private void CreateAimVisual()
    {
        aimVisual = new GameObject("AimVisual", new System.Type[] { typeof(MeshFilter), typeof(MeshRenderer) });
        aimVisual.transform.parent = transform;
        aimVisual.transform.localPosition = Vector3.up * footstepPeriod;
        aimVisual.transform.localScale = Vector3.one;
        aimVisual.transform.localRotation = Quaternion.identity;
        aimVisualMeshFilter = aimVisual.GetComponent<MeshFilter>();
        Mesh mesh = new Mesh();
        mesh.vertices = new Vector3[] {Vector3.left, Vector3.left + Vector3.forward, Vector3.right + Vector3.forward, Vector3.right};
        mesh.normals = new Vector3[] {Vector3.up, Vector3.up, Vector3.up, Vector3.up};
        mesh.uv = new Vector2[] {Vector2.zero, Vector2.up, Vector2.right+Vector2.up, Vector2.right};
        mesh.triangles = new int[] { 0, 1, 2, 0, 2, 3};
        aimVisualMeshFilter.sharedMesh = mesh;
        aimVisual.GetComponent<MeshRenderer>().sharedMaterial = aimVisualMat;
        Util.MaximizeBoundsForAR(aimVisual);
    }

    private void ConfigureAimVisual()
    {
        if (aimVisual == null || aimVisualMeshFilter == null) { return; }
        if (IsOnDino())
        {
            float reach = baseDinoObj.attackReach;
            float closeBreadth = baseDinoObj.attackCloseBreadth;
            float farBreadth = baseDinoObj.attackFarBreadth;
            Vector3 forwardOffset = Vector3.forward;
            Vector3 leftClose = forwardOffset - (Vector3.right * closeBreadth) / 2f;
            Vector3 rightClose = forwardOffset + (Vector3.right * closeBreadth) / 2f;
            Vector3 leftFar = forwardOffset + (Vector3.forward * reach) - (Vector3.right * farBreadth) / 2f;
            Vector3 rightFar = forwardOffset + (Vector3.forward * reach) + (Vector3.right * farBreadth) / 2f;

            aimVisualMeshFilter.sharedMesh.vertices = new Vector3[] { leftClose, leftFar, rightFar, rightClose };
        }
        else if (currentWeaponDescriptor != null)
        {
            if (currentWeaponDescriptor.type == Weapon.Type.MELEE)
            {
                float reach = currentWeaponDescriptor._actualMeleeReach;
                float closeBreadth = currentWeaponDescriptor._actualMeleeCloseBreadth;
                float farBreadth = currentWeaponDescriptor._actualMeleeFarBreadth;
                Vector3 forwardOffset = Vector3.forward * .5f;
                Vector3 leftClose = (forwardOffset - (Vector3.right * closeBreadth) / 2f);
                Vector3 rightClose = (forwardOffset + (Vector3.right * closeBreadth) / 2f);
                Vector3 leftFar = (forwardOffset + (Vector3.forward * reach) - (Vector3.right * farBreadth) / 2f);
                Vector3 rightFar = (forwardOffset + (Vector3.forward * reach) + (Vector3.right * farBreadth) / 2f);

                aimVisualMeshFilter.sharedMesh.vertices = new Vector3[] { leftClose, leftFar, rightFar, rightClose };
            }
            else if (currentWeaponDescriptor.spreadShots > 1 || (currentWeaponDescriptor.bursts > 1 && currentWeaponDescriptor.projectileType != E_EFFECTTYPE.PROJECTILE_LASERSHORT))
            {
                Vector3 ofs = Vector3.forward * 1f + (Vector3.right * .4f);
                Vector3 leftClose = ofs - Vector3.right * shootAimWidth * 2f;
                Vector3 rightClose = ofs + Vector3.right * shootAimWidth * 2f;
                Vector3 leftFar = ofs + (Quaternion.Euler(0f, -currentWeaponDescriptor._actualAngle, 0f) * Vector3.forward * 6f) - Vector3.right * shootAimWidth * 2f;
                Vector3 rightFar = ofs + (Quaternion.Euler(0f, currentWeaponDescriptor._actualAngle, 0f) * Vector3.forward * 6f) + Vector3.right * shootAimWidth * 2f;
                aimVisualMeshFilter.sharedMesh.vertices = new Vector3[] { leftClose, leftFar, rightFar, rightClose };
            }
            else
            {
                Vector3 forwardOffset = Vector3.forward * 1f + (Vector3.right * .4f);
                Vector3 leftClose = forwardOffset - Vector3.right * shootAimWidth;
                Vector3 rightClose = forwardOffset + Vector3.right * shootAimWidth;
                Vector3 leftFar = forwardOffset + (Vector3.forward * 6f) - Vector3.right * shootAimWidth;
                Vector3 rightFar = forwardOffset + (Vector3.forward * 6f) + Vector3.right * shootAimWidth;
                aimVisualMeshFilter.sharedMesh.vertices = new Vector3[] { leftClose, leftFar, rightFar, rightClose };
            }
        }
    }

    private IEnumerator GuaranteeBonusGun()
    {
        yield return Util.WaitForSeconds(5f);
        while (!receivedBonusGun)
        {
            string bonusDescriptorJson = PlayerPrefs.GetString("StartBonusDescriptor");
            if (!string.IsNullOrEmpty(bonusDescriptorJson))
            {
                Arena.Current().photonView.RPC("GiveBonusGun", PhotonTargets.MasterClient, new object[] { bonusDescriptorJson, this.photonView.viewID });
            }
            yield return Util.WaitForSeconds(3f);
        }
    }

    public void MakeDrops()
    {
        Arena.Current().photonView.RPC("MakeCrate", PhotonTargets.MasterClient, new object[] { this.photonView.viewID });
        Arena.Current().photonView.RPC("MakeDrops", PhotonTargets.MasterClient, new object[] { this.photonView.viewID });
    }

    [PunRPC]
    protected void RegisterDrops(int healthId, int lightId, int mediumId, int heavyId)
    {
        healthDropId = healthId;
        lightAmmoDropId = lightId;
        mediumAmmoDropId = mediumId;
        heavyAmmoDropId = heavyId;
    }

    [PunRPC]
    protected void RegisterCrate(int crateId)
    {
        this.crateId = crateId;
        PhotonView view = PhotonView.Find(crateId);
        if (view != null)
        {
            CratePickup cp = view.GetComponent<CratePickup>();
            if (cp != null)
            {
                crate = cp;
            }
        }
    }

    protected CratePickup Crate()
    {
        if (crate != null) { return crate; }
        if (crateId != -1)
        {
            PhotonView view = PhotonView.Find(crateId);
            if (view != null)
            {
                CratePickup cp = view.GetComponent<CratePickup>();
                if (cp != null)
                {
                    crate = cp;
                }
            }
        }
        return crate;
    }

    public string HeadId() { return headId; }

    public float XpMultiplier() { return xpMultiplier; }

    public int AiPhotonViewId() { return (this is AIPlayer) ? photonView.viewID : -1; }

    public bool IsAlive() { return hasSpawned && !isDead; }

    public bool IsFemale() { if (head == null) { head = GetComponentInChildren<Head>(); } return head != null && !head.male; }

    private void Start()
    {
        if (!photonViewDictionary.ContainsKey(photonView))
        {
            photonViewDictionary.Add(photonView, this);
        }
        MatchManager.Instance().AddNetworkedPlayer(this, true);
        StartCoroutine(OrphanCheck());
        tutorialManager = TutorialManager.Current();
        if (photonView.isMine)
        {
            if (AiPhotonViewId() < 0) { UIManager.Instance().UpdateHealthPacks(healthPacks, healthPackCapacity); }
            if (AiPhotonViewId() < 0) { baseFov = Mathf.Lerp(35f, 39f, Mathf.InverseLerp(1.7777778f, 1.3333334f, (float)Screen.width / (float)Screen.height)); Camera.main.fieldOfView = baseFov; }
            if (AiPhotonViewId() < 0) { StartCoroutine(SpawnOrLeave()); }
        }
        if (aimLine != null)
        {
            aimLine.transform.localScale = new Vector3(1f, 1f, 0f);
            aimLine.gameObject.SetActive(false);
        }
    }

    private IEnumerator SpawnOrLeave()
    {
        if (ArMatchManager.inArMode) { yield break; }
        float timeoutWindow = Mathf.Lerp(10f, 5f, Mathf.InverseLerp(4500f, 12500f, GameController.performanceRating));
        float shouldHaveSpawnedBy = Time.time + MatchManager.StartTimerLength() + timeoutWindow;
        float shouldLeaveIfNotSpawnedBy = shouldHaveSpawnedBy;
        while (Time.time < shouldHaveSpawnedBy || Time.time < UIManager.lastMatchmakingChange + 7f)
        {
            yield return null;
            if (ArMatchManager.inArMode) { yield break; }
        }
        while (Time.time < shouldLeaveIfNotSpawnedBy || Time.time < UIManager.lastMatchmakingChange + 7f)
        {
            yield return null;
            if (ArMatchManager.inArMode) { yield break; }
        }
        if (!hasSpawned)
        {
            if (ArMatchManager.inArMode) { yield break; }
            //we didn't spawn in for some reason.
            if (MatchManager.Instance() != null) { MatchManager.Instance().CloseRoom(); }
            UIManager.Instance().CoverScreen();
            if (MatchManager.Instance().gameType == MatchManager.GameType.FFA) { MenuMatchOverMP.Instance().Populate(MatchManager.Instance().RemainingPlayers(), MatchManager.Instance().TotalPlayers()); }
            else { MenuMatchOverMP.Instance().Populate(MatchManager.Instance().RemainingTeams(), MatchManager.Instance().Totalteams()); }

            //send request to master and wait for response
            if (photonView != null)
            {
                photonView.RPC("PingRequest", PhotonTargets.MasterClient);
            }
            yield return Util.WaitForSeconds(.5f);

            Dictionary<string, object> eventMetaData = new Dictionary<string, object>();
            eventMetaData.Add("isMasterClient", PhotonNetwork.isMasterClient);
            eventMetaData.Add("gamesThisSession", GameController.gamesPlayed);
            eventMetaData.Add("numPlayers", PhotonNetwork.room != null? PhotonNetwork.room.PlayerCount : 0);
            eventMetaData.Add("masterClientsSwitched", masterClientsSwitched);
            eventMetaData.Add("masterIsResponsive", masterIsResponsive);
            eventMetaData.Add("inOfflineMode", PhotonNetwork.offlineMode);
            eventMetaData.Add("matchStarted", MatchManager.InGame());
            int totalSpawnedPlayers = 0;
            int totalSpawnedAIs = 0;
            foreach (NetworkedPlayer np in MatchManager.Instance().NetworkedPlayers())
            {
                if (np != null && np.hasSpawned)
                {
                    if (np is AIPlayer) { ++totalSpawnedAIs; }
                    else { ++totalSpawnedPlayers; }
                }
            }
            eventMetaData.Add("spawnedPlayers", totalSpawnedPlayers);
            AnalyticsManager.CustomEvent("Error26", eventMetaData);
            AnalyticsManager.CustomEvent("DidNotSpawn", null);
            StartCoroutine(WaitThenEndGame(1f, 26));
        }
    }

    [PunRPC]
    protected void PingRequest()
    {
        if (photonView != null)
        {
            photonView.RPC("PingResponse", photonView.owner);
        }
    }

    [PunRPC]
    protected void PingResponse()
    {
        masterIsResponsive = true;
    }

    private IEnumerator OrphanCheck()
    {
        while (true)
        {
            if (photonView == null || photonView.owner == null) { break; }
            bool playerExists = false;
            foreach (PhotonPlayer p in PhotonNetwork.playerList)
            {
                if (p == photonView.owner)
                {
                    playerExists = true;
                    break;
                }
            }
            if (!playerExists) { break; }
            yield return Util.WaitForSeconds(3f);
        }
        Hide();
    }

    private IEnumerator ChangeCameraFov(float multiplier)
    {
        Camera cameraMain = Camera.main;
        if (cameraMain == null) { yield break; }
        float targetFov = baseFov * multiplier;
        while (cameraMain != null && cameraMain.fieldOfView != targetFov)
        {
            cameraMain.fieldOfView = Mathf.Lerp(cameraMain.fieldOfView, targetFov, 3f * Time.deltaTime);
            if (Arrow.Instance() != null) { Arrow.Instance().FixScreenPositioning(); }
            yield return null;
        }
    }
}

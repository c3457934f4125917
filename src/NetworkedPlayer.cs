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
    public Body body;
    public static NetworkedPlayer myPlayer;
    protected Weapon.WeaponDescriptor currentWeaponDescriptor;
    protected int lightAmmo;
    protected int mediumAmmo;
    protected int heavyAmmo;
    public bool isDead;
    protected Weapon.WeaponDescriptor lightDescriptor;
    protected Weapon.WeaponDescriptor mediumDescriptor;
    protected Weapon.WeaponDescriptor heavyDescriptor;
    protected bool _mounting;
    protected Weapon.WeaponDescriptor meleeDescriptor;
    public float health;
    protected int healthPacks;
    public int teamId;
    public bool hasSpawned;
    private int smgCapacity;
    private int shotgunCapacity;
    private int rifleCapacity;
    protected UnityEngine.Quaternion bodyRotation;
    private int smgBonusCapacity;
    private int shotgunBonusCapacity;
    private int rifleBonusCapacity;
    protected UnityEngine.Vector3 moveDirection;
    private System.Collections.Generic.List<WorldDinosaur> proximalDinos;
    private System.Collections.Generic.List<HealthPickup> proximalHealthPickups;
    private Weapon weapon;
    public UnityEngine.Vector3 nextSpawnPosition;
    private Clothing.ClothingComboDescriptor headDescriptor;
    private Clothing.ClothingComboDescriptor bodyDescriptor;
    private Clothing.ClothingComboDescriptor legsDescriptor;
    private Clothing.ClothingComboDescriptor feetDescriptor;
    private NetworkedPlayer aimAssistTarget;
    protected float healthTarget;
    public float shootAimWidth;
    private UnityEngine.Vector3 syncedPosition;
    public System.Collections.Generic.List<NetworkedPlayer> teammates;
    private GameObject aimVisual;
    private GameObject activeWeaponModel;
    private float aimSpeed;
    private int healthPackCapacity;
    public WorldDinosaur currentDino;
    protected float runSpeed;
    public static UnityEngine.Transform observerTransform;
    public static NetworkedPlayer observerPlayer;
    private System.Collections.Generic.List<int> healthPickupIds;
    private UnityEngine.Quaternion syncedBodyRotation;
    private float aimVisualAlpha;
    private UnityEngine.Vector3 attackOffset;
    private UnityEngine.Collider[] aimAssistTargets;
    private bool _lunging;
    public bool _emoting;
    protected float avgDmg;
    protected UnityEngine.Vector3 lastPos;
    protected UnityEngine.Vector3 targetLegDirection;
    private int numAimAssistTargets;
    public static System.Collections.Generic.Dictionary<PhotonView, NetworkedPlayer> photonViewDictionary;
    public float footstepDivisor;
    protected float modifiedRunSpeed;
    private float aimVisualAutoAim;
    public bool isVisible;
    public int selectedEmote;
    private System.Collections.Generic.Dictionary<Clothing.Type, System.Collections.Generic.List<ClothingPickup>> proximalClothingPickups;
    private System.Collections.Generic.Dictionary<Weapon.Type, System.Collections.Generic.List<WeaponPickup>> proximalWeaponPickups;
    private CratePickup crate;
    private UnityEngine.Vector3 moveOffset;
    private float syncMovementSpeed;
    private UnityEngine.MeshFilter aimVisualMeshFilter;
    private static System.Collections.Generic.Dictionary<NetworkedPlayer, float> radii;
    public int crateId;
    public int emblemId;
    private float zoneDamageCheckPeriod;
    public E_NAV_GROUP navGroup;
    public string headId;
    private bool isOutOfZone;
    public bool aimingUp;
    private Weapon.WeaponDescriptor activeDescriptor;
    private UnityEngine.Collider[] ammoColliders;
    private UnityEngine.Vector3 lastHitDirection;
    private string _idleTrigger;
    private string _runTrigger;
    protected float navRadius;
    private System.Collections.Generic.IList<UnityEngine.Vector3> dismountAttemptPositions;
    private float visRadius;
    public static int myTeam;
    private System.Collections.Generic.List<int> smgAmmoPickupIds;
    private System.Collections.Generic.List<int> shotgunAmmoPickupIds;
    private System.Collections.Generic.List<int> rifleAmmoPickupIds;
    public int trophies;
    private int numFailedOneOffAttacks;
    private int newTeamId;
    public float footstepPeriod;
    private float zoneDamageVolumeTarget;
    private NetworkedPlayer.AnimationState animationState;
    private System.Collections.Generic.List<AmmoPickup> grabbedAmmoPickups;
    private UnityEngine.Quaternion spawnRotation;
    public static Clothing.ClothingComboDescriptor[] myClothingDescriptors;
    public static Weapon.WeaponDescriptor[] myGunDescriptors;
    private System.Collections.Generic.List<int> grenadePickupIds;
    public bool alreadyCarrying;
    private bool _forceNextTransition;
    private UnityEngine.Vector3 radiusDelta;
    private float intendedDist;
    private TutorialManager tutorialManager;
    private bool skipHoldAngle;
    protected UnityEngine.Vector3 moveVelocity;
    private float syncDisparity;
    private float visRadiusTarget;
    public Head head;
    public int level;
    private UnityEngine.Vector3 shownSpawn;
    private int _cached_aiPhotonViewId;
    private float nextCacheUpdate;
    private float lastAimVisualAlpha;
    private float lastAimVisualAutoAim;
    protected float dmgFalloff;
    private int _ps_teamId;
    private int newX;
    private int newZ;
    private float zoneAudioTargetVolume;
    private Transform rightArmTransform;
    private int aimUpMask;
    private EmoteEffect emoteEffect;
    private float damageResistance;
    private float speedMultiplier;
    private float visibilityMultiplier;
    private Job wideViewJob;
    private bool receivedBonusGun;
    private int healthDropId;
    private int lastReportedHittingPlayerId;
    private UnityEngine.Animator _animator;
    protected float lastAim;
    private float nextAimAssist;
    private UnityEngine.Quaternion _autoAimRotation;
    private UnityEngine.Vector3 lastSyncedMovementPosition;
    private UnityEngine.Vector3 visCastVector;
    private UnityEngine.CapsuleCollider _capsuleCollider;
    private float baseFov;
    private static string staticHeadId;
    private int grenadeCapacity;
    private UnityEngine.Vector3 lastSpawnPosition;
    private bool isInitialized;
    private UnityEngine.Vector3 defaultLocalScale;
    private bool reportedTeamOfThree;
    private bool triedRegisterAsMyTeammate;
    private bool _ps_isDead;
    private bool _ps_hasSpawned;
    private int oldX;
    private int oldZ;
    private float nextPlayAreaProcess;
    private bool wasOutOfZone;
    private bool handSet;
    private bool firstSetup;
    private static UnityEngine.Vector3 mySpawnPosition;
    public float maxHealth;
    private float lastHitTime;
    private float lastHitReportTime;
    private float nextHurtSound;
    private float _nextAnimSanityCheck;
    private float lastStateChange;
    private float stunEndTime;
    private float walkSpeed_melee;
    private float walkSpeed_range;
    private float lastTimeMounting;
    private float nextFire;
    private UnityEngine.Vector3 delayedFire;
    private int heavyAmmoDropId;
    private float xpMultiplier;
    public float range;
    private bool everRodeDino;
    private float nextVisCast;
    public static string prefabPath = "Prefabs/NetworkedPlayer";
    private bool masterIsResponsive;
    private static int leaderAiPhotonViewId;
    private float nextFootstepTime;
    public float redZoneTime;
    public bool isHidden;
    public int emoteCount;
    private Clothing.ClothingComboDescriptor startingDescriptor;
    private Transform leftHand;
    private UnityEngine.Quaternion lastBodyRotation;
    private float lastUpdate;
    private int leaderAiPhotonViewId_last;
    private float initialRegenWait;
    private int lastArea;
    private UnityEngine.RaycastHit[] aimAssistHits;
    public float fullVisRadius;
    private int lightAmmoDropId;
    private int mediumAmmoDropId;
    protected BaseDinosaur baseDinoObj;
    public FireEffect fireEffect;
    public AudioSource zoneAudio;
    public AudioSource zoneDamageSource;
    public ParticleSystem zoneDamage0;
    public ParticleSystem zoneDamage1;
    public ParticleSystem zoneDamage2;
    public HealthBar healthBar;
    public Animator HealthUI;
    public Animator teammateMarkerAnimator;
    public Transform aimLine;
    public Material aimVisualMat;
    public LayerMask grenadeTargetMask;
    public LayerMask aimAssistBlockMask;
    public float aimAssistAngle = 45f;
    public float tickRate;
    public float mountTime = 0.5f;
    public float reloadTime = 1f;
    public Transform clothingParts;
    public NetworkedPlayer nearestEnemy;
    public Weapon.Type weaponType;
    private static PhotonPlayer leaderPhotonPlayer;
    private NavMeshHit navMeshHit0;
    private NavMeshHit navMeshHit1;
    private int grenades;
    private int masterClientsSwitched;
    private WeaponModel baseGun;
    private Transform attachMagazineTransform;
    private Transform gunEmitTransform;
    private GameObject forward;
    private Vector3 oneOff_origin;
    private Vector3 oneOff_direction;
    private int numOneOffBursts;
    private float _lungeStart;
    private float materialAlpha = 1f;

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

    // Makes sure this player is out of the match: a player still alive dies on every client.
    public void KillSelf()
    {
        if (!isDead && photonView != null && photonView.isMine)
        {
            photonView.RPC("Die", PhotonTargets.All, Vector3.zero, 0f);
            PhotonNetwork.SendOutgoingCommands();
        }
    }

    // Where other players aim at this one: the body pivot once the body exists, else the root.
    public Transform HitTransform()
    {
        if (body != null && body.bodyPivot != null) { return body.bodyPivot; }
        return transform;
    }

    // Where a lunge heads: the nearest enemy, else the fire effect's next target, else straight ahead.
    public Vector3 TargetPosition()
    {
        NetworkedPlayer target = nearestEnemy != null ? nearestEnemy : (fireEffect != null ? fireEffect.nextTarget : null);
        if (target != null) { return target.HitTransform().position; }
        return transform.position + ((body != null && body.bodyPivot != null) ? body.bodyPivot.forward : transform.forward);
    }

    // The rotation that faces the target on the ground plane, and the attack input pointing at it.
    protected Quaternion AutoAimRotation(NetworkedPlayer target, out Vector2 attackInput)
    {
        Vector3 toTarget = target.HitTransform().position - transform.position;
        toTarget.y = 0f;
        if (toTarget.sqrMagnitude < 0.0001f)
        {
            Quaternion current = (body != null && body.bodyPivot != null) ? body.bodyPivot.rotation : transform.rotation;
            Vector3 ahead = current * Vector3.forward;
            attackInput = new Vector2(ahead.x, ahead.z).normalized;
            return current;
        }
        toTarget.Normalize();
        attackInput = new Vector2(toTarget.x, toTarget.z);
        return Quaternion.LookRotation(toTarget, Vector3.up);
    }

    // Steps this frame along moveDirection at the given speed, staying on the walkable mesh.
    protected void Move(float speed)
    {
        if (moveDirection == Vector3.zero || speed <= 0f) { return; }
        Vector3 destination = transform.position + moveDirection * speed * Time.deltaTime;
        NavMeshHit hit;
        if (!NavMeshHandler.SamplePosition(destination, out hit, 1f, navGroup)) { return; }
        NavMeshHit edge;
        transform.position = NavMesh.Raycast(transform.position, hit.position, out edge, NavMeshHandler.AreaMask(navGroup)) ? edge.position : hit.position;
    }

    // Holds the player still for a while (the run speed recovers after stunEndTime); blueify tints the body meanwhile.
    public void Immobilize(float duration, bool blueify)
    {
        modifiedRunSpeed = 0f;
        stunEndTime = Mathf.Max(stunEndTime, Time.time + duration);
        if (blueify && body != null)
        {
            StartCoroutine(BlueifyFor(duration));
        }
    }

    private IEnumerator BlueifyFor(float duration)
    {
        body.Blueify(0.2f);
        yield return new WaitForSeconds(duration);
        if (body != null) { body.UnBlueify(0.2f); }
    }

    // No damage gets through for a while; then the clothing's resistance applies again.
    public void Invulnerate(float duration)
    {
        StartCoroutine(InvulnerableFor(duration));
    }

    private IEnumerator InvulnerableFor(float duration)
    {
        damageResistance = 1f;
        yield return new WaitForSeconds(duration);
        UpdateClothingStats();
    }

    // Keeps the alpha the player's materials should have and sets it on the body's renderers.
    protected void SetMaterialAlpha(float alpha)
    {
        materialAlpha = Mathf.Clamp01(alpha);
        if (body == null) { return; }
        foreach (Renderer r in body.GetComponentsInChildren<Renderer>(true))
        {
            SetRendererAlpha(r, materialAlpha);
        }
    }

    // Sets the kept alpha on every renderer of the player (body, clothing, weapon).
    protected void SetAlpha()
    {
        foreach (Renderer r in GetComponentsInChildren<Renderer>(true))
        {
            if (aimVisual != null && r.gameObject == aimVisual) { continue; }
            SetRendererAlpha(r, materialAlpha);
        }
    }

    private static void SetRendererAlpha(Renderer r, float alpha)
    {
        if (r == null || r.material == null) { return; }
        Color c = r.material.color;
        c.a = alpha;
        r.material.color = c;
    }

    // Brings the player back from the kept alpha to fully opaque over the given time.
    protected IEnumerator FadeInPlayer(float duration)
    {
        float startAlpha = materialAlpha;
        float t = 0f;
        while (duration > 0f && t < duration)
        {
            SetMaterialAlpha(Mathf.Lerp(startAlpha, 1f, t / duration));
            SetAlpha();
            t += Time.deltaTime;
            yield return null;
        }
        SetMaterialAlpha(1f);
        SetAlpha();
    }

    // Attacks pause while the new gun is readied.
    protected IEnumerator Reload()
    {
        if (fireEffect == null) { yield break; }
        fireEffect.StopEffect();
        fireEffect.enabled = false;
        DoWeaponAnimation();
        yield return new WaitForSeconds(reloadTime);
        if (fireEffect != null && IsAlive()) { fireEffect.enabled = true; }
    }

    // Puts a clothing model from the catalog on the body in the given slot; a missing model leaves the slot as it is.
    protected void EquipClothingOnModel(Clothing.Type type, GameObject clothingObj)
    {
        if (clothingObj == null || body == null) { return; }
        GameObject clothingGO = Instantiate(clothingObj);
        Clothing clothing = clothingGO.GetComponent<Clothing>();
        if (clothing == null)
        {
            Destroy(clothingGO);
            return;
        }
        clothing.type = type;
        body.RigClothing(clothing, true, true);
    }

    // A pickup of the given kind (AmmoPickupUI.IndicatorType), handed over by the master client.
    [PunRPC]
    protected void ApplyPickup(int pickupType)
    {
        switch ((AmmoPickupUI.IndicatorType)pickupType)
        {
            case AmmoPickupUI.IndicatorType.HEALTH:
                GiveHealthPickup(-1);
                break;
            case AmmoPickupUI.IndicatorType.GRENADE:
                GiveGrenadePickup(-1);
                break;
            case AmmoPickupUI.IndicatorType.SMG:
                GiveAmmo((int)Weapon.Type.LIGHT, AmmoPickup.AmmoAmount(Weapon.Type.LIGHT), transform.position, -1);
                break;
            case AmmoPickupUI.IndicatorType.SHOTGUN:
                GiveAmmo((int)Weapon.Type.MEDIUM, AmmoPickup.AmmoAmount(Weapon.Type.MEDIUM), transform.position, -1);
                break;
            case AmmoPickupUI.IndicatorType.RIFLE:
                GiveAmmo((int)Weapon.Type.HEAVY, AmmoPickup.AmmoAmount(Weapon.Type.HEAVY), transform.position, -1);
                break;
        }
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
            if (MatchManager.Instance().gameType == GameType.FFA) { MenuMatchOverMP.Instance().Populate(MatchManager.Instance().RemainingPlayers(), MatchManager.Instance().TotalPlayers()); }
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
            if (Mathf.Abs(cameraMain.fieldOfView - targetFov) < 0.01f) { cameraMain.fieldOfView = targetFov; }
            if (Arrow.Instance() != null) { Arrow.Instance().FixScreenPositioning(); }
            yield return null;
        }
    }

    /// <summary>
    /// The character's animation state; NONE forces the next transition.
    /// </summary>
    public enum AnimationState
    {
        NONE,
        IDLE,
        IDLE_SHOOT,
        RUN,
        WALK_FORWARD,
        WALK_BACKWARD,
        WALK_LEFT,
        WALK_RIGHT,
        THROW,
        HEALING,
        PICKUPGUN,
        PICKUPOTHER,
        LANDING,
        MOUNT_DINO,
        DISMOUNT_DINO,
        RIDE_DINO,
        HEAL_DINO
    }
}

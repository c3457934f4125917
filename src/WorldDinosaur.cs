/*
 * A networked, rideable dinosaur that stands in the arena between riders, synced over Photon. The
 * master client spawns instances with Create, picking a type through GetDinosaurTypeForSpawn,
 * which weighs each type by the free room left under static per-type counters kept by OnEnable and
 * OnDisable. OnPhotonSerializeView carries pose, rider view id and health from the owner to the
 * other clients. Each client's Update then resolves the rider, hides the dinosaur while it is
 * ridden or dead, fades the highlight and, on non-owners, copies the synced pose. Mounting goes
 * through the master-only Mount RPC.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AI;
using Photon;

public partial class WorldDinosaur : PunBehaviour, IWorldPickup {
    /// <summary>
    /// Photon view id of the rider, or -1 for none; it is synced, and Update resolves it into the
    /// rider field.
    /// </summary>
    private int riderId;
    public bool isHidden;
    public UnityEngine.Vector3 syncedPosition;
    private UnityEngine.Quaternion syncedRotation;
    private static System.Collections.Generic.List<E_DINO_TYPE> availableDinoTypes;
    public float currentHealth;
    public E_DINO_TYPE dinoType;
    private NetworkedPlayer rider;
    /// <summary>
    /// Counts of enabled instances per type on this client, compared with the limits set in the
    /// static constructor.
    /// </summary>
    private static int numRaptors;
    private static int numTris;
    private static int numRexes;
    private UnityEngine.Vector3 highlightNoScale;
    private UnityEngine.Vector3 highlightFullScale;
    private bool showHighlight;
    private NetworkedPlayer prevRider;
    /// <summary>
    /// riderId as of the end of the last Update; starting both at -1 means no change is seen until
    /// a real rider id arrives.
    /// </summary>
    private int prevRiderId;
    private UnityEngine.AI.NavMeshObstacle _navMeshObstacle;
    private UnityEngine.Animator _animator;
    private static int rexLimit;
    private static int triLimit;
    private static int raptorLimit;
    private float noScaleRate;
    private bool syncInitialized;
    private bool wasHidden;
    /// <summary>
    /// Time.time of the last accepted Mount, used for a one-second cooldown.
    /// </summary>
    private float lastMountTime;
    public BaseDinosaur basePrefab;
    public Transform highlightCircle;
    public Transform visualRoot;
    public WorldPickupTrigger pickupTrigger;
    public Transform seat;

    public WorldDinosaur() {
        prevRiderId = -1;
        riderId = -1;
    }

    static WorldDinosaur() {
        numRaptors = 0;
        numTris = 0;
        numRexes = 0;
        rexLimit = 4;
        triLimit = 6;
        raptorLimit = 8;
        availableDinoTypes = new List<E_DINO_TYPE>();
    }

    private NavMeshObstacle navMeshObstacle {
        get {
            if (_navMeshObstacle == null) {
                _navMeshObstacle = GetComponent<NavMeshObstacle>();
            }
            return _navMeshObstacle;
        }
    }

    /// <summary>
    /// Each type gets one list entry per free slot, so the pick is weighted by spare room. With 5
    /// of 8 raptors, 6 of 6 tris and 1 of 4 rexes live, the list holds 3 raptors and 3 rexes,
    /// giving each a 50% chance and tris none. NONE is returned when every allowed type is full.
    /// </summary>
    public static E_DINO_TYPE GetDinosaurTypeForSpawn( bool allowSmall, bool allowMedium, bool allowLarge ) {
        availableDinoTypes.Clear();
        if (allowSmall) {
            for (int i = 0; i < raptorLimit - numRaptors; ++i) {
                availableDinoTypes.Add( E_DINO_TYPE.RAPTOR );
            }
        }
        if (allowMedium) {
            for (int i = 0; i < triLimit - numTris; ++i) {
                availableDinoTypes.Add( E_DINO_TYPE.TRI );
            }
        }
        if (allowLarge) {
            for (int i = 0; i < rexLimit - numRexes; ++i) {
                availableDinoTypes.Add( E_DINO_TYPE.REX );
            }
        }

        if (availableDinoTypes.Count == 0) {
            return E_DINO_TYPE.NONE;
        }

        return availableDinoTypes[Random.Range( 0, availableDinoTypes.Count )];
    }

    /// <summary>
    /// Only the master client spawns, as a room-owned scene object placed 10 units below the
    /// origin. Any type other than TRI or REX uses the raptor prefab, and health starts at the base
    /// prefab's starting value.
    /// </summary>
    public static WorldDinosaur Create( E_DINO_TYPE ofType ) {
        if (!PhotonNetwork.isMasterClient) {
            return null;
        }

        string path = "Prefabs/Dinos/Raptor_World";
        switch (ofType) {
            case E_DINO_TYPE.TRI: path = "Prefabs/Dinos/Tric_World"; break;
            case E_DINO_TYPE.REX: path = "Prefabs/Dinos/Rex_World"; break;
        }

        WorldDinosaur newDino = PhotonNetwork.InstantiateSceneObject( path, Vector3.down * 10f, Quaternion.identity, 0, new object[0] ).GetComponent<WorldDinosaur>();
        if (newDino != null) {
            newDino.isHidden = false;
            newDino.currentHealth = newDino.basePrefab.startingHealth;
        }
        return newDino;
    }

    public Animator animator {
        get {
            if ( _animator == null ) {
                _animator = GetComponentInChildren<Animator>();
            }
            return _animator;
        }
    }

    public void MatchAnimations(BaseDinosaur withBase, bool dismount = false) {
        withBase.MatchAnimations( animator, dismount );
    }

    void Start() {
        Arena.Current().RegisterWorldDinosaur(this);

        highlightNoScale = Vector3.zero;
        if (highlightCircle != null) {
            // cache the full scale and use a lerp to power up and down instead of abruptly changing radius
            highlightFullScale = highlightCircle.transform.localScale;
            highlightCircle.localScale = highlightNoScale;

            // The shrink rate scales with the circle's size, so a full X scale of 2 gives a shrink
            // Lerp factor of 3 per second, while growth uses a fixed 10.
            noScaleRate = highlightFullScale.x * 1.5f;
        }
        showHighlight = false;

        Util.MaximizeBoundsForAR(gameObject);
    }

    /// <summary>
    /// A dinosaur counts toward its type's limit only while enabled, so disabling one frees a spawn
    /// slot.
    /// </summary>
    void OnEnable() {
        switch (dinoType) {
            case E_DINO_TYPE.RAPTOR: ++numRaptors; break;
            case E_DINO_TYPE.TRI: ++numTris; break;
            case E_DINO_TYPE.REX: ++numRexes; break;
        }
    }

    void OnDisable() {
        switch (dinoType) {
            case E_DINO_TYPE.RAPTOR: --numRaptors; break;
            case E_DINO_TYPE.TRI: --numTris; break;
            case E_DINO_TYPE.REX: --numRexes; break;
        }
    }

    /// <summary>
    /// The four values are written and read in the same order, so changing one side alone misreads
    /// the stream. The first packet received also snaps the transform at once.
    /// </summary>
    protected void OnPhotonSerializeView( PhotonStream stream, PhotonMessageInfo info ) {
        if (stream.isWriting) {
            syncedPosition = transform.position;
            syncedRotation = transform.rotation;
            stream.SendNext( syncedPosition );
            stream.SendNext( syncedRotation );
            stream.SendNext( riderId );
            stream.SendNext( currentHealth );
        }
        else {
            syncedPosition = (Vector3)stream.ReceiveNext();
            syncedRotation = (Quaternion)stream.ReceiveNext();
            riderId = (int)stream.ReceiveNext();
            currentHealth = (float)stream.ReceiveNext();
            if (!syncInitialized) {
                transform.position = syncedPosition;
                transform.rotation = syncedRotation;

                syncInitialized = true;
            }
        }
    }

    /// <summary>
    /// The previous rider is kept so the dinosaur stays hidden while either the new or the old
    /// rider is alive and still has it as currentDino.
    /// </summary>
    protected void SetRider( NetworkedPlayer newRider ) {
        prevRider = rider;
        rider = newRider;
    }

    protected virtual void Update() {
        if (currentHealth <= 0f) {
            // hide if dead
            isHidden = true;
        }
        else {
            // check mounting
            if (riderId != prevRiderId) {
                // The lookup runs only on the frame riderId changes. If the view or player is not
                // found then, the rider stays as it was and is not looked up again, because
                // prevRiderId is updated at the end of Update.
                if (riderId < 0) {
                    SetRider( null );
                }
                else {
                    PhotonView v = PhotonView.Find(riderId);
                    if (v != null) {
                        NetworkedPlayer player = null;
                        NetworkedPlayer.TryGetFromPhotonView( v, out player );
                        if (player != null) {
                            SetRider( player );
                        }
                    }
                }
            }

            // hide if being ridden
            isHidden = (rider != null && rider.currentDino == this && rider.IsAlive())
                        || (prevRider != null && prevRider.currentDino == this && prevRider.IsAlive());
        }

        // Visuals are toggled only when the state changes; when shown again, the dinosaur jumps to
        // its last synced pose rather than where it was hidden.
        if (isHidden != wasHidden) {
            if (isHidden) {
                // recently hidden
                Hide();
            }
            else {
                // recently shown
                Show();

                // reset position
                transform.position = syncedPosition;
                transform.rotation = syncedRotation;
            }

            wasHidden = isHidden;
        }

        // control highlight effect
        if (highlightCircle != null) {
            // The circle grows toward full size at a fixed rate and shrinks at noScaleRate;
            // Unity's Vector3 inequality is approximate, so the lerp stops once it is close
            // enough.
            if (!isHidden && showHighlight) {
                if (highlightCircle.localScale != highlightFullScale) {
                    highlightCircle.localScale = Vector3.Lerp( highlightCircle.localScale, highlightFullScale, 10f * Time.deltaTime );
                }
            }
            else {
                if (highlightCircle.localScale != highlightNoScale) {
                    highlightCircle.localScale = Vector3.Lerp( highlightCircle.localScale, highlightNoScale, noScaleRate * Time.deltaTime );
                }
            }
        }

        // Non-owners copy the synced pose every frame, with no smoothing.
        if (!photonView.isMine) {
            // position sync
            transform.position = syncedPosition;
            transform.rotation = syncedRotation;
        }

        prevRiderId = riderId;
    }

    public bool IsHidden() {
        return isHidden;
    }

    /// <summary>
    /// Trigger colliders are skipped and the pickup trigger is switched through pickupTrigger
    /// instead; nav-mesh carving follows visibility, so a hidden dinosaur does not block paths.
    /// </summary>
    protected void Show() {
        foreach (var collider in GetComponentsInChildren<Collider>()) {
            if (!collider.isTrigger) { // skip pickup trigger
                collider.enabled = true;
            }
        }
        foreach (var meshRenderer in visualRoot.GetComponentsInChildren<MeshRenderer>()) {
            meshRenderer.enabled = true;
        }

        pickupTrigger.Enable();
        navMeshObstacle.carving = true;
    }

    protected void Hide() {
        foreach (var collider in GetComponentsInChildren<Collider>()) {
            if (!collider.isTrigger) { // don't disable pickup trigger
                collider.enabled = false;
            }
        }
        foreach (var meshRenderer in visualRoot.GetComponentsInChildren<MeshRenderer>()) {
            meshRenderer.enabled = false;
        }

        pickupTrigger.Disable();
        navMeshObstacle.carving = false;
    }

    /// <summary>
    /// Master client only. Y is always set to 0, and the rider is cleared in both branches; zero or
    /// negative health hides the dinosaur whatever isHidden says.
    /// </summary>
    public void Drop( Vector3 position, Quaternion orientation, float health, bool isHidden = false) {
        if (!PhotonNetwork.isMasterClient)
            return;

        // explicitly don't change the Y position of the drop
        position.y = 0.0f;

        syncedPosition = position;
        syncedRotation = orientation;

        transform.position = syncedPosition;
        transform.rotation = syncedRotation;

        currentHealth = health;
        if (currentHealth <= 0f) {
            this.isHidden = true;
            riderId = -1;
        } else {
            this.isHidden = isHidden;
            riderId = -1;
        }
    }

    /// <summary>
    /// Dead dinosaurs are offered to no player; any living player gets the prompt, but the
    /// highlight shows only for the local player.
    /// </summary>
    public virtual void RegisterWithPlayer(NetworkedPlayer player) {
        if (player != null && currentHealth > 0f) {
            if (player == NetworkedPlayer.myPlayer) {
                showHighlight = true;
            }
            player.RegisterDinosaurForPrompt( this );
        }
    }

    /// <summary>
    /// Only the local player clears the highlight and drops the prompt; calls for other players do
    /// nothing.
    /// </summary>
    public virtual void DeregisterWithPlayer(NetworkedPlayer player) {
        if (player != null && player == NetworkedPlayer.myPlayer) {
            showHighlight = false;
            player.DeregisterDinosaurForPrompt( this );
        }
    }

    [PunRPC]
    void Mount( int mounterId ) {
        if (!PhotonNetwork.isMasterClient) {
            return;
        }

        if (currentHealth <= 0f) {
            return;
        }

        if (Time.time < lastMountTime + 1f) {
            return;
        }

        if (riderId >= 0) {
            // some riders might have a health of > 0f
            //  while not actually bound to this dinosaur, so check that too
            foreach (NetworkedPlayer possiblyRider in MatchManager.Instance().NetworkedPlayers()) {
                if (possiblyRider != null && possiblyRider.IsAlive() && possiblyRider.currentDino == this) {
                    return;
                }
            }

            // if no one is actually riding, delete the old connection
            riderId = -1;
        }

        PhotonView view = PhotonView.Find(mounterId);
        if (view != null) {
            NetworkedPlayer mounter;
            if (NetworkedPlayer.TryGetFromPhotonView( view, out mounter ) && mounter != null) {
                // success
                mounter.photonView.RPC( "MountDino", PhotonTargets.All, photonView.viewID );
                riderId = mounterId;
                lastMountTime = Time.time;
            }
        }
    }

    /// <summary>
    /// Master client only. Hands this dinosaur's view to the owner of the mounting player's view,
    /// so the rider's client drives it while mounted.
    /// </summary>
    [PunRPC]
    void ChangeOwnership( int mounterId ) {
        if (!PhotonNetwork.isMasterClient) {
            return;
        }

        PhotonView view = PhotonView.Find(mounterId);
        if (view != null) {
            photonView.TransferOwnership( view.ownerId );
        }
    }

    /// <summary>
    /// Unlike Drop, this keeps the current Y and has no master-client check; it sets both the
    /// transform and the synced pose.
    /// </summary>
    public void ForcePlacement( Vector3 position, Quaternion orientation ) {
        transform.position = syncedPosition = new Vector3( position.x, transform.position.y, position.z );
        transform.rotation = syncedRotation = orientation;
    }

    public Vector3 GetPosition() {
        return transform.position;
    }

    public PhotonView GetPhotonView() {
        return photonView;
    }

    public WorldDinosaur GetWorldDinosaur() {
        return this;
    }

    /// <summary>
    /// Returns null because this pickup is a dinosaur, which GetWorldDinosaur supplies instead.
    /// </summary>
    public WorldPickup GetWorldPickup() {
        return null;
    }
}

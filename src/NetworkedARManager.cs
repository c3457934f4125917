/*
 * Shares an ARKit world map from the Photon master client to the other players, loads received
 * maps into the local AR session, and mirrors network, tracking and mapping state into debug UI.
 * The master fetches the current map and serializes it. For each remote player it splits the bytes
 * into fixed-size chunks held by a BytesWrapper. The receiver pulls chunks one at a time by RPC
 * until every slot is filled, then rebuilds the bytes and restarts its session with the map. Both
 * sides keep their wrappers in dictionaries keyed by a random transmission id, which Update reads
 * to draw progress, and players who join later get the last map bytes in a single RPC.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Photon;
using UnityEngine.XR.iOS;

public partial class NetworkedARManager : PunBehaviour
{
    /// <summary>
    /// Last serialized map sent or received. The master forwards it whole to players who join
    /// later, and it is cleared when received bytes fail to convert to a map.
    /// </summary>
    private byte[] lastWorldMapBytes;
    /// <summary>
    /// True while the progress UI shows a transfer, so the text and fill are cleared only once
    /// after the dictionaries empty.
    /// </summary>
    private bool _transmitting;
    /// <summary>
    /// Latches true once the map is mapped and calibration is done; nothing here sets it back to
    /// false.
    /// </summary>
    private bool _hasMapping;
    /// <summary>
    /// Earliest Time.time at which TransmitSerializedARWorldMap may start another fetch, keeping
    /// fetches at least 5 seconds apart.
    /// </summary>
    private float nextMapTransmissionTime;
    private bool _loadedWorldMapFromRemote;
    private UnityEngine.XR.iOS.ARTrackingState _trackingState;
    private UnityEngine.XR.iOS.ARTrackingStateReason _trackingStateReason;
    private byte[] sentBytes_debug;
    public UnityEngine.UI.Text networkRoleText;
    public UnityEngine.UI.Text networkStatusText;
    public UnityEngine.UI.Text networkCountText;
    public UnityEngine.UI.Text trackingStatusText;
    public UnityEngine.UI.Text trackingReasonText;
    public UnityEngine.UI.Text worldmapStatusText;
    public UnityEngine.UI.Text transmitStatus;
    public UnityEngine.UI.Image transmitFill;
    public GameObject transmitButton;
    public GameObject placeButton;
    public ARCalibrationGuide calibrationGuide;
    public UnityARCameraManager m_ARCameraManager;

    public partial class BytesWrapper
    {
        /// <summary>
        /// Each entry is exactly chunkSize long on the sending side, with the last one zero-padded,
        /// so ApplyChunk's length check accepts every sender chunk and GetBytes trims the padding.
        /// </summary>
        public byte[][] chunkArray;
        public int id;
        public int totalBytes;
        /// <summary>
        /// On the sender a true slot means the chunk was handed out; on the receiver it means the
        /// chunk was applied. Progress reads only this array.
        /// </summary>
        public bool[] doneArray;
        public int chunkSize;
        /// <summary>
        /// Time.time of the last chunk activity; TimedOut reports true once 5 seconds pass without
        /// any.
        /// </summary>
        public float lastAction;
        public PhotonPlayer target;

        /// <summary>
        /// Sending-side constructor: copies the payload into padded chunks ready for GetChunk.
        /// </summary>
        public BytesWrapper(int id, byte[] bytes, int chunkSize, PhotonPlayer target)
        {
            this.id = id;
            this.totalBytes = bytes.Length;
            this.chunkSize = chunkSize;
            this.target = target;
            // For example 250000 bytes with chunkSize 100000 gives 2.5, rounded up to 3 chunks.
            int numChunks = Mathf.CeilToInt(((float)this.totalBytes) / chunkSize);
            chunkArray = new byte[numChunks][];
            for (int i = 0; i < chunkArray.Length; i++)
            {
                chunkArray[i] = new byte[chunkSize];
                int startIndex = i * chunkSize;
                int endIndex = startIndex + chunkSize;
                // Clamps the last chunk's copy range, so chunk 2 above copies 50000 bytes and
                // keeps 50000 trailing zeros.
                if (endIndex > bytes.Length)
                {
                    endIndex = bytes.Length;
                }
                for (int j = 0; j < (endIndex - startIndex); j++)
                {
                    chunkArray[i][j] = bytes[startIndex + j];
                }
            }
            doneArray = new bool[chunkArray.Length];
            lastAction = Time.time;
        }

        /// <summary>
        /// Receiving-side constructor: slots stay null until ApplyChunk fills them. chunkSize must
        /// be positive, which StartBytesTransmission checks before calling.
        /// </summary>
        public BytesWrapper(int id, int numBytes, int chunkSize)
        {
            this.id = id;
            this.totalBytes = numBytes;
            this.chunkSize = chunkSize;
            int numChunks = Mathf.CeilToInt(((float)this.totalBytes) / chunkSize);
            chunkArray = new byte[numChunks][];
            doneArray = new bool[chunkArray.Length];
            lastAction = Time.time;
        }

        public void ApplyChunk(int index, byte[] chunk)
        {
            // Chunks with a bad index or the wrong length are dropped silently. Their slot stays
            // empty, so GetNextEmptyChunkId hands the same index back for another request.
            if(index >= 0 && index < chunkArray.Length && chunk != null && chunk.Length == chunkSize)
            {
                chunkArray[index] = chunk;
                doneArray[index] = true;
                lastAction = Time.time;
            }
        }

        /// <summary>
        /// Each successful fetch refreshes lastAction, so a steady stream of requests keeps the
        /// sender from timing out; an out-of-range index yields an empty array and false.
        /// </summary>
        public bool GetChunk(int index, out byte[] chunk)
        {
            if (index >= 0 && index < chunkArray.Length)
            {
                chunk = chunkArray[index];
                lastAction = Time.time;
                return true;
            }
            chunk = new byte[0];
            return false;
        }

        /// <summary>
        /// Does not touch lastAction. Sender progress therefore counts chunks handed out, not
        /// chunks confirmed as received.
        /// </summary>
        public void MarkChunkSent(int index)
        {
            if (index >= 0 && index < doneArray.Length)
            {
                doneArray[index] = true;
            }
        }

        /// <summary>
        /// Returns the lowest unfilled index, or -1 when every slot is done.
        /// </summary>
        public int GetNextEmptyChunkId()
        {
            for (int i = 0; i < doneArray.Length; i++)
            {
                if (!doneArray[i])
                {
                    return i;
                }
            }
            return -1;
        }

        /// <summary>
        /// Slots never filled are skipped and leave zeros. The byteIndex check drops the last
        /// chunk's padding, e.g. chunk 2 covers indices 200000 to 299999 but only the first 50000
        /// fit in 250000 bytes.
        /// </summary>
        public byte[] GetBytes()
        {
            byte[] bytes = new byte[this.totalBytes];
            for (int i = 0; i < chunkArray.Length; i++)
            {
                if (chunkArray[i] == null)
                {
                    continue;
                }
                for (int j = 0; j < chunkArray[i].Length; j++)
                {
                    int byteIndex = (i * chunkSize) + j;
                    if(byteIndex < bytes.Length)
                    {
                        bytes[byteIndex] = chunkArray[i][j]; 
                    }
                }
            }
            return bytes;
        }

        /// <summary>
        /// Each done slot adds 1/n, e.g. 2 of 3 gives about 0.667. Float sums may fall just short
        /// of 1, so the all-done flag returns exactly 1f, which callers compare with == and !=.
        /// </summary>
        public float Progress()
        {
            float progress = 0f;
            float chunkWeight = 1f / doneArray.Length;
            bool done = true;
            foreach (bool chunkDone in doneArray)
            {
                done &= chunkDone;
                if (chunkDone)
                {
                    progress += chunkWeight;
                }
            }
            if (done)
            {
                return 1f;
            }
            return progress;
        }

        public bool TimedOut()
        {
            return Time.time > lastAction + 5f;
        }
    }

    /// <summary>
    /// Cached copies let Update rewrite UI text only when a value changes; the -1 player count
    /// forces the first in-room update.
    /// </summary>
    private ConnectionState _connectionState = ConnectionState.InitializingApplication;
    private int _playerCount = -1;
    private bool _isMaster;
    /// <summary>
    /// Starting at Extending means frames that report Extending before any other status leave the
    /// world map text unchanged.
    /// </summary>
    private ARWorldMappingStatus _worldMappingStatus = ARWorldMappingStatus.ARWorldMappingStatusExtending;
    /// <summary>
    /// Both maps are keyed by transmission id: the master fills the transmitting one and other
    /// clients fill the receiving one.
    /// </summary>
    private Dictionary<int, BytesWrapper> transmittingBytesWrappers = new Dictionary<int, BytesWrapper>();
    private Dictionary<int, BytesWrapper> receivingBytesWrappers = new Dictionary<int, BytesWrapper>();
    
    void Awake()
    {
        // Role text starts as "client", matching the initial false _isMaster, so Update changes it
        // only if this client is or becomes master.
        networkRoleText.text = "client";
        networkStatusText.text = " ";
        networkCountText.text = " ";
        trackingStatusText.text = " ";
        trackingReasonText.text = " ";
        worldmapStatusText.text = " ";
        transmitStatus.text = " ";
    }
    
    // Use this for initialization
    void Start () {
        
    }
    
    // Update is called once per frame
    void Update () {
        if (PhotonNetwork.connectionState != _connectionState)
        {
            networkStatusText.text = PhotonNetwork.connectionState.ToString();
            this._connectionState = PhotonNetwork.connectionState;
        }
        // The player count is shown only in a room, since playerList is read here only while
        // inRoom.
        if (PhotonNetwork.inRoom && PhotonNetwork.playerList.Length != _playerCount)
        {
            networkCountText.text = String.Format("{0} {1}", PhotonNetwork.playerList.Length, PhotonNetwork.playerList.Length == 1 ? "player" : "players");
            _playerCount = PhotonNetwork.playerList.Length;
        }
        
        if (PhotonNetwork.isMasterClient != _isMaster)
        {
            networkRoleText.text = PhotonNetwork.isMasterClient ? "master" : "client";
            _isMaster = PhotonNetwork.isMasterClient;
        }

        UpdateTransmissionStatus();
    }

    /// <summary>
    /// Averages Progress over every active wrapper, e.g. two transfers at 1 and 0.5 fill the bar to
    /// 0.75. The master shows outgoing transfers and other clients show incoming ones.
    /// </summary>
    void UpdateTransmissionStatus()
    {
        if (PhotonNetwork.isMasterClient)
        {
            if (transmittingBytesWrappers.Count > 0)
            {
                float totalProgress = 0;
                int totalBytes = 0;
                foreach (var wrapper in transmittingBytesWrappers.Values)
                {
                    totalProgress += wrapper.Progress();
                    totalBytes += wrapper.totalBytes;
                }
                transmitStatus.text = String.Format("transmitting ({0})...", totalBytes);
                totalProgress /= transmittingBytesWrappers.Count;
                transmitFill.fillAmount = totalProgress;

                _transmitting = true;
            }
            else if (_transmitting)
            {
                // Runs once after the last transfer ends, resetting the status text and fill.
                transmitStatus.text = String.Empty;
                transmitFill.fillAmount = 0;
                _transmitting = false;
            }
        }
        else
        {
            if (receivingBytesWrappers.Count > 0)
            {
                float totalProgress = 0;
                int totalBytes = 0;
                foreach (var wrapper in receivingBytesWrappers.Values)
                {
                    totalProgress += wrapper.Progress();
                    totalBytes += wrapper.totalBytes;
                }
                transmitStatus.text = String.Format("receiving ({0})...", totalBytes);
                totalProgress /= receivingBytesWrappers.Count;
                transmitFill.fillAmount = totalProgress;

                _transmitting = true;
            }
            else if (_transmitting)
            {
                transmitStatus.text = String.Empty;
                transmitFill.fillAmount = 0;
                _transmitting = false;
            }
        }
    }
    
    void OnDestroy()
    {
        // Removing a handler that is not subscribed is a no-op for C# events, so these lines run
        // even if a subscription never happened.
        UnityARSessionNativeInterface.ARFrameUpdatedEvent -= this.CheckWorldMapStatus;
        UnityARSessionNativeInterface.ARFrameUpdatedEvent -= this.OnFrameUpdate;
        UnityARSessionNativeInterface.ARSessionTrackingChangedEvent -= this.OnTrackingChanged;
    }
    
    void UpdateWorldMapDebugUI(ARWorldMappingStatus status)
    {
        if (PhotonNetwork.isMasterClient)
        {
            worldmapStatusText.text = status.ToString();

            // Mapping counts as usable only when ARKit reports Mapped and the calibration guide is
            // done; once set it stays set.
            if (!_hasMapping && status == ARWorldMappingStatus.ARWorldMappingStatusMapped && calibrationGuide.IsDone())
            {
                _hasMapping = true;
            }

            // SetActive is called only when the visibility differs.
            if (_hasMapping != transmitButton.activeSelf)
            {
                transmitButton.SetActive(_hasMapping);
            }
        }
        else
        {
            // Only the master may transmit, so other clients always hide the button.
            if (transmitButton.activeSelf)
            {
                transmitButton.SetActive(false);
            }

            if (_loadedWorldMapFromRemote)
            {
                worldmapStatusText.text = "loadedFromRemote";
            }
            else
            {
                worldmapStatusText.text = "waitingForRemote";
            }
        }
    }

    void UpdateTrackingStateDebugUI(ARTrackingState state, ARTrackingStateReason reason)
    {
        // The place button shows for any tracking state except NotAvailable, on every client.
        placeButton.SetActive(state != ARTrackingState.ARTrackingStateNotAvailable);

        // Tracking text is written only on non-master clients.
        if (PhotonNetwork.isMasterClient)
        {
            return;
        }

        trackingStatusText.text = state.ToString();
        trackingReasonText.text = reason.ToString();
    }

    
    void OnTrackingChanged(UnityARCamera cam) {
        // the new tracking state
        ARTrackingState trackingState = cam.trackingState;
        
        // the reason the tracking state might be limited.
        // (This field is meaningless when ARTrackingState is Normal).
        ARTrackingStateReason trackingReason = cam.trackingReason;
        
        this._trackingState = trackingState;
        this._trackingStateReason = trackingReason;
        UpdateTrackingStateDebugUI(_trackingState, _trackingStateReason);
    }
    
    void CheckWorldMapStatus(UnityARCamera cam) {
        // The UI is updated only when the mapping status changes; the cached value is stored after
        // the update.
        if (cam.worldMappingStatus != _worldMappingStatus) {
                UpdateWorldMapDebugUI(cam.worldMappingStatus);
            _worldMappingStatus = cam.worldMappingStatus;
        } else {
            return;
        }
    }
    ARTrackingStateReason m_LastReason = ARTrackingStateReason.ARTrackingStateReasonNone;
    void OnFrameUpdate(UnityARCamera arCamera)
    {
        // Logs the camera position and tracking state only when the tracking reason changes. The
        // line before disables stack traces for Log-type messages application-wide.
        if (arCamera.trackingReason != m_LastReason) {
            Application.SetStackTraceLogType(LogType.Log, StackTraceLogType.None);
            Util.LogFormat("worldTransform: {0}", arCamera.worldTransform.column3);
            Util.LogFormat("trackingState: {0} {1}", arCamera.trackingState, arCamera.trackingReason);
            m_LastReason = arCamera.trackingReason;
        }
    }

    /// <summary>
    /// Fetched on every access rather than cached.
    /// </summary>
    private static UnityARSessionNativeInterface session {
        get {
            return UnityARSessionNativeInterface.GetARSessionNativeInterface ();
        }
    }

    public void LoadSerialized(serializableARWorldMap serializedWorldMap)
    {
        Util.Log("Loading ARWorldMap from serialized data");
        // The explicit conversion may yield null, which is handled below.
        ARWorldMap worldMap = (ARWorldMap)serializedWorldMap;
        if (worldMap != null)
        {
            Util.LogFormat("Map loaded. Center: {0} Extent: {1}", worldMap.center, worldMap.extent);
            // Relocalization is enabled before the session restarts, and the session resets
            // tracking and removes existing anchors so it can align to the received map.
            UnityARSessionNativeInterface.ARSessionShouldAttemptRelocalization = true;
            ARKitWorldTrackingSessionConfiguration config = m_ARCameraManager.sessionConfiguration;
            config.worldMap = worldMap;
            UnityARSessionRunOption runOption = UnityARSessionRunOption.ARSessionRunOptionResetTracking | UnityARSessionRunOption.ARSessionRunOptionRemoveExistingAnchors | UnityARSessionRunOption.ARSessionRunOptionResetTracking;
            Util.Log("Restarting session with worldMap");
            session.RunWithConfigAndOptions(config, runOption);
            
            // Marks this client as using a remote map; UpdateWorldMapDebugUI then shows
            // "loadedFromRemote".
            _loadedWorldMapFromRemote = true;
            worldmapStatusText.text = "remote";
        }
        else
        {
            // Clearing the cache stops unusable bytes being forwarded to later joiners.
            lastWorldMapBytes = null;
        }

        transmitStatus.text = string.Empty;
    }
    
    public override void OnJoinedLobby()
    {
        base.OnJoinedLobby();
        
        RoomOptions roomOptions = new RoomOptions();
        roomOptions.IsOpen = true;
        roomOptions.IsVisible = true;
        roomOptions.MaxPlayers = 10;

        TypedLobby typedLobby = new TypedLobby("testLobby", LobbyType.Default);

        // Every client joins or creates the same fixed room, open and visible, capped at 10
        // players.
        PhotonNetwork.JoinOrCreateRoom("theRoom", roomOptions, typedLobby);   
    }

    public override void OnJoinedRoom()
    {
        base.OnJoinedRoom();

        Util.LogFormat("Joined room {0}", PhotonNetwork.room.Name);
    }

    public override void OnPhotonPlayerConnected(PhotonPlayer newPlayer)
    {
        base.OnPhotonPlayerConnected(newPlayer);

        // Only the master forwards a cached map, and only to the new player. The whole array goes
        // in one RPC rather than through the chunk protocol.
        if (PhotonNetwork.isMasterClient && newPlayer != PhotonNetwork.player && lastWorldMapBytes != null && lastWorldMapBytes.Length > 0 && lastWorldMapBytes.Length <= int.MaxValue)
        {
            photonView.RPC("ReceiveSerializedARWorldMap", newPlayer, lastWorldMapBytes);
        }
    }

    /// <summary>
    /// Master Client Only
    /// </summary>
    public void TransmitSerializedARWorldMap()
    {
        Util.LogFormat("Performing async fetch of ARWorldMap...");
        // Calls within 5 seconds of the last accepted call return without fetching.
        if (Time.time < nextMapTransmissionTime)
        {
            return;
        }

        // Set before the async fetch so repeated calls while it runs are ignored; it is set again
        // after a successful fetch.
        nextMapTransmissionTime = Time.time + 5f;

        session.GetCurrentWorldMapAsync(delegate (ARWorldMap worldMap)
        {
            Util.LogFormat("Retrieved ARWorldMap");
            // Rechecked in the callback because master status may have changed while the fetch
            // ran.
            if (!PhotonNetwork.isMasterClient) return;
            
            if (worldMap != null)
            {
                lastWorldMapBytes = worldMap.SerializeToByteArray();

                // Starts one coroutine per other player, each with its own wrapper and
                // transmission id.
                foreach(var player in PhotonNetwork.playerList)
                {
                    if(player != PhotonNetwork.player)
                    {
                        StartCoroutine(TransmitBytes(player, lastWorldMapBytes));
                    }
                }
                
                nextMapTransmissionTime = Time.time + 5f;
            }
        });
    }

    private IEnumerator TransmitBytes(PhotonPlayer target, byte[] bytes)
    {
        Util.LogFormat("Transmit {0} bytes", bytes.Length);
        // Chunks are 100000 bytes, and the id is random so concurrent transfers don't share a key.
        BytesWrapper wrapper = new BytesWrapper(UnityEngine.Random.Range(0, int.MaxValue), bytes, 100000, target);
        
        yield return null;

        //debug
        byte[] wrappedBytes = wrapper.GetBytes();
        // Round-trips the payload through the wrapper and logs any length or byte mismatch; the
        // result is kept in sentBytes_debug.
        if (bytes.Length != wrappedBytes.Length)
        {
            Util.LogErrorFormat("BYTES LENGTH MISMATCH: {0} != {1}", bytes.Length, wrappedBytes.Length);
        }
        for (int i = 0; i < bytes.Length; i++)
        {
            if (bytes[i] != wrappedBytes[i])
            {
                Util.LogErrorFormat("BYTES ENTRY MISMATCH: bytes[{0}] != wrappedBytes[{0}]", i);
            }
        }

        sentBytes_debug = wrappedBytes;
        
        // The wrapper is registered before StartBytesTransmission is sent, so the receiver's first
        // RequestBytesChunk can find it.
        transmittingBytesWrappers.Add(wrapper.id, wrapper);
        Util.LogFormat("Transmitting {0} bytes in {1} chunks of size {2}", wrapper.totalBytes, wrapper.chunkArray.Length, wrapper.chunkSize);
       
        photonView.RPC("StartBytesTransmission", target, wrapper.id, wrapper.totalBytes, wrapper.chunkSize);
        // Waits until every chunk was handed out or 5 seconds pass with no requests.
        while(wrapper.Progress() < 1 && !wrapper.TimedOut())
        {
            yield return null;
        }

        if(wrapper.Progress() != 1 && wrapper.TimedOut())
        {
            Util.LogErrorFormat("Bytes transmission '{0}' timed out", wrapper.id);
        }
        
        // Removed on success and on timeout, so requests arriving later are ignored by
        // RequestBytesChunk.
        transmittingBytesWrappers.Remove(wrapper.id);
    }

    [PunRPC]
    private void StartBytesTransmission(int transmissionId, int numBytes, int chunkSize)
    {
        // Rejects non-positive sizes, which would give zero or unusable chunks, and an id already
        // being received, which the dictionary Add would refuse.
        if (numBytes <= 0 || chunkSize <= 0 || receivingBytesWrappers.ContainsKey(transmissionId))
        {
            Util.LogErrorFormat("Ignoring bytes transmission '{0}' ({1} bytes, chunk size {2})", transmissionId, numBytes, chunkSize);
            return;
        }
        BytesWrapper wrapper = new BytesWrapper(transmissionId, numBytes, chunkSize);
        StartCoroutine(ReceiveBytes(wrapper));
    }

    private IEnumerator ReceiveBytes(BytesWrapper wrapper)
    {
        receivingBytesWrappers.Add(wrapper.id, wrapper);

        Util.LogFormat("Requesting chunk {0}:{1}", "", 0);
        // Only chunk 0 is requested here. Each arriving chunk triggers the next request in
        // SendBytesChunk, so at most one chunk is in flight.
        photonView.RPC("RequestBytesChunk", PhotonTargets.MasterClient, wrapper.id, 0);
        while(wrapper.Progress() < 1 && !wrapper.TimedOut())
        {
            yield return null;
        }

        // On timeout the partial data is dropped and no map is loaded.
        if(wrapper.Progress() != 1 && wrapper.TimedOut())
        {
            Util.LogErrorFormat("Bytes receive '{0}' timed out", wrapper.id);
            receivingBytesWrappers.Remove(wrapper.id);
            yield break;
        }
        receivingBytesWrappers.Remove(wrapper.id);

        // Reassembled bytes go through the same path as a whole-map RPC.
        HandleSerializedWorldMapping(wrapper.GetBytes());
    }

    [PunRPC]
    private void RequestBytesChunk(int transmissionId, int chunkId)
    {
        BytesWrapper wrapper;
        if (transmittingBytesWrappers.TryGetValue(transmissionId, out wrapper))
        {
            byte[] chunk;
            if (wrapper.GetChunk(chunkId, out chunk))
            {
                wrapper.MarkChunkSent(chunkId);
                Util.LogFormat("Sending chunk {0}:{1}", "", chunkId);
                // Replies to the wrapper's target player, the one this transfer was started for.
                photonView.RPC("SendBytesChunk", wrapper.target, transmissionId, chunkId, chunk);
            }
        }
    }

    [PunRPC]
    private void SendBytesChunk(int transmissionId, int chunkId, byte[] chunk)
    {
        Util.LogFormat("Receiving chunk {0}:{1}", "", chunkId);
        BytesWrapper wrapper;
        if (receivingBytesWrappers.TryGetValue(transmissionId, out wrapper))
        {
            wrapper.ApplyChunk(chunkId, chunk);
            Util.LogFormat("Applied chunk for progress {0}", wrapper.Progress());
            
            // For example, after chunk 0 of 3 is applied, progress is about 0.33 and the next
            // empty id is 1, so chunk 1 is requested.
            if (wrapper.Progress() != 1)
            {
                int nextEmptyChunk = wrapper.GetNextEmptyChunkId();
                if (nextEmptyChunk >= 0)
                {
                    Util.LogFormat("Requesting chunk {0}:{1}", "", nextEmptyChunk);
                    photonView.RPC("RequestBytesChunk", PhotonTargets.MasterClient, wrapper.id, nextEmptyChunk);
                }
            }
        }
    }
    
    /// <summary>
    /// Receives the whole serialized world map at once; the master sends it to a player who joins
    /// after a map was shared.
    /// </summary>
    [PunRPC]
    private void ReceiveSerializedARWorldMap(byte[] byteArray)
    {
        Util.LogFormat("Received serialized ARWorldMap ({0} bytes)", byteArray != null ? byteArray.Length : 0);
        HandleSerializedWorldMapping(byteArray);
    }

    private IEnumerator WaitThenDo(Action action)
    {
        yield return Util.WaitForSeconds(2, .1f);
        action.Invoke();
    }
    
    private void HandleSerializedWorldMapping(byte[] byteArray)
    {
        // Null or empty arrays are ignored. Valid bytes are cached first, so this client can
        // forward them if it later becomes master.
        if (byteArray != null && byteArray.Length > 0)
        {
            //maintain receipt
            lastWorldMapBytes = byteArray;
            serializableARWorldMap delta = new serializableARWorldMap(byteArray);
            if (delta != null)
            {
                LoadSerialized(delta);
            }
        }
    }
}

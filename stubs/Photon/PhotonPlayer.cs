// Stands in for PUN classic's PhotonPlayer, RoomInfo, Room, RoomOptions, TypedLobby, LobbyType and
// AuthenticationValues (global namespace).
// What it does here: the local player (actor number 1) with its nickname, user id and custom
// properties; the local room made by PhotonNetwork in offline mode, holding the options it was
// created with. Setting custom properties takes effect at once (string keys, a null value removes
// the key, as PUN merges them) and raises OnPhotonPlayerPropertiesChanged /
// OnPhotonCustomRoomPropertiesChanged to every live MonoBehaviour.
using System;
using System.Collections.Generic;
using ExitGames.Client.Photon;

public class PhotonPlayer
{
    private readonly int actorID;
    private string nickName;
    private readonly bool isLocal;
    private readonly Hashtable customProperties = new Hashtable();

    public PhotonPlayer(bool isLocal, int actorID, string name)
    {
        this.isLocal = isLocal;
        this.actorID = actorID;
        nickName = name;
    }

    public int ID
    {
        get { return actorID; }
    }

    public string NickName
    {
        get { return nickName; }
        set
        {
            if (!isLocal)
            {
                UnityEngine.Debug.LogWarning("Error: Cannot change the name of a remote player!");
                return;
            }
            nickName = value;
        }
    }

    [Obsolete("Please use NickName (updated case for naming).")]
    public string name
    {
        get { return NickName; }
        set { NickName = value; }
    }

    /// <summary>The user id the client authenticates with (PhotonNetwork.AuthValues).</summary>
    public string UserId
    {
        get { return isLocal && PhotonNetwork.AuthValues != null ? PhotonNetwork.AuthValues.UserId : null; }
    }

    public bool IsLocal
    {
        get { return isLocal; }
    }

    public bool IsMasterClient
    {
        get { return isLocal && PhotonNetwork.isMasterClient; }
    }

    public Hashtable CustomProperties
    {
        get { return customProperties; }
    }

    public void SetCustomProperties(Hashtable propertiesToSet)
    {
        if (propertiesToSet == null)
        {
            return;
        }
        Hashtable changed = MergeStringKeys(customProperties, propertiesToSet);
        PhotonMessenger.SendToAll("OnPhotonPlayerPropertiesChanged", (object)new object[] { this, changed });
    }

    /// <summary>Copies the string-keyed entries into target; a null value removes the key. Returns what was set.</summary>
    internal static Hashtable MergeStringKeys(Hashtable target, Hashtable propertiesToSet)
    {
        Hashtable changed = new Hashtable();
        foreach (KeyValuePair<object, object> pair in propertiesToSet)
        {
            if (!(pair.Key is string))
            {
                continue;
            }
            changed[pair.Key] = pair.Value;
            if (pair.Value == null)
            {
                target.Remove(pair.Key);
            }
            else
            {
                target[pair.Key] = pair.Value;
            }
        }
        return changed;
    }

    /// <summary>The player with that actor number among those in reach: only the local one.</summary>
    public static PhotonPlayer Find(int ID)
    {
        PhotonPlayer local = PhotonNetwork.player;
        return local != null && local.ID == ID ? local : null;
    }

    public override string ToString()
    {
        return string.Format("#{0:00} '{1}'{2}", actorID, nickName, IsMasterClient ? "(master)" : string.Empty);
    }
}

/// <summary>What a lobby lists about a room.</summary>
public class RoomInfo
{
    protected string nameField;
    protected Hashtable customPropertiesField = new Hashtable();
    protected int maxPlayersField;
    protected bool openField = true;
    protected bool visibleField = true;
    protected int playerCountField;

    /// <summary>Set when the lobby no longer lists the room.</summary>
    public bool removedFromList;

    public string Name
    {
        get { return nameField; }
    }

    [Obsolete("Please use Name (updated case for naming).")]
    public string name
    {
        get { return nameField; }
    }

    public Hashtable CustomProperties
    {
        get { return customPropertiesField; }
    }

    [Obsolete("Please use CustomProperties (updated case for naming).")]
    public Hashtable customProperties
    {
        get { return customPropertiesField; }
    }

    public int PlayerCount
    {
        get { return playerCountField; }
    }

    public int MaxPlayers
    {
        get { return maxPlayersField; }
    }

    public bool IsOpen
    {
        get { return openField; }
    }

    public bool IsVisible
    {
        get { return visibleField; }
    }

    public override string ToString()
    {
        return string.Format("Room: '{0}' {1},{2} {4}/{3} players.", nameField, visibleField ? "visible" : "hidden", openField ? "open" : "closed", maxPlayersField, playerCountField);
    }
}

/// <summary>The room the client is in.</summary>
public class Room : RoomInfo
{
    internal int masterClientId;
    private string[] expectedUsers;

    internal Room(string roomName, RoomOptions options, string[] expectedUsers, int localActorId)
    {
        nameField = roomName;
        if (options != null)
        {
            openField = options.IsOpen;
            visibleField = options.IsVisible;
            maxPlayersField = options.MaxPlayers;
            if (options.CustomRoomPropertiesValue != null)
            {
                MergeCustomProperties(options.CustomRoomPropertiesValue);
            }
        }
        this.expectedUsers = expectedUsers;
        playerCountField = 1;
        masterClientId = localActorId;
    }

    public new bool IsOpen
    {
        get { return openField; }
        set { openField = value; }
    }

    public string[] ExpectedUsers
    {
        get { return expectedUsers; }
    }

    public void SetExpectedUsers(string[] newExpectedUsers)
    {
        expectedUsers = newExpectedUsers;
    }

    public void SetCustomProperties(Hashtable propertiesToSet)
    {
        if (propertiesToSet == null)
        {
            return;
        }
        Hashtable changed = MergeCustomProperties(propertiesToSet);
        PhotonMessenger.SendToAll("OnPhotonCustomRoomPropertiesChanged", changed);
    }

    private Hashtable MergeCustomProperties(Hashtable propertiesToSet)
    {
        return PhotonPlayer.MergeStringKeys(customPropertiesField, propertiesToSet);
    }
}

/// <summary>The settings a room is created with.</summary>
public class RoomOptions
{
    private bool isOpenField = true;
    private bool isVisibleField = true;
    private byte maxPlayersField;
    private Hashtable customRoomPropertiesField;

    public bool IsOpen
    {
        get { return isOpenField; }
        set { isOpenField = value; }
    }

    [Obsolete("Use property with uppercase naming instead.")]
    public bool isOpen
    {
        get { return isOpenField; }
        set { isOpenField = value; }
    }

    public bool IsVisible
    {
        get { return isVisibleField; }
        set { isVisibleField = value; }
    }

    [Obsolete("Use property with uppercase naming instead.")]
    public bool isVisible
    {
        get { return isVisibleField; }
        set { isVisibleField = value; }
    }

    /// <summary>0 means no limit.</summary>
    public byte MaxPlayers
    {
        get { return maxPlayersField; }
        set { maxPlayersField = value; }
    }

    [Obsolete("Use property with uppercase naming instead.")]
    public byte maxPlayers
    {
        get { return maxPlayersField; }
        set { maxPlayersField = value; }
    }

    [Obsolete("Use property with uppercase naming instead.")]
    public Hashtable customRoomProperties
    {
        get { return customRoomPropertiesField; }
        set { customRoomPropertiesField = value; }
    }

    internal Hashtable CustomRoomPropertiesValue
    {
        get { return customRoomPropertiesField; }
    }

    /// <summary>The custom property keys a lobby lists.</summary>
    public string[] CustomRoomPropertiesForLobby = new string[0];

    /// <summary>Lets players in the room see each other's user ids.</summary>
    public bool PublishUserId;
}

/// <summary>A named lobby of a type.</summary>
public class TypedLobby
{
    public string Name;
    public LobbyType Type;

    public TypedLobby(string name, LobbyType type)
    {
        Name = name;
        Type = type;
    }
}

public enum LobbyType : byte
{
    Default = 0
}

/// <summary>What the client authenticates with.</summary>
public class AuthenticationValues
{
    public string UserId { get; set; }

    public AuthenticationValues()
    {
    }
}

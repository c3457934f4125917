// Stands in for PUN classic's PhotonView, PhotonMessageInfo, PhotonStream, the PunRPC attribute
// and PhotonTargets (global namespace).
// What it does here: a view has a unique id (owner * 1000 + n, as PUN numbers them) and is found by
// it; a view added to an object outside PhotonNetwork.Instantiate takes a free scene id in Awake,
// as the editor gives the views of a scene. RPC calls the [PunRPC] method of that name on every
// component of the view's GameObject, once for each target; every player reachable is the local
// one, so All / AllBuffered / MasterClient and the local player run it at once, Others reach no one.
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.ExceptionServices;
using UnityEngine;

public class PhotonView : Photon.MonoBehaviour
{
    private int subViewId;
    private object[] data;

    /// <summary>The actor number of the owner; 0 for a scene view.</summary>
    public int ownerId;

    /// <summary>Set for views made by PhotonNetwork.Instantiate / InstantiateSceneObject.</summary>
    internal int instantiationId;

    public int viewID
    {
        get { return subViewId; }
        set
        {
            if (subViewId == value)
            {
                if (value != 0)
                {
                    PhotonNetwork.RegisterView(this);
                }
                return;
            }
            if (subViewId != 0)
            {
                PhotonNetwork.UnregisterView(this);
            }
            subViewId = value;
            ownerId = value / PhotonNetwork.MAX_VIEW_IDS;
            if (value != 0)
            {
                PhotonNetwork.RegisterView(this);
            }
        }
    }

    public object[] instantiationData
    {
        get { return data; }
        set { data = value; }
    }

    /// <summary>The owning player if it is in reach (only the local player is), else null.</summary>
    public PhotonPlayer owner
    {
        get { return PhotonPlayer.Find(ownerId); }
    }

    /// <summary>True for the local player's views; a scene view, or one whose owner is gone, is the master client's.</summary>
    public bool isMine
    {
        get
        {
            if (ownerId == PhotonNetwork.player.ID)
            {
                return true;
            }
            return PhotonNetwork.isMasterClient && owner == null;
        }
    }

    internal void SetIdsWithoutRegistering(int id, object[] instantiationData)
    {
        subViewId = id;
        ownerId = id / PhotonNetwork.MAX_VIEW_IDS;
        data = instantiationData;
    }

    protected void Awake()
    {
        if (subViewId != 0)
        {
            PhotonNetwork.RegisterView(this);
        }
        else if (!PhotonNetwork.instantiating)
        {
            viewID = PhotonNetwork.AllocateSceneViewID();
        }
    }

    protected void OnDestroy()
    {
        PhotonNetwork.UnregisterView(this);
    }

    public void TransferOwnership(PhotonPlayer newOwner)
    {
        TransferOwnership(newOwner == null ? 0 : newOwner.ID);
    }

    public void TransferOwnership(int newOwnerId)
    {
        ownerId = newOwnerId;
    }

    public static PhotonView Find(int viewID)
    {
        return PhotonNetwork.GetView(viewID);
    }

    public static PhotonView Get(Component component)
    {
        return component.GetComponent<PhotonView>();
    }

    public static PhotonView Get(GameObject gameObj)
    {
        return gameObj.GetComponent<PhotonView>();
    }

    public void RPC(string methodName, PhotonTargets target, params object[] parameters)
    {
        if (!CanSendRpc(methodName))
        {
            return;
        }
        switch (target)
        {
            case PhotonTargets.All:
            case PhotonTargets.AllBuffered:
                ExecuteRpc(methodName, parameters);
                break;
            case PhotonTargets.MasterClient:
                if (PhotonNetwork.isMasterClient)
                {
                    ExecuteRpc(methodName, parameters);
                }
                break;
            default:
                // Others / OthersBuffered: no other player is in the room.
                break;
        }
    }

    public void RPC(string methodName, PhotonPlayer targetPlayer, params object[] parameters)
    {
        if (!CanSendRpc(methodName))
        {
            return;
        }
        if (targetPlayer == null)
        {
            Debug.LogError("RPC \"" + methodName + "\" failed: the target player is null.");
            return;
        }
        if (targetPlayer.ID == PhotonNetwork.player.ID)
        {
            ExecuteRpc(methodName, parameters);
        }
    }

    private bool CanSendRpc(string methodName)
    {
        if (subViewId < 1)
        {
            Debug.LogError("Illegal view ID:" + subViewId + " method: " + methodName + " GO:" + gameObject.name);
            return false;
        }
        if (PhotonNetwork.room == null)
        {
            Debug.LogWarning("RPCs can only be sent in rooms. Call of \"" + methodName + "\" gets executed locally only, if at all.");
            return false;
        }
        return true;
    }

    private void ExecuteRpc(string methodName, object[] parameters)
    {
        if (parameters == null)
        {
            parameters = new object[0];
        }
        PhotonMessageInfo info = new PhotonMessageInfo(PhotonNetwork.player, PhotonNetwork.time, this);
        int calls = 0;
        foreach (UnityEngine.MonoBehaviour component in gameObject.GetComponents<UnityEngine.MonoBehaviour>())
        {
            if (component == null)
            {
                continue;
            }
            MethodInfo method;
            object[] callArgs;
            if (!PhotonMessenger.FindRpc(component.GetType(), methodName, parameters, info, out method, out callArgs))
            {
                continue;
            }
            calls++;
            try
            {
                method.Invoke(component, callArgs);
            }
            catch (TargetInvocationException e)
            {
                ExceptionDispatchInfo.Capture(e.InnerException ?? e).Throw();
            }
        }
        if (calls == 0)
        {
            Debug.LogError(string.Format("PhotonView with ID {0} has no method \"{1}\" marked with the [PunRPC] property that takes {2} argument(s): {3}",
                subViewId, methodName, parameters.Length, PhotonMessenger.DescribeTypes(parameters)));
        }
    }

    public override string ToString()
    {
        return string.Format("View ({0}){1} on {2} {3}", ownerId, subViewId, gameObject != null ? gameObject.name : "GO==null", ownerId == 0 ? "(scene)" : string.Empty);
    }
}

/// <summary>Who an RPC goes to.</summary>
public enum PhotonTargets
{
    All = 0,
    Others = 1,
    MasterClient = 2,
    AllBuffered = 3,
    OthersBuffered = 4
}

/// <summary>Marks a method that PhotonView.RPC may call.</summary>
[AttributeUsage(AttributeTargets.Method)]
public class PunRPC : Attribute
{
}

/// <summary>Who sent a message, when, and through which view.</summary>
public struct PhotonMessageInfo
{
    public readonly PhotonPlayer sender;
    public readonly PhotonView photonView;
    private readonly double time;

    public PhotonMessageInfo(PhotonPlayer player, double timestamp, PhotonView view)
    {
        sender = player;
        time = timestamp;
        photonView = view;
    }

    public double timestamp
    {
        get { return time; }
    }

    public override string ToString()
    {
        return string.Format("[PhotonMessageInfo: Sender='{1}' Senttime={0}]", time, sender);
    }
}

/// <summary>The values a view writes or reads in OnPhotonSerializeView, in order.</summary>
public class PhotonStream
{
    private readonly bool write;
    private readonly List<object> values;
    private int readIndex;

    public PhotonStream(bool write, object[] incomingData)
    {
        this.write = write;
        values = incomingData == null ? new List<object>() : new List<object>(incomingData);
    }

    public bool isWriting
    {
        get { return write; }
    }

    public void SendNext(object obj)
    {
        if (!write)
        {
            Debug.LogError("Error: you cannot write/send to this stream as it's a reading stream");
            return;
        }
        values.Add(obj);
    }

    public object ReceiveNext()
    {
        if (write)
        {
            Debug.LogError("Error: you cannot read this stream that you are writing!");
            return null;
        }
        if (readIndex >= values.Count)
        {
            Debug.LogError("Error: no more values to read from this stream.");
            return null;
        }
        return values[readIndex++];
    }
}

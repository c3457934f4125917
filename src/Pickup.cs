/*
 * A spinning networked pickup whose use is decided by the master client. The local player touching
 * it asks the master. The master accepts only the first request, applies the pickup to that player
 * on all clients, removes the pickup for everyone and asks the arena to spawn a replacement.
 */
using UnityEngine;
using UnityEngine.UI;
using Photon;

public partial class Pickup : Photon.MonoBehaviour
{
    public SpawnEffect spawnEffect;
    public AmmoPickupUI.IndicatorType pickupType;
    private bool used;

    private void OnTriggerEnter(Collider c)
    {
        NetworkedPlayer player;

        // Only the client that owns the touching player sends the request, so each contact is
        // reported once. The send is flushed right away instead of waiting for the next network
        // update.
        if (ColliderDictionaryManager.Instance.TryGet<NetworkedPlayer>(c, out player) && player != null && player.photonView.isMine)
        {
            photonView.RPC("RequestUse", PhotonTargets.MasterClient, player.photonView.viewID);
            PhotonNetwork.SendOutgoingCommands();
        }
    }

    private void Start()
    {
        if (spawnEffect != null)
        {
            Instantiate(spawnEffect, transform.position, transform.rotation);
        }
    }

    private void Update()
    {
        // 90 degrees per second, a full turn every 4 seconds.
        transform.Rotate(Vector3.up, 90.0f * Time.deltaTime);
    }

    [PunRPC]
    private void Destroy()
    {
        if (photonView.isMine)
        {
            PhotonNetwork.Destroy(this.gameObject);
        }
        else
        {
            Destroy(this.gameObject);
        }
    }

    [PunRPC]
    private void RequestUse(int playerId)
    {
        // used blocks a second award when several requests arrive before the destroy takes effect.
        // If the player's view is not found, nothing happens and the pickup stays usable.
        if (used || !PhotonNetwork.isMasterClient)
        {
            return;
        }

        PhotonView pv = PhotonView.Find(playerId);

        if (pv != null)
        {
            pv.RPC("ApplyPickup", PhotonTargets.All, (int)pickupType);
            // Buffered so clients joining later also remove it.
            photonView.RPC("Destroy", PhotonTargets.AllBuffered);
            used = true;

            Arena.Current().photonView.RPC("SpawnNewPickup", PhotonTargets.All);
            PhotonNetwork.SendOutgoingCommands();
        }
    }

    public static void KillAllPickups()
    {
        Pickup[] pickups = GameObject.FindObjectsOfType<Pickup>();

        foreach (Pickup p in pickups)
        {
            if (p.photonView.isMine)
            {
                p.photonView.RPC("Destroy", PhotonTargets.All);
            }
        }
    }
}

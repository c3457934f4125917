/*
 * Spawns a projectile through Photon and flies it on every client. The owner calls Create and then
 * Fire, which sends FireRPC to all clients with the sender's network time so each receiver can
 * adjust the launch delay. Only the owner's copy enables its collider and resolves hits, telling
 * the struck player through HitCheck or every client through Explode. Each copy also destroys
 * itself three seconds after Awake.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A networked projectile.
/// </summary>
public partial class NetworkedProjectile : Photon.MonoBehaviour
{
    public float speed;
    private UnityEngine.Rigidbody rb;
    private Timeline<UnityEngine.Vector3> timeline;
    private UnityEngine.Collider sphereCollider;


    public NetworkedProjectile()
    {
        speed = 3.0f;
    }

    public static NetworkedProjectile Create()
    {
        // Network-instantiates the prefab in group 0 at a fixed spot below the origin; FireRPC
        // later sets the real pose.
        GameObject obj = PhotonNetwork.Instantiate(
            "Prefabs/NetworkedProjectile", new Vector3(0, -2, 0), Quaternion.identity, 0);

        return obj.GetComponent<NetworkedProjectile>();
    }

    public void Fire(Vector3 position, Quaternion rotation, double fireTime)
    {
        photonView.RPC("FireRPC", PhotonTargets.All, position, rotation, fireTime, PhotonNetwork.time);
        // Flushes the queued RPC at once instead of waiting for the next send cycle.
        PhotonNetwork.SendOutgoingCommands();
    }

    [PunRPC]
    void FireRPC(Vector3 position, Quaternion rotation, double fireTime, double timeStamp)
    {
        if (!photonView.isMine)
        {
            // Remote receivers shift the delay by what the timeline reports for the sender's
            // timestamp, so a late arrival can turn the delay negative.
            fireTime += timeline.RelativeTime(timeStamp);
        }

        // A non-negative fireTime is time still to wait before launch. A negative one means the
        // launch is already past, so the projectile starts further along its path: fireTime -0.2
        // with speed 3 places it 0.6 units ahead.
        if (fireTime >= 0)
        {
            StartCoroutine(WaitThenFire(position, rotation, (float)fireTime));
        }
        else
        {
            transform.position = position;
            transform.rotation = rotation;
            transform.position += transform.forward * speed * (float)-fireTime;
            rb.velocity = transform.forward * speed;
        }
    }

    IEnumerator WaitThenFire(Vector3 position, Quaternion rotation, float waitTime)
    {
        yield return Util.WaitForSeconds(waitTime, 0.1f);

        transform.position = position;
        transform.rotation = rotation;
        rb.velocity = transform.forward * speed;
    }

    [PunRPC]
    void Explode()
    {
        Destroy(gameObject);
    }

    // Use this for initialization
    void Awake()
    {
        timeline = new Timeline<Vector3>();
        rb = GetComponent<Rigidbody>();
        if (photonView.isMine)
        {
            Collider sphereCollider = GetComponent<Collider>();
            if (sphereCollider != null)
            {
                sphereCollider.enabled = true;
            }
        }
        Destroy(this.gameObject, 3.0f);
    }

    void OnTriggerEnter(Collider c)
    {
        if (!photonView.isMine)
        {
            return;
        }

        NetworkedPlayer player = c.gameObject.GetComponent<NetworkedPlayer>();

        // A remote player is reported to every client and the projectile keeps flying; any other
        // trigger, the owner's own player included, explodes it everywhere.
        if ((player != null) && !player.photonView.isMine)
        {
            player.photonView.RPC("HitCheck", PhotonTargets.All, transform.position, photonView.viewID);
            Physics.IgnoreCollision(sphereCollider, c, true);
        }
        else
        {
            photonView.RPC("Explode", PhotonTargets.All);
        }

        PhotonNetwork.SendOutgoingCommands();
    }
}

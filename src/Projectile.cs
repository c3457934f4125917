/*
 * Drives a pooled, physics-moved projectile from Init until it goes back to the pool. Init sets
 * speed, lifetime and ignored colliders and turns visuals back on; FixedUpdate curves, spins and
 * expires it; OnCollisionEnter chooses between hitting a player, stopping on the world, or
 * bouncing. Damage goes out as a "MeleeHitCheck" RPC only from the authority instance, and
 * hitPlayers makes sure each player is damaged at most once per shot across direct and area hits.
 * DelayThenDestroyPooled hides the projectile and waits for its particles, then DestroyPooled
 * resets state and hands the object to ObjectPoolManager.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Random = UnityEngine.Random;

public partial class Projectile : MonoBehaviour
{
    public NetworkedPlayer shooter;
    /// <summary>
    /// Filled as the out target of the collider lookup in OnCollisionEnter.
    /// </summary>
    private NetworkedPlayer hitPlayer;
    /// <summary>
    /// True from the start of DelayThenDestroyPooled until the end of DestroyPooled; while set, it
    /// blocks a second teardown as well as spinning and curving.
    /// </summary>
    private bool destroying;
    /// <summary>
    /// Time.time at which FixedUpdate expires the projectile. Init sets it, bounces can shorten it,
    /// and DestroyPooled sets it to infinity while the object is pooled.
    /// </summary>
    private float recycleTime;
    public float damage;
    /// <summary>
    /// Set when a pass-through projectile first touches a player, so the next FixedUpdate can undo
    /// the contact response.
    /// </summary>
    private bool collidedWithPlayer;
    public float areaOfEffectRadius;
    /// <summary>
    /// Preallocated buffer for OverlapSphereNonAlloc; its length caps how many colliders one area
    /// hit can examine.
    /// </summary>
    public UnityEngine.Collider[] areaOfEffectResults;
    private UnityEngine.Rigidbody _rigidbody;
    private UnityEngine.Collider _collider;
    private UnityEngine.ParticleSystem[] _particleSystems;
    private TrailRenderer[] _trailRenderers;
    private UnityEngine.MeshRenderer[] _meshRenderers;
    /// <summary>
    /// Longest main duration among the child particle systems, computed in Awake; teardown waits
    /// this long before returning to the pool.
    /// </summary>
    private float destroyDelay;
    public bool isAuthority;
    public bool active;
    public E_EFFECTTYPE worldImpactEffect;
    private int obstacleMask;
    /// <summary>
    /// Keeps two steps of position, rotation and velocity history, so the state from before a
    /// collision step can be restored.
    /// </summary>
    private UnityEngine.Vector3 lastLastPosition;
    public UnityEngine.Vector3 lastPosition;
    private UnityEngine.Quaternion lastLastRotation;
    public UnityEngine.Quaternion lastRotation;
    private UnityEngine.Vector3 lastLastVelocity;
    private UnityEngine.Vector3 lastVelocity;
    private UnityEngine.Vector3 lastLastAngularVelocity;
    private UnityEngine.Vector3 lastAngularVelocity;
    /// <summary>
    /// Time of the last bounce sound, used to throttle repeats.
    /// </summary>
    private float lastBounceSound;
    private int playerMask;
    public UnityEngine.Vector3 startAngle;
    public UnityEngine.Vector3 startAngularVelocity;
    public E_EFFECTTYPE areaOfEffectWorldEffect;
    public GameSound bounceSound;
    public float range = 10f;
    public float speed = 20f;
    /// <summary>
    /// Degrees per second turned around world Y. Init copies it into curveSpeed, which then changes
    /// by curveSpeedRateOfChange every second.
    /// </summary>
    public float startCurveSpeed;
    public float curveSpeedRateOfChange;
    public Transform spinTransform;
    public Vector3 spinRate;
    public GameObject objectToDestoryOnImpact;
    public bool doesPassThroughPlayers;
    public bool doesBounce;
    public E_EFFECTTYPE playerImpactEffect;
    public E_EFFECTTYPE areaOfEffectPlayerEffect;
    public Weapon.Effect effect;
    private float curveSpeed;
    private Quaternion rot;
    private NetworkedPlayer hitPlayer_aoe;
    /// <summary>
    /// Colliders this projectile currently ignores; DestroyPooled turns collision with each one
    /// back on before the object is reused.
    /// </summary>
    private List<Collider> ignoreColliders = new List<Collider>();
    /// <summary>
    /// Players already damaged by this shot, shared by direct and area hits.
    /// </summary>
    private List<NetworkedPlayer> hitPlayers = new List<NetworkedPlayer>();

    /// <summary>
    /// This and the following lookups are cached on first access, so children added later are not
    /// picked up.
    /// </summary>
    private Rigidbody rigidbody
    {
        get
        {
            if (_rigidbody == null)
            {
                _rigidbody = GetComponent<Rigidbody>();
            }

            return _rigidbody;
        }
    }

    private Collider collider
    {
        get
        {
            if (_collider == null)
            {
                _collider = GetComponent<Collider>();
            }

            return _collider;
        }
    }

    private ParticleSystem[] particleSystems
    {
        get
        {
            if (_particleSystems == null)
            {
                _particleSystems = GetComponentsInChildren<ParticleSystem>();
            }

            return _particleSystems;
        }
    }

    private TrailRenderer[] trailRenderers
    {
        get
        {
            if (_trailRenderers == null)
            {
                _trailRenderers = GetComponentsInChildren<TrailRenderer>();
            }

            return _trailRenderers;
        }
    }

    private MeshRenderer[] meshRenderers
    {
        get
        {
            if (_meshRenderers == null)
            {
                _meshRenderers = GetComponentsInChildren<MeshRenderer>();
            }

            return _meshRenderers;
        }
    }


    private void Awake()
    {
        // Builds single-bit masks for the named layers; obstacleMask limits the line-of-sight test
        // for area damage.
        playerMask = (1 << LayerMask.NameToLayer("Players"));
        obstacleMask = (1 << LayerMask.NameToLayer("Obstacles"));

        foreach (var system in particleSystems)
        {
            // For example, systems lasting 0.5 s and 1.2 s give a destroyDelay of 1.2 s.
            destroyDelay = Mathf.Max(destroyDelay, system.main.duration);
        }
    }

    /// <summary>
    /// Must run after each spawn from the pool, and ignoreColliders must not be null.
    /// </summary>
    public void Init(bool isAuthority, NetworkedPlayer shooter, float damage, Collider[] ignoreColliders)
    {
        this.isAuthority = isAuthority;

        this.shooter = shooter;
        this.damage = damage;

        // Example: range 10 and speed 20, with both global multipliers at 1, give a lifetime of 10
        // / 20 = 0.5 s.
        float range = this.range * GameController.GlobalWeaponRangeMultiplier;
        float speed = this.speed * GameController.GlobalWeaponSpeedMultiplier;

        recycleTime = Time.time + range / speed;

        // Rotates the spawn rotation by startAngle before forward is read, so the launch direction
        // includes this offset.
        transform.Rotate(startAngle);

        if (spinTransform != null)
        {
            spinTransform.localRotation = Quaternion.identity;
        }

        rigidbody.velocity = transform.forward * speed;
        // startAngularVelocity is given in local axes and is converted to world space here.
        rigidbody.angularVelocity = transform.TransformDirection(startAngularVelocity);

        curveSpeed = startCurveSpeed;

        this.ignoreColliders.Clear();
        // Duplicates in the array are skipped, so each collider is ignored and recorded only once.
        for (int i = 0; i < ignoreColliders.Length; i++)
        {
            if (!this.ignoreColliders.Contains(ignoreColliders[i]))
            {
                Physics.IgnoreCollision(collider, ignoreColliders[i], true);
                this.ignoreColliders.Add(ignoreColliders[i]);
            }
        }

        foreach (var rend in meshRenderers)
        {
            rend.enabled = true;
        }

        foreach (var particleSystem in particleSystems)
        {
            particleSystem.Play();
        }

        foreach (var tr in trailRenderers)
        {
            tr.enabled = true;
        }

        if (objectToDestoryOnImpact != null)
        {
            objectToDestoryOnImpact.SetActive(true);
        }

        // active lets DestroyPooled return the object to the pool only once per launch.
        active = true;

        hitPlayers.Clear();
    }

    private void FixedUpdate()
    {
        // History is shifted before anything changes this step, so the lastLast fields hold the
        // state from the start of the previous step.
        lastLastPosition = lastPosition;
        lastPosition = transform.position;

        lastLastRotation = lastRotation;
        lastRotation = transform.rotation;

        lastLastVelocity = lastVelocity;
        lastVelocity = rigidbody.velocity;

        lastLastAngularVelocity = lastAngularVelocity;
        lastAngularVelocity = rigidbody.angularVelocity;

        // Restores the state from before the player contact, so a pass-through projectile keeps
        // its path and speed instead of taking the collision response.
        if (collidedWithPlayer)
        {
            transform.position = lastLastPosition;
            transform.rotation = lastLastRotation;

            rigidbody.velocity = lastLastVelocity;
            rigidbody.angularVelocity = lastLastAngularVelocity;

            collidedWithPlayer = false;
        }

        if (spinTransform != null && !destroying)
        {
            // spinRate is in degrees per second per axis; multiplying on the left applies the step
            // in the parent's space.
            spinTransform.localRotation = Quaternion.Euler(spinRate * Time.fixedDeltaTime) * spinTransform.localRotation;
        }

        if (Mathf.Abs(curveSpeed) > 0 && !destroying)
        {
            // Example: a curveSpeed of 90 with a fixed step of 0.02 s turns both facing and
            // velocity by 1.8 degrees about world Y this step, leaving the speed unchanged.
            rot = Quaternion.Euler(0, curveSpeed * Time.fixedDeltaTime, 0);
            rigidbody.MoveRotation(rot * transform.rotation);
            rigidbody.velocity = rot * rigidbody.velocity;
        }

        // curveSpeed keeps changing while destroying, but the curving step above is skipped then.
        if (Mathf.Abs(curveSpeedRateOfChange) > 0)
        {
            curveSpeed += curveSpeedRateOfChange * Time.fixedDeltaTime;
        }

        // On expiry, the world effect is shown muted, area damage is applied, and teardown starts;
        // destroying keeps this from repeating.
        if (Time.time >= recycleTime && !destroying)
        {
            var impactEffect =
                EffectsManager.Instance.CreateEffect(worldImpactEffect, transform.position, Quaternion.identity);
            if (impactEffect != null)
            {
                var ie = impactEffect.GetComponent<ImpactEffect>();
                if (ie != null)
                {
                    ie.muted = true;
                }
            }

            DoAreaOfEffect();

            StartCoroutine(DelayThenDestroyPooled());
        }
    }

    private void OnCollisionEnter(Collision other)
    {
        // Only colliders registered to a NetworkedPlayer count as player hits, and a contact with
        // the shooter does nothing.
        if (ColliderDictionaryManager.Instance.TryGet<NetworkedPlayer>(other.collider, out hitPlayer))
        {
            if (hitPlayer != shooter)
            {
                // Area damage runs before the direct hit. Because both paths check hitPlayers, a
                // player already damaged by the area is not damaged again directly.
                if (areaOfEffectRadius > 0)
                {
                    DoAreaOfEffect();
                }

                if (isAuthority && !hitPlayers.Contains(hitPlayer))
                {
                    if (!hitPlayer.IsTeammate(shooter))
                    {
                        // Sends the contact point in the hit player's local space, along with the
                        // projectile's direction of travel.
                        hitPlayer.photonView.RPC("MeleeHitCheck", PhotonTargets.All, damage,
                            hitPlayer.transform.InverseTransformPoint(other.contacts[0].point),
                            rigidbody.velocity.normalized, shooter.photonView.viewID, shooter.AiPhotonViewId(),
                            (int) playerImpactEffect, effect);
                    }
                    else if (shooter == NetworkedPlayer.myPlayer)
                    {
                        // When a teammate is hit, only the local player's own shots show the
                        // teammate marker.
                        hitPlayer.ShowTeammateMarker();
                    }
                }

                // Recorded on every instance, not only the authority, so the pass-through handling
                // runs everywhere.
                if (!hitPlayers.Contains(hitPlayer))
                {
                    hitPlayers.Add(hitPlayer);
                    // Pass-through: later contacts with this player are ignored, and the next
                    // FixedUpdate undoes this bounce.
                    if (doesPassThroughPlayers)
                    {
                        IgnorePlayer(hitPlayer);
                        collidedWithPlayer = true;
                    }
                }

                // A projectile that does not pass through stops at the first player other than the
                // shooter, teammates included.
                if (!doesPassThroughPlayers)
                {
                    StartCoroutine(DelayThenDestroyPooled());
                }
            }
        }
        else if (!doesBounce)
        {
            // A non-player contact without bouncing ends the projectile here, with a world effect
            // and area damage.
            EffectsManager.Instance.CreateEffect(worldImpactEffect, transform.position, Quaternion.identity);

            DoAreaOfEffect();

            StartCoroutine(DelayThenDestroyPooled());
        }
        else
        {
            // Each bounce plays a throttled sound and an effect and cuts the remaining life to at
            // most 0.5 s; for example, 2 s left becomes 0.5 s, while 0.3 s left stays 0.3 s.
            PlayBounceSound();

            EffectsManager.Instance.CreateEffect(worldImpactEffect, transform.position, Quaternion.identity);
            float destroyDelay = 0.5f;
            if (Time.time + destroyDelay < recycleTime)
            {
                recycleTime = Time.time + destroyDelay;
            }
        }
    }

    /// <summary>
    /// Records each collider so DestroyPooled can restore collision with it later.
    /// </summary>
    private void IgnorePlayer(NetworkedPlayer np)
    {
        if (np == null)
        {
            return;
        }

        foreach (var col in np.colliders)
        {
            if (!ignoreColliders.Contains(col))
            {
                Physics.IgnoreCollision(collider, col, true);
                ignoreColliders.Add(col);
            }
        }
    }

    private void DoAreaOfEffect()
    {
        // A radius of 0 turns off area effects entirely; otherwise the visual is scaled to the
        // radius.
        if (areaOfEffectRadius == 0)
        {
            return;
        }

        var impactEffect = EffectsManager.Instance.CreateEffect(areaOfEffectWorldEffect, transform.position,
            Quaternion.identity);
        if (impactEffect != null)
        {
            impactEffect.transform.localScale = Vector3.one * areaOfEffectRadius;
        }

        // Only the authority applies area damage; other instances only show the visual.
        if (isAuthority)
        {
            // The count is clamped to the buffer length before indexing.
            int c = Physics.OverlapSphereNonAlloc(transform.position, areaOfEffectRadius, areaOfEffectResults);
            if (c > areaOfEffectResults.Length)
            {
                c = areaOfEffectResults.Length;
            }

            for (int i = 0; i < c; i++)
            {
                if (ColliderDictionaryManager.Instance.TryGet<NetworkedPlayer>(areaOfEffectResults[i],
                    out hitPlayer_aoe))
                {
                    if (!hitPlayers.Contains(hitPlayer_aoe))
                    {
                        if (hitPlayer_aoe != null && !hitPlayer_aoe.IsTeammate(shooter))
                        {
                            // Line of sight is tested with a linecast against the obstacle layer
                            // to a point 0.6 units above the player's position; any obstacle in
                            // between blocks the damage.
                            if (!Physics.Linecast(transform.position,
                                hitPlayer_aoe.transform.position + Vector3.up * 0.6f, obstacleMask))
                            {
                                // Example: with damage 40, others take 40, while a shooter caught
                                // in the blast who passes the teammate check takes 4 (10%). The
                                // direction points away from the blast centre.
                                hitPlayer_aoe.photonView.RPC("MeleeHitCheck", PhotonTargets.All,
                                    (hitPlayer_aoe == shooter ? damage * 0.1f : damage),
                                    hitPlayer_aoe.transform.position,
                                    (hitPlayer_aoe.transform.position - transform.position).normalized,
                                    shooter.photonView.viewID,
                                    shooter.AiPhotonViewId(),
                                    (int) areaOfEffectPlayerEffect, effect);

                                // Added only after damage is sent, so a player shielded by an
                                // obstacle here can still be hit directly later.
                                hitPlayers.Add(hitPlayer_aoe);
                            }
                        }
                        else if (hitPlayer_aoe != null && shooter == NetworkedPlayer.myPlayer)
                        {
                            hitPlayer_aoe.ShowTeammateMarker();
                        }
                    }
                }
            }
        }
    }

    private void PlayBounceSound()
    {
        // Example: bounces 0.1 s apart produce one sound, while bounces 0.25 s apart produce two.
        if (Time.time - lastBounceSound < 0.2f)
        {
            return;
        }

        SoundManager.PlaySoundAt(bounceSound, transform.position, 1);
        lastBounceSound = Time.time;
    }

    /// <summary>
    /// Turning off the collider and freezing the body stops further hits and movement during the
    /// wait; trails stay on until after the wait so they can fade.
    /// </summary>
    private IEnumerator DelayThenDestroyPooled()
    {
        if (destroying)
        {
            yield break;
        }

        destroying = true;

        collider.enabled = false;
        rigidbody.constraints = RigidbodyConstraints.FreezeAll;

        foreach (var rend in meshRenderers)
        {
            rend.enabled = false;
        }

        if (objectToDestoryOnImpact != null)
        {
            objectToDestoryOnImpact.SetActive(false);
        }

        foreach (var system in particleSystems)
        {
            system.Stop();
        }

        // Waits destroyDelay so the stopped particles can finish; the 0.1f argument is passed to
        // Util.WaitForSeconds as given.
        yield return Util.WaitForSeconds(destroyDelay, 0.1f);

        foreach (var tr in trailRenderers)
        {
            tr.enabled = false;
        }

        DestroyPooled();
    }

    private void DestroyPooled()
    {
        // Collider, constraints and recycleTime are reset on every call, but the object returns to
        // the pool only while active is true.
        collidedWithPlayer = false;
        collider.enabled = true;
        rigidbody.constraints = RigidbodyConstraints.None;

        // Infinity keeps FixedUpdate from expiring the object while it is pooled.
        recycleTime = float.PositiveInfinity;

        if (!active)
        {
            return;
        }

        active = false;

        // Collisions are restored after the object is handed back; the ignoreColliders list itself
        // is cleared on the next Init.
        ObjectPoolManager.DestroyPooled(gameObject);

        if (ignoreColliders != null)
        {
            foreach (var col in ignoreColliders)
            {
                if (col != null)
                {
                    Physics.IgnoreCollision(collider, col, false);
                }
            }
        }

        // Clear removes leftover particles, so a reused projectile starts without old ones.
        foreach (var system in particleSystems)
        {
            if (system != null)
            {
                system.Clear();
            }
        }

        // Reset last, so a teardown started earlier stays blocked until this point.
        destroying = false;
    }
}

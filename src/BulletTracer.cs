/*
 * A pooled tracer that raycasts once along its forward axis to decide where it stops and whom it
 * hits, then flies there frame by frame. Cast runs the ray, applies any hit (mission credit, the
 * HitCheck RPC or a hologram hit) and stores explosionPoint and endPlane. Update then moves the
 * tracer at adjustedSpeed until it either passes the scaled range and fizzles, or would cross
 * endPlane and snaps to the impact point. Init zeroes adjustedSpeed, so calling it after Cast
 * would leave the tracer still. WaitThenDestroy timers wrapped in Jobs return the object to
 * ObjectPoolManager, and inUse lets only the first one that finishes do so.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public partial class BulletTracer : MonoBehaviour {
    public NetworkedPlayer shooter;
    public Weapon.WeaponDescriptor gunDescriptor;
    public bool silenced;
    public float damage;
    private float adjustedSpeed;
    /// <summary>
    /// Slot 0 holds the 3-second fallback timer from Init, and slot 1 holds the fizzle or impact
    /// timer. Both slots are killed and cleared when the object goes back to the pool.
    /// </summary>
    private Job[] destroyJobs = new Job[2];
    private bool doesRender;
    /// <summary>
    /// The world point where the tracer stops. It is the first accepted ray hit, or a point 100
    /// units ahead when no hit is accepted.
    /// </summary>
    private UnityEngine.Vector3 explosionPoint;
    /// <summary>
    /// This flag is set the first time distanceTravelled passes the scaled range. It keeps the
    /// fizzle branch from repeating and suppresses impact effects when the tracer reaches endPlane.
    /// </summary>
    private bool rangedOut;
    private float distanceTravelled;
    private TrailRenderer[] _trailRenderers;
    private TrailRenderer[] _basicTrailRenderers;
    private TrailRenderer[] _rangeTrailRenderers;
    private UnityEngine.ParticleSystem[] _particleSystems;
    private UnityEngine.ParticleSystem[] _basicParticleSystems;
    private UnityEngine.ParticleSystem[] _rangeParticleSystems;
    private bool hitPlayer;
    /// <summary>
    /// True from Init until the first WaitThenDestroy to finish its wait returns the object. Later
    /// timers see false and do nothing.
    /// </summary>
    private bool inUse;
    /// <summary>
    /// The plane through explosionPoint with forward as its normal. Update stops the tracer when
    /// its next position falls on the positive side.
    /// </summary>
    private UnityEngine.Plane endPlane;
    public float timeToLive;
    public GameSound hitSound;
    public float hitVolume;
    private NetworkedPlayer seekTarget;
    private bool doesHit;
    public float speed;
    public float range;
    public LayerMask layerMask;
    public GameObject basicEffect;
    public GameObject rangeEndEffect;
    public GameObject destroyEffect;
    public TrailRenderer trailRenderer;
    public Gradient regularGradient;
    public Gradient silencedGradient;
    public Animator animator;

    /// <summary>
    /// Each of these lazy getters caches its array on first access and never refreshes it. The
    /// lookup leaves out inactive children, so only children active at that moment are captured.
    /// </summary>
    private TrailRenderer[] trailRenderers {
        get {
            if(_trailRenderers == null) {
                _trailRenderers = GetComponentsInChildren<TrailRenderer>();
            }
            return _trailRenderers;
        }
    }

    private TrailRenderer[] basicTrailRenderers {
        get {
            if(_basicTrailRenderers == null) {
                _basicTrailRenderers = basicEffect.GetComponentsInChildren<TrailRenderer>();
            }

            return _basicTrailRenderers;
        }
    }

    private TrailRenderer[] rangeTrailRenderers {
        get {
            if (_rangeTrailRenderers == null) {
                _rangeTrailRenderers = rangeEndEffect.GetComponentsInChildren<TrailRenderer>();
            }

            return _rangeTrailRenderers;
        }
    }

    private ParticleSystem[] particleSystems {
        get {
            if(_particleSystems == null) {
                _particleSystems = GetComponentsInChildren<ParticleSystem>();
            }
            return _particleSystems;
        }
    }

    private ParticleSystem[] basicParticleSystems {
        get {
            if (_basicParticleSystems == null) {
                _basicParticleSystems = basicEffect.GetComponentsInChildren<ParticleSystem>();
            }

            return _basicParticleSystems;
        }
    }

    private ParticleSystem[] rangeParticleSystems {
        get {
            if (_rangeParticleSystems == null) {
                _rangeParticleSystems = rangeEndEffect.GetComponentsInChildren<ParticleSystem>();
            }

            return _rangeParticleSystems;
        }
    }

    protected virtual void Start() {

    }

    /// <summary>
    /// Resets per-shot state so a tracer taken from the pool starts clean. It also schedules a
    /// fallback return after 3 seconds that leaves particles running, so the object goes back even
    /// if no impact or fizzle ever schedules slot 1.
    /// </summary>
    public virtual void Init() {
        distanceTravelled = 0;
        adjustedSpeed = 0;
        hitPlayer = false;
        destroyJobs[0] = new Job(WaitThenDestroy(3f, false), true);
        inUse = true;
        rangedOut = false;
        basicEffect.SetActive(true);
        foreach(var trail in basicTrailRenderers) {
            trail.enabled = true;
        }
        foreach(var particle in basicParticleSystems) {
            particle.Play();
        }
        rangeEndEffect.SetActive(false);
        if (silenced) {
            trailRenderer.colorGradient = silencedGradient;
        } else {
            trailRenderer.colorGradient = regularGradient;
        }

        // The trail starts at zero width. WaitThenDestroy sets it back to zero before the object
        // is pooled.
        trailRenderer.widthMultiplier = 0;

        animator.SetTrigger("idle");
    }

    protected virtual void Update() {
        // Step length is speed times frame time. For example, a speed of 100 at a deltaTime of
        // 0.02 gives 2 units this frame.
        var step = Time.deltaTime * adjustedSpeed;
        var dir = transform.forward * step;
        distanceTravelled += step;
        // The authored range is scaled globally. A range of 30 with a multiplier of 1.5 allows 45
        // units.
        var range = this.range * GameController.GlobalWeaponRangeMultiplier;
        // The range test comes before the endPlane test, so a tracer that passes both in one frame
        // fizzles rather than impacts. After fizzling it keeps moving at 20% speed until it
        // crosses endPlane or the 0.2-second timer returns it.
        if (adjustedSpeed != 0 && distanceTravelled > range && !rangedOut) {
            destroyJobs[1] = new Job(WaitThenDestroy(0.2f, false), true);
            animator.SetTrigger("fizzle");
            rangedOut = true;
            adjustedSpeed *= 0.2f;
            if (doesRender) {
                rangeEndEffect.SetActive(true);
                foreach (var particle in rangeParticleSystems) {
                    particle.Play();
                }
            }
        } else if (adjustedSpeed != 0 && endPlane.GetSide(transform.position + dir)) {
            adjustedSpeed = 0;
            // The range-end particles are active only if the tracer fizzled earlier. They are
            // stopped here as it halts.
            if (rangeEndEffect.activeSelf) {
                foreach (var particle in rangeParticleSystems) {
                    particle.Stop();
                }
            }
            // A fizzled tracer just halts. Only one that reached its hit point without ranging out
            // snaps there, plays the hit sound and spawns the destroy effect.
            if (!rangedOut) {
                transform.position = explosionPoint;
                destroyJobs[1] = new Job(WaitThenDestroy(timeToLive, true), true);

                if (hitPlayer) {
                    SoundManager.PlaySoundAt(hitSound, explosionPoint, hitVolume);
                }

                if (destroyEffect != null) {
                    var inst = ObjectPoolManager.CreatePooled(destroyEffect, explosionPoint, transform.rotation);
                    if (inst != null) {
                        var effect = inst.GetComponent<ImpactEffect>();
                        if (effect != null) {
                            // The impact visual follows the same AR visibility decision that Cast
                            // made for the tracer.
                            effect.Impact(doesRender);
                        }
                    }
                }
            }
        } else {
            transform.position += dir;
        }
    }

    /// <summary>
    /// Picks the nearest other player inside a 30-degree cone around forward, measured on the
    /// horizontal plane because y is zeroed. That player must also be closer than the range still
    /// left. With a scaled range of 40 and 10 units travelled, a candidate must be nearer than 30.
    /// </summary>
    private void AcquireTarget() {
        NetworkedPlayer best = null;
        float bestDist = float.PositiveInfinity;
        Vector3 diff;
        var range = this.range * GameController.GlobalWeaponRangeMultiplier;
        foreach (NetworkedPlayer candidate in MatchManager.Instance().NetworkedPlayers()) {
            if (candidate == shooter || candidate == null) {
                continue;
            }

            diff = candidate.transform.position - transform.position;
            diff.y = 0;

            if (Vector3.Angle(transform.forward, diff) > 30) {
                continue;
            }

            if (diff.magnitude < (range - distanceTravelled) && diff.magnitude < bestDist) {
                best = candidate;
                bestDist = diff.magnitude;
            }
        }

        seekTarget = best;
    }

    /// <summary>
    /// The ray starts half a unit behind the tracer and reaches range + 2. Results are copied and
    /// sorted by distance because RaycastNonAlloc returns them unordered and at most
    /// hitResultsList.Length of them. The loop accepts the first hit that is neither ignored nor
    /// the shooter, and it returns there, so the tracer never passes through.
    /// </summary>
    public virtual void Cast(bool doesHit, RaycastHit[] hitResultsList, List<RaycastHit> hitResultsSortList, Collider[] ignore = null) {
        this.doesHit = doesHit;
        doesRender = true;
        rangedOut = false;
        adjustedSpeed = speed;
        var range = this.range * GameController.GlobalWeaponRangeMultiplier;
        var hitCount = Physics.RaycastNonAlloc(transform.position - transform.forward * 0.5f, transform.forward, hitResultsList, range + 2, (int)layerMask);
        hitResultsSortList.Clear();
        for (var i = 0; i < hitCount; i++) {
            hitResultsSortList.Add(hitResultsList[i]);
        }
        hitResultsSortList.Sort((h1, h2) => (h1.distance < h2.distance) ? -1 : ((h1.distance > h2.distance) ? 1 : 0));

        for (var i = 0; i < hitResultsSortList.Count; i++) {
            var hitResult = hitResultsSortList[i];
            var skip = false;
            if (ignore != null && ignore.Length > 0) {
                for (int j = 0; j < ignore.Length; j++) {
                    if (ignore[j] == hitResult.collider) {
                        skip = true;
                        break;
                    }
                }
            }
            if (skip) {
                continue;
            }
            NetworkedPlayer netPlayer;
            // Colliders not registered with the dictionary count as non-player hits.
            if (!ColliderDictionaryManager.Instance.TryGet(hitResult.collider, out netPlayer)) {
                netPlayer = null;
            }

            // if there is a net player, then we need to check for the current shooter as well, otherwise just checking for netPlayer is enough 
            if (netPlayer != null && netPlayer == shooter) {
                continue;
            }

            if (doesHit) {
                // A player hit needs photonViews on both sides. Otherwise the collider is checked
                // for a hologram instead. hitPlayer is set even beyond range, but damage and
                // mission credit apply only within range.
                if (netPlayer != null && netPlayer != shooter && netPlayer.photonView != null && shooter != null && shooter.photonView != null) {
                    hitPlayer = true;
                    if(hitResult.distance < range) {
                        // The kill category defaults to pistol and is overridden by the weapon
                        // type when a descriptor exists.
                        var killType = MissionGoal.PISTOL_KILLS;
                        if (gunDescriptor != null) {
                            switch (gunDescriptor.type) {
                                case Weapon.Type.LIGHT:
                                    killType = MissionGoal.SMG_KILLS;
                                    break;
                                case Weapon.Type.MEDIUM:
                                    killType = MissionGoal.SHOTGUN_KILLS;
                                    break;
                                case Weapon.Type.HEAVY:
                                    killType = MissionGoal.RIFLE_KILLS;
                                    break;
                            }
                        }
                        if (shooter == NetworkedPlayer.myPlayer) {
                            // Only the shooter's own client reports mission credit. A target whose
                            // view has no owner is credited against the master client.
                            MissionsManager.Instance().HitPlayer((netPlayer.photonView.owner == null ? PhotonNetwork.masterClient : netPlayer.photonView.owner), netPlayer.AiPhotonViewId(), killType);
                        }
                        // Opponents get a HitCheck RPC on all clients carrying damage, origin,
                        // direction, shooter ids and the weapon effect. A teammate instead only
                        // gets a marker on the shooter's own client.
                        if (!shooter.IsTeammate(netPlayer)) {
                            netPlayer.photonView.RPC("HitCheck", PhotonTargets.All, damage, transform.position, transform.forward, shooter.photonView.viewID, shooter.AiPhotonViewId(), gunDescriptor != null ? gunDescriptor.effect : Weapon.Effect.NONE);
                        } else if (shooter == NetworkedPlayer.myPlayer) {
                            netPlayer.ShowTeammateMarker();
                        }
                        // Flushes queued Photon messages now rather than waiting for the next send
                        // cycle.
                        PhotonNetwork.SendOutgoingCommands();
                    }
                } else {
                    var hologram = hitResult.collider.gameObject.GetComponentInParent<HologramEnemy>();
                    if(hologram != null && hitResult.distance < range) {
                        hologram.Hit();
                    }
                }
            }

            // A hit between range and range + 2 still becomes the stopping point but deals no
            // damage.
            explosionPoint = hitResult.point;
            endPlane = new Plane(transform.forward, hitResult.point);
            return;
        }

        // When no hit is accepted, the stopping point sits 100 units ahead regardless of range.
        // Only this path runs the AR cull test; hit paths keep doesRender true.
        explosionPoint = transform.position + (transform.forward * 100);
        endPlane = new Plane(transform.forward, explosionPoint);

        if (PlayAreaWall.ArCullTest(transform.position)) {
            doesRender = true;
        } else {
            doesRender = false;
        }

        // An unrendered tracer hides its basic trails and particles but still moves and times out
        // normally.
        if (!doesRender) {
            foreach(var trail in basicTrailRenderers) {
                trail.enabled = false;
            }
            foreach(var particle in basicParticleSystems) {
                particle.Stop();
            }
        }
    }

    /// <summary>
    /// The this == null and gameObject == null checks use Unity's overloaded equality to detect a
    /// destroyed object. If stopParticles is set, emission stops before the wait.
    /// </summary>
    protected IEnumerator WaitThenDestroy(float waitTime, bool stopParticles = true) {
        if(this == null) {
            yield break;
        }

        if(gameObject == null) {
            yield break;
        }
        if (stopParticles) {
            foreach (ParticleSystem particleSystem in particleSystems) {
                particleSystem.Stop();
            }
        }
        yield return Util.WaitForSeconds(waitTime, 0.1f);
        // The stale jobs are killed so that a timer left from this use cannot pool the tracer
        // again after the next Init sets inUse back to true.
        if (inUse) {
            foreach(var particle in particleSystems) {
                if(particle == null) {
                    continue;
                }
                particle.Stop();
                particle.Clear();
            }
            foreach(var trail in trailRenderers) {
                if(trail == null) {
                    continue;
                }
                trail.Clear();
                trail.enabled = false;
            }

            if(trailRenderer != null) {
                trailRenderer.widthMultiplier = 0;
            }

            // The object may have been destroyed during the wait, so it is checked again before
            // being pooled.
            if(this == null) {
                yield break;
            }

            if(gameObject == null) {
                yield break;
            }

            ObjectPoolManager.DestroyPooled(gameObject);
            inUse = false;
            for (int i = 0;  i < destroyJobs.Length; ++i) {
                if (destroyJobs[i] != null) {
                    destroyJobs[i].Kill();
                }
                destroyJobs[i] = null;
            }
        }
    }

    /// <summary>
    /// Stops the timer coroutines so none of them runs against a destroyed object.
    /// </summary>
    void OnDestroy() {
        StopAllCoroutines();
    }
}

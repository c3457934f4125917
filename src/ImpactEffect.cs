/*
 * A pooled impact effect. On enable it plays its particles and, one frame later, its sound unless
 * muted. muted is cleared after each enable, so muting affects only that enable. Impact shows or
 * hides the visual, and PreDestroy resets state before reuse.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public partial class ImpactEffect : DestroyAfter {
    public NetworkedPlayer parent;
    public bool muted;
    public GameObject visual;
    public bool parentToPlayer;
    private bool playingParticles;
    private UnityEngine.ParticleSystem[] _particleSystems;
    public GameSound impactSound;
    public float impactVolume;

    private ParticleSystem[] particleSystems {
        get {
            if (_particleSystems == null) {
                // The lookup includes inactive children, so every particle system is cached on
                // first access.
                _particleSystems = GetComponentsInChildren<ParticleSystem>(true);
            }
            return _particleSystems;
        }
    }

    public void Impact(bool render) {
        if(visual != null) {
            visual.SetActive(render);
        }
    }

    public ImpactEffect() {
        impactSound = GameSound.Menu_Error;
        impactVolume = 1.0f;
    }

    void OnEnable() {
        foreach (ParticleSystem particle in particleSystems) {
            particle.Play();
        }
        playingParticles = true;
        StartCoroutine(PlaySound());
    }

    IEnumerator PlaySound() {
        // Waiting one frame means a position or muted flag set right after enabling still takes
        // effect.
        yield return null;
        if (!muted) {
            SoundManager.PlaySoundAt(impactSound, transform.position, impactVolume);
        }
        muted = false;
    }

    protected override void PreDestroy() {
        muted = false;
        foreach (ParticleSystem particle in particleSystems) {
            particle.Stop();
        }
        playingParticles = false;
        parent = null;
    }

    /// <summary>
    /// While parentToPlayer is set, the effect follows a living parent. Once the parent dies or is
    /// cleared, the particles are stopped once, and playingParticles keeps that from repeating.
    /// </summary>
    void LateUpdate() {
        if(parentToPlayer) {
            if(parent != null && parent.IsAlive()) {
                transform.position = parent.transform.position;
            } else if(playingParticles) {
                foreach (ParticleSystem particle in particleSystems) {
                    particle.Stop();
                }
                playingParticles = false;
            }
        }
    }
}

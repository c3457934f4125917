/*
 * Coroutines for a networked player: a repeating owner-side check, timed mount and dismount moves
 * onto and off a dino, a lunge, an emote, delayed spawning, a slowdown of game time and a particle
 * stop. Mounting and dismounting share the _mounting flag, so only one of them runs at once.
 * Mounting creates baseDinoObj as a child of the player, and dismounting removes it. _lunging and
 * _emoting guard their coroutines the same way. Each guard is set at the start and cleared on most
 * exits.
 */
using System.Linq;
using System.Collections.Generic;
using System.Collections;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.UI;
using CodeStage.AntiCheat.ObscuredTypes;
using Photon;

public partial class NetworkedPlayer : PunBehaviour
{
    /// <summary>
    /// Loops for the object's whole life. Every wait, only the owning client acts, and it calls
    /// MakeDrops whenever Crate() returns null.
    /// </summary>
    IEnumerator FireCanRestartCoroutine()
    {
        while (true)
        {
            yield return Util.WaitForSeconds(3f, 0.1f);
            if (photonView.isMine)
            {
                if (Crate() == null)
                { 
                    MakeDrops();
                }
            }
        }
    }

    /// <summary>
    /// local player mounting a dino
    /// </summary>
    IEnumerator MountingDino(RangedAttackHandler dino, float duration)
    {
        // A mount or dismount already running, or a missing body, cancels this one before the flag
        // is taken.
        if (_mounting || body == null || body.bodyPivot == null)
            yield break;
        _mounting = true;
		
		yield return Util.WaitForSeconds(0.1f, 0.1f);

        // The body can be destroyed during the short wait, so it is checked again, and the flag is
        // released before leaving.
        if (body == null || body.bodyPivot == null)
        {
            _mounting = false;
            yield break;
        }

        /**************************************************
         * The Actual Anim Start
         * ************************************************/
        AnimTransition(AnimationState.MOUNT_DINO, true);
        // Spawn in base dino
        if (baseDinoObj != null)
            ObjectPoolManager.DestroyPooled(baseDinoObj.gameObject);
        // The local dino copy starts at the world dino's pose and health. It is parented with
        // world position kept, so it does not jump when attached.
        baseDinoObj = Instantiate(dino.basePrefab, dino.transform.position, dino.transform.rotation).GetComponent<BaseDinosaur>();
        baseDinoObj.transform.localScale = Vector3.one;
        baseDinoObj.transform.SetParent(transform, true);
        baseDinoObj.health = dino.currentHealth;
        fireEffect.SetDino(baseDinoObj);
        baseDinoObj.ToggleColliders(false);
        baseDinoObj.SetWorldCounterpart(dino);
        dino.MatchAnimations(baseDinoObj, false);

        Util.MaximizeBoundsForAR(baseDinoObj.gameObject);

        // The copy's world pose is captured here so the loop below can pin it. As a child of the
        // player it would otherwise be carried along while the player moves.
        Vector3 dinoPositionOverride = baseDinoObj.transform.position;
        Quaternion dinoRotationOverride = baseDinoObj.transform.rotation;

        // Mount the dino
        SetDino(dino);
        if (this == myPlayer)
            UIManager.Instance().SetDinoPrompt(null);

        // this whole block maps the player from origin to dino over duration seconds
        float startTime = Time.time;
        float endTime = startTime + duration;
        Vector3 startPos = transform.position;
        Vector3 playerEndPosition = dino.transform.position;
        Quaternion startBodyRot = body.bodyPivot.rotation;
        Quaternion playerEndRotation = dino.transform.rotation;
        float startLegHeight = 0;
        float saddleHeight = baseDinoObj.saddleTransform.position.y + baseDinoObj.saddleOffset;
        // Moves the player root, body rotation and body height together over duration seconds. For
        // example, with duration 1 and 0.5 s elapsed, the root is halfway to the dino and the body
        // is halfway up to the saddle.
        while (Time.time < endTime)
        {
            if (!IsAlive() || body == null || body.bodyPivot == null || photonView == null)
            {
                _mounting = false;
                yield break;
            }

            // The saddle height is read again each frame, so the lerp aims at where the saddle
            // currently is.
            saddleHeight = baseDinoObj.saddleTransform.position.y + baseDinoObj.saddleOffset;

            // InverseLerp clamps to 0..1, so t goes from 0 to 1 over duration. For example,
            // with a width of 0.5, t is 0.5 at 0.25 s.
            transform.position = Vector3.Lerp(startPos, playerEndPosition, Mathf.InverseLerp(startTime, endTime, Time.time));
            bodyRotation = Quaternion.Slerp(startBodyRot, playerEndRotation, Mathf.InverseLerp(startTime, endTime, Time.time));
            body.bodyPivot.rotation = bodyRotation;
            body.legsPivot.rotation = body.bodyPivot.rotation;
            body.transform.position = new Vector3(body.transform.position.x, Mathf.Lerp(startLegHeight, saddleHeight, Mathf.InverseLerp(startTime, endTime, Time.time)), body.transform.position.z);
            ForcePlacement();

            baseDinoObj.transform.position = dinoPositionOverride;
            baseDinoObj.transform.rotation = dinoRotationOverride;

            yield return null;
        }

        // After the loop, the end pose is set exactly, because the last frame's t may be below 1.
        saddleHeight = baseDinoObj.saddleTransform.position.y + baseDinoObj.saddleOffset;

        transform.position = playerEndPosition;
        bodyRotation = playerEndRotation;
        body.bodyPivot.rotation = bodyRotation;
        body.transform.position = new Vector3(body.transform.position.x, saddleHeight, body.transform.position.z);

        baseDinoObj.transform.position = dinoPositionOverride;
        baseDinoObj.transform.rotation = dinoRotationOverride;

        yield return Util.WaitForSeconds(0.1f, 0.1f);

        _mounting = false;
        saddleHeight = baseDinoObj.saddleTransform.position.y + baseDinoObj.saddleOffset;
        // The root is dropped to y 0 while the body keeps the saddle height. The copy is then
        // snapped onto the player's origin with localPosition zero.
        transform.position = new Vector3(transform.position.x, 0, transform.position.z);
        body.transform.position = new Vector3(body.transform.position.x, saddleHeight, body.transform.position.z);
        baseDinoObj.transform.localPosition = Vector3.zero;

        AnimTransition(AnimationState.IDLE, true);
        UpdateCachedInfo();
    }



    IEnumerator LungeForward(float distance, float speed)
    {
        if (_lunging || body == null || body.bodyPivot == null)
            yield break;
        _lunging = true;
        Vector3 start = transform.position;
        // The target is distance units along the body's facing.
        Vector3 end = transform.position + body.bodyPivot.forward * distance;

        NavMeshHit hit;
        // NavMesh.Raycast returns true when the straight path is blocked, and hit.position is then
        // the blocking point, so the lunge stops there.
        if (NavMesh.Raycast(start, end, out hit, NavMeshHandler.AreaMask(navGroup)))
        {
            end = hit.position;
        }

        // The target is put on the y 0 plane, so the lunge also levels the root.
        end.y = 0;
        // The loop ends only when the position equals end exactly, which MoveTowards reaches once
        // the step covers the gap. Speed must be positive, or the loop ends only when the player
        // dies.
        while (transform.position != end)
        {
            if (!IsAlive())
            {
                _lunging = false;
                yield break;
            }
            transform.position = Vector3.MoveTowards(transform.position, end, speed * Time.deltaTime);
            yield return null;
        }
        _lunging = false;
    }

    IEnumerator PlayEmote(int emoteType)
    {
        if (_emoting || body == null || body.bodyPivot == null || body.bodyPivotAnim == null || body.legsPivot == null || IsOnDino())
        {
            Util.LogErrorFormat("ABORTING emote player is already emoting or the body is missing references");
            yield break;
        }
        
        _emoting = true;

        Util.LogFormat("Setting up EMOTE rotations");

        // The facing is flattened to the horizontal plane, so the root turns to face that way
        // without any tilt.
        Quaternion rot = Quaternion.LookRotation(new Vector3(body.bodyPivot.forward.x, 0, body.bodyPivot.forward.z));
        // The local pivot rotations are saved so they can be restored once the emote ends.
        Quaternion bodyRot = body.bodyPivot.localRotation;
        Quaternion legRot = body.legsPivot.localRotation;

        transform.rotation = rot;

        yield return Util.WaitForSeconds(0.1f, 0.1f);

        Util.LogFormat("Setting animator 'EmoteType' integer to {0} and 'Emote' trigger to TRUE", emoteType);

        animator.SetInteger("EmoteType", emoteType);
        animator.SetTrigger("Emote");

        // Statistics
        emoteCount += 1;

        // Waits for the effect's duration plus 0.1 s, or 1 s when there is no effect. For example,
        // an effect lasting 2 s gives a wait of 2.1 s.
        yield return Util.WaitForSeconds(emoteEffect != null ? emoteEffect.duration + 0.1f : 1f, 0.1f);

        // If the player died during the emote, the coroutine stops here, before the state and
        // rotations are restored.
        if (isDead)
            yield break;

        animationState = NetworkedPlayer.AnimationState.NONE;

        _emoting = false;

        // One frame passes after the flag clears and before the rotations are restored.
        yield return null;

        Util.LogFormat("Resetting EMOTE rotations");

        transform.rotation = Quaternion.identity;
        body.legsPivot.localRotation = legRot;
        body.bodyPivot.localRotation = bodyRot;
    }

    IEnumerator WaitThenSpawn(float waitTime)
    {
        // Unity's WaitForSeconds uses scaled time, so a slowed timeScale stretches this wait.
        yield return new WaitForSeconds(waitTime);
        Spawn();
    }

    IEnumerator WaitForBodyThenSpawn(Vector3 position, Quaternion rotation, float timeout)
    {
        float giveUpTime = Time.time + timeout;
        // Polls once per frame until a body exists or the timeout passes. With a timeout of zero
        // or less, only a body that already exists allows a spawn.
        while (body == null && Time.time < giveUpTime)
        {
            yield return null;
        }
        // If the timeout passes with no body, nothing spawns.
        if (body != null)
            SpawnRPC(position, rotation);
    }

    IEnumerator SlowTime()
    {
        UIManager.Instance().HideGameplayUI();
        // Each frame removes a fraction 5 × unscaledDeltaTime of what remains of timeScale. At 60
        // fps that is about 8.3%, so 1.0 becomes about 0.917. Unscaled time is used because scaled
        // time shrinks as the scale drops. The loop exits only when timeScale is exactly zero.
        while(Time.timeScale != 0)
        {
            Time.timeScale = Mathf.Lerp(Time.timeScale, 0, 5 * Time.unscaledDeltaTime);
            yield return null;
        }
    }

    IEnumerator WaitAndPlayParticles(float waitTime, ParticleSystem p, bool clearParticles)
    {
        p.Stop();
        if (clearParticles)
            p.Clear();
        // Stop is issued again each frame until the system reports it is no longer playing.
        while(p.isPlaying)
        {
            p.Stop();
            if (clearParticles)
                p.Clear();
            yield return null;
        }
    }

    IEnumerator DisabledThrowableReminder()
    {
        // Ends on its first step without doing anything.
        yield break;
    }

    IEnumerator DismountingDino(Vector3 playerPosition, Quaternion playerRotation, Vector3 dismountPosition, Quaternion dismountRotation, float duration, float dinoHealth)
    {
        if (_mounting || body == null || body.bodyPivot == null)
            yield break;
        _mounting = true;

        yield return Util.WaitForSeconds(0.1f, 0.1f);

        // Start anim
        AnimTransition(AnimationState.DISMOUNT_DINO, true);
        yield return Util.WaitForSeconds(0.1f, 0.1f);

        // Then update
        transform.position = playerPosition;
        if (body != null && body.bodyPivot != null)
        {
            bodyRotation = playerRotation;
            body.bodyPivot.rotation = bodyRotation;
        }
        ForcePlacement();

        // Overrides
        Vector3 startPos = playerPosition;
        Vector3 endPos = dismountPosition;
        Quaternion startRot = playerRotation;
        Quaternion endQuat = dismountRotation;
        float startLegHeight = 0;
        float endLegHeight = 0;

        // Without a local dino copy there is nothing to animate, so the dino links are cleared and
        // the flag is released at once.
        if (baseDinoObj == null)
        {
            SetDino(null);
            fireEffect.SetDino(null);
            _mounting = false;
            yield break;
        }

        // The slide starts at saddle height only while still mounted. Otherwise it starts at 0,
        // and it always ends at 0.
        if (IsOnDino()) startLegHeight = baseDinoObj.saddleTransform.position.y + baseDinoObj.saddleOffset;

        // Just in case we're dying...
        if (baseDinoObj == null) yield break;

        float startTime = Time.time;
        float endTime = startTime + duration;
        Vector3 dinoPositionOverride = baseDinoObj.transform.position;
        Quaternion dinoRotationOverride = baseDinoObj.transform.rotation;

        // Death State
        if (dinoHealth <= 0)
        {
            baseDinoObj.DropRagdoll(Vector3.zero, transform.position, transform.rotation);
            ObjectPoolManager.DestroyPooled(baseDinoObj.gameObject);
        }

        while (Time.time < endTime)
        {
            if (!IsAlive() || body == null || body.bodyPivot == null || photonView == null)
            {
                _mounting = false;
                yield break;
            }

            transform.position = Vector3.Lerp(startPos, endPos, Mathf.InverseLerp(startTime, endTime, Time.time));
            bodyRotation = Quaternion.Slerp(startRot, endQuat, Mathf.InverseLerp(startTime, endTime, Time.time));
            body.bodyPivot.rotation = bodyRotation;
            body.legsPivot.rotation = body.bodyPivot.rotation;
            body.transform.position = new Vector3(body.transform.position.x, Mathf.Lerp(startLegHeight, endLegHeight, Mathf.InverseLerp(startTime, endTime, Time.time)), body.transform.position.z);
            ForcePlacement();

            // a simple override to make sure the dino does not move and players dismount first (awkward overlap)
            if (baseDinoObj != null)
            {
                baseDinoObj.transform.position = dinoPositionOverride;
                baseDinoObj.transform.rotation = dinoRotationOverride;
            }

            // The world dino is also held at the captured pose each frame while the rider is still
            // linked to it.
            if (IsOnDino())
                currentDino.ForcePlacement(dinoPositionOverride, dinoRotationOverride);

            yield return null;
        }

        transform.position = endPos;
        bodyRotation = endQuat;
        body.bodyPivot.rotation = bodyRotation;
        // A local position of zero puts the body back on the player's root, undoing the saddle
        // offset.
        body.transform.localPosition = new Vector3(0, 0, 0);

        if (baseDinoObj != null)
        {
            baseDinoObj.transform.position = dinoPositionOverride;
            baseDinoObj.transform.rotation = dinoRotationOverride;
        }

        if (IsOnDino())
            currentDino.ForcePlacement(dinoPositionOverride, dinoRotationOverride);

        // The dino links are cleared first. The copy is removed one frame later.
        SetDino(null);
        fireEffect.SetDino(null);

        yield return null;

        if (baseDinoObj != null)
            ObjectPoolManager.DestroyPooled(baseDinoObj.gameObject);

        yield return Util.WaitForSeconds(0.1f, 0.1f);

        _mounting = false;
        AnimTransition(AnimationState.IDLE, true);
        UpdateCachedInfo();
    }
}

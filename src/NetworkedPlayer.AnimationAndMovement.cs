/*
 * Runs a player's movement, aiming, syncing and animation for each frame. InputMovement reads the
 * sticks, steers around nearby players, keeps the position on the navmesh, turns the body pivot,
 * starts and stops the fire effect over RPC, and stores moveOffset and attackOffset for
 * CameraOffset. SyncedMovement moves a remote copy toward its network-synced pose. AnimTransition
 * maps abstract states onto Animator triggers and bools, using the trigger names
 * UpdateAnimationTriggers picks. Run speed drops through SlowRunSpeed and recovers in
 * UpdateRunSpeed once the stun time set by ApplyWeaponEffect has passed.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Photon;

public partial class NetworkedPlayer : Photon.PunBehaviour {

  /// <summary>
  /// Looks up the first Animator under the body lazily and caches it; while body is null it returns
  /// null and retries on the next access.
  /// </summary>
  protected Animator animator {
    get {
      if (_animator == null && body != null) {
        _animator = body.GetComponentInChildren<Animator>();
      }
      return _animator;
    }
  }

  /// <summary>
  /// Picks the idle and run trigger names for the current weapon: null or unarmed, heavy, or the
  /// default set. It then flags the next AnimTransition as forced, so the new trigger fires even if
  /// the state has not changed.
  /// </summary>
  protected void UpdateAnimationTriggers() {
    if (currentWeaponDescriptor == null || currentWeaponDescriptor.IsUnarmed()) {
      _idleTrigger = "idleUnarmed";
      _runTrigger = "RunUnarmed";
    } else if (currentWeaponDescriptor.IsHeavy()) {
      _idleTrigger = "idleHeavy";
      _runTrigger = "RunHeavy";
    } else {
      _idleTrigger = "idle";
      _runTrigger = "run";
    }
    _forceNextTransition = true;
  }

  protected void AnimTransition(AnimationState state, bool force = false) {
    // While hidden nothing is played or recorded, so animationState and lastStateChange keep their
    // old values.
    if (! isVisible)
      return;
    // When riding, the request also goes to the dino, and the player's own state is rewritten.
    // Mount and dismount pass through, HEALING becomes HEAL_DINO, and anything else becomes
    // RIDE_DINO unless mounting. Non-forced requests made while mounting are dropped.
    if (IsOnDino()) {
      if (_mounting && !force)
        return;
      if (baseDinoObj != null) {
        baseDinoObj.AnimTransition(state, force);
      }
      switch(state) {
      case AnimationState.MOUNT_DINO: case AnimationState.DISMOUNT_DINO: break;
      case AnimationState.HEALING: state = AnimationState.HEAL_DINO; break;
      default: 
        if (!_mounting) {
          state = AnimationState.RIDE_DINO;
        }
        break;
      }
    }
    // The one-shot flag from UpdateAnimationTriggers or the sanity check is used up here.
    if (_forceNextTransition) {
      force = true;
      _forceNextTransition = false;
    }

    // If RUN is asked for while layer 0 still shows an idle state, this schedules a forced
    // transition for the next call, at most once per second. Without it the same-state check below
    // would keep the stuck idle.
    if (state == AnimationState.RUN && Time.time >= _nextAnimSanityCheck && animator != null) {
      if (animator.GetCurrentAnimatorStateInfo(0).IsName("characterIdle") ||
        animator.GetCurrentAnimatorStateInfo(0).IsName("characterIdle_Unarmed") || animator.GetCurrentAnimatorStateInfo(0).IsName("characterIdle_Heavy")) {
        _forceNextTransition = true;
        _nextAnimSanityCheck = Time.time + 1.0f;
      }
    }

    // Repeated states are ignored, and changes less than tickRate after the last one are dropped
    // unless forced. If tickRate were 0.1, a change at 5.05 after one at 5.00 would be skipped.
    if (animationState == state && !force)
      return;
    if (Time.time - lastStateChange < tickRate && !force)
      return;
    if (animator != null) {
      // Shooting is true for idle-shoot and walk states only when the attack animation type is
      // SHOOT. Otherwise IDLE_SHOOT falls back to IDLE, so the plain idle trigger plays.
      switch(state) {
      case AnimationState.IDLE_SHOOT: case AnimationState.WALK_LEFT: case AnimationState.WALK_RIGHT: case AnimationState.WALK_FORWARD: case AnimationState.WALK_BACKWARD:
        if (fireEffect.AttackAnimationType() == E_ATTACK_ANIMATION_TYPE.SHOOT) {
          animator.SetBool("Shooting", true);
        } else {
          animator.SetBool("Shooting", false);
          if (state == AnimationState.IDLE_SHOOT) {
            state = AnimationState.IDLE;
          }
        }
        break;
      default:
        animator.SetBool("Shooting", false);
        break;
      }
      // Movement and mount states clear PickingUp; pickup and heal states set it. InputMovement
      // reads PickingUp to freeze movement. IDLE and THROW leave it unchanged.
      switch(state) {
      case AnimationState.IDLE:
        animator.SetTrigger(_idleTrigger);
        break;
      case AnimationState.IDLE_SHOOT:
        animator.SetBool("PickingUp", false);
        animator.SetTrigger("idleShoot");
        break;
      case AnimationState.WALK_FORWARD:
        animator.SetBool("PickingUp", false);
        animator.SetTrigger("walk");
        break;
      case AnimationState.WALK_BACKWARD:
        animator.SetBool("PickingUp", false);
        animator.SetTrigger("walk");
        break;
      case AnimationState.WALK_LEFT:
        animator.SetBool("PickingUp", false);
        animator.SetTrigger("walkLeft");
        break;
      case AnimationState.WALK_RIGHT:
        animator.SetBool("PickingUp", false);
        animator.SetTrigger("walkRight");
        break;
      case AnimationState.RUN:
        animator.SetBool("PickingUp", false);
        animator.SetTrigger(_runTrigger);
        break;
      case AnimationState.THROW:
        animator.SetTrigger("Throw");
        break;
      case AnimationState.PICKUPGUN:
        animator.SetBool("PickingUp", true);
        animator.SetTrigger("PickupGun");
        break;
      case AnimationState.PICKUPOTHER:
        animator.SetBool("PickingUp", true);
        animator.SetTrigger("PickupOther");
        break;
      case AnimationState.LANDING:
        // InAir is set true here and is not cleared anywhere in this file.
        animator.SetBool("InAir", true);
        animator.SetTrigger("Landing");
        break;
      case AnimationState.HEALING:
        animator.SetBool("PickingUp", true);
        animator.SetTrigger("Heal");
        break;
      case AnimationState.HEAL_DINO:
        animator.SetBool("PickingUp", true);
        animator.SetTrigger("HealOnDino");
        break;
      case AnimationState.MOUNT_DINO:
        animator.SetBool("PickingUp", false);
        animator.SetTrigger("Mount");
        SoundManager.PlaySoundAt(GameSound.Gameplay_Mount, this.transform.position);
        break;
      case AnimationState.DISMOUNT_DINO:
        animator.SetBool("PickingUp", false);
        animator.SetTrigger("Dismount");
        SoundManager.PlaySoundAt(GameSound.Gameplay_Dismount, this.transform.position);
        break;
      case AnimationState.RIDE_DINO:
        if (this == myPlayer) {
          Util.LogFormat("Setting dino riding trigger while " + (_mounting ? "YES" : "NOT") + " mounting and " + (currentDino != null ? "YES" : "NO") + " dinosaur");
        }
        animator.SetBool("PickingUp", false);
        animator.SetTrigger("Riding");
        break;
      }
    }
    // The state and time are recorded even with no animator, so the throttle still applies.
    animationState = state;
    lastStateChange = Time.time;
  }

  protected void SlowRunSpeed() {
    // The penalty is clamped so speed stays within 0 to runSpeed. With runSpeed 6 and a penalty of
    // 0.25 it is 4.5; a penalty above 1 gives 0.
    modifiedRunSpeed = runSpeed * Mathf.Clamp01(1.0f - ServerSideSettings.CurrentSettings().hitSpeedPenalty);
  }

  protected void ApplyWeaponEffect(Weapon.Effect effect, int shooterId, int shooterAiPhotonViewId) {
    switch(effect) {
    // Only STUN changes anything. It holds the slowed speed for one second through UpdateRunSpeed.
    case Weapon.Effect.STUN:
      stunEndTime = Time.time + 1.0f;
      break;
    }
  }

  protected void UpdateRunSpeed() {
    // After the stun ends, this closes 5·deltaTime of the remaining gap each frame, about 8% per
    // frame at 60 fps.
    if (modifiedRunSpeed != runSpeed) {
      if (Time.time > stunEndTime) {
        modifiedRunSpeed = Mathf.Lerp(modifiedRunSpeed, runSpeed, 5.0f * Time.deltaTime);
      }
    }
  }

  protected float RunSpeed() {
    return modifiedRunSpeed;
  }

  /// <summary>
  /// Used while aiming strictly. On a dino it equals the run speed; otherwise it depends on whether
  /// the weapon is melee.
  /// </summary>
  protected float WalkSpeed() {
    if (IsOnDino()) {
      return RunSpeed();
    } else if (currentWeaponDescriptor != null && currentWeaponDescriptor.type == Weapon.Type.MELEE) {
      return walkSpeed_melee;
    } else {
      return walkSpeed_range;
    }
  }

  public float PreferredDinoDistance() {
    if (baseDinoObj != null) {
      return baseDinoObj.preferredDistance;
    }
    // Distance used when there is no base dino object.
    return 5.0f;
  }

  public bool MeleeDistance(out float distance) {
    if (currentWeaponDescriptor != null && currentWeaponDescriptor.type == Weapon.Type.MELEE) {
      // Melee reach plus a 0.5 margin. Non-melee weapons return false with 0.
      distance = currentWeaponDescriptor._actualMeleeReach + 0.5f;
      return true;
    }
    distance = 0.0f;
    return false;
  }
  private void InputMovement() {
    // Taken before the lock check, so it is updated even on frames where movement is locked.
    lastBodyRotation = (body != null && body.bodyPivot != null) ? body.bodyPivot.rotation : Quaternion.identity;
    if (MovementLocked()) {
      return;
    }
    bool melee = false;
    Weapon.WeaponDescriptor wd = currentWeaponDescriptor;
    if (wd != null && wd.type == Weapon.Type.MELEE) {
      melee = true;
    }
    Vector2 attackInput = InputManager.AttackInput();
    if (IsOnDino()) {
      attackInput = Vector2.zero;
    }
    Vector3 move = Vector3.zero;
    Quaternion newBodyRotation = Quaternion.identity;
    bool skipBodyPivot = false;
    // The stick's y maps to world z and is normalized, so diagonals are no faster than straight
    // moves.
    if (InputManager.MoveInput() != Vector2.zero) {
      Vector3 movement = new Vector3(InputManager.MoveInput().x, 0.0f, InputManager.MoveInput().y);
      movement.Normalize();
      move += movement;
    }
    move.Normalize();
    // The PickingUp bool, set by pickup and heal transitions, pins the player in place.
    if (animator != null && animator.GetBool("PickingUp"))
      move = Vector3.zero;
    // Steers around other living players within their radius plus navRadius. radiusDelta is not
    // normalized, so the dot test grows with distance. At 1.5 apart it fires when the move is
    // within about 60° of the other player, and the move is projected onto the perpendicular. Only
    // the first match is used.
    foreach (KeyValuePair<NetworkedPlayer, float> pair in radii) {
      if (pair.Key != null && pair.Key != this && pair.Key.IsAlive()) {
        radiusDelta = transform.position - pair.Key.transform.position;
        if (radiusDelta.magnitude <= pair.Value + navRadius) {
          if (Vector3.Dot(move, -radiusDelta) > 0.75f) {
            Vector3 proj = Vector3.Project(move, Quaternion.Euler(0, 90, 0) * radiusDelta);
            move = proj.normalized;
            move.y = 0;
            break;
          }
        }
      }
    }
    if (move != Vector3.zero) {
      moveOffset = move;
    } else {
      moveOffset = Vector3.zero;
    }
    // Walk speed applies while aiming strictly, run speed otherwise.
    float intendedSpeed = (ShouldBeAimingStrict() ? WalkSpeed() : RunSpeed());
    lastUpdate = Time.time;
    // Distance for this frame. For example, speed 6 × multiplier 1 × dt 0.02 gives 0.12, which
    // becomes a 0.18 tolerance after the 1.5 scale.
    intendedDist = intendedSpeed * SpeedMultiplier() * Time.deltaTime;
    Vector3 intended = move * intendedDist;
    Vector3 destination = transform.position + intended;
    intendedDist *= 1.5f;
    if (body != null && body.bodyPivot != null) {
      // The first argument is the target and the second the current rotation, so a higher t keeps
      // more of the current facing. It uses 0.9 within 0.5 s of aiming, footstepDivisor while
      // moving, and 0.7 while still.
      newBodyRotation = Quaternion.Slerp(
        move == Vector3.zero ? body.bodyPivot.rotation : Quaternion.LookRotation(intended.normalized, Vector3.up),
        body.bodyPivot.rotation, (Time.time < lastAim + 0.5f) ? 0.9f : ((move != Vector3.zero) ? footstepDivisor : 0.7f));
    } else {
      newBodyRotation = Quaternion.identity;
    }
    if (_mounting) {
      // Starts the 3-second grace period for the off-navmesh check below.
      lastTimeMounting = Time.time; 
    }
    Vector3 moveTowards = destination;
    // With no navmesh within 4 units the player stays put. A snap point more than 3 units away
    // outside the grace period kills the player on all clients, and commands are flushed at once
    // before returning.
    bool hitNavmesh = NavMeshHandler.SamplePosition(destination, out navMeshHit0, 4.0f, navGroup);
    if (!hitNavmesh) {
      Util.LogFormat("NOT ON NAVMESH. position = {0}, nextPosition = {1}", transform.position, destination);
      moveTowards = transform.position;
    } else {
      if (navMeshHit0.distance > 3.0f && Time.time - lastTimeMounting >= 3.0f) {
        photonView.RPC("Die", PhotonTargets.All, Vector3.zero, 0f);
        PhotonNetwork.SendOutgoingCommands();
        return;
      }
      // On long frames, or when the snap point is beyond the tolerance, a navmesh raycast stops
      // the move at any edge it hits. Short, nearby moves take the sampled point directly.
      if (Time.deltaTime >= 0.09f) {
        if (UnityEngine.AI.NavMesh.Raycast(transform.position, navMeshHit0.position, out navMeshHit1, -1)) {
          moveTowards = navMeshHit1.position;
        } else {
          moveTowards = navMeshHit0.position;
        }
      } else if (Vector3.Distance(transform.position, navMeshHit0.position) > intendedDist) {
        if (UnityEngine.AI.NavMesh.Raycast(transform.position, navMeshHit0.position, out navMeshHit1, -1)) {
          moveTowards = navMeshHit1.position;
        } else {
          moveTowards = navMeshHit0.position;
        }
      } else {
        moveTowards = navMeshHit0.position;
      }
    }
    if (tutorialManager != null) {
      tutorialManager.PlayerMoved(Vector3.Distance(transform.position, moveTowards));
      if (fireEffect.IsPlaying()) {
        tutorialManager.PlayerShot(Time.deltaTime);
      }
    }
    transform.position = moveTowards;
    if (attackInput != Vector2.zero) {
      // The fire effect is started on every client when it is allowed to start.
      if (fireEffect.CanStart()) {
        photonView.RPC("StartFireEffect", PhotonTargets.All);
      }
      if (IsOnDino()) {
        attackInput = Vector2.zero;
      } else {
        if (body != null && body.bodyPivot != null) {
          // Stick aim assist searches a 6-unit sphere centered 6 units ahead along the stick, or
          // on the player for melee. It takes the first player within aimAssistAngle of the stick
          // direction. The count is capped at the buffer length.
          if (Time.time >= nextAimAssist) {
            aimAssistTarget = null;
            numAimAssistTargets = Physics.OverlapSphereNonAlloc(transform.position + (melee ? Vector3.zero : (new Vector3(attackInput.x, 0f, attackInput.y).normalized * 6f)), 6f, aimAssistTargets, (int)grenadeTargetMask);
            if (numAimAssistTargets > aimAssistTargets.Length) {
              numAimAssistTargets = aimAssistTargets.Length;
            }
            ColliderDictionaryManager colMan = ColliderDictionaryManager.Instance;
            for (int i = 0;i < numAimAssistTargets; i++) {
              NetworkedPlayer np;
              if (colMan.TryGet<NetworkedPlayer>(aimAssistTargets[i], out np) && np != myPlayer) {
                if (Vector2.Angle(attackInput, new Vector2(np.transform.position.x - transform.position.x, np.transform.position.z - transform.position.z)) > aimAssistAngle) {
                  continue;
                }
                aimAssistTarget = np;
                break;
              }
            }
          }
          // aimSpeed eases toward 15; the hold branch below resets it to 0 when the target
          // changes.
          if (aimSpeed != 15f) {
            aimSpeed = Mathf.Lerp(aimSpeed, 15f, 15f * Time.deltaTime);
          }
          if (aimAssistTarget != null) {
            // AutoAimRotation also overwrites attackInput, so attackOffset follows the target.
            body.bodyPivot.rotation = Quaternion.Slerp(body.bodyPivot.rotation, AutoAimRotation(aimAssistTarget, out attackInput), aimSpeed * Time.deltaTime);
          } else {
            body.bodyPivot.rotation = Quaternion.Slerp(body.bodyPivot.rotation, Quaternion.LookRotation(new Vector3(attackInput.x, 0, attackInput.y), Vector3.up), aimSpeed * Time.deltaTime);
          }
        }
        if (Time.time > nextFire) {
          nextFire = Time.time;
          delayedFire = Vector3.zero;
          // lastAim keeps the body facing the aim direction for 0.5 s in the rotation blend above.
          lastAim = Time.time;
        }
        attackOffset = (new Vector3(attackInput.x, 0f, attackInput.y)).normalized;
      }
    } else {
      // Releasing the stick stops a playing fire effect on all clients and clears the camera's
      // attack lean.
      if (fireEffect.IsPlaying()) {
        photonView.RPC("StopFireEffect", PhotonTargets.All);
        attackOffset = Vector3.zero;
      }
    }
    // Riding skips the hold-angle branch below.
    skipHoldAngle = IsOnDino();
    // Holding attack without the stick picks the closest living, non-teammate other player within
    // 12 units. The target's line from 2 units up must be unblocked by aimAssistBlockMask. The
    // search reruns every 0.1 s, and a changed target resets aimSpeed to 0 so turning ramps up
    // again.
    if (attackInput == Vector2.zero && InputManager.HoldingAttack()) {
      if (IsOnDino()) {
        attackInput = Vector2.zero;
      } else {
        if (body != null && body.bodyPivot != null) {
          if (Time.time >= nextAimAssist) {
            NetworkedPlayer oldTarget = aimAssistTarget;
            aimAssistTarget = null;
            numAimAssistTargets = Physics.OverlapSphereNonAlloc(transform.position, 12f, aimAssistTargets, (int)grenadeTargetMask);
            if (numAimAssistTargets > aimAssistTargets.Length) {
              numAimAssistTargets = aimAssistTargets.Length;
            }
            float closestAimAssistTarget = Mathf.Infinity;
            ColliderDictionaryManager colMan = ColliderDictionaryManager.Instance;
            for (int i = 0; i < numAimAssistTargets; i++) {
              NetworkedPlayer np;
              if (colMan.TryGet<NetworkedPlayer>(aimAssistTargets[i], out np) && np != null && np != myPlayer && np.IsAlive() && !np.IsTeammate(this)) {
                float dist = Vector3.Distance(transform.position, np.transform.position);
                if (dist < closestAimAssistTarget && !Physics.Raycast(transform.position + Vector3.up * 2f, np.transform.position - transform.position, dist, (int)aimAssistBlockMask)) {
                  aimAssistTarget = np;
                  closestAimAssistTarget = dist;
                }
              }
            }
            nextAimAssist = Time.time + 0.1f;
            if (aimAssistTarget != oldTarget) {
              aimSpeed = 0f;
            }
          }
          // Ranged weapons need the target at least 1 unit away. newBodyRotation copies the result
          // so the later slerp does not pull away. With no target, attackInput is cleared, which
          // zeroes attackOffset.
          if (aimAssistTarget != null && Vector3.Distance(transform.position, aimAssistTarget.transform.position) >= (melee ? 0f : 1f)) {
            _autoAimRotation = AutoAimRotation(aimAssistTarget, out attackInput);
            if (aimSpeed != 30f) {
              aimSpeed = Mathf.Lerp(aimSpeed, 30f, 15f * Time.deltaTime);
            }
            body.bodyPivot.rotation = Quaternion.Slerp(body.bodyPivot.rotation, _autoAimRotation, aimSpeed * Time.deltaTime);
            newBodyRotation = body.bodyPivot.rotation;
            skipHoldAngle = true;
          } else {
            attackInput = Vector2.zero;
          }
        }
        attackOffset = (new Vector3(attackInput.x, 0f, attackInput.y)).normalized;
      }
    }
    if (!skipHoldAngle) {
      // While the fire effect holds its angle or runs a one-off attack, the pivot locks to
      // auto-aim or blends to the movement facing, then returns early.
      if (fireEffect.HoldAngle() || fireEffect.IsDoingOneOffAttack()) {
        if (body != null && body.bodyPivot != null) {
          if (aimAssistTarget != null) {
            body.bodyPivot.rotation = _autoAimRotation;
          } else {
            if (!skipBodyPivot && body != null && body.bodyPivot != null) {
              body.bodyPivot.rotation = Quaternion.Slerp(body.bodyPivot.rotation, newBodyRotation, 7.0f * Time.deltaTime);
            }
          }
        }
        // This is the intended velocity, not the navmesh-clamped move. For example, 0.12 over 0.02
        // s gives 6 units/s.
        moveVelocity = intended / Time.deltaTime;
        return;
      }
    }
    if (!skipBodyPivot && body != null && body.bodyPivot != null) {
      body.bodyPivot.rotation = Quaternion.Slerp(body.bodyPivot.rotation, newBodyRotation, 7.0f * Time.deltaTime);
    }
    moveVelocity = intended / Time.deltaTime;
  }

  protected void ForcePlacement() {
    // Aligns the synced targets with the current pose so SyncedMovement does not pull the player
    // back.
    syncedPosition = lastSyncedMovementPosition = transform.position;
    if (body != null && body.bodyPivot != null) {
      syncedBodyRotation = body.bodyPivot.rotation;
    }
  }
  protected void SyncedMovement() {
    if (MovementLocked()) {
      return;
    }
    if (this == null || transform == null)
      return;
    lastSyncedMovementPosition = transform.position;
    if (isVisible) {
      // Past aimAssistAngle the player snaps to the synced position. Under 2 it lerps at 10·dt.
      // Otherwise it moves at a speed easing toward 1.5 × runSpeed. Under shootAimWidth the speed
      // resets to runSpeed.
      syncDisparity = Vector3.Distance(transform.position, syncedPosition);
      if (syncDisparity < shootAimWidth) {
        syncMovementSpeed = runSpeed;
      }
      if (syncDisparity > aimAssistAngle) {
        syncMovementSpeed = runSpeed * 2f;
        transform.position = syncedPosition;
      } else if (syncDisparity < 2f) {
        syncMovementSpeed = Mathf.Lerp(syncMovementSpeed, runSpeed, 10.0f * Time.deltaTime);
        transform.position = Vector3.Lerp(transform.position, syncedPosition, 10.0f * Time.deltaTime);
      } else {
        syncMovementSpeed = Mathf.Lerp(syncMovementSpeed, runSpeed * 1.5f, 3.0f * Time.deltaTime);
        transform.position = Vector3.MoveTowards(transform.position, syncedPosition, syncMovementSpeed * Time.deltaTime);
      }
      if (body != null && body.bodyPivot != null) {
        body.bodyPivot.rotation = Quaternion.Slerp(body.bodyPivot.rotation, syncedBodyRotation, 10.0f * Time.deltaTime);
      }
    } else {
      // Hidden players snap straight to the synced pose.
      transform.position = syncedPosition;
      if (body != null && body.bodyPivot != null) {
        body.bodyPivot.rotation = syncedBodyRotation;
      }
    }
    // Velocity comes from the actual displacement this frame.
    moveVelocity = (transform.position - lastSyncedMovementPosition) / Time.deltaTime;
  }

  public Vector3 CameraOffset() {
    if (ArMatchManager.inArMode)
      return Vector3.zero;
    // Only attacking gives 3 × attack; only moving gives 1.5 × move. With both, move (1,0,0) and
    // attack (0,0,1) lerp 85% to (0.225, 0, 2.55).
    if (moveOffset == Vector3.zero) {
      return (attackOffset * 3f);
    }
    if (attackOffset == Vector3.zero) {
      return (moveOffset * 3f * 0.5f);
    }
    return Vector3.Lerp(moveOffset * 3f * 0.5f, attackOffset * 3f, 0.85f);
  }

  public Vector3 AttackOffset() {
    return attackOffset;
  }

  protected virtual void OnDestroy() {
    // Unregisters from the match, the photon view lookup and the collider registry.
    MatchManager.Instance().RemoveNetworkedPlayer(this);
    photonViewDictionary.Remove(photonView);
    DeregisterColliders();
  }

  [PunRPC]
  protected void DoDroneAttack(int targetViewId, int droneId) {
  }

  [PunRPC]
  protected void MountDino(int dinoId) {
    // Mounts only when the view id resolves to a WorldDinosaur whose type is not NONE; otherwise
    // the call does nothing.
    PhotonView view = PhotonView.Find(dinoId);
    if (view != null) {
      WorldDinosaur dino = view.GetComponent<WorldDinosaur>();
      if (dino != null && dino.dinoType != E_DINO_TYPE.NONE) {
        MountOverTime(dino);
      }
    }
  }

  public void OnPressedEmoteButton() {
    // Only the owning local player, alive, unlocked and not riding, broadcasts its selected emote.
    if (this != myPlayer || !photonView || !photonView.isMine) {
      return;
    }
    if ((!IsAlive()) || MovementLocked() || IsOnDino()) {
      Util.LogErrorFormat("ABORTING emote because player is dead or movement is locked");
      return;
    }
    photonView.RPC("DoEmote", PhotonTargets.All, new object[] { selectedEmote });
  }

  [PunRPC]
  protected void DoEmote(int emoteType) {
    Util.LogFormat("DoEmote {0}", emoteType);
    // Each receiving client checks again, rejecting negative ids and dead or locked players.
    if (emoteType < 0) {
      Util.LogErrorFormat("ABORTING emote for invalid emote type {0}", emoteType);
      return;
    }
    if ((!IsAlive()) || MovementLocked()) {
      Util.LogErrorFormat("ABORTING emote because player is dead or movement is locked");
      return;
    }
    StartCoroutine(_doEmote(emoteType));
  }
  IEnumerator _doEmote(int emoteType) {
    if ((!IsAlive()) || MovementLocked()) {
      Util.LogErrorFormat("ABORTING emote because player is dead or movement is locked");
      yield return null;
    }
    yield return null;
  }

  public bool DoDinoDismount() {
    // Only the owner on a dino can dismount. The RPC sends the position, the pivot rotation (or a
    // facing toward the point), the point, the same rotation again, and the dino health or 0.
    // Returns whether it was sent.
    if (photonView == null || !photonView.isMine || !IsOnDino())
      return false;
    Vector3 pt;
    if (SelectDismountPosition(out pt)) {
      photonView.RPC("DismountDino", PhotonTargets.All, transform.position, (body == null || body.bodyPivot == null) ? Quaternion.LookRotation(new Vector3(pt.x - transform.position.x, 0f, pt.z - transform.position.z)) : body.bodyPivot.rotation, pt, (body == null || body.bodyPivot == null) ? Quaternion.LookRotation(new Vector3(pt.x - transform.position.x, 0f, pt.z - transform.position.z)) : body.bodyPivot.rotation, baseDinoObj != null ? baseDinoObj.health : 0f, false);
      return true;
    }
    return false;
  }

  protected bool SelectDismountPosition(out Vector3 pt) {
    if (body == null || body.bodyPivot == null) {
      pt = transform.position;
      return false;
    }
    UnityEngine.AI.NavMeshHit hit;
    // Tries left, right and behind at 1.5 × the dino's navRadius (3 by default; navRadius 2 gives
    // 3). Each point is sampled on the SMALL group. Points with a blocked navmesh raycast are
    // rejected, and the first clear one wins. If none is clear, it returns the current position
    // and false.
    float dismountDistance = 3f;
    if (baseDinoObj != null) {
      dismountDistance = baseDinoObj.navRadius * 1.5f;
    }
    dismountAttemptPositions[0] = transform.position - dismountDistance * body.bodyPivot.right;
    dismountAttemptPositions[1] = transform.position + dismountDistance * body.bodyPivot.right;
    dismountAttemptPositions[2] = transform.position - dismountDistance * body.bodyPivot.forward;
    foreach (var pos in dismountAttemptPositions) {
      if (NavMeshHandler.SamplePosition(pos, out hit, dismountDistance, E_NAV_GROUP.SMALL)) {
        pt = hit.position;
        if (UnityEngine.AI.NavMesh.Raycast(transform.position, pt, out hit, -1)) {
          continue;
        }
        return true;
      }
    }
    pt = transform.position;
    return false;
  }
}

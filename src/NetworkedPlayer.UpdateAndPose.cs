using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using Photon;
using PC = PlayerController;

public partial class NetworkedPlayer : PunBehaviour {
	/// <summary>
	/// One off attack is to spit attacks in a single direction, used by AI snakes using a gun
	/// without the need for them to follow the player's screen touches.
	/// </summary>
	public void FireOneOffAttack() {
		// Dead players and players without a fire effect never attack.
		if(!IsAlive() || fireEffect == null)
			return;

		if(MovementLocked())
			return;

		// Success resets the failure counter, so only consecutive failures count toward a gun
		// switch.
		if(fireEffect.GetOneOffAttackParameters(out oneOff_origin, out oneOff_direction, out numOneOffBursts)) {
			// Send the RPC!
			if(photonView != null) {
				// By default, direction is forward, unless otherwise specified.
				// This allows AI snake code to pick different attack targets without
				// changing the direction the snake body is facing.
				photonView.RPC("DoOneOffAttack", PhotonTargets.All, oneOff_origin, 
					(body != null && body.bodyPivot != null) ? body.bodyPivot.forward : oneOff_direction, 
					numOneOffBursts);
			}
			numFailedOneOffAttacks = 0;
		} else if(!IsOnDino()) {
			// Dry-fire feedback is shown only when the current weapon's ammo check fails.
			if(currentWeaponDescriptor != null && !CheckAmmo(currentWeaponDescriptor.type)) {
				UIManager.Instance().DidDryFire(currentWeaponDescriptor.type);
			}

			// we are also tracking consistent failed burst attacks here as a backup gun switching system...only do
			// so on non-dino attacks, as dino attacks have other failure cases (like "cannot attack other player")
			// that we don't want to potentially count for this -- only count clean failures (time/ammo)
			numFailedOneOffAttacks++;
			// After three consecutive failures the counter resets whether or not a switch
			// happened, so the next switch attempt needs three more failures.
			if(numFailedOneOffAttacks >= 3) {
				// A switch is attempted when there is no weapon, or the weapon is not melee and is
				// out of ammo; melee never triggers a switch.
				if(currentWeaponDescriptor == null || (currentWeaponDescriptor.type != Weapon.Type.MELEE &&
					!CheckAmmo(currentWeaponDescriptor.type))) {
					TrySwitchGun();
				}

				numFailedOneOffAttacks = 0;
			}
		}
	}

	[PunRPC]
	protected void DoOneOffAttack(Vector3 origin, Vector3 direction, int numBursts) {
		if(fireEffect != null) {
			// Aim the snake body in that direction, to keep it consistent...
			if(body != null && body.bodyPivot != null) {
				// The y component is dropped so the pivot only yaws; a purely vertical direction
				// normalizes to zero.
				body.bodyPivot.forward = new Vector3(direction.x, 0f, direction.z).normalized;
			}

			// direction now only used for forward direction from snake...
			fireEffect.DoOneOffAttack(numBursts);
		}
	}

	IEnumerator WaitAndSpawn(float waitTime) {
		yield return new WaitForSeconds(waitTime);
		Spawn();
	}

	protected void DropRagdoll(Vector3 velocity) {
		if(body == null)
			return;

		// create the client-local ragdollified body, copying current anim position
		var ragdoll = PrefabFactory.Instance.CreateRagdoll();
		if(ragdoll != null) {
			ragdoll.transform.position = transform.position;
			ragdoll.transform.rotation = transform.rotation;
			body.Ragdollify(ragdoll.transform, velocity);
			if(MatchManager.Instance() != null) {
				// Reparenting with worldPositionStays true keeps the ragdoll where it dropped.
				ragdoll.transform.SetParent(MatchManager.Instance().transform, true);
			}

			// destroy the ragdoll after a few seconds for visual quality reasons
			if(!photonView.isMine || AiPhotonViewId() >= 0) {
				Destroy(ragdoll, UnityEngine.Random.Range(4f, 5f));
			}
		}
	}

	/**NETWORKING**/
	protected void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info) {
		if (stream.isWriting) {
			syncedPosition = transform.position;
			syncedBodyRotation = (body != null && body.bodyPivot != null) ? body.bodyPivot.rotation : Quaternion.identity;
			// Field order here is the wire format: the reading branch below consumes values in
			// exactly this sequence, so any addition or reorder must be made in both branches
			// together.
			stream.SendNext(syncedPosition);
			stream.SendNext(syncedBodyRotation);
			// Health is sent scaled by 100 and divided by 100 on receipt, so the wire value for a
			// 0..1 health of 0.35 is 35.
			stream.SendNext(health * 100f);
			stream.SendNext(isDead);
			stream.SendNext(lightAmmo);
			stream.SendNext(mediumAmmo);
			stream.SendNext(heavyAmmo);
			stream.SendNext(crateId);
			stream.SendNext(teamId);
			stream.SendNext(nextSpawnPosition);
			// A value is always written, 0 when there is no base dino, so the reader can consume
			// the slot whether or not it has a dino itself.
			stream.SendNext(baseDinoObj != null ? baseDinoObj.health : 0f);
		}
		else {
			syncedPosition = (Vector3)stream.ReceiveNext();
			syncedBodyRotation = (Quaternion)stream.ReceiveNext();
			health = ((float)stream.ReceiveNext()) / 100f;
			isDead = (bool)stream.ReceiveNext();
			lightAmmo = (int)stream.ReceiveNext();
			mediumAmmo = (int)stream.ReceiveNext();
			heavyAmmo = (int)stream.ReceiveNext();
			crateId = (int)stream.ReceiveNext();
			newTeamId = (int)stream.ReceiveNext();
			// Only non-negative team IDs are applied, so a received negative ID never clears a
			// team that was already assigned.
			if(newTeamId != teamId && newTeamId >= 0) {
				AssignTeam(newTeamId);
			}
			nextSpawnPosition = (Vector3)stream.ReceiveNext();
			if(baseDinoObj != null) {
				baseDinoObj.health = (float)stream.ReceiveNext();
			} else {
				// The dino health slot must still be read and discarded when there is no base
				// dino, or every later read would be shifted by one value.
				stream.ReceiveNext();
			}

			// AIs display their upcoming spawn spot to teammates -- update the
			// AI manager data when that happens
			if(nextSpawnPosition != lastSpawnPosition) {
				if(!(this is AIPlayer)) {
					MatchManager.Instance().InformAIsOfSpawnChange(this);
				}
				lastSpawnPosition = nextSpawnPosition;
			}

			// ensure that we start off in the actual position at least once,
			// as the server has checked for spawn area legality!
			if(!isInitialized) {
				// The first received position is applied directly instead of being smoothed
				// toward, so a remote player starts where the owner placed them.
				transform.position = syncedPosition;
				isInitialized = true;
			}
		}
	}

	protected virtual void Awake() {
		modifiedRunSpeed = runSpeed;

		defaultLocalScale = transform.localScale;

		// The player object survives scene loads, so it must be cleaned up explicitly.
		DontDestroyOnLoad(this.gameObject);

		if(photonView.isMine) {
			// Only the owned instance binds the camera; this throws if no object named
			// MainCameraTarget with a FollowPlayer exists.
			GameObject.Find("MainCameraTarget").GetComponent<FollowPlayer>().SetPlayer (this);
		}
	}

	public void SwitchToGun(Weapon.Type ofType) {
		Weapon.WeaponDescriptor descriptor = null;
		switch(ofType) {
		case Weapon.Type.MELEE:
			descriptor = meleeDescriptor;
			break;
		case Weapon.Type.LIGHT:
			descriptor = lightDescriptor;
			break;
		case Weapon.Type.MEDIUM:
			descriptor = mediumDescriptor;
			break;
		case Weapon.Type.HEAVY:
			descriptor = heavyDescriptor;
			break;
		}

		// Re-equipping the current descriptor, or a type with no descriptor, sends nothing.
		if(descriptor != null && descriptor != currentWeaponDescriptor) {
			// Serialize the descriptor to a JSON string we can send back
			string descriptorJson = JsonUtility.ToJson(descriptor);
			if(!string.IsNullOrEmpty(descriptorJson)) {
				// AI firing is paused before the equip RPC goes out.
				if(this is AIPlayer) {
					(this as AIPlayer).PauseFiring();
				}

				// Send the RPC!
				photonView.RPC("EquipGunWithDescriptor", PhotonTargets.All, descriptorJson, true);

				// Update the UI if appropriate
				if(photonView.isMine && AiPhotonViewId() < 0) {
					UIManager.Instance().HighlightWeapon(descriptor.type);
				}
			}
		}
	}

	protected void RegisterTeammate(NetworkedPlayer teammate) {
		// Duplicates are ignored, so the sort and UI refresh run only when the list actually
		// grows.
		if(!teammates.Contains(teammate)) {
			teammates.Add(teammate);

			// The teammates are supposed to be ordered in the same order as they
			// joined, and since we don't have a global publicly broadcast join time
			// available, just sort them by photonView ID -- hopefully that is the same
			// on all clients!
			teammates.Sort((NetworkedPlayer p1, NetworkedPlayer p2) => {
				// Human players always come first!
				if(p1.photonView == null && p2.photonView != null)
					return -1;
				else if(p1.photonView != null && p2.photonView == null)
					return 1;
				else if(p1.photonView == null && p2.photonView == null)
					return p1.GetInstanceID().CompareTo(p2.GetInstanceID());
				else if(!(p1 is AIPlayer) && p2 is AIPlayer)
					return -1;
				else if(p1 is AIPlayer && !(p2 is AIPlayer))
					return 1;

				return p1.photonView.viewID.CompareTo(p2.photonView.viewID);
			});

			UIManager.Instance().PopulateTeammateUI(teammates);

		    // The extra-teammate event fires at most once, and only for the local player in duo
		    // matches with three or more teammates.
		    if (!reportedTeamOfThree && this == myPlayer && MatchManager.Instance().gameType == GameType.DUO && teammates.Count >= 3) {
		        AnalyticsManager.CustomEvent("ExtraTeammate", new Dictionary<string, object> {
		            {"isMasterClient", PhotonNetwork.isMasterClient},
                    {"masterClientsSwitched", masterClientsSwitched}, 
                    {"numPlayers", PhotonNetwork.room != null ? PhotonNetwork.room.PlayerCount : 0}
                });
		        reportedTeamOfThree = true;
		    }
		}
	}

	protected void TryRegisterAsMyTeammate() {
		if(triedRegisterAsMyTeammate || !HasTeam())
			return;

		if(photonView == null || myPlayer == null)
			return;

		// The attempt is marked done only once the local player has a team; until then it retries
		// every Update.
		if(myPlayer.HasTeam()) {
			if(this.teamId == myPlayer.teamId) {
				myPlayer.RegisterTeammate(this);
			}

			triedRegisterAsMyTeammate = true;
		}
	}

	public bool IsTeammate(NetworkedPlayer other) {
		if(other == null || !other.HasTeam() || !HasTeam() || this.teamId != other.teamId)
			return false;

		return true;
	}

	protected void TryShowTeamSpawn() {
		// Compares against the spawn last shown so all team spawn markers are refreshed only when
		// this teammate's spawn changes.
		if(myPlayer != null && this != myPlayer && HasTeam() && this.teamId == myPlayer.teamId) {
			if(this.nextSpawnPosition != shownSpawn) {
				myPlayer.ShowTeamSpawns();
				shownSpawn = this.nextSpawnPosition;
			}
		}
	}

	void ShowTeamSpawns() {
		if(this != myPlayer)
			return;

		// UI slot index equals teammate list index; the local player's own slot is hidden.
		for(int i = 0; i < teammates.Count; i++) {
			if(teammates[i] == myPlayer) {
				UIManager.Instance().HideTeamSpawn(i);
			}
			else {
				UIManager.Instance().ShowTeamSpawn(i, teammates[i].nextSpawnPosition, teammates[i].name);
			}
		}
	}

    protected void ManageCachedInfo() {
        // The cached entry is refreshed when the AI view ID changes or at least every 10 seconds.
        if (AiPhotonViewId() != _cached_aiPhotonViewId || Time.time > nextCacheUpdate) {
            UpdateCachedInfo();
        }
    }

    protected void UpdateCachedInfo() {
        MatchManager.Instance().UpdateCachedPlayer(this);
        _cached_aiPhotonViewId = AiPhotonViewId();
        nextCacheUpdate = Time.time + 10f;
    }

	/**********
	*
	* Update code (for input processing, playing area processing, updating visibility and animation)
	* 
	* **********/
	protected virtual void Update() {
	    ManageCachedInfo();
	    UpdatePlayerState();

		// Update aim special effect if needed, trending it towards its target.
		// Things like the Shader globals need to be in Update() not LateUpdate() I think, as
		// otherwise Unity's snapshotting copying code will take the value after it has
		// faded.
		if(aimVisual != null) {
			// Alpha approaches its target exponentially: fading out at rate 12 is faster than
			// fading in at rate 5.
			bool isAiming = InputManager.HoldingAttackStrict() && IsAlive();
			if(isAiming) {
				// while dino good aiming, disable the targeting beam
				if(IsOnDino() && InputManager.AttackDragging()) {
					aimVisualAlpha = Mathf.Lerp(aimVisualAlpha, 0f, 12f * Time.deltaTime);
				}
				else {
					aimVisualAlpha = Mathf.Lerp(aimVisualAlpha, 1f, 5f * Time.deltaTime);
				}
			}
			else {
				aimVisualAlpha = Mathf.Lerp(aimVisualAlpha, 0f, 12f * Time.deltaTime);
			}
			// Shader globals are set only when the value changed, avoiding a global write every
			// frame once settled.
			if(aimVisualAlpha != lastAimVisualAlpha) {
				Shader.SetGlobalFloat("_GlobalAimVisualAlpha", aimVisualAlpha);
				lastAimVisualAlpha = aimVisualAlpha;
			}

            if (aimAssistTarget != null && !InputManager.AttackDragging() && InputManager.HoldingAttackStrict()) {
                aimVisualAutoAim = Mathf.Lerp(aimVisualAutoAim, 1f, 8f * Time.deltaTime);
            } else {
                aimVisualAutoAim = Mathf.Lerp(aimVisualAutoAim, 0f, 8f * Time.deltaTime);
            }
            if (aimVisualAutoAim != lastAimVisualAutoAim) {
                Shader.SetGlobalFloat("_GlobalAimVisualAutoAim", aimVisualAutoAim);
                lastAimVisualAutoAim = aimVisualAutoAim;
            }
		}

		// If we're still trying to register ourselves as a teammate, do so...
		TryRegisterAsMyTeammate();

		// UI -- if another player is sending IDs of where they will respawn, register it when
		// it changes so we can display the UI ring
		TryShowTeamSpawn();

		// Show the UI vis circle for our own player if needed
		if(this == myPlayer) {
			UpdateVisRadius();
		}

		// Bail here if we aren't alive, since everything below requires a living player
		// character.
		if(!IsAlive()) {
			// Everything above this return still runs for dead players, including team
			// registration and spawn markers.
			return;
		}

		// Update the current surface type we're standing on, used for footsteps.
		UpdateFootstepSurface();

		// Only the owner simulates input, zone damage and healing; other clients interpolate from
		// network data.
		if(photonView.isMine) {
			// Update the trailing average DMG statistic
			avgDmg = Mathf.MoveTowards(avgDmg, 0, dmgFalloff * Time.deltaTime);

			// Move faster when health is low
			UpdateRunSpeed();

			// Process play area bounds/effects
			ProcessPlayArea();

			// Process input for character
			InputMovement();

			// See if healing has completed; update our local health as necessary.
			ProcessHealth();
		}
		else {
			// We don't have direct input, so use the data we got from the network to
			// do our predictory (that is, not 100% accurate) syncing.
			SyncedMovement();
		}

		// Pose the player to the direction of movement
		PosePlayer();

		// Aim up if there's an obstacle right in front of us
		AimUpOrDown();
	}

    protected void UpdatePlayerState() {
        // Each change is reported to the match manager once, then the shadow copy is updated so it
        // is not reported again.
        if (isDead != _ps_isDead) { MatchManager.Instance().NetworkedPlayerDied(this); _ps_isDead = isDead; }
        if (hasSpawned != _ps_hasSpawned) { MatchManager.Instance().NetworkedPlayerSpawned(this); _ps_hasSpawned = hasSpawned; }
        if (teamId != _ps_teamId) { MatchManager.Instance().NetworkedPlayerJoinedTeam(this); _ps_teamId = teamId; }
    }

    private float FootstepCheckPeriod {
        get {
            return isVisible ? footstepPeriod : 2f;
        }
    }
    protected void UpdateFootstepSurface(bool isAi=false) {
        if (isAi || !isVisible) {
            // When invisible or AI, checks are throttled by the footstep period.
            if (Time.time < FootstepCheckPeriod) return;
        }
        if (ArMatchManager.inArMode) return;
        if (body == null || isDead || FootstepController.Instance == null)
			return;

		// Don't check every frame, too expensive. X and Z will quantize
		// when crossing a boundary because of the rounding, which we can
		// then use to update the check!
		newX = Mathf.RoundToInt(transform.position.x / footstepDivisor);
		newZ = Mathf.RoundToInt(transform.position.z / footstepDivisor);
		if(newX != oldX || newZ != oldZ) {
			body.surfaceType = FootstepController.Instance.GetSurfaceType(transform.position);
			oldX = newX;
			oldZ = newZ;
		}

		nextFootstepTime = Time.time + footstepPeriod;
	}

	protected void LateUpdate() {
		// The aim visual needs to go at the end of the frame so that it's not
		// captured next frame in our transform snapshot, causing a feedback loop.
		if(!_emoting && aimVisual != null && body != null && body.bodyPivot != null) {
			aimVisual.transform.rotation =  body.bodyPivot.rotation;
		}

		// Manage position/direction of our base dino if needed
		if(_emoting || _mounting || !IsOnDino() || body == null)
			return;

		// The rider is placed on the saddle each LateUpdate, after the dino has moved, with
		// saddleOffset added to height.
		body.transform.position =
			new Vector3(baseDinoObj.saddleTransform.position.x, 
				baseDinoObj.saddleTransform.position.y + baseDinoObj.saddleOffset,
				baseDinoObj.saddleTransform.position.z);
		if(body != null && body.legsPivot != null && body.bodyPivot != null)
			body.legsPivot.forward = body.bodyPivot.forward;
	}

	/********
	*
	* Functions used to manage health & damage & health use
	* 
	********/
	public bool UseHealth() {
		// Healing needs both current and target health below full, at least one pack, and no
		// pickup animation playing.
		if(health < 1f && healthTarget < 1f && healthPacks > 0 && !animator.GetBool("PickingUp")) {
			photonView.RPC ("HealingAnim", PhotonTargets.All);
			// The target is clamped to 1, so an over-heal past full is lost while a pack is still
			// consumed.
			healthTarget = Mathf.Clamp01(healthTarget + ServerSideSettings.CurrentSettings().healAmount);
			healthPacks--;

			if(photonView.isMine && AiPhotonViewId() < 0) {
				UIManager.Instance().UpdateHealthPacks(healthPacks, healthPackCapacity);
				UIManager.Instance().DidChangeHealthPickups(healthPacks);

				MissionsManager.Instance().ProgressMissions(MissionGoal.HEALS, 1);
			}

			return true;
		}

		return false;
	}

	protected void ProcessHealth() {
		if(health != healthTarget) {
			// Health moves toward the target at 0.028 per second, so healing 0.5 takes about 18
			// seconds.
			health = Mathf.MoveTowards(health, healthTarget, 0.028f * Time.deltaTime);
		}
	}

	[PunRPC]
	protected void PlayOutOfZoneEffect(int severity) {
		// stop zone damage effects if can't see the player
		if(!PlayAreaWall.ArCullTest(transform.position)) {
			zoneDamage0.Stop();
			zoneDamage1.Stop();
			zoneDamage2.Stop();
			return;
		}

		switch(severity) {
		case 0:
			zoneDamage0.Play();
			zoneDamage1.Stop();
			zoneDamage2.Stop();
			break;
		case 1:
			zoneDamage0.Stop();
			zoneDamage1.Play();
			zoneDamage2.Stop();
			break;
		case 2:
			zoneDamage0.Stop();
			zoneDamage1.Stop();
			zoneDamage2.Play();
			break;
		case -1:
			zoneDamage0.Stop();
			zoneDamage1.Stop();
			zoneDamage2.Stop();
			break;
		}
	}

	protected void ProcessPlayArea() {
		if(ArMatchManager.inArMode)
			return;

		// manage zone volume test effect
		if(photonView.isMine && AiPhotonViewId() < 0) {
			if(zoneAudio.volume != zoneAudioTargetVolume) {
				zoneAudio.volume = Mathf.Lerp(zoneAudio.volume, zoneAudioTargetVolume, 10f * Time.deltaTime);
			}
			if(zoneAudio.volume > 0f && !zoneAudio.isPlaying) {
				zoneAudio.Play();
			}
			else if(zoneAudio.volume == 0f && zoneAudio.isPlaying) {
				zoneAudio.Stop();
			}
		}

		// our own human player checks more often than everyone else
		if(photonView.isMine && AiPhotonViewId() < 0) {
			// The local human checks zone damage twice as often; damage per check is scaled by the
			// period so the rate per second stays the same.
			zoneDamageCheckPeriod = 0.5f;
		}
		else {
			zoneDamageCheckPeriod = 1f;
		}

		if(Time.time >= nextPlayAreaProcess) {
			float playAreaDamage, zoneVolume;
			float healthPenalty0To1, damagePenalty;
			PlayAreaWall.DamageAndVolume(transform.position, out healthPenalty0To1, out zoneVolume);
			// Damage per check equals the penalty rate times the check period, e.g. 0.1 × 0.5 =
			// 0.05 health.
			playAreaDamage = healthPenalty0To1 * zoneDamageCheckPeriod;


			// damp the zone volume a bit
			zoneVolume *= 0.7f;
			if(photonView.isMine && AiPhotonViewId() < 0 && zoneAudio != null) {
				zoneAudioTargetVolume = zoneVolume;
			}

			if(playAreaDamage > 0) {
				isOutOfZone = true;

				redZoneTime += zoneDamageCheckPeriod;

				damagePenalty = playAreaDamage * 8f;
				if(IsOnDino()) {
					// If the dino takes no damage the rider takes none either.
					if(DoDinoDamage(damagePenalty, -1, 0) == 0f) {
						// no damage actually dealt to the dino, cancel out player health damage as well...
						// (has shield)
						playAreaDamage = 0f;
					}
				}
				// Both health and target drop together so healing does not immediately restore
				// zone damage.
				health -= playAreaDamage;
				healthTarget -= playAreaDamage;

				if(health <= 0f) {
					health = 0f;
					healthTarget = 0f;
					// Zero strength with a downward direction forces a ragdoll on death.
					photonView.RPC( "Die", PhotonTargets.All, new Vector3(0f, -1f, 0f), 0f); // direction with strength 0, force ragdoll
					if(MatchManager.Instance() != null) {
						MatchManager.Instance().photonView.RPC("ReportBoundsDeath", PhotonTargets.All,
							AiPhotonViewId() >= 0 ? PhotonNetwork.masterClient : photonView.owner, AiPhotonViewId());
					}
				}
				// tell ourselves we're being hurt (just AI, for now!)
				else if(this is AIPlayer) {
					(this as AIPlayer).TookZoneDamage(healthPenalty0To1);
				}

				// the more damage we take, the louder the zone damage sound
				if(photonView.isMine && AiPhotonViewId() < 0) {
					zoneDamageVolumeTarget = Mathf.Lerp(shootAimWidth, 1f, Mathf.InverseLerp(0f, 0.4f, playAreaDamage));
				}
			}
			else {
				isOutOfZone = false;
				zoneDamageVolumeTarget = 0f;
			}
			nextPlayAreaProcess = Time.time + zoneDamageCheckPeriod;

			// only send the effect RPC when it changes.
			if(isOutOfZone != wasOutOfZone && photonView.isMine) {
				if(isOutOfZone) {
					// encode how fast we're dying as a severity level
					float degree = Mathf.InverseLerp(0f, shootAimWidth * zoneDamageCheckPeriod, playAreaDamage);
					// Severity is the damage fraction of shootAimWidth × period, split into
					// thirds: above 0.66 gives 2, above 0.33 gives 1, otherwise 0.
					photonView.RPC("PlayOutOfZoneEffect", PhotonTargets.All, (degree > 0.66f ? 2 : (degree > 0.33f ? 1 : 0)));
				}
				else {
					photonView.RPC("PlayOutOfZoneEffect", PhotonTargets.All, -1);
				}
			}
			// Remembering the last state lets the effect RPC go out only on transitions.
			wasOutOfZone = isOutOfZone;
		}

		// volume lerping/ramping
		if(zoneDamageSource != null && photonView.isMine && AiPhotonViewId() < 0) {
			if(zoneDamageSource.volume != zoneDamageVolumeTarget) {
				zoneDamageSource.volume = Mathf.Lerp(zoneDamageSource.volume, zoneDamageVolumeTarget, 10f * Time.deltaTime);
			}
			if(zoneDamageSource.volume == 0f && zoneDamageSource.isPlaying) {
				zoneDamageSource.Stop();
			}
			else if(zoneDamageSource.volume != 0f && !zoneDamageSource.isPlaying) {
				zoneDamageSource.Play();
			}
		}
	}

	protected void AimUpOrDown() {
		if(!isVisible)
			return;

		// If we're reloading a gun or somehow otherwise not capable of moving,
		// don't update this - otherwise we might flip out our animation when we don't need to!
		if(MovementLocked())
			return;

		if(rightArmTransform == null || body == null || body.bodyPivot == null)
			return;

		// The mask is computed lazily once and cached.
		if(aimUpMask == 0) {
			aimUpMask = 1 << LayerMask.NameToLayer("Obstacles");
		}
		if(currentWeaponDescriptor != null && currentWeaponDescriptor.type != Weapon.Type.MELEE && Physics.Raycast(rightArmTransform.position, body.bodyPivot.transform.forward, 1.52f, aimUpMask)) {
			aimingUp = true;
			body.AimUp();
		}
		else {
			aimingUp = false;
			body.AimDown();
		}
	}

	protected void Hide() {
		foreach(Renderer r in GetComponentsInChildren<Renderer>()) {
			r.enabled = false;
		}
		foreach(Collider c in colliders)
			c.enabled = false;

		if(healthBar != null) {
			healthBar.Hide();
		}

		isHidden = true;
	}

	protected void Show() {
		foreach(Renderer r in GetComponentsInChildren<Renderer>()) {
			r.enabled = true;
		}
		foreach(Collider c in colliders)
			c.enabled = true;
		if(healthBar != null) {
			healthBar.Show();
		}

		isHidden = false;
	}

	protected bool ShouldBeAiming() {
		// Special hack: may still be miming an attack even if the finger
		// was lifted, so if we're still playing the burst effect, return true!
		if((fireEffect != null && (fireEffect.IsPlaying() || fireEffect.DoingAttack())) || 
            (this == myPlayer && InputManager.HoldingAttack())) {
			return true;
		}

		return false;
	}

	protected bool ShouldBeAimingStrict() {
		// Special hack: may still be miming an attack even if the finger
		// was lifted, so if we're still playing the burst effect, return true!
		if((fireEffect != null && (fireEffect.IsPlaying() || fireEffect.DoingAttack())) || 
            (this == myPlayer && InputManager.HoldingAttackStrict())) {
			return true;
		}

		return false;
	}

	protected virtual void PosePlayer() {
		if(!_emoting) {
			if(!isVisible)
				return;

			Vector3 movementXZ = transform.position - lastPos;
			movementXZ.y = 0f;

			// Movements under 1 cm per frame (squared 0.0001) count as standing still.
			if(movementXZ.sqrMagnitude < 0.0001f) {
				movementXZ = Vector3.zero;
			}

			moveDirection = Vector3.Lerp(moveDirection, movementXZ, shootAimWidth);

			// drifting/turning when mounting makes me feel like i'm missing something about
			// how mouting a new dino should work (or not!).
			if(_mounting) {
				AnimTransition(AnimationState.IDLE);
				lastPos = transform.position;
				return;
			}

			if(body != null && body.headPivot != null)
				body.headPivot.localRotation = Quaternion.identity;

			if(movementXZ != Vector3.zero) {
				if(body != null && body.bodyPivot != null)
					targetLegDirection = ComputeLegDirection(moveDirection, body.bodyPivot.forward);
			}
			else {
				if(ShouldBeAiming() && !aimingUp) {
					AnimTransition(AnimationState.IDLE_SHOOT);
				}
				else {
					AnimTransition(AnimationState.IDLE);
				}

				// Move the leg pivot to be facing the direction we now want to move in,
				// which will make the whole body smoothly translate in that direction
				// because it is parented!
				if(body != null && body.bodyPivot != null)
					targetLegDirection = body.bodyPivot.forward;
			}

			if(body != null && body.legsPivot != null) {
				if(_mounting || IsOnDino()) {
					body.legsPivot.forward = body.bodyPivot.forward;
				}
				else {
					// Turn the legs towards the target direction at a fixed rate
					body.legsPivot.forward = Vector3.MoveTowards(body.legsPivot.forward, targetLegDirection, 40f * Time.deltaTime);
				}
			}
			if(baseDinoObj != null && body != null && body.bodyPivot != null) {
				baseDinoObj.transform.rotation = body.bodyPivot.rotation;
			}
		}

		// Remember where we were, so we can compute our movement next frame
		lastPos = transform.position;
	}

	protected Vector3 ComputeLegDirection(Vector3 moveVec, Vector3 aimVec) {
		// no turn animations when on a dino; just run.
		if(_mounting || IsOnDino()) {
			AnimTransition(AnimationState.RUN);
			return body.bodyPivot.forward;
		}


		// We want to draw the player running towards the direction he's 
		// moving in provided that angle is < 45, and towards the appropriate movement animation
		// and direction if < 135, or backwards if > 135. When idle, face forward, unless the user
		// is aiming somewhere not-forward, in which case strafing backwards/forwards/etc. animations
		// are all still permitted if the user also moves that direction.

		Vector3 up = Vector3.up;
		Vector3 forwards = aimVec;
		Vector3 sideways = Vector3.Cross(up, forwards);
		Vector3 movement = moveVec;

		// Angle between movement and forwards vectors
		float absAngle = Vector3.Angle(movement, forwards);

		// Angle to the left (negative) or right (positive) of the forwards vector
		// NOTE: assuming consistent handedness
		float angleSign = Mathf.Sign(Vector3.Dot(movement, sideways));
		float signedAngle = angleSign * absAngle;

		// Within ±45° the legs face the movement direction; outside, strafing walks apply only
		// while aiming and not aiming up, otherwise the player just runs.
		if(signedAngle >= -45f && signedAngle < 45f) {
			if(ShouldBeAiming() && !aimingUp) {
				AnimTransition(AnimationState.WALK_FORWARD);
			}
			else {
				AnimTransition(AnimationState.RUN);
			}
			return movement;
		}
		else {
			if(ShouldBeAiming() && !aimingUp) {
				if(signedAngle >= 45f && signedAngle <= 135f) { // right
					AnimTransition(AnimationState.WALK_RIGHT);
					// Legs are rotated 90° from the movement so the sideways walk animation lines
					// up with the motion.
					return Quaternion.Euler(new Vector3(0f, -90f, 0f)) * movement;
				}
				else if(signedAngle > 135f || signedAngle < -135f) { // backwards
					AnimTransition(AnimationState.WALK_BACKWARD);
					return -movement;
				}
				else if(signedAngle < -45f && signedAngle >= -135) { // left
					AnimTransition(AnimationState.WALK_LEFT);
					return Quaternion.Euler(new Vector3(0f, 90f, 0f)) * movement;
				}
			}

			AnimTransition(AnimationState.RUN);
			return movement;
		}
	}

	[PunRPC]
	protected void ThrowGrenadeAnim() {
		AnimTransition(AnimationState.THROW);
	}

	[PunRPC]
	protected void HealingAnim() {
		AnimTransition(AnimationState.HEALING);
	}

	[PunRPC]
	protected void PickupGunAnim() {
		AnimTransition(AnimationState.PICKUPGUN);
	}

	[PunRPC]
	protected void PickupOtherAnim() {
		AnimTransition(AnimationState.PICKUPOTHER);
	}

	public void ResumeAnimations() {
		AnimTransition(animationState, true);
	}

	public void DoMeleeAnimation(string animationTrigger) {
		if(baseDinoObj != null) {
			baseDinoObj.DoAttackAnimation(_lunging);
		}
		else if(!string.IsNullOrEmpty(animationTrigger)) {
			if(animator == null)
				return;

			animator.SetTrigger(animationTrigger);
		}
	}

	// if !isMine, the "lunge" animation will still be able to run, but lunges will not.
	public void DoLunge(float distance, float speed) {
		// Only the owner performs the lunge movement, and only with positive distance and speed.
		if(_mounting || distance <= 0f || speed <= 0f || photonView == null || !photonView.isMine)
			return;

		StartCoroutine(_doLunge(distance, speed));
	}

	IEnumerator _doLunge(float distance, float speed) {
		// First should we really do it?
		// A NPC attack might be in the process of happening currently and we
		// don't want to lunge in that case...so check if the NPC lunge is over

		if (this is AIPlayer && ! (this as AIPlayer).HasAttacked ())
			yield break;
		else if(fireEffect != null && fireEffect.IsDragging())
			yield break;

		// now turn towards our target
		Quaternion start = transform.rotation;
		NetworkedPlayer target = nearestEnemy != null ? nearestEnemy : (fireEffect != null ? fireEffect.nextTarget : null);
		Quaternion end = target != null ? 
			Quaternion.LookRotation((target.HitTransform().position - transform.position).normalized, transform.up)
			: transform.rotation;
		float alpha = 0f;
		while(alpha <= 1f && target != null && target.photonView != null) {
			// calculate our progress
			alpha = Mathf.MoveTowards(alpha, 1f, (PC.Instance().lungeRotSpeed / Quaternion.Angle(start, end) ) * Time.deltaTime );

			// set our heading -- don't do this if our target isn't moving and we're pretty well facing it, as LookRotation sometimes jitters
			// a little when that gets close.
			if(start != end) {
				body.bodyPivot.rotation = Quaternion.Lerp(start, end, alpha);
			}

			// recalc where to move
			Vector3 newTargetPos = TargetPosition();
			moveDirection = newTargetPos - transform.position;
			moveDirection.y = 0f;
			moveDirection.Normalize();

			// The end heading is recomputed each frame toward the moving target.
			end = Quaternion.LookRotation(moveDirection, transform.up);

			// break when finished
			if(alpha >= 1f)
				break;

			// moves while turning
			Move(PC.Instance().lungeMoveSpeed);

			// avoids some frozen frames for sanity's sake
			yield return 0;
		}

		// now lunge
		if(target != null && target.photonView != null && fireEffect != null && fireEffect.IsPlaying() == false) { // abort if player shot already
			// attack animation
			if(!animator.GetBool("Dead")) {
				float useLungeAttackDelay = PC.Instance().lungeAttackDelay;
				animator.SetTrigger("Attack");
				_lunging = true;
				yield return new WaitForSeconds(useLungeAttackDelay);
				_lunging = false;
			}
			else {
				yield return 0;
			}
		}
		else {
			yield break;
		}

		// compute distance traveled so far, then get remaining and lunge the final bit (so we don't overshoot ever)
		float distanceTraveled = Time.time - _lungeStart - PC.Instance().lungeAttackDelay;
		// travel speed must also be limited relative to length of the attack, so we don't end up warping even farther away
		distanceTraveled *= PC.Instance().lungeMoveSpeed;

		// Don't move if our attack has been interrupted....?
		if(fireEffect != null && fireEffect.IsPlaying())
			yield break;

		float remainingDistance = distance - distanceTraveled;
		// don't lunge past our target or anything!
		if(target != null && (Vector3.Distance(transform.position, target.transform.position) - remainingDistance) <= PC.Instance().lungeMinimumAttackDistance) {
			// move towards the target...LIMITED AND SCALED, so we don't move past the target, and we move really fast at first to appear
			// to hit them, then move really slow, so the animation doesn't look like garbage.
			Vector3 awayFromTarget = (transform.position - target.transform.position).normalized * PC.Instance().lungeMinimumAttackDistance;
			Vector3 toPoint = target.transform.position + awayFromTarget;

			// If we're really close we shoud lunge really fast at the end, and lets just linearly send it a little bit lower so we fly past...
			if(Vector3.Distance(transform.position, target.transform.position) < 1.5f) {
					// Within 1.5 units, a fast step aimed slightly downward past the offset point
					// is taken first.
					Vector3 megaAwayFromTarget = new Vector3(awayFromTarget.x, -0.1f, awayFromTarget.z);
					moveDirection = (target.transform.position + megaAwayFromTarget - transform.position).normalized;
					Move (PC.Instance().lungeMoveSpeed * 3f);
					yield return 0;
			}

				// Move up to the correct angle...
				moveDirection = (toPoint - transform.position).normalized;
				Move (PC.Instance().lungeMoveSpeed * 0.125f);
				yield return 0;
		}
	}

	public void DoWeaponAnimation() {
		if(weapon != null) {
			weapon.Animate();
		}
	}
}

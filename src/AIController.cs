/*
 * Drives a computer-controlled player through a finite-state machine whose states are
 * SimpleFSM.State objects built once in the constructor and compared by reference. Entering a
 * state runs EnterState, which attaches coroutine jobs to the current state: four watchdog jobs
 * for every state, then jobs specific to that state. Jobs and external events (Hit, TeammateHit,
 * TookZoneDamage, Die, Berzerk) change behaviour by assigning a new state. The jobs share the
 * current target, timestamps, returnState and per-scan collider buffers. Heal and Loot hand
 * control back through returnState, which is set just before they are entered.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AI;

public partial class AIController : SimpleFSM
{
	public AIPlayer aiPlayer;
	public NetworkedPlayer target;
	/// <summary>
	/// Each state field is used only as an identity token: every branch in EnterState and every
	/// guard compares against these references.
	/// </summary>
	private SimpleFSM.State wanderState;
	private SimpleFSM.State retreatState;
	/// <summary>
	/// Pickup chosen by LookForPickups and consumed by Loot; it can be a weapon, a crate or a
	/// dinosaur.
	/// </summary>
	private IWorldPickup targetPickup;
	private SimpleFSM.State fleeState;
	private SimpleFSM.State attackState;
	private SimpleFSM.State warpathState;
	private SimpleFSM.State pushState;
	private SimpleFSM.State safeZoneState;
	/// <summary>
	/// Scan buffer shared by WatchForTargets and WarpathTargets. Each scan fills it and reads it
	/// without yielding, so one scan never reads results left by the other.
	/// </summary>
	private UnityEngine.Collider[] colliderArray_watchForTargets;
	private SimpleFSM.State healState;
	/// <summary>
	/// Earliest Time.time at which Hit and the target watchers may choose fleeState again; before
	/// that they retreat instead. Flee sets it 1 to 3 or 3 to 5 seconds ahead.
	/// </summary>
	private float nextFlee;
	private SimpleFSM.State returnState;
	/// <summary>
	/// Together with lastHit, this drives the five-second quiet check in KeepPreferredDistance and
	/// CloseDistance.
	/// </summary>
	private float lastShootTime;
	private SimpleFSM.State lootGunState;
	/// <summary>
	/// Fraction of maxHealth, from 0.3 to 0.6, below which fleeing is considered. Flee also keeps
	/// running only while health divided by maxHealth stays at or below this value.
	/// </summary>
	private float fleeThreshold;
	private float lastHit;
	private SimpleFSM.State deadState;
	/// <summary>
	/// Ring buffer of the last ten hit times, written at hitTimeIndex. Hit counts how many fall
	/// within definitionOfRecent.
	/// </summary>
	private float[] recentHitTimes;
	private UnityEngine.Collider[] colliderArray_antiPosse;
	private UnityEngine.Collider[] colliderArray_lookForPickups;
	private UnityEngine.Collider[] colliderArray_flee;
	private bool doesRetreat;
	private bool doesFlee;
	private SimpleFSM.State lockedState;
	/// <summary>
	/// Picked at random in OnEnable and passed to the wander loop's node lookups.
	/// </summary>
	private bool conservativeZonePlayer;
	public int targetMask;
	private SimpleFSM.State idleState;
	private SimpleFSM.State lootState;
	private SimpleFSM.State centerState;
	private SimpleFSM.State postLootState;
	private SimpleFSM.State berzerkState;
	private NetworkedPlayer lastReportedTarget;
	private bool pickingUp;
	/// <summary>
	/// Time of the last accepted target switch. An unforced SetTarget is refused for 3 seconds
	/// after it.
	/// </summary>
	private float lastTargetChange;
	public float preferredDistance;
	/// <summary>
	/// Window in seconds, picked from 1.5 to 3 in OnEnable, that makes a hit "recent" for the
	/// four-hit burst check in Hit.
	/// </summary>
	private float definitionOfRecent;
	/// <summary>
	/// Random value from 0 to 1 passed to IsPickupWorthwhile when looking for ordinary loot.
	/// </summary>
	private float lootiness;
	/// <summary>
	/// Set 10 seconds ahead by DinoDismount. Until then, LookForPickups skips dinosaurs in
	/// gun-finding mode.
	/// </summary>
	private float noDinosUntil;
	/// <summary>
	/// Re-rolled by DinoDesire every 3 to 15 seconds. Gun-finding mode only takes a dinosaur while
	/// it is true.
	/// </summary>
	private bool wantsDino;
	private UnityEngine.Vector2 fireDirection;
	public int pickupsMask;
	private int hitTimeIndex;

	/// <summary>
	/// Clears the jobs of the current state only. The state itself stays the same.
	/// </summary>
	public void KillAllJobs()
	{
		if (state != null)
		{
			state.ClearJobs();
		}
	}

	/// <summary>
	/// Creates every state object and the fixed ten-slot buffers once, so the state comparisons and
	/// the non-allocating physics scans never allocate later.
	/// </summary>
	public AIController()
	{
		fireDirection = Vector2.zero;
		idleState = new SimpleFSM.State("idle");
		wanderState = new SimpleFSM.State("wander");
		attackState = new SimpleFSM.State("attacking");
		retreatState = new SimpleFSM.State("retreating");
		fleeState = new SimpleFSM.State("fleeing");
		lootState = new SimpleFSM.State("looting");
		deadState = new SimpleFSM.State("dead");
		healState = new SimpleFSM.State("healing");
		lootGunState = new SimpleFSM.State("looting gun");
		centerState = new SimpleFSM.State("centering");
		postLootState = new SimpleFSM.State("post looting");
		pushState = new SimpleFSM.State("pushing");
		berzerkState = new SimpleFSM.State("berzerking");
		warpathState = new SimpleFSM.State("warpath");
		lockedState = new SimpleFSM.State("locked");
		safeZoneState = new SimpleFSM.State("safe zoning");
		recentHitTimes = new float[10];
		colliderArray_antiPosse = new Collider[10];
		colliderArray_lookForPickups = new Collider[10];
		colliderArray_flee = new Collider[10];
		colliderArray_watchForTargets = new Collider[10];
	}

	/// <summary>
	/// Changes the target under a 3-second cooldown unless forced. Passing the current target
	/// returns at once. Null clears both the target and the last reported target and skips the
	/// cooldown. Each accepted change rolls a new preferredDistance from 3 to 8. It sends one
	/// ReportTarget RPC to the master client per distinct target, and only when both players have
	/// photon views. ZeroSmoothedTarget runs even when the cooldown rejects the change.
	/// </summary>
	private void SetTarget(NetworkedPlayer target, bool force = false, bool report = true)
	{
		if (this.target == target)
		{
			return;
		}
		if (target == null)
		{
			this.target = null;
			lastReportedTarget = null;
		}
		else if (force || Time.time > lastTargetChange + 3f)
		{
			this.target = target;
			lastTargetChange = Time.time;
			preferredDistance = UnityEngine.Random.Range(3f, 8f);
			if (report && target != lastReportedTarget && aiPlayer != null && aiPlayer.photonView != null && target != null && target.photonView != null)
			{
				MatchManager.Instance().photonView.RPC("ReportTarget", PhotonNetwork.masterClient, new object[2] { aiPlayer.photonView.viewID, target.photonView.viewID });
				lastReportedTarget = target;
			}
		}
		if (aiPlayer != null)
		{
			aiPlayer.ZeroSmoothedTarget();
		}
	}

	private void ClearTarget()
	{
		SetTarget(null, force: false);
	}

	/// <summary>
	/// Each enable starts idle and re-rolls the personality values: recent-hit window, flee
	/// threshold, zone-node preference and lootiness.
	/// </summary>
	private void OnEnable()
	{
		state = idleState;
		doesRetreat = true;
		doesFlee = true;
		definitionOfRecent = UnityEngine.Random.Range(1.5f, 3f);
		fleeThreshold = UnityEngine.Random.Range(0.3f, 0.6f);
		conservativeZonePlayer = UnityEngine.Random.Range(0, 2) != 0;
		lootiness = UnityEngine.Random.value;
	}

	/// <summary>
	/// Zone damage forces the safe-zone state unless the player is already there or healing.
	/// Negative damage is ignored.
	/// </summary>
	public void TookZoneDamage(float damage)
	{
		if (state == safeZoneState || state == healState || damage < 0f)
		{
			return;
		}
		state = safeZoneState;
	}

	/// <summary>
	/// Reacts to being hit by a non-teammate. It records the hit time, then, unless the current
	/// state is fleeing, healing, pushing or looting a gun, picks a reaction from health, the
	/// hitter's health, the gun situation and the burst of recent hits. The safe-zone state ignores
	/// hits entirely.
	/// </summary>
	public void Hit(NetworkedPlayer hitter)
	{
		if (aiPlayer == null || state == safeZoneState || (hitter != null && aiPlayer.IsTeammate(hitter)))
		{
			return;
		}
		recentHitTimes[hitTimeIndex] = Time.time;
		// Wraps after ten entries, so the oldest hit time is overwritten first.
		hitTimeIndex = (hitTimeIndex + 1) % recentHitTimes.Length;
		if (state != fleeState && state != healState && state != pushState && state != lootGunState)
		{
			SetTarget(hitter, force: false, report: false);
			// A hurt player that needs a gun retreats by default. The checks below may override
			// this choice.
			if (aiPlayer.health < aiPlayer.maxHealth && aiPlayer.NeedsGun())
			{
				state = retreatState;
			}
			// Fleeing needs low own health and a hitter with at least twice that health. Example:
			// maxHealth 100, threshold 0.5, health 40, hitter health 80. Then 40 < 50 and 80 >=
			// 80, so it flees or retreats.
			if (doesFlee && aiPlayer.health < fleeThreshold * aiPlayer.maxHealth && hitter != null && hitter.health >= aiPlayer.health * 2f)
			{
				if (Time.time >= nextFlee && aiPlayer.NeedsGun())
				{
					state = fleeState;
				}
				else
				{
					state = retreatState;
				}
			}
			else if (doesRetreat && state != retreatState)
			{
				// Unused slots hold 0, so they count as recent only while Time.time is still
				// within definitionOfRecent of zero.
				int recentHitCount = 0;
				for (int i = 0; i < recentHitTimes.Length; i++)
				{
					if (Time.time - recentHitTimes[i] <= definitionOfRecent)
					{
						recentHitCount++;
					}
				}
				// Four or more hits inside the window is treated as being focused. Without a gun
				// it flees; otherwise it fights back or retreats, depending on health compared
				// with 0.4.
				if (recentHitCount >= 4)
				{
					if (aiPlayer.NeedsGun())
					{
						state = fleeState;
					}
					else if (aiPlayer.health > 0.4f)
					{
						if (state != attackState)
						{
							state = attackState;
						}
					}
					else
					{
						state = retreatState;
					}
				}
			}
		}
		lastHit = Time.time;
	}

	/// <summary>
	/// A non-teammate hit an ally. If that hitter is within 20 units and closer than the current
	/// target, or there is no target, it becomes the target and the controller pushes toward it.
	/// Squared distances are compared so no square root is needed.
	/// </summary>
	public void TeammateHit(NetworkedPlayer hitter)
	{
		if (aiPlayer == null || state == safeZoneState || hitter == null || aiPlayer.IsTeammate(hitter))
		{
			return;
		}
		if (state != fleeState && state != healState && state != pushState && state != lootGunState && !(Vector3.Distance(base.transform.position, hitter.transform.position) > 20f) && (target == null || Vector3.SqrMagnitude(base.transform.position - target.transform.position) > Vector3.SqrMagnitude(base.transform.position - hitter.transform.position)))
		{
			SetTarget(hitter, force: false, report: false);
			state = pushState;
		}
	}

	/// <summary>
	/// Same rule as TeammateHit, but it is triggered by the enemy an ally is attacking.
	/// </summary>
	public void TeammateAttacking(NetworkedPlayer attackTarget)
	{
		if (aiPlayer == null || state == safeZoneState || attackTarget == null || aiPlayer.IsTeammate(attackTarget))
		{
			return;
		}
		if (state != fleeState && state != healState && state != pushState && state != lootGunState && !(Vector3.Distance(base.transform.position, attackTarget.transform.position) > 20f) && (target == null || Vector3.SqrMagnitude(base.transform.position - target.transform.position) > Vector3.SqrMagnitude(base.transform.position - attackTarget.transform.position)))
		{
			SetTarget(attackTarget, force: false, report: false);
			state = pushState;
		}
	}

	public void Die()
	{
		state = deadState;
	}

	/// <summary>
	/// Warpath is chosen only for a spectated player outside the safe-zone state. The other state
	/// entries check this and jump straight to warpath.
	/// </summary>
	public bool ShouldWarpath()
	{
		if (state == safeZoneState)
		{
			return false;
		}
		if (aiPlayer != null && aiPlayer.spectated)
		{
			return true;
		}
		return false;
	}

	/// <summary>
	/// Starts the jobs for the state just entered. A living check runs first: entering any state
	/// other than dead while the player is dead redirects to deadState. Branches that assign state
	/// and return leave the original state without its specific jobs.
	/// </summary>
	protected override void EnterState(SimpleFSM.State stateEntered)
	{
		if (aiPlayer == null)
		{
			return;
		}
		aiPlayer.SetStateString(stateEntered.name);
		if (stateEntered != deadState && aiPlayer.isDead)
		{
			state = deadState;
			return;
		}
		// These four watchdog jobs are attached on every entry that gets past the checks above,
		// including the dead state.
		state.AddJob(new Job(MovementFailsafe(), wait: true));
		state.AddJob(new Job(DinoDismount(), wait: true));
		state.AddJob(new Job(DinoDesire(), wait: true));
		state.AddJob(new Job(WaitForLock(), wait: true));
		if (stateEntered == lockedState)
		{
			ClearTarget();
			state.AddJob(new Job(DoPeriodically(1f, 1f, delegate
			{
				if (aiPlayer != null && aiPlayer.IsAlive() && !aiPlayer.MovementLocked())
				{
					state = wanderState;
				}
			}), wait: true));
		}
		if (stateEntered == idleState)
		{
			ClearTarget();
			state.AddJob(new Job(DoPeriodically(1f, 1f, delegate
			{
				if (aiPlayer != null && aiPlayer.IsAlive())
				{
					state = wanderState;
				}
			}), wait: true));
		}
		else if (stateEntered == wanderState)
		{
			ClearTarget();
			if (ShouldWarpath())
			{
				state = warpathState;
				return;
			}
			state.AddJob(new Job(Wander(), wait: true));
			// The callback runs after WatchForTargets has force-set the nearest enemy, so target
			// is non-null here. It flees, retreats or attacks based on health compared with
			// fleeThreshold and 0.4 of maxHealth.
			state.AddJob(new Job(WatchForTargets(delegate
			{
				if (aiPlayer != null && aiPlayer.health < fleeThreshold * aiPlayer.maxHealth && target.health >= aiPlayer.health * 2f && doesFlee && aiPlayer.NeedsGun())
				{
					if (Time.time >= nextFlee)
					{
						state = fleeState;
					}
					else if (aiPlayer != null && aiPlayer.health < 0.4f)
					{
						state = retreatState;
					}
				}
				else if ((aiPlayer != null && aiPlayer.health >= 0.4f * aiPlayer.maxHealth) || !doesRetreat)
				{
					state = attackState;
				}
				else
				{
					state = retreatState;
				}
			}), wait: true));
			state.AddJob(new Job(LookForPickups(aiPlayer != null && aiPlayer.NeedsGun()), wait: true));
			state.AddJob(new Job(KeepInPlayZone(), wait: true));
			state.AddJob(new Job(HealIfNecessary(), wait: true));
			state.AddJob(new Job(TeamSeparation(), wait: true));
		}
		else if (stateEntered == attackState)
		{
			if (ShouldWarpath())
			{
				state = warpathState;
				return;
			}
			// In the arms-race game type, a player that is not near real people does not attack
			// and retreats instead.
			if (MatchManager.Instance().gameType == GameType.ARMSRACE && aiPlayer != null && !aiPlayer.nearRealPeople)
			{
				state = retreatState;
				return;
			}
			// Resetting both timestamps keeps KeepPreferredDistance from treating the new fight as
			// five seconds of quiet.
			lastHit = Time.time;
			lastShootTime = Time.time;
			state.AddJob(new Job(AntiPosse(), wait: true));
			state.AddJob(new Job(TeamSeparation(), wait: true));
			state.AddJob(new Job(KeepPreferredDistance(), wait: true));
			// Once a second, gives up and wanders if the target is gone, dead or more than 13
			// units away. Otherwise it refreshes lastShootTime while firing.
			state.AddJob(new Job(DoPeriodically(1f, 1f, delegate
			{
				if (this != null && aiPlayer != null)
				{
					if (target == null || target.isDead || Vector3.Distance(base.transform.position, target.transform.position) > 13f)
					{
						state = wanderState;
					}
					else if (aiPlayer.IsFiring())
					{
						lastShootTime = Time.time;
					}
				}
			}), wait: true));
			if (aiPlayer != null && aiPlayer.NeedsGun())
			{
				if (Time.time >= nextFlee)
				{
					state = fleeState;
				}
				else
				{
					state = retreatState;
				}
			}
			if (GameController.difficulty >= Difficulty.HARD)
			{
				state.AddJob(new Job(PushIfNecessary(), wait: true));
			}
		}
		else if (stateEntered == pushState)
		{
			if (ShouldWarpath())
			{
				state = warpathState;
				return;
			}
			lastHit = Time.time;
			lastShootTime = Time.time;
			state.AddJob(new Job(AntiPosse(), wait: true));
			state.AddJob(new Job(TeamSeparation(), wait: true));
			state.AddJob(new Job(CloseDistance(), wait: true));
			state.AddJob(new Job(DoPeriodically(1f, 1f, delegate
			{
				if (this != null && aiPlayer != null)
				{
					if (target == null || target.isDead)
					{
						state = wanderState;
					}
					else if (aiPlayer.IsFiring())
					{
						lastShootTime = Time.time;
					}
				}
			}), wait: true));
		}
		else if (stateEntered == retreatState)
		{
			if (ShouldWarpath())
			{
				state = warpathState;
				return;
			}
			state.AddJob(new Job(KeepAwayFromTarget(), wait: true));
			// Every 2 to 5 seconds it flips a coin: wander, or attack again if a target still
			// exists.
			state.AddJob(new Job(DoPeriodically(2f, 5f, delegate
			{
				if (UnityEngine.Random.Range(0, 2) == 0)
				{
					state = wanderState;
				}
				else if (target != null)
				{
					state = attackState;
				}
				else
				{
					state = wanderState;
				}
			}), wait: true));
			state.AddJob(new Job(HealIfNecessary(), wait: true));
			if (aiPlayer != null && aiPlayer.NeedsGun())
			{
				state.AddJob(new Job(LookForPickups(findGun: true, singleIteration: false), wait: true));
			}
			// After a random 2 to 5 seconds, a player still without a gun switches from retreating
			// to fleeing.
			state.AddJob(new Job(WaitThenDo(UnityEngine.Random.Range(2f, 5f), delegate
			{
				if (aiPlayer != null && aiPlayer.NeedsGun())
				{
					state = fleeState;
				}
			}), wait: true));
			if (Time.time >= nextFlee && aiPlayer != null && aiPlayer.NeedsGun())
			{
				state = fleeState;
			}
			if (GameController.difficulty >= Difficulty.HARD)
			{
				state.AddJob(new Job(PushIfNecessary(), wait: true));
			}
			state.AddJob(new Job(TeamSeparation(), wait: true));
		}
		else if (stateEntered == fleeState)
		{
			if (ShouldWarpath())
			{
				state = warpathState;
				return;
			}
			ClearTarget();
			state.AddJob(new Job(Flee(), wait: true));
			if (aiPlayer != null && aiPlayer.NeedsGun())
			{
				state.AddJob(new Job(LookForPickups(findGun: true, singleIteration: false), wait: true));
			}
			state.AddJob(new Job(TeamSeparation(), wait: true));
		}
		else if (stateEntered == lootState)
		{
			if (aiPlayer != null && aiPlayer.IsOnDino())
			{
				state = wanderState;
				return;
			}
			state.AddJob(new Job(Loot(), wait: true));
			// pickingUp suppresses reactions while the pickup animation runs. Looting demands 75%
			// health to attack, against 40% in wander and center.
			state.AddJob(new Job(WatchForTargets(delegate
			{
				if (!pickingUp)
				{
					if (aiPlayer != null && aiPlayer.health < fleeThreshold * aiPlayer.maxHealth && target.health >= aiPlayer.health * 2f && doesFlee && aiPlayer.NeedsGun())
					{
						if (Time.time >= nextFlee)
						{
							state = fleeState;
						}
						else
						{
							state = retreatState;
						}
					}
					else if ((aiPlayer != null && aiPlayer.health >= 0.75f * aiPlayer.maxHealth) || !doesRetreat)
					{
						state = attackState;
					}
					else
					{
						state = retreatState;
					}
				}
			}), wait: true));
			state.AddJob(new Job(TeamSeparation(), wait: true));
		}
		else if (stateEntered == healState)
		{
			state.AddJob(new Job(Heal(), wait: true));
		}
		else if (stateEntered == lootGunState)
		{
			if (aiPlayer != null && aiPlayer.IsOnDino())
			{
				state = wanderState;
				return;
			}
			state.AddJob(new Job(Loot(), wait: true));
			state.AddJob(new Job(TeamSeparation(), wait: true));
		}
		else if (stateEntered == postLootState)
		{
			if (ShouldWarpath())
			{
				state = warpathState;
				return;
			}
			// Pause before resuming the saved returnState: 2.5 s on easy, 2 on medium, 1 on hard,
			// 0.2 on pro, and 2 for any other value.
			float seconds = 2f;
			switch (GameController.difficulty)
			{
			case Difficulty.EASY:
				seconds = 2.5f;
				break;
			case Difficulty.MEDIUM:
				seconds = 2f;
				break;
			case Difficulty.HARD:
				seconds = 1f;
				break;
			case Difficulty.PRO:
				seconds = 0.2f;
				break;
			}
			state.AddJob(new Job(WaitThenDo(seconds, delegate
			{
				state = returnState;
			}), wait: true));
			// Spotting an enemy right after looting is a coin flip between attacking and
			// retreating.
			state.AddJob(new Job(WatchForTargets(delegate
			{
				if (aiPlayer != null)
				{
					if (UnityEngine.Random.Range(0, 2) == 0)
					{
						state = attackState;
					}
					else
					{
						state = retreatState;
					}
				}
			}), wait: true));
		}
		else if (stateEntered == centerState)
		{
			if (ShouldWarpath())
			{
				state = warpathState;
				return;
			}
			state.AddJob(new Job(Center(), wait: true));
			state.AddJob(new Job(WatchForTargets(delegate
			{
				if (aiPlayer != null && aiPlayer.health < fleeThreshold * aiPlayer.maxHealth && target.health >= aiPlayer.health * 2f && doesFlee && aiPlayer.NeedsGun())
				{
					if (Time.time >= nextFlee)
					{
						state = fleeState;
					}
					else
					{
						state = retreatState;
					}
				}
				else if ((aiPlayer != null && aiPlayer.health >= 0.4f * aiPlayer.maxHealth) || !doesRetreat)
				{
					state = attackState;
				}
				else
				{
					state = retreatState;
				}
			}), wait: true));
			state.AddJob(new Job(HealIfNecessary(), wait: true));
		}
		else if (stateEntered == berzerkState)
		{
			if (ShouldWarpath())
			{
				state = warpathState;
				return;
			}
			state.AddJob(new Job(GoBerzerk(), wait: true));
			state.AddJob(new Job(TeamSeparation(), wait: true));
		}
		else if (stateEntered == warpathState)
		{
			if (aiPlayer != null)
			{
				// Entering warpath force-targets the nearest enemy, ignoring the switch cooldown
				// and without reporting.
				SetTarget(aiPlayer.GetNearestEnemy(), force: true, report: false);
			}
			state.AddJob(new Job(WarpathTargets(), wait: true));
			state.AddJob(new Job(AntiPosse(), wait: true));
			state.AddJob(new Job(TeamSeparation(), wait: true));
			state.AddJob(new Job(KeepPreferredDistance(), wait: true));
			state.AddJob(new Job(HealIfNecessary(), wait: true));
			if (aiPlayer != null && aiPlayer.NeedsGun())
			{
				state.AddJob(new Job(LookForPickups(findGun: true, singleIteration: false), wait: true));
			}
			state.AddJob(new Job(LootAfterKill(), wait: true));
		}
		else if (stateEntered == safeZoneState)
		{
			ClearTarget();
			state.AddJob(new Job(GetToSafeZone(), wait: true));
		}
		else if (stateEntered == deadState)
		{
			ClearTarget();
		}
	}

	protected override void ExitState(SimpleFSM.State stateExited)
	{
		base.ExitState(stateExited);
	}

	/// <summary>
	/// Only attack, retreat and push can escalate to berzerk, and only above easy difficulty.
	/// </summary>
	public void Berzerk()
	{
		if ((state == attackState || state == retreatState || state == pushState) && GameController.difficulty > Difficulty.EASY)
		{
			state = berzerkState;
		}
	}

	/// <summary>
	/// Every 3 seconds, re-aims at the closest point inside the safe zone, but only if the current
	/// destination lies outside it. Once the body is inside, it switches to wander.
	/// </summary>
	private IEnumerator GetToSafeZone()
	{
		while (true)
		{
			if (aiPlayer == null)
			{
				break;
			}
			Vector3 dest = aiPlayer.Destination();
			if (!PlayAreaWall.IsInSafeZone(dest))
			{
				aiPlayer.SetDestination(PlayAreaWall.ClosestInside(base.transform.position, true, 0.6f));
			}
			yield return Util.WaitForSeconds(3f);
			if (PlayAreaWall.IsInSafeZone(base.transform.position))
			{
				state = wanderState;
			}
		}
	}

	/// <summary>
	/// Detects the moment the target goes from alive to not alive. Example: alive on one poll, dead
	/// on the next. It waits 1 s, starts a single pickup sweep, then waits 1 s more. oldAlive
	/// starts false, so a missing target at the start does not trigger a sweep.
	/// </summary>
	private IEnumerator LootAfterKill()
	{
		bool oldAlive = false;
		while (true)
		{
			bool newAlive = target != null && target.IsAlive();
			if (!newAlive && newAlive != oldAlive)
			{
				yield return Util.WaitForSeconds(1f);
				state.AddJob(new Job(LookForPickups(findGun: false, singleIteration: true), wait: true));
				yield return Util.WaitForSeconds(1f);
			}
			oldAlive = newAlive;
			yield return Util.WaitForSeconds(0.5f);
		}
	}

	/// <summary>
	/// Keeps the warpath target fresh. With no target it takes the globally nearest enemy.
	/// Otherwise it force-switches to the nearest living non-teammate within 10 units, if any,
	/// every 2 to 5 seconds.
	/// </summary>
	private IEnumerator WarpathTargets()
	{
		ColliderDictionaryManager mgr = ColliderDictionaryManager.Instance;
		while (true)
		{
			if (target == null && aiPlayer != null)
			{
				SetTarget(aiPlayer.GetNearestEnemy(), force: true, report: false);
			}
			else
			{
				NetworkedPlayer closest = null;
				float closestSqrDist = float.PositiveInfinity;
				int hitCount = Physics.OverlapSphereNonAlloc(base.transform.position, 10f, colliderArray_watchForTargets, targetMask);
				// Only the first ten colliders in range are considered.
				if (hitCount > colliderArray_watchForTargets.Length)
				{
					hitCount = colliderArray_watchForTargets.Length;
				}
				for (int i = 0; i < hitCount; i++)
				{
					if (!mgr.TryGet<NetworkedPlayer>(colliderArray_watchForTargets[i], out var component) || component == null || component == aiPlayer || !component.IsAlive() || component.isDead || component.IsTeammate(aiPlayer))
					{
						continue;
					}
					float sqrDist = Vector3.SqrMagnitude(component.transform.position - base.transform.position);
					if (sqrDist < closestSqrDist)
					{
						closest = component;
						closestSqrDist = sqrDist;
					}
				}
				if (closest != null)
				{
					SetTarget(closest, force: true, report: false);
				}
			}
			yield return Util.WaitForSeconds(UnityEngine.Random.Range(2f, 5f), 0.5f);
		}
	}

	/// <summary>
	/// Rushes the current target for Random.Range(4, 8) seconds. The integer overload excludes 8,
	/// so this is 4 to 7 whole seconds. It ends early if the target changes or dies, then wanders.
	/// </summary>
	private IEnumerator GoBerzerk()
	{
		NetworkedPlayer berzerkTarget = target;
		state.AddJob(new Job(BerzerkDistance(), wait: true));
		float timeout = Time.time + (float)UnityEngine.Random.Range(4, 8);
		while (Time.time < timeout && berzerkTarget != null && berzerkTarget == target && berzerkTarget.IsAlive())
		{
			yield return null;
		}
		state = wanderState;
	}

	/// <summary>
	/// On hard and above, polls every 1 to 2 seconds. It switches to push once the target's health
	/// is at most 0.3 while own health is at least 0.5 and a gun is held.
	/// </summary>
	private IEnumerator PushIfNecessary()
	{
		while (true)
		{
			yield return Util.WaitForSeconds(UnityEngine.Random.Range(1f, 2f), 0.5f);
			if (target != null && target.health <= 0.3f && aiPlayer != null && aiPlayer.health >= 0.5f && !aiPlayer.NeedsGun())
			{
				break;
			}
		}
		state = pushState;
	}

	/// <summary>
	/// Polls ShouldHeal, faster at higher difficulty. When healing is needed, it saves the current
	/// state in returnState so Heal can return to it.
	/// </summary>
	private IEnumerator HealIfNecessary()
	{
		while (true)
		{
			switch (GameController.difficulty)
			{
			case Difficulty.EASY:
			case Difficulty.MEDIUM:
				yield return Util.WaitForSeconds(UnityEngine.Random.Range(2f, 6f), 1f);
				break;
			case Difficulty.HARD:
				yield return Util.WaitForSeconds(UnityEngine.Random.Range(1f, 3f), 1f);
				break;
			case Difficulty.PRO:
				yield return Util.WaitForSeconds(1f, 1f);
				break;
			}
			if (aiPlayer != null && aiPlayer.ShouldHeal())
			{
				// returnState must be set before entering healState, because Heal ends by
				// restoring it.
				returnState = state;
				state = healState;
				break;
			}
		}
	}

	private IEnumerator Center()
	{
		while (true)
		{
			if (aiPlayer != null)
			{
				aiPlayer.SetDestination(PlayAreaWall.playZoneCenter);
			}
			yield return Util.WaitForSeconds(UnityEngine.Random.Range(2f, 5f), 1f);
		}
	}

	/// <summary>
	/// Stops by setting the destination to the current position, uses a health item after 0.5 s,
	/// waits 1 s more, then goes back to returnState.
	/// </summary>
	private IEnumerator Heal()
	{
		if (aiPlayer != null)
		{
			aiPlayer.SetDestination(base.transform.position);
		}
		yield return Util.WaitForSeconds(0.5f);
		if (aiPlayer != null)
		{
			aiPlayer.UseHealth();
		}
		yield return Util.WaitForSeconds(1f);
		state = returnState;
	}

	/// <summary>
	/// Keeps nearby AI teammates from stacking up. Among allies within 3 units, the one with the
	/// lower photon view ID sets its stutterStepMultiplier to 0 and checks again after 0.1 s.
	/// Example: IDs 1001 and 1002 overlap. 1001 sees a larger ID and stutters, while 1002 finds
	/// none and keeps moving.
	/// </summary>
	private IEnumerator TeamSeparation()
	{
		List<AIPlayer> aiTeammates = MatchManager.Instance().AITeammates(aiPlayer);
		if (aiTeammates == null)
		{
			yield break;
		}
		bool stutterStepped = false;
		while (true)
		{
			stutterStepped = false;
			if (aiPlayer != null && aiPlayer.photonView != null)
			{
				foreach (AIPlayer item in aiTeammates)
				{
					NetworkedPlayer networkedPlayer = item;
					if (!(networkedPlayer == null) && !(networkedPlayer.photonView == null) && networkedPlayer.IsAlive() && !(Vector3.Distance(aiPlayer.transform.position, networkedPlayer.transform.position) > 3f) && networkedPlayer.photonView.viewID > aiPlayer.photonView.viewID)
					{
						aiPlayer.stutterStepMultiplier = 0f;
						stutterStepped = true;
						break;
					}
				}
			}
			if (stutterStepped)
			{
				yield return Util.WaitForSeconds(0.1f);
			}
			else
			{
				yield return Util.WaitForSeconds(1f);
			}
		}
	}

	/// <summary>
	/// Every 3 to 5 seconds, switches (unforced, so the cooldown applies) to a living non-teammate
	/// within 2 units that is closer than half the distance to the current target. Example: target
	/// 6 units away, intruder at 1.5 units, and 1.5 &lt; 3, so it switches.
	/// </summary>
	private IEnumerator AntiPosse()
	{
		ColliderDictionaryManager mgr = ColliderDictionaryManager.Instance;
		while (true)
		{
			yield return Util.WaitForSeconds(UnityEngine.Random.Range(3f, 5f), 1.5f);
			if (this == null || aiPlayer == null)
			{
				break;
			}
			if (target != null && target.IsAlive())
			{
				int hitCount = Physics.OverlapSphereNonAlloc(base.transform.position, 2f, colliderArray_antiPosse, targetMask, QueryTriggerInteraction.Ignore);
				if (hitCount > colliderArray_antiPosse.Length)
				{
					hitCount = colliderArray_antiPosse.Length;
				}
				for (int i = 0; i < hitCount; i++)
				{
					if (mgr.TryGet<NetworkedPlayer>(colliderArray_antiPosse[i], out var component) && !(component == null) && component != aiPlayer && component.IsAlive() && Vector3.Distance(base.transform.position, component.transform.position) < 0.5f * Vector3.Distance(base.transform.position, target.transform.position) && (!(aiPlayer != null) || !aiPlayer.IsTeammate(component)))
					{
						SetTarget(component, force: false);
						break;
					}
				}
			}
		}
	}

	/// <summary>
	/// True only when the chosen pickup resolves to a world dinosaur.
	/// </summary>
	public bool TargetingDino()
	{
		if (targetPickup == null)
		{
			return false;
		}
		return targetPickup.GetWorldDinosaur() != null;
	}

	/// <summary>
	/// Walks to targetPickup and collects it. It polls every 0.1 s while farther than 1 unit
	/// (squared distance 1). It aborts to wander on mounting a dinosaur, and to returnState (or
	/// wander) if the pickup vanishes or leaves the play area. Then it stops, plays the matching
	/// animation over RPC and picks up, and finishes in postLootState.
	/// </summary>
	private IEnumerator Loot()
	{
		if (targetPickup == null || targetPickup.IsHidden() || !PlayAreaWall.IsInArea(targetPickup.GetPosition(), safeZoneOnly: false))
		{
			targetPickup = null;
			state = returnState;
			yield break;
		}
		if (aiPlayer == null)
		{
			yield break;
		}
		aiPlayer.SetDestination(targetPickup.GetPosition());
		while (this != null && Vector3.SqrMagnitude(base.transform.position - targetPickup.GetPosition()) > 1f)
		{
			if (aiPlayer != null && aiPlayer.IsOnDino())
			{
				targetPickup = null;
				state = wanderState;
				yield break;
			}
			if (targetPickup == null || targetPickup.IsHidden() || !PlayAreaWall.IsInArea(targetPickup.GetPosition(), safeZoneOnly: false))
			{
				if (returnState != null)
				{
					state = returnState;
				}
				else
				{
					state = wanderState;
				}
				yield break;
			}
			yield return Util.WaitForSeconds(0.1f);
		}
		if (this == null || targetPickup == null || targetPickup.IsHidden() || !(Vector3.SqrMagnitude(base.transform.position - targetPickup.GetPosition()) <= 1f))
		{
			state = wanderState;
			yield break;
		}
		// pickingUp holds from here until postLootState is entered, which keeps the loot-state
		// target watcher from interrupting.
		pickingUp = true;
		aiPlayer.SetDestination(base.transform.position);
		yield return Util.WaitForSeconds(UnityEngine.Random.Range(0.5f, 1f), 0.5f);
		WorldPickup worldPickup = targetPickup.GetWorldPickup();
		if (worldPickup != null)
		{
			aiPlayer.photonView.RPC((worldPickup is WeaponPickup) ? "PickupGunAnim" : "PickupOtherAnim", PhotonTargets.All);
		}
		yield return Util.WaitForSeconds(0.5f);
		if (worldPickup != null && worldPickup.photonView != null)
		{
			// A crate first gives ammo. A player still needing a gun takes the first non-melee
			// weapon inside; otherwise the first item in the crate is taken.
			if (worldPickup is CratePickup)
			{
				bool tookWeapon = false;
				aiPlayer.TryGetAmmo((CratePickup)worldPickup);
				if (aiPlayer.NeedsGun())
				{
					foreach (WorldPickup content in ((CratePickup)worldPickup).contents)
					{
						if (content is WeaponPickup && ((WeaponPickup)content).gunDescriptor != null && ((WeaponPickup)content).gunDescriptor.type != Weapon.Type.MELEE)
						{
							content.DoPickup(aiPlayer.photonView.viewID);
							tookWeapon = true;
							break;
						}
					}
				}
				if (!tookWeapon && ((CratePickup)worldPickup).contents.Count > 0)
				{
					((CratePickup)worldPickup).contents[0].DoPickup(aiPlayer.photonView.viewID);
				}
			}
			else
			{
				worldPickup.DoPickup(aiPlayer.photonView.viewID);
			}
		}
		yield return Util.WaitForSeconds(0.5f);
		state = postLootState;
		pickingUp = false;
	}

	/// <summary>
	/// Scans within 10 units every 2 to 3 seconds, or once when singleIteration is set, and picks
	/// the closest acceptable pickup. In gun mode it accepts weapons of a needed type, crates
	/// holding a needed gun, and dinosaurs when wantsDino is set and noDinosUntil has passed.
	/// Otherwise it accepts visible pickups worth taking at the current lootiness inside the play
	/// area.
	/// </summary>
	private IEnumerator LookForPickups(bool findGun = false, bool singleIteration = false)
	{
		if (aiPlayer != null && aiPlayer.IsOnDino())
		{
			yield break;
		}
		bool firstIteration = true;
		while (!singleIteration || firstIteration)
		{
			firstIteration = false;
			if (aiPlayer == null || aiPlayer.IsOnDino())
			{
				break;
			}
			IWorldPickup closest = null;
			float closestSqrDist = float.PositiveInfinity;
			int hitCount = Physics.OverlapSphereNonAlloc(base.transform.position, 10f, colliderArray_lookForPickups, pickupsMask);
			if (hitCount > colliderArray_lookForPickups.Length)
			{
				hitCount = colliderArray_lookForPickups.Length;
			}
			for (int i = 0; i < hitCount; i++)
			{
				if (Arena.TryGetIWorldPickupFromCollider(colliderArray_lookForPickups[i], out var worldPickup) && worldPickup != null)
				{
					if (findGun)
					{
						WeaponPickup weaponPickup = worldPickup as WeaponPickup;
						CratePickup cratePickup = worldPickup as CratePickup;
						WorldDinosaur worldDinosaur = worldPickup as WorldDinosaur;
						if (worldDinosaur != null && Time.time <= noDinosUntil)
						{
							Util.LogFormat("NO DINOS UNTIL");
							continue;
						}
						bool isWanted = false;
						if (weaponPickup != null)
						{
							if (weaponPickup.IsHidden() || !aiPlayer.NeedsGunType(weaponPickup.GetGunType()))
							{
								continue;
							}
							worldPickup = weaponPickup;
							isWanted = true;
						}
						if (cratePickup != null)
						{
							if (cratePickup.IsHidden() || !aiPlayer.NeedsGunFromCrate(cratePickup))
							{
								continue;
							}
							worldPickup = cratePickup;
							isWanted = true;
						}
						if (worldDinosaur != null)
						{
							if (worldDinosaur.IsHidden() || aiPlayer.IsOnDino() || !wantsDino)
							{
								continue;
							}
							worldPickup = worldDinosaur;
							isWanted = true;
						}
						if (!isWanted)
						{
							continue;
						}
					}
					else if (worldPickup == null || worldPickup.IsHidden() || !aiPlayer.IsPickupWorthwhile(worldPickup, lootiness) || !PlayAreaWall.IsInArea(worldPickup.GetPosition(), safeZoneOnly: false))
					{
						continue;
					}
					if (worldPickup != null)
					{
						float sqrDist = Vector3.SqrMagnitude(worldPickup.GetPosition() - base.transform.position);
						if (sqrDist < closestSqrDist)
						{
							closest = worldPickup;
							closestSqrDist = sqrDist;
						}
					}
				}
			}
			// A gun find always resumes wandering afterwards. Ordinary loot resumes the state that
			// was active when it was found.
			if (closest != null)
			{
				targetPickup = closest;
				if (findGun)
				{
					returnState = wanderState;
					state = lootGunState;
				}
				else
				{
					returnState = state;
					state = lootState;
				}
			}
			yield return Util.WaitForSeconds(UnityEngine.Random.Range(2f, 3f), 0.5f);
		}
	}

	/// <summary>
	/// Checks every 1 to 2 seconds. Once the body is outside the play area, it re-enters wander and
	/// stops checking.
	/// </summary>
	private IEnumerator KeepInPlayZone()
	{
		while (true)
		{
			yield return Util.WaitForSeconds(UnityEngine.Random.Range(1f, 2f), 0.5f);
			if (aiPlayer == null)
			{
				break;
			}
			if (!PlayAreaWall.IsInArea(aiPlayer.transform.position, safeZoneOnly: false))
			{
				state = wanderState;
				break;
			}
		}
	}

	/// <summary>
	/// Runs directly away from the summed offsets of every living player within 10 units. Example:
	/// players at +5 on x and +5 on z give a sum of (5, 0, 5), so the goal is 20 units along
	/// (-0.707, 0, -0.707). If the nearest navmesh point is more than 15 units from that goal, it
	/// heads 20 units in a random direction instead.
	/// </summary>
	private IEnumerator Flee()
	{
		// Fleeing lasts at most 6 to 10 seconds.
		float endTime = Time.time + UnityEngine.Random.Range(6f, 10f);
		float lastFleeTime = Time.time;
		ColliderDictionaryManager mgr = ColliderDictionaryManager.Instance;
		// Flight stops once health recovers above fleeThreshold or the time limit passes. Either
		// way, nextFlee is set 3 to 5 seconds ahead before wandering.
		while (aiPlayer != null && aiPlayer.health / aiPlayer.maxHealth <= fleeThreshold && Time.time < endTime)
		{
			Vector3 sumVector = Vector3.zero;
			int count = 0;
			int hitCount = Physics.OverlapSphereNonAlloc(base.transform.position, 10f, colliderArray_flee, targetMask);
			if (hitCount > colliderArray_flee.Length)
			{
				hitCount = colliderArray_flee.Length;
			}
			for (int i = 0; i < hitCount; i++)
			{
				if (mgr.TryGet<NetworkedPlayer>(colliderArray_flee[i], out var component) && !(component == null) && component != aiPlayer && component.IsAlive() && !component.isDead)
				{
					sumVector += component.transform.position - base.transform.position;
					count++;
				}
			}
			if (count > 0)
			{
				if (NavMeshHandler.SamplePosition(FilteredPosition(base.transform.position - sumVector.normalized * 20f), out var hit, 20f, aiPlayer.navGroup))
				{
					if (Vector3.Distance(base.transform.position - sumVector.normalized * 20f, hit.position) > 15f)
					{
						aiPlayer.SetDestination(FilteredPosition(base.transform.position + UnityEngine.Quaternion.Euler(0f, UnityEngine.Random.Range(0f, 360f), 0f) * sumVector.normalized * 20f));
					}
					else
					{
						aiPlayer.SetDestination(FilteredPosition(base.transform.position - sumVector.normalized * 20f));
					}
				}
				else
				{
					aiPlayer.SetDestination(FilteredPosition(base.transform.position - sumVector.normalized * 20f));
				}
				lastFleeTime = Time.time;
			}
			else if (Time.time - lastFleeTime > 5f)
			{
				nextFlee = Time.time + UnityEngine.Random.Range(1f, 3f);
				state = wanderState;
			}
			yield return Util.WaitForSeconds(UnityEngine.Random.Range(0.5f, 1.5f), 0.5f);
		}
		nextFlee = Time.time + UnityEngine.Random.Range(3f, 5f);
		state = wanderState;
	}

	/// <summary>
	/// Clamps a goal point into the play area, or into the safe zone when asked, so movement orders
	/// never target the outside.
	/// </summary>
	private Vector3 FilteredPosition(Vector3 position, bool safeZoneOnly = false)
	{
		return PlayAreaWall.ClosestInside(position, safeZoneOnly, 1f);
	}

	/// <summary>
	/// Holds a point 15 units from the target, on the line from the target through this player. A
	/// zero offset is replaced with a random heading so normalizing never yields a zero direction.
	/// </summary>
	private IEnumerator KeepAwayFromTarget()
	{
		while (true)
		{
			if (this == null || aiPlayer == null)
			{
				break;
			}
			if (target == null || !target.IsAlive())
			{
				state = wanderState;
				break;
			}
			Vector3 vector = base.transform.position - target.transform.position;
			if (vector.magnitude == 0f)
			{
				vector = UnityEngine.Quaternion.Euler(0f, UnityEngine.Random.Range(0f, 360f), 0f) * Vector3.forward;
			}
			aiPlayer.SetDestination(FilteredPosition(target.transform.position + vector.normalized * 15f));
			yield return Util.WaitForSeconds(UnityEngine.Random.Range(0.5f, 1f), 0.5f);
		}
	}

	/// <summary>
	/// Calls onPeriod forever. When both bounds are equal the period is fixed; otherwise each wait
	/// is drawn between them.
	/// </summary>
	private IEnumerator DoPeriodically(float minPeriod, float maxPeriod, Action onPeriod)
	{
		while (true)
		{
			yield return Util.WaitForSeconds((minPeriod != maxPeriod) ? UnityEngine.Random.Range(minPeriod, maxPeriod) : minPeriod, 0.5f);
			if (onPeriod != null)
			{
				onPeriod();
			}
		}
	}

	/// <summary>
	/// Keeps the target inside a distance band. On a dinosaur the band is 0.7 to 1.2 of
	/// PreferredDinoDistance. On foot with a melee range d it is 0.5d to d, aiming at 0.7d; without
	/// one it is 0.7p to 1.2p around preferredDistance p. Example: p = 5 gives a band of 3.5 to 6,
	/// so standing at 7 moves back toward 5 with up to 15 degrees of jitter.
	/// </summary>
	private IEnumerator KeepPreferredDistance()
	{
		while (true)
		{
			if (this == null || aiPlayer == null || target == null)
			{
				break;
			}
			if (aiPlayer.IsOnDino())
			{
				float preferred = aiPlayer.PreferredDinoDistance();
				float minDist = 0.7f * preferred;
				float maxDist = 1.2f * preferred;
				// After five seconds without being hit or shooting, it stops holding range and
				// circles to a random point around the target.
				if (Time.time - lastHit > 5f && Time.time > lastShootTime + 5f)
				{
					aiPlayer.SetDestination(FilteredPosition(target.transform.position + UnityEngine.Quaternion.Euler(0f, UnityEngine.Random.Range(0f, 360f), 0f) * Vector3.forward * maxDist));
				}
				else
				{
					Vector3 vector = base.transform.position - target.transform.position;
					float magnitude = vector.magnitude;
					if (magnitude < minDist || magnitude > maxDist)
					{
						aiPlayer.SetDestination(FilteredPosition(target.transform.position + UnityEngine.Quaternion.Euler(0f, UnityEngine.Random.Range(-15f, 15f), 0f) * vector.normalized * preferred));
					}
				}
			}
			else
			{
				float distance;
				float num4;
				float num5;
				if (!aiPlayer.MeleeDistance(out distance))
				{
					distance = preferredDistance;
					num4 = distance * 1.2f;
					num5 = distance * 0.7f;
				}
				else
				{
					num4 = distance;
					num5 = distance * 0.5f;
					distance *= 0.7f;
				}
				if (Time.time - lastHit > 5f && Time.time > lastShootTime + 5f)
				{
					aiPlayer.SetDestination(FilteredPosition(target.transform.position + UnityEngine.Quaternion.Euler(0f, UnityEngine.Random.Range(0f, 360f), 0f) * Vector3.forward * 2.5f));
				}
				else
				{
					Vector3 vector = base.transform.position - target.transform.position;
					float magnitude = vector.magnitude;
					if (magnitude < num5 || magnitude > num4)
					{
						// Within 0.8 units the offset direction is unreliable, so a random heading
						// is used instead.
						if (magnitude <= 0.8f)
						{
							vector = UnityEngine.Quaternion.Euler(0f, UnityEngine.Random.Range(0f, 360f), 0f) * Vector3.forward;
						}
						aiPlayer.SetDestination(FilteredPosition(target.transform.position + UnityEngine.Quaternion.Euler(0f, UnityEngine.Random.Range(-15f, 15f), 0f) * vector.normalized * distance));
					}
				}
			}
			yield return Util.WaitForSeconds(UnityEngine.Random.Range(0.5f, 1f), 0.5f);
		}
	}

	/// <summary>
	/// Like KeepPreferredDistance, but the aim is melee range, or 2 units without one. Example: d =
	/// 2 gives a band of 1.4 to 2.4.
	/// </summary>
	private IEnumerator CloseDistance()
	{
		while (true)
		{
			if (this == null || aiPlayer == null || target == null)
			{
				break;
			}
			float distance;
			if (!aiPlayer.MeleeDistance(out distance))
			{
				distance = 2f;
			}
			if (Time.time - lastHit > 5f && Time.time > lastShootTime + 5f)
			{
				aiPlayer.SetDestination(FilteredPosition(target.transform.position + UnityEngine.Quaternion.Euler(0f, UnityEngine.Random.Range(0f, 360f), 0f) * Vector3.forward * 2.5f));
			}
			else
			{
				Vector3 vector = base.transform.position - target.transform.position;
				float magnitude = vector.magnitude;
				if (magnitude < distance * 0.7f || magnitude > distance * 1.2f)
				{
					if (magnitude <= 0.8f)
					{
						vector = UnityEngine.Quaternion.Euler(0f, UnityEngine.Random.Range(0f, 360f), 0f) * Vector3.forward;
					}
					aiPlayer.SetDestination(FilteredPosition(target.transform.position + UnityEngine.Quaternion.Euler(0f, UnityEngine.Random.Range(-15f, 15f), 0f) * vector.normalized * distance));
				}
			}
			yield return Util.WaitForSeconds(UnityEngine.Random.Range(0.5f, 1f), 0.5f);
		}
	}

	/// <summary>
	/// Every 1 to 2 seconds, sets a random point on the circle of melee range (default 2) around
	/// the target, and stops when the target or player is gone.
	/// </summary>
	private IEnumerator BerzerkDistance()
	{
		while (aiPlayer != null && target != null)
		{
			if (this == null || aiPlayer == null || target == null)
			{
				break;
			}
			float distance;
			if (!aiPlayer.MeleeDistance(out distance))
			{
				distance = 2f;
			}
			aiPlayer.SetDestination(FilteredPosition(target.transform.position + UnityEngine.Quaternion.Euler(0f, UnityEngine.Random.Range(0f, 360f), 0f) * Vector3.forward * distance));
			yield return Util.WaitForSeconds(UnityEngine.Random.Range(1f, 2f), 0.5f);
		}
	}

	/// <summary>
	/// Follows the arena's wander loop in a direction fixed at random for this run. It advances to
	/// the next or previous node once within 10 units (squared 100) and not on an off-mesh link. A
	/// missing node sends the player to center.
	/// </summary>
	private IEnumerator Wander()
	{
		if (aiPlayer == null)
		{
			yield break;
		}
		bool goForward = UnityEngine.Random.Range(0, 2) == 0;
		WanderLoop wanderLoop = Arena.Current().AiWanderLoop();
		if (wanderLoop == null)
		{
			yield break;
		}
		Node node = wanderLoop.NearestNode(base.transform.position, conservativeZonePlayer);
		if (node == null)
		{
			yield break;
		}
		aiPlayer.SetDestination(node.position);
		while (aiPlayer != null)
		{
			if (node != null && Vector3.SqrMagnitude(node.position - base.transform.position) <= 100f && aiPlayer.navAgent != null && !aiPlayer.navAgent.isOnOffMeshLink)
			{
				if (goForward)
				{
					node = wanderLoop.NextNode(node, conservativeZonePlayer);
				}
				else
				{
					node = wanderLoop.PreviousNode(node, conservativeZonePlayer);
				}
				if (node != null)
				{
					aiPlayer.SetDestination(node.position);
				}
			}
			if (node == null)
			{
				state = centerState;
				break;
			}
			yield return Util.WaitForSeconds(UnityEngine.Random.Range(2f, 2.25f));
		}
	}

	/// <summary>
	/// Every 0.5 to 1.5 seconds, force-targets and reports the nearest living non-teammate within
	/// 10 units. The callback fires on every poll that finds one, not just the first.
	/// </summary>
	private IEnumerator WatchForTargets(Action onComplete)
	{
		ColliderDictionaryManager mgr = ColliderDictionaryManager.Instance;
		while (true)
		{
			if (aiPlayer == null)
			{
				break;
			}
			NetworkedPlayer closest = null;
			float closestSqrDist = float.PositiveInfinity;
			int hitCount = Physics.OverlapSphereNonAlloc(base.transform.position, 10f, colliderArray_watchForTargets, targetMask);
			if (hitCount > colliderArray_watchForTargets.Length)
			{
				hitCount = colliderArray_watchForTargets.Length;
			}
			for (int i = 0; i < hitCount; i++)
			{
				if (!mgr.TryGet<NetworkedPlayer>(colliderArray_watchForTargets[i], out var component) || component == null || component == aiPlayer || !component.IsAlive() || component.isDead || component.IsTeammate(aiPlayer))
				{
					continue;
				}
				float sqrDist = Vector3.SqrMagnitude(component.transform.position - base.transform.position);
				if (sqrDist < closestSqrDist)
				{
					closest = component;
					closestSqrDist = sqrDist;
				}
			}
			if (closest != null)
			{
				SetTarget(closest, force: true, report: true);
				if (onComplete != null)
				{
					onComplete();
				}
			}
			yield return Util.WaitForSeconds(UnityEngine.Random.Range(0.5f, 1.5f), 0.5f);
		}
	}

	private IEnumerator WaitThenDo(float waitTime, Action action)
	{
		yield return Util.WaitForSeconds(waitTime, 1f);
		if (action != null)
		{
			action();
		}
	}

	/// <summary>
	/// Every 3 seconds, compares positions exactly. A living player that has not moved at all
	/// retreats if it has a target and wanders otherwise.
	/// </summary>
	private IEnumerator MovementFailsafe()
	{
		if (this == null || this.transform == null)
		{
			yield break;
		}
		Vector3 lastPosition = this.transform.position;
		while (true)
		{
			yield return Util.WaitForSeconds(3f);
			if (this == null || aiPlayer == null)
			{
				break;
			}
			if (lastPosition == this.transform.position && aiPlayer != null && aiPlayer.IsAlive())
			{
				if (target != null)
				{
					state = retreatState;
				}
				else
				{
					state = wanderState;
				}
			}
			lastPosition = this.transform.position;
		}
	}

	/// <summary>
	/// Every 3 to 8 seconds, dismounts a dinosaur that is having trouble pathing and blocks
	/// dinosaur pickups for 10 seconds.
	/// </summary>
	private IEnumerator DinoDismount()
	{
		while (true)
		{
			yield return Util.WaitForSeconds(UnityEngine.Random.Range(3f, 8f), 2f);
			if (aiPlayer != null && aiPlayer.IsOnDino() && aiPlayer.HavingTroublePathing())
			{
				aiPlayer.DoDinoDismount();
				noDinosUntil = Time.time + 10f;
			}
		}
	}

	private IEnumerator DinoDesire()
	{
		while (true)
		{
			wantsDino = UnityEngine.Random.Range(0, 2) == 0;
			yield return Util.WaitForSeconds(UnityEngine.Random.Range(3f, 15f), 3f);
		}
	}

	/// <summary>
	/// Checks every frame and switches to lockedState as soon as movement becomes locked. The
	/// locked state returns to wander once the lock clears.
	/// </summary>
	private IEnumerator WaitForLock()
	{
		while (true)
		{
			if (state != lockedState && aiPlayer != null && aiPlayer.MovementLocked())
			{
				state = lockedState;
			}
			yield return null;
		}
	}

	/// <summary>
	/// Draws a sphere 2 units above the player: magenta while heading for the safe zone, green
	/// while healing, cyan otherwise.
	/// </summary>
	private void OnDrawGizmos()
	{
		if (state == safeZoneState)
		{
			Gizmos.color = Color.magenta;
		}
		else if (state == healState)
		{
			Gizmos.color = Color.green;
		}
		else
		{
			Gizmos.color = Color.cyan;
		}
		Gizmos.DrawWireSphere(base.transform.position + Vector3.up * 2f, 2f);
	}
}

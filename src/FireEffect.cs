/*
 * Drives one attacker's attacks, whether a dinosaur or a held weapon, and turns them into melee
 * sweeps, pooled bullet tracers or spawned projectiles. Continuous fire runs from Update while
 * StartEffect has set isPlaying. Single attacks go through GetOneOffAttackParameters, which spends
 * the ammo, and then DoOneOffAttack. Both paths share the nextAttack timestamp as a cooldown and
 * start the DoMelee or CastProjectiles coroutines, which wait for the animation before striking.
 * SetGunDescriptor and SetDino choose which attack data the rest reads, and a set dino takes
 * precedence over the gun.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public partial class FireEffect : MonoBehaviour
{
	public NetworkedPlayer shooter;
	public Weapon.WeaponDescriptor gunDescriptor;
	private BaseDinosaur dino;
	public float oneOffDelay;
	private bool doingAttack;
	/// <summary>
	/// When set, DoMelee sends hit RPCs and flushes them. The flag is also passed to every tracer
	/// cast and projectile spawn.
	/// </summary>
	public bool isAuthority;
	/// <summary>
	/// Time.time before which no new attack may begin. StartEffect, StopEffect, each automatic shot
	/// and the attack coroutines write it; Update, CanStart, HoldAngle and
	/// GetOneOffAttackParameters read it.
	/// </summary>
	private float nextAttack;
	private NetworkedPlayer meleeHit;
	private Transform attackOrigin;
	private UnityEngine.Vector3 meleeBasePt;
	// Prefab data: the buffers the tracers' casts fill.
	public UnityEngine.RaycastHit[] raycastHitsArray = new UnityEngine.RaycastHit[20];
	public System.Collections.Generic.List<UnityEngine.RaycastHit> raycastHitsSorted = new System.Collections.Generic.List<UnityEngine.RaycastHit>();
	public float damage;
	public bool isPlaying;
	private float shootStartTime;
	private float nextVisFlash;
	/// <summary>
	/// Counts shots in the current burst cycle. Update wraps it by the weapon's bursts and zeroes
	/// it on a dry fire or while not playing.
	/// </summary>
	private int shotNum;
	public UnityEngine.ParticleSystem muzzleFlash;
	private float meleeReach;
	private float meleeFarBreadth;
	private bool isSilenced;
	private float lastShootTime;
	private float meleeCloseBreadth;
	/// <summary>
	/// Fixed buffer for the melee rays; its length caps how many hits each ray examines.
	/// </summary>
	public UnityEngine.RaycastHit[] meleeResults;
	private UnityEngine.Collider[] _playerColliders;
	private bool doingOneOffAttack;
	/// <summary>
	/// Last frame time at which the shooter was aiming up. Firing waits until more than 0.25 s have
	/// passed since then.
	/// </summary>
	private float lastAimUpTime;
	private UnityEngine.Vector3 meleeClose;
	private int obstacleMask;
	private Weapon.WeaponDescriptor burstDescriptor;
	private bool _burstOnOneOffAttack;
	private UnityEngine.Vector3 meleeCloseLeft;
	private UnityEngine.Vector3 meleeCloseRight;
	private UnityEngine.Vector3 meleeFarLeft;
	private UnityEngine.Vector3 meleeFarRight;
	private float meleeRayParamStep;
	private UnityEngine.Vector3 meleeFar;
	private float castStartTime;
	private float totalCastTime;
	public int meleeMask;
	public BulletTracer tracer_standard;
	public BulletTracer tracer_long;
	public BulletTracer tracer_short;
	/// <summary>
	/// Per-swing scratch lists, cleared at each DoMelee: the points where rays stopped on
	/// non-player colliders, and the players already struck, so that each player is hit at most
	/// once.
	/// </summary>
	private List<Vector3> obstacleTerminationPts = new List<Vector3>();
	private List<RaycastHit> sortedMeleeHits = new List<RaycastHit>();
	private List<NetworkedPlayer> meleeHits = new List<NetworkedPlayer>();
	public NetworkedPlayer nextTarget;

	/// <summary>
	/// Dinosaurs and any weapon whose descriptor names an animation trigger use the melee
	/// animation. Everything else, including having no weapon, uses the shooting animation.
	/// CastProjectiles uses this to choose between DoMeleeAnimation and DoWeaponAnimation.
	/// </summary>
	public E_ATTACK_ANIMATION_TYPE AttackAnimationType()
	{
		if (dino != null)
		{
			return E_ATTACK_ANIMATION_TYPE.MELEE;
		}
		if (gunDescriptor != null && !string.IsNullOrEmpty(gunDescriptor.animationTrigger))
		{
			return E_ATTACK_ANIMATION_TYPE.MELEE;
		}
		return E_ATTACK_ANIMATION_TYPE.SHOOT;
	}

	/// <summary>
	/// The shooter's colliders, fetched once and cached, then passed to spawned projectiles. While
	/// shooter is null the value stays null and the lookup is retried on the next read.
	/// </summary>
	private Collider[] playerColliders
	{
		get
		{
			if (_playerColliders == null && shooter != null)
			{
				_playerColliders = shooter.GetComponents<Collider>();
			}
			return _playerColliders;
		}
	}

	private void Start()
	{
		// Mask for the Obstacles layer only, used by DoMelee's line-of-sight test.
		obstacleMask = 1 << LayerMask.NameToLayer("Obstacles");
		// Creates ten pooled standard tracers 100 units below the origin, with zero damage and no
		// silencing, and casts each one once with the current authority flag.
		for (int i = 0; i < 10; i++)
		{
			GameObject tracerObject = ObjectPoolManager.CreatePooled(tracer_standard.gameObject, Vector3.zero + Vector3.down * 100f, Quaternion.identity);
			BulletTracer tracer = tracerObject.GetComponent<BulletTracer>();
			tracer.shooter = shooter;
			tracer.damage = 0f;
			tracer.silenced = false;
			tracer.gunDescriptor = gunDescriptor;
			tracer.Init();
			tracer.Cast(isAuthority, raycastHitsArray, raycastHitsSorted, null);
		}
	}

	public void SetAttackOrigin(Transform origin)
	{
		attackOrigin = origin;
	}

	/// <summary>
	/// True while the local player steers this attack by dragging the attack stick.
	/// </summary>
	public bool IsDragging()
	{
		return shooter != null && shooter == NetworkedPlayer.myPlayer && InputManager.AttackDragging();
	}

	public bool IsDoingOneOffAttack()
	{
		return doingOneOffAttack;
	}

	/// <summary>
	/// True during the cooldown after an attack while not playing. Whenever isPlaying is false,
	/// CanStart is its exact complement; while playing, both return false.
	/// </summary>
	public bool HoldAngle()
	{
		if (isPlaying)
		{
			return false;
		}
		return Time.time < nextAttack;
	}

	public bool CanStart()
	{
		if (isPlaying)
		{
			return false;
		}
		return Time.time >= nextAttack;
	}

	public bool IsPlaying()
	{
		return isPlaying;
	}

	public bool DoingAttack()
	{
		return doingAttack;
	}

	/// <summary>
	/// Begins continuous fire. The first automatic shot waits at least oneOffDelay, shootStartTime
	/// restarts the spread ramp in CastProjectiles, and shotNum starts at 1.
	/// </summary>
	public void StartEffect()
	{
		isPlaying = true;
		nextAttack = Time.time + oneOffDelay;
		shootStartTime = Time.time;
		shotNum = 1;
	}

	/// <summary>
	/// Ends continuous fire and imposes one full AttackPeriod before the next attack may start.
	/// </summary>
	public void StopEffect()
	{
		isPlaying = false;
		nextAttack = Time.time + AttackPeriod();
	}

	public bool CanShowFlash()
	{
		return Time.time >= nextVisFlash;
	}

	/// <summary>
	/// Visibility flashes are throttled to one per 0.5 s. Update and _doOneOffAttack use the same
	/// nextVisFlash gate.
	/// </summary>
	public void LimitFlash()
	{
		nextVisFlash = Time.time + 0.5f;
	}

	/// <summary>
	/// While playing, fires one automatic attack each time the cooldown has passed, and aiming up
	/// holds fire. Example: releasing aim-up at t = 10.0, with nextAttack already passed, lets the
	/// next shot go just after t = 10.25.
	/// </summary>
	private void Update()
	{
		if (isPlaying)
		{
			if (shooter.aimingUp)
			{
				lastAimUpTime = Time.time;
			}
			else
			{
				if (!(Time.time > nextAttack) || !(Time.time > lastAimUpTime + 0.25f))
				{
					return;
				}
				// A dinosaur attacks without spending ammo. The descriptor argument is null
				// because DoMelee reads the dinosaur's own reach and damage.
				if (dino != null)
				{
					StartCoroutine(DoMelee(null));
				}
				else
				{
					if (gunDescriptor == null)
					{
						return;
					}
					if (shooter.SpendAmmo(gunDescriptor.type))
					{
						if (Time.time >= nextVisFlash)
						{
							// The flash is added only for other players' shooters, but the 0.5 s
							// throttle advances either way.
							if (shooter != null && shooter != NetworkedPlayer.myPlayer)
							{
								VisibilityController.AddFlash(shooter, shooter.transform.position, oneOffDelay, 0.03f);
							}
							nextVisFlash = Time.time + 0.5f;
						}
						switch (gunDescriptor.type)
						{
						// Melee weapons strike through DoMelee. All other types go to
						// CastProjectiles, which casts nothing for types other than LIGHT, MEDIUM
						// and HEAVY.
						case Weapon.Type.MELEE:
							StartCoroutine(DoMelee(gunDescriptor));
							SoundManager.PlaySoundAt(gunDescriptor.shotSound, base.transform.position, gunDescriptor.shotVolume);
							break;
						default:
							StartCoroutine(CastProjectiles(gunDescriptor));
							SoundManager.PlaySoundAt(gunDescriptor.shotSound, base.transform.position, gunDescriptor.shotVolume);
							if (shooter == NetworkedPlayer.myPlayer && GameController.enabledHaptics)
							{
								iOSHapticFeedback.Instance.Trigger(iOSHapticFeedback.iOSFeedbackType.SelectionChange);
							}
							// The muzzle flash plays only for the default projectile type, when
							// the gun is unsilenced and the attack origin passes
							// PlayAreaWall.ArCullTest. This reads attackOrigin, so SetAttackOrigin
							// must have been called.
							if (gunDescriptor.projectileType == default(E_EFFECTTYPE) && !isSilenced && muzzleFlash != null && PlayAreaWall.ArCullTest(attackOrigin.position))
							{
								muzzleFlash.Play();
							}
							break;
						}
						shotNum++;
						lastShootTime = Time.time;
					}
					else
					{
						// Dry fire: the burst count restarts and the dry-fire sound plays. For the
						// local player the UI is told, and an automatic gun switch is tried at
						// most once every 2 s since the last shot or switch attempt.
						// SetGunDescriptor also restarts that 2 s window.
						shotNum = 0;
						SoundManager.PlaySoundAt(GameSound.Gameplay_DryFire, base.transform.position, gunDescriptor.shotVolume);
						if (shooter == NetworkedPlayer.myPlayer)
						{
							UIManager.Instance().DidDryFire(gunDescriptor.type);
							if (Time.time > lastShootTime + 2f)
							{
								lastShootTime = Time.time;
								shooter.TrySwitchGun();
							}
						}
					}
				}
				// gunDescriptor is non-null here, since the null case returned above.
				if (dino == null)
				{
					shotNum %= gunDescriptor.bursts;
				}
				// The cooldown is set even after a dry fire, so empty clicks repeat at the
				// weapon's period.
				nextAttack = Time.time + AttackPeriod();
			}
		}
		else
		{
			shotNum = 0;
		}
	}

	/// <summary>
	/// Tells whether one-off attacks may fire up to three rounds, which is true for three fixed
	/// weapon base ids. The answer is cached per descriptor reference and recomputed only when
	/// gunDescriptor is a different object.
	/// </summary>
	private bool BurstOnOneOffAttack()
	{
		if (gunDescriptor != burstDescriptor)
		{
			_burstOnOneOffAttack = string.Equals(gunDescriptor.baseId, "ak74") || string.Equals(gunDescriptor.baseId, "uzi") || string.Equals(gunDescriptor.baseId, "laserCannon");
			burstDescriptor = gunDescriptor;
		}
		return _burstOnOneOffAttack;
	}

	/// <summary>
	/// Checks whether a one-off attack may fire now and spends its ammo. The out values are
	/// assigned first, so they are valid even when it returns false. Direction is
	/// attackOrigin.forward flattened to the horizontal plane and not renormalised. When the
	/// shooter is on a dinosaur, the ammo checks are skipped.
	/// </summary>
	public bool GetOneOffAttackParameters(out Vector3 origin, out Vector3 direction, out int numBursts)
	{
		origin = attackOrigin.position;
		direction = attackOrigin.forward;
		direction.y = 0f;
		numBursts = 1;
		if (shooter == null || !(Time.time > nextAttack) || !(Time.time > lastAimUpTime + 0.25f))
		{
			return false;
		}
		if (shooter.IsOnDino())
		{
			return true;
		}
		if (gunDescriptor == null)
		{
			return false;
		}
		if (!shooter.SpendAmmo(gunDescriptor.type))
		{
			return false;
		}
		// Burst weapons spend up to two extra rounds, and each adds a burst only if the spend
		// succeeds. With two rounds left, the first two spends succeed and the third fails, giving
		// numBursts = 2.
		if (BurstOnOneOffAttack())
		{
			if (shooter.SpendAmmo(gunDescriptor.type))
			{
				numBursts++;
			}
			if (shooter.SpendAmmo(gunDescriptor.type))
			{
				numBursts++;
			}
		}
		return true;
	}

	/// <summary>
	/// Starts the coroutine for numBursts attacks after GetOneOffAttackParameters returned true.
	/// Inside StartCoroutine the coroutine runs to its first wait and reassigns nextAttack, and
	/// DoMelee and CastProjectiles do the same when they begin. The value written here is therefore
	/// replaced before this method returns.
	/// </summary>
	public void DoOneOffAttack(int numBursts)
	{
		nextAttack = Time.time + AttackPeriod() * numBursts;
		StartCoroutine(_doOneOffAttack(numBursts));
	}

	/// <summary>
	/// Plays each burst of a one-off attack, spaced by AttackPeriod with no wait after the last. It
	/// keeps doingAttack and doingOneOffAttack raised until the final animation delay has elapsed.
	/// </summary>
	private IEnumerator _doOneOffAttack(int numBursts)
	{
		doingAttack = true;
		doingOneOffAttack = true;
		nextAttack = (numBursts + 1) * AttackPeriod();
		for (int i = 0; i < numBursts; i++)
		{
			// Dinosaurs and melee weapons strike through DoMelee, and only a weapon plays its shot
			// sound here. Each strike is delayed by oneOffDelay.
			if ((gunDescriptor != null && gunDescriptor.type == Weapon.Type.MELEE) || dino != null)
			{
				if (dino == null && gunDescriptor != null)
				{
					SoundManager.PlaySoundAt(gunDescriptor.shotSound, base.transform.position, gunDescriptor.shotVolume);
				}
				StartCoroutine(DoMelee(gunDescriptor, oneOffDelay));
			}
			else if (gunDescriptor != null)
			{
				if (gunDescriptor.projectileType == default(E_EFFECTTYPE) && !isSilenced && muzzleFlash != null && PlayAreaWall.ArCullTest(attackOrigin.position))
				{
					muzzleFlash.Play();
				}
				SoundManager.PlaySoundAt(gunDescriptor.shotSound, base.transform.position, gunDescriptor.shotVolume);
				if (shooter == NetworkedPlayer.myPlayer && GameController.enabledHaptics)
				{
					iOSHapticFeedback.Instance.Trigger(iOSHapticFeedback.iOSFeedbackType.SelectionChange);
				}
				// deferDoingAttack stops CastProjectiles from clearing doingAttack, so this
				// coroutine owns the flag. DoMelee has no such option and clears doingAttack when
				// its strike ends.
				StartCoroutine(CastProjectiles(gunDescriptor, oneOffDelay, true));
			}
			if (Time.time >= nextVisFlash)
			{
				if (shooter != null && shooter != NetworkedPlayer.myPlayer)
				{
					VisibilityController.AddFlash(shooter, shooter.transform.position, oneOffDelay, 0.03f);
				}
				nextVisFlash = Time.time + 0.5f;
			}
			if (i >= numBursts - 1)
			{
				continue;
			}
			yield return Util.WaitForSeconds(AttackPeriod(), oneOffDelay);
		}
		// The final wait uses the gun's animationDelay whenever a gun is set, even for a dinosaur
		// attack, and oneOffDelay otherwise.
		yield return new WaitForSeconds((gunDescriptor == null) ? oneOffDelay : gunDescriptor.animationDelay);
		doingAttack = false;
		doingOneOffAttack = false;
	}

	/// <summary>
	/// After the start delay and the animation delay, sweeps a fan of rays across a trapezoid in
	/// front of the attacker and damages the first unobstructed player along each ray. Every early
	/// exit clears doingAttack.
	/// </summary>
	private IEnumerator DoMelee(Weapon.WeaponDescriptor descriptor, float startDelay = 0f)
	{
		doingAttack = true;
		nextAttack = Time.time + AttackPeriod() + startDelay;
		yield return Util.WaitForSeconds(startDelay, oneOffDelay);
		if (dino != null)
		{
			if (!dino.CanAttack())
			{
				doingAttack = false;
				yield break;
			}
			if (shooter != null)
			{
				shooter.DoLunge(dino.lungeDistance, dino.lungeSpeed);
				shooter.DoMeleeAnimation(string.Empty);
			}
			yield return Util.WaitForSeconds(dino.attackAnimationDelay, oneOffDelay);
		}
		else
		{
			if (descriptor == null)
			{
				doingAttack = false;
				yield break;
			}
			// Gun types never melee; only other weapon types go on to strike.
			switch (descriptor.type)
			{
			case Weapon.Type.LIGHT:
			case Weapon.Type.MEDIUM:
			case Weapon.Type.HEAVY:
				doingAttack = false;
				yield break;
			}
			if (shooter != null)
			{
				shooter.DoMeleeAnimation(descriptor.animationTrigger);
			}
			yield return Util.WaitForSeconds(descriptor.animationDelay, oneOffDelay);
		}
		// The shooter may have died during the animation wait, so it is checked again before
		// hitting.
		if (shooter == null || shooter.isDead)
		{
			doingAttack = false;
			yield break;
		}
		if (dino != null)
		{
			meleeReach = dino.attackReach * GameController.GlobalWeaponRangeMultiplier;
			meleeCloseBreadth = dino.attackCloseBreadth;
			meleeFarBreadth = dino.attackFarBreadth;
		}
		else if (descriptor != null)
		{
			// Weapon reach gets 0.5 added after the global multiplier: reach 2 with a multiplier
			// of 1.5 gives 3.5.
			meleeReach = descriptor._actualMeleeReach * GameController.GlobalWeaponRangeMultiplier + 0.5f;
			meleeCloseBreadth = descriptor._actualMeleeCloseBreadth;
			meleeFarBreadth = descriptor._actualMeleeFarBreadth;
		}
		else
		{
			doingAttack = false;
			yield break;
		}
		// The sweep is a trapezoid at a fixed height of 0.75. Its close edge, of width
		// meleeCloseBreadth, is centred on the attacker; its far edge, of width meleeFarBreadth,
		// lies meleeReach ahead along the facing.
		meleeBasePt = base.transform.position;
		meleeBasePt.y = 0.75f;
		meleeCloseLeft = meleeBasePt - base.transform.right.normalized * meleeCloseBreadth / 2f;
		meleeCloseRight = meleeBasePt + base.transform.right.normalized * meleeCloseBreadth / 2f;
		meleeFarLeft = meleeBasePt + base.transform.forward.normalized * meleeReach - base.transform.right.normalized * meleeFarBreadth / 2f;
		meleeFarRight = meleeBasePt + base.transform.forward.normalized * meleeReach + base.transform.right.normalized * meleeFarBreadth / 2f;
		// Ray spacing follows the far width at about one ray per 0.4 units, never with fewer than
		// three steps. A far breadth of 2 gives round(5) = 5 and a step of 0.2, so rays fall at 0,
		// 0.2 … 1, up to six of them, since float accumulation can skip the last.
		meleeRayParamStep = 1f / Mathf.Max(3f, Mathf.Round(meleeFarBreadth / 0.4f));
		obstacleTerminationPts.Clear();
		meleeHits.Clear();
		for (float interp = 0f; interp <= 1f; interp += meleeRayParamStep)
		{
			meleeClose = Vector3.Lerp(meleeCloseLeft, meleeCloseRight, interp);
			meleeFar = Vector3.Lerp(meleeFarLeft, meleeFarRight, interp);
			sortedMeleeHits.Clear();
			// Each ray runs from a close-edge point toward the matching far-edge point and has
			// length meleeReach. The hit count is then capped to the buffer size.
			int hitCount = Physics.RaycastNonAlloc(new Ray(meleeClose, meleeFar - meleeClose), meleeResults, meleeReach, meleeMask);
			if (hitCount <= 0)
			{
				continue;
			}
			if (hitCount > meleeResults.Length)
			{
				hitCount = meleeResults.Length;
			}
			for (int i = 0; i < hitCount; i++)
			{
				sortedMeleeHits.Add(meleeResults[i]);
			}
			// Hits are walked nearest first.
			sortedMeleeHits.Sort((RaycastHit x, RaycastHit y) => x.distance.CompareTo(y.distance));
			for (int j = 0; j < sortedMeleeHits.Count; j++)
			{
				// A collider that maps to a player is a target candidate; anything else counts as
				// a wall that ends this ray.
				if (ColliderDictionaryManager.Instance.TryGet(sortedMeleeHits[j].collider, out meleeHit))
				{
					// Players already struck this swing, and the attacker, are passed over so the
					// ray reaches whatever lies behind them.
					if (meleeHits.Contains(meleeHit) || meleeHit == shooter)
					{
						continue;
					}
					// A target counts only if a horizontal line from the base point to it is clear
					// of the obstacle layer. If it is blocked, the walk goes on to farther hits.
					if (!Physics.Linecast(meleeBasePt, new Vector3(meleeHit.transform.position.x, meleeBasePt.y, meleeHit.transform.position.z), obstacleMask))
					{
						meleeHits.Add(meleeHit);
						// Only the authority reports hits. An enemy gets a MeleeHitCheck RPC to
						// all clients carrying the damage, the hit point in the target's local
						// space, the attack direction, the shooter's view ids and the impact
						// effect. A struck teammate only gets a marker, and only for the local
						// shooter.
						if (isAuthority)
						{
							if (!shooter.IsTeammate(meleeHit))
							{
								meleeHit.photonView.RPC("MeleeHitCheck", PhotonTargets.All, (dino != null) ? dino.attackDamage : descriptor._actualDamage, meleeHit.transform.InverseTransformPoint(sortedMeleeHits[j].point), base.transform.forward, shooter.photonView.viewID, shooter.AiPhotonViewId(), (int)((dino != null) ? dino.attackImpactEffect : gunDescriptor.meleeImpactEffect), (dino != null) ? default(Weapon.Effect) : descriptor.effect);
							}
							else if (shooter == NetworkedPlayer.myPlayer)
							{
								meleeHit.ShowTeammateMarker();
							}
						}
						// One target per ray; meleeHits keeps the same player from being struck
						// again by later rays.
						break;
					}
				}
				else
				{
					obstacleTerminationPts.Add(sortedMeleeHits[j].point);
					break;
				}
			}
		}
		// A single impact effect plays at the wall point closest to attackOrigin, compared by
		// squared distance.
		if (obstacleTerminationPts.Count > 0)
		{
			Vector3 closestPoint = obstacleTerminationPts[0];
			float closestSqrDistance = Vector3.SqrMagnitude(obstacleTerminationPts[0] - attackOrigin.position);
			float sqrDistance;
			for (int i = 1; i < obstacleTerminationPts.Count; i++)
			{
				sqrDistance = Vector3.SqrMagnitude(obstacleTerminationPts[i] - attackOrigin.position);
				if (sqrDistance < closestSqrDistance)
				{
					closestPoint = obstacleTerminationPts[i];
					closestSqrDistance = sqrDistance;
				}
			}
			Singleton<EffectsManager>.Instance.CreateEffect((dino != null) ? dino.attackImpactEffect : gunDescriptor.meleeImpactEffect, closestPoint, Quaternion.identity, null);
		}
		// Queued hit RPCs are sent at once instead of waiting for the next send cycle.
		if (isAuthority && meleeHits.Count > 0)
		{
			PhotonNetwork.SendOutgoingCommands();
		}
		doingAttack = false;
	}

	/// <summary>
	/// Fires a gun: waits for the start delay and the weapon's animation, spawns tracers or
	/// projectiles from the attack origin, then shows the consumable weapon again after the rest of
	/// the period. Non-gun types only clear doingAttack.
	/// </summary>
	private IEnumerator CastProjectiles(Weapon.WeaponDescriptor descriptor, float startDelay = 0f, bool deferDoingAttack = false)
	{
		if (!deferDoingAttack)
		{
			doingAttack = true;
		}
		nextAttack = Time.time + AttackPeriod() + startDelay;
		yield return Util.WaitForSeconds(startDelay, oneOffDelay);
		switch (descriptor.type)
		{
		case Weapon.Type.LIGHT:
		case Weapon.Type.HEAVY:
		case Weapon.Type.MEDIUM:
			castStartTime = Time.time;
			if (shooter != null)
			{
				if (AttackAnimationType() == E_ATTACK_ANIMATION_TYPE.MELEE)
				{
					shooter.DoMeleeAnimation(descriptor.animationTrigger);
				}
				else
				{
					shooter.DoWeaponAnimation();
				}
			}
			yield return Util.WaitForSeconds(descriptor.animationDelay, oneOffDelay);
			if (shooter == null || shooter.isDead)
			{
				doingAttack = false;
				break;
			}
			shooter.HideConsumableWeapon();
			// Origin and facing are captured once, so every burst of this cast leaves from where
			// the shooter stood when it began.
			Vector3 position = attackOrigin.position;
			Quaternion rotation = base.transform.rotation;
			// Without spread, bursts fire one after another, and when there are several each one
			// is followed by a wait of oneOffDelay.
			if (descriptor.spreadShots <= 1)
			{
				for (int i = 0; i < descriptor.bursts; i++)
				{
					switch (descriptor.projectileType)
					{
					case E_EFFECTTYPE.BULLET_LONG:
					{
						// A single burst gets a random yaw within ±_actualAngle, scaled by the
						// time since StartEffect so the spread ramps from 0 to full over 2 s: an
						// angle of 10 one second in gives up to ±5°. Several bursts fan evenly
						// from -angle to +angle, so 3 bursts at 10 give -10, 0 and +10.
						GameObject tracerObject = ObjectPoolManager.CreatePooled(tracer_long.gameObject, position, (descriptor.bursts <= 1) ? (rotation * Quaternion.Euler(0f, UnityEngine.Random.Range(-1f, 1f) * (descriptor._actualAngle * Mathf.Clamp01(Mathf.InverseLerp(0f, 2f, Time.time - shootStartTime))), 0f)) : (rotation * Quaternion.Euler(0f, ((float)i / (float)(descriptor.bursts - 1) - 0.5f) * descriptor._actualAngle * 2f, 0f)));
						BulletTracer tracer = tracerObject.GetComponent<BulletTracer>();
						if (tracer != null)
						{
							tracer.shooter = shooter;
							// Tracers carry the type-multiplied damage from SetGunDescriptor,
							// while the projectiles below receive the raw _actualDamage.
							tracer.damage = damage;
							tracer.silenced = descriptor.silenced;
							tracer.gunDescriptor = descriptor;
							tracer.Init();
							tracer.Cast(isAuthority, raycastHitsArray, raycastHitsSorted, null);
						}
						break;
					}
					case E_EFFECTTYPE.BULLET_SHORT:
					{
						GameObject tracerObject = ObjectPoolManager.CreatePooled(tracer_short.gameObject, position, (descriptor.bursts <= 1) ? (rotation * Quaternion.Euler(0f, UnityEngine.Random.Range(-1f, 1f) * (descriptor._actualAngle * Mathf.Clamp01(Mathf.InverseLerp(0f, 2f, Time.time - shootStartTime))), 0f)) : (rotation * Quaternion.Euler(0f, ((float)i / (float)(descriptor.bursts - 1) - 0.5f) * descriptor._actualAngle * 2f, 0f)));
						BulletTracer tracer = tracerObject.GetComponent<BulletTracer>();
						if (tracer != null)
						{
							tracer.shooter = shooter;
							tracer.damage = damage;
							tracer.silenced = descriptor.silenced;
							tracer.gunDescriptor = descriptor;
							tracer.Init();
							tracer.Cast(isAuthority, raycastHitsArray, raycastHitsSorted, null);
						}
						break;
					}
					case E_EFFECTTYPE.PROJECTILE_LASERSHORT:
						// This projectile type fires straight ahead when there are several bursts.
						Singleton<EffectsManager>.Instance.CreateProjectile(descriptor.projectileType, position, (descriptor.bursts <= 1) ? (rotation * Quaternion.Euler(0f, UnityEngine.Random.Range(-1f, 1f) * (descriptor._actualAngle * Mathf.Clamp01(Mathf.InverseLerp(0f, 2f, Time.time - shootStartTime))), 0f)) : (rotation * Quaternion.Euler(0f, 0f, 0f)), isAuthority, shooter, descriptor._actualDamage, playerColliders);
						break;
					case default(E_EFFECTTYPE):
					{
						GameObject tracerObject = ObjectPoolManager.CreatePooled(tracer_standard.gameObject, position, (descriptor.bursts <= 1) ? (rotation * Quaternion.Euler(0f, UnityEngine.Random.Range(-1f, 1f) * (descriptor._actualAngle * Mathf.Clamp01(Mathf.InverseLerp(0f, 2f, Time.time - shootStartTime))), 0f)) : (rotation * Quaternion.Euler(0f, ((float)i / (float)(descriptor.bursts - 1) - 0.5f) * descriptor._actualAngle * 2f, 0f)));
						BulletTracer tracer = tracerObject.GetComponent<BulletTracer>();
						if (tracer != null)
						{
							tracer.shooter = shooter;
							tracer.damage = damage;
							tracer.silenced = descriptor.silenced;
							tracer.gunDescriptor = descriptor;
							tracer.Init();
							tracer.Cast(isAuthority, raycastHitsArray, raycastHitsSorted, null);
						}
						break;
					}
					default:
						Singleton<EffectsManager>.Instance.CreateProjectile(descriptor.projectileType, position, (descriptor.bursts <= 1) ? (rotation * Quaternion.Euler(0f, UnityEngine.Random.Range(-1f, 1f) * (descriptor._actualAngle * Mathf.Clamp01(Mathf.InverseLerp(0f, 2f, Time.time - shootStartTime))), 0f)) : (rotation * Quaternion.Euler(0f, ((float)i / (float)(descriptor.bursts - 1) - 0.5f) * descriptor._actualAngle * 2f, 0f)), isAuthority, shooter, descriptor._actualDamage, playerColliders);
						break;
					}
					if (descriptor.bursts > 1)
					{
						yield return Util.WaitForSeconds(oneOffDelay, oneOffDelay);
					}
				}
			}
			else
			{
				// With spread, all shots leave in the same frame, fanned by the same formula.
				// spreadShots is at least 2 here, so the divisor is never zero.
				for (int shot = 0; shot < descriptor.spreadShots; shot++)
				{
					switch (descriptor.projectileType)
					{
					case E_EFFECTTYPE.BULLET_LONG:
					{
						GameObject tracerObject = ObjectPoolManager.CreatePooled(tracer_long.gameObject, position, rotation * Quaternion.Euler(0f, ((float)shot / (float)(descriptor.spreadShots - 1) - 0.5f) * descriptor._actualAngle * 2f, 0f));
						BulletTracer tracer = tracerObject.GetComponent<BulletTracer>();
						if (tracer != null)
						{
							tracer.shooter = shooter;
							tracer.damage = damage;
							tracer.silenced = descriptor.silenced;
							tracer.gunDescriptor = descriptor;
							tracer.Init();
							tracer.Cast(isAuthority, raycastHitsArray, raycastHitsSorted, null);
						}
						break;
					}
					case E_EFFECTTYPE.BULLET_SHORT:
					{
						GameObject tracerObject = ObjectPoolManager.CreatePooled(tracer_short.gameObject, position, rotation * Quaternion.Euler(0f, ((float)shot / (float)(descriptor.spreadShots - 1) - 0.5f) * descriptor._actualAngle * 2f, 0f));
						BulletTracer tracer = tracerObject.GetComponent<BulletTracer>();
						if (tracer != null)
						{
							tracer.shooter = shooter;
							tracer.damage = damage;
							tracer.silenced = descriptor.silenced;
							tracer.gunDescriptor = descriptor;
							tracer.Init();
							tracer.Cast(isAuthority, raycastHitsArray, raycastHitsSorted, null);
						}
						break;
					}
					case default(E_EFFECTTYPE):
					{
						GameObject tracerObject = ObjectPoolManager.CreatePooled(tracer_standard.gameObject, position, rotation * Quaternion.Euler(0f, ((float)shot / (float)(descriptor.spreadShots - 1) - 0.5f) * descriptor._actualAngle * 2f, 0f));
						BulletTracer tracer = tracerObject.GetComponent<BulletTracer>();
						if (tracer != null)
						{
							tracer.shooter = shooter;
							tracer.damage = damage;
							tracer.silenced = descriptor.silenced;
							tracer.gunDescriptor = descriptor;
							tracer.Init();
							tracer.Cast(isAuthority, raycastHitsArray, raycastHitsSorted, null);
						}
						break;
					}
					default:
						Singleton<EffectsManager>.Instance.CreateProjectile(descriptor.projectileType, position, rotation * Quaternion.Euler(0f, ((float)shot / (float)(descriptor.spreadShots - 1) - 0.5f) * descriptor._actualAngle * 2f, 0f), isAuthority, shooter, descriptor._actualDamage, playerColliders);
						break;
					}
				}
			}
			if (!deferDoingAttack)
			{
				doingAttack = false;
			}
			// castStartTime was taken before the animation wait, so this wait fills out the rest
			// of the period. A period of 1.0 with 0.3 of animation and 0.2 of bursts waits 0.5
			// more.
			totalCastTime = Time.time - castStartTime;
			yield return Util.WaitForSeconds(Mathf.Max(0f, gunDescriptor._actualPeriod - totalCastTime), oneOffDelay);
			// The consumable weapon hidden before casting shows again only if the shooter is alive
			// and still has ammo of this type.
			if (shooter != null && shooter.IsAlive() && shooter.CheckAmmo(descriptor.type))
			{
				shooter.ShowConsumableWeapon();
			}
			break;
		default:
			doingAttack = false;
			break;
		}
	}

	/// <summary>
	/// Switching weapons recomputes silencing and damage. Damage is _actualDamage times the server
	/// multiplier for the weapon type, or times 1 for other types. A null descriptor leaves damage
	/// unchanged.
	/// </summary>
	public void SetGunDescriptor(Weapon.WeaponDescriptor descriptor)
	{
		gunDescriptor = descriptor;
		isSilenced = false;
		if (gunDescriptor != null && gunDescriptor.silenced)
		{
			isSilenced = true;
		}
		if (gunDescriptor != null)
		{
			float multiplier = 1f;
			switch (gunDescriptor.type)
			{
			case Weapon.Type.MELEE:
				multiplier = ServerSideSettings.CurrentSettings().pistolDamageMultiplier;
				break;
			case Weapon.Type.LIGHT:
				multiplier = ServerSideSettings.CurrentSettings().smgDamageMultiplier;
				break;
			case Weapon.Type.MEDIUM:
				multiplier = ServerSideSettings.CurrentSettings().shotgunDamageMultiplier;
				break;
			case Weapon.Type.HEAVY:
				multiplier = ServerSideSettings.CurrentSettings().rifleDamageMultiplier;
				break;
			}
			damage = gunDescriptor._actualDamage * multiplier;
		}
		lastShootTime = Time.time;
	}

	public void SetDino(BaseDinosaur dino)
	{
		this.dino = dino;
	}

	/// <summary>
	/// Dinosaur damage takes precedence, then the gun's, then zero.
	/// </summary>
	private float AttackDamage()
	{
		if (dino != null)
		{
			return dino.attackDamage;
		}
		if (gunDescriptor != null)
		{
			return gunDescriptor._actualDamage;
		}
		return 0f;
	}

	/// <summary>
	/// Cooldown between attacks: the dinosaur's period, else the gun's, else oneOffDelay.
	/// </summary>
	private float AttackPeriod()
	{
		if (dino != null)
		{
			return dino.attackPeriod;
		}
		if (gunDescriptor != null)
		{
			return gunDescriptor._actualPeriod;
		}
		return oneOffDelay;
	}
}

/*
 * Builds and animates a character body's visual rig by parenting a head, weapon, clothing and
 * emote effect onto named pivot transforms, then easing those pivots back toward rest poses each
 * frame. SetHead or RigHead inserts a created damage pivot between headPivot and the head.
 * TakeDamage tilts that pivot, and Update rotates it back. RigAimUpPivot must run before
 * RigWeapon, which reads aimUpPivot, and LateUpdate layers an eased aim-up rotation onto that
 * pivot unless the parent NetworkedPlayer locks movement. Ragdollify hands the limb pivots to a
 * ragdoll hierarchy and clears the pivot fields, so the per-frame easing stops.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public partial class Body : BodyPart {
	/// <summary>
	/// Created by SetHead or RigHead as a child of headPivot and parent of the head. It is null
	/// until a head is rigged, and null again after Ragdollify.
	/// </summary>
	private UnityEngine.Transform headPivot_damage;
	public Head head;
	public UnityEngine.Transform bodyPivot;
	private Transform aimUpPivot;
	private EmoteEffect emoteEffect;
	/// <summary>
	/// The current aim offset, which LateUpdate moves toward aimUpRotationTarget; AimUp and AimDown
	/// set that target.
	/// </summary>
	private UnityEngine.Quaternion aimUpRotation;
	private UnityEngine.Quaternion aimUpRotationTarget;
	private UnityEngine.Quaternion defaultHeadRotation;
	private Weapon weapon;
	public UnityEngine.Transform attackTransform;
	public bool male;
	/// <summary>
	/// Lets Blueify and UnBlueify start a fade only when the state actually changes.
	/// </summary>
	private bool isBlue;
	private NetworkedPlayer _networkedPlayer;
	/// <summary>
	/// Rest positions captured in Start; Update eases bodyPivot and legsPivot back to them.
	/// </summary>
	private UnityEngine.Vector3 defaultBodyPosition;
	private UnityEngine.Vector3 defaultLegsPosition;
	private UnityEngine.Animator anim;
	private Transform armRightFemale;
	/// <summary>
	/// Flipped after every footstep and passed to the surface sound lookup, so consecutive steps
	/// alternate its value.
	/// </summary>
	private bool stepTick;
	public SurfaceType surfaceType;
	public UnityEngine.Transform weaponPivot;
	public Transform headPivot;
	public Transform legsPivot;
	public Transform bodyPivotAnim;
	public Transform rightArmPivot;
	public Transform leftArmPivot;
	public Transform rightLegPivot;
	public Transform leftLegPivot;
	public ParticleSystem menuMuzzle;

	public Body() {
		aimUpRotation = Quaternion.identity;
		aimUpRotationTarget = Quaternion.identity;
		surfaceType = SurfaceType.Grass;
	}

	/// <summary>
	/// Lazily searches the parents for a NetworkedPlayer. If none exists the cache stays null, so
	/// the search repeats on every access.
	/// </summary>
	private NetworkedPlayer networkedPlayer {
		get {
			if (_networkedPlayer == null) {
				_networkedPlayer = GetComponentInParent<NetworkedPlayer>();
			}
			return _networkedPlayer;
		}
	}

	/// <summary>
	/// Any offset applied to these pivots after Start decays back to the positions recorded here.
	/// </summary>
	protected override void Start() {
		base.Start();
		if (bodyPivot != null) {
			defaultBodyPosition = bodyPivot.transform.localPosition;
		}
		if (legsPivot != null) {
			defaultLegsPosition = legsPivot.transform.localPosition;
		}
	}

	/// <summary>
	/// ResetPickup and Landed clear flags on this Animator.
	/// </summary>
	private void Awake() {
		anim = GetComponent<Animator>();
	}

	public void InitVisibility() {
		if (bodyPivotAnim != null && bodyPivotAnim.GetComponentInChildren<MeshRenderer>() != null) {
			bodyPivotAnim.gameObject.GetComponentInChildren<MeshRenderer>().gameObject.AddComponent<PlayerVisibility>();
		}
	}

	/// <summary>
	/// The head is reparented only when a descendant named head_pivot_anim exists, but the new
	/// damage pivot is placed under headPivot, not under that found child. Each successful call
	/// creates another damage pivot GameObject. Zeroing the local transform after SetParent snaps
	/// the head onto the pivot origin, and defaultHeadRotation becomes identity. Bounds are
	/// maximized even when h is null.
	/// </summary>
	public void SetHead(Head h) {
		head = h;
		if (head != null) {
			// ACTUALLY RIG THAT SHIT
			Transform head_pivot_anim = Util.FindDeepChild(transform, "head_pivot_anim");
			if (head_pivot_anim != null) {
				GameObject damagePivot = new GameObject("head_pivot_damage");
				headPivot_damage = damagePivot.transform;
				headPivot_damage.SetParent(headPivot);
				headPivot_damage.localPosition = Vector3.zero;
				headPivot_damage.localRotation = Quaternion.identity;
				headPivot_damage.localScale = Vector3.one;
				defaultHeadRotation = headPivot_damage.localRotation;
				head.transform.SetParent(headPivot_damage);
				head.transform.localPosition = Vector3.zero;
				head.transform.localScale = Vector3.one;
				head.transform.localRotation = Quaternion.identity;
			}
		}
		Util.MaximizeBoundsForAR(gameObject);
	}

	/// <summary>
	/// Looks up the arm pivots by name; armRightFemale may be null, in which case RigWeapon falls
	/// back to aimUpPivot. Shadow receiving is turned off on every mesh, including inactive ones.
	/// </summary>
	public void RigAimUpPivot() {
		aimUpPivot = Util.FindDeepChild(transform, "arm_right_pivot");
		armRightFemale = Util.FindDeepChild(transform, "arm_right_female");
		var meshes = GetComponentsInChildren<MeshRenderer>(true);
		foreach (var item in meshes) {
			item.receiveShadows = false;
		}
	}
	/// <summary>
	/// Weapons already under aimUpPivot are recycled first. The new weapon is zeroed under the arm
	/// so it takes the arm's world pose, then moved to weaponPivot keeping that world pose.
	/// ResolveAttackTransform runs once the weapon is inside this hierarchy, because it searches
	/// this body's children.
	/// </summary>
	public void RigWeapon(Weapon g) {
		var ws = aimUpPivot.GetComponentsInChildren<Weapon> ();
		foreach (var w in ws) {
			w.Recycle ();
		}
		g.HideIcon();
		g.transform.SetParent(armRightFemale != null ? armRightFemale : aimUpPivot);
		g.transform.localScale = Vector3.one;
		g.transform.localRotation = Quaternion.identity;
		g.transform.localPosition = Vector3.zero;
		g.transform.SetParent(weaponPivot, true);
		g.RigClothing(bodyPivot, male);
		var lasers = g.GetComponentsInChildren<LaserPointer> ();
		foreach (var l in lasers) {
			l.Show ();
		}
		ResolveAttackTransform();
		weapon = g;
		// Runs after weapon is assigned, so it turns off the trail of the newly rigged weapon.
		HideWeaponTrail ();
		Util.MaximizeBoundsForAR(gameObject);
	}

	/// <summary>
	/// Returns null both when no prefab is given and when an effect is already rigged, so only the
	/// first successful call instantiates. The effect sits at this body's origin.
	/// </summary>
	public EmoteEffect RigEmoteEffect(EmoteEffect effectPrefab) {
		if (effectPrefab == null || emoteEffect != null) {
			return null;
		}
		emoteEffect = Instantiate<EmoteEffect>(effectPrefab);
		emoteEffect.transform.SetParent(transform);
		emoteEffect.transform.localPosition = Vector3.zero;
		emoteEffect.transform.localRotation = Quaternion.identity;
		emoteEffect.transform.localScale = Vector3.one;
		emoteEffect.SetUp(male);
		return emoteEffect;
	}

	public void PlayEmoteEffect() {
		if (emoteEffect != null) {
			emoteEffect.Play();
		}
	}

	/// <summary>
	/// Performs the same rigging as SetHead. The null check reads the field, while reparenting uses
	/// the parameter, which is the same object after the assignment.
	/// </summary>
	public void RigHead(Head head) {
		this.head = head;
		if (this.head != null) {
			// ACTUALLY RIG THAT SHIT
			Transform head_pivot_anim = Util.FindDeepChild(transform, "head_pivot_anim");
			if (head_pivot_anim != null) {
				GameObject damagePivot = new GameObject("head_pivot_damage");
				headPivot_damage = damagePivot.transform;
				headPivot_damage.SetParent(headPivot);
				headPivot_damage.localPosition = Vector3.zero;
				headPivot_damage.localRotation = Quaternion.identity;
				headPivot_damage.localScale = Vector3.one;
				defaultHeadRotation = headPivot_damage.localRotation;
				head.transform.SetParent(headPivot_damage);
				head.transform.localPosition = Vector3.zero;
				head.transform.localScale = Vector3.one;
				head.transform.localRotation = Quaternion.identity;
			}
		}
		Util.MaximizeBoundsForAR(gameObject);
	}

	public void ShowNormalHead() {
		if (head != null) {
			head.ShowNormalHead();
		}
	}

	public void ShowShootingHead() {
		if (head != null) {
			head.ShowShootingHead();
		}
	}

	public void ShowBlink1Head() {
		if (head != null) {
			head.ShowBlink1Head();
		}
	}

	public void ShowBlink2Head() {
		if (head != null) {
			head.ShowBlink2Head();
		}
	}

	/// <summary>
	/// Both trail toggles act on the weapon from the last RigWeapon call and do nothing before one.
	/// </summary>
	public void ShowWeaponTrail() {
		if (weapon != null) {
			weapon.WeaponTrailOn();
		}
	}
	public void HideWeaponTrail() {
		if (weapon != null) {
			weapon.WeaponTrailOff();
		}
	}

	/// <summary>
	/// The ragdoll root is placed at this body's position with unit local scale and bodyPivot's
	/// world rotation, then detached keeping that world pose. For each named pivot found in both
	/// hierarchies, the live pivot moves under its ragdoll twin, snaps to that twin's origin, and
	/// the twin's Rigidbody receives the velocity. The head gets 1.1 times the velocity, so (0,5,0)
	/// becomes (0,5.5,0). Every matching ragdoll pivot needs a Rigidbody, or GetComponent returns
	/// null.
	/// </summary>
	public void Ragdollify(Transform ragdollTransform, Vector3 velocity) {
		if (transform == null) {
			return;
		}

		// set the "parent" container as the player so the ragdoll position and rotation is handled by the body container
		ragdollTransform.SetParent(transform);
		ragdollTransform.localPosition = Vector3.zero;
		ragdollTransform.localScale = Vector3.one;
		if (bodyPivot != null) {
			ragdollTransform.rotation = bodyPivot.rotation;
		}
		ragdollTransform.SetParent(null, true);

		// leg left
		Transform ragdol_leg_left_pivot = Util.FindDeepChild(ragdollTransform, "leg_left_pivot");
		Transform actual_leg_left_pivot = Util.FindDeepChild(transform, "leg_left_pivot");
		if (ragdol_leg_left_pivot != null && actual_leg_left_pivot != null) {
			actual_leg_left_pivot.SetParent(ragdol_leg_left_pivot, true);
			actual_leg_left_pivot.localPosition = Vector3.zero;
			actual_leg_left_pivot.localRotation = Quaternion.identity;
			actual_leg_left_pivot.localScale = Vector3.one;
			ragdol_leg_left_pivot.GetComponent<Rigidbody>().velocity = velocity;
		}

		// leg right
		Transform ragdol_leg_right_pivot = Util.FindDeepChild(ragdollTransform, "leg_right_pivot");
		Transform actual_leg_right_pivot = Util.FindDeepChild(transform, "leg_right_pivot");

		if (ragdol_leg_right_pivot != null && actual_leg_right_pivot != null) {
			actual_leg_right_pivot.SetParent(ragdol_leg_right_pivot, true);
			actual_leg_right_pivot.localPosition = Vector3.zero;
			actual_leg_right_pivot.localRotation = Quaternion.identity;
			actual_leg_right_pivot.localScale = Vector3.one;
			ragdol_leg_right_pivot.GetComponent<Rigidbody>().velocity = velocity;
		}

		// head
		Transform ragdol_head_pivot = Util.FindDeepChild(ragdollTransform, "head_pivot_anim");
		Transform actual_head_pivot = Util.FindDeepChild(transform, "head_pivot_anim");
		if (ragdol_head_pivot != null && actual_head_pivot != null) {
			actual_head_pivot.SetParent(ragdol_head_pivot, true);
			actual_head_pivot.localPosition = Vector3.zero;
			actual_head_pivot.localRotation = Quaternion.identity;
			actual_head_pivot.localScale = Vector3.one;
			ragdol_head_pivot.GetComponent<Rigidbody>().velocity = velocity * 1.1f; // FLING HEAD FARTHER
		}

		// arm left
		Transform ragdol_arm_left_pivot = Util.FindDeepChild(ragdollTransform, "arm_left_pivot");
		Transform actual_arm_left_pivot = Util.FindDeepChild(transform, "arm_left_pivot");

		if (ragdol_arm_left_pivot != null && actual_arm_left_pivot != null) {
			actual_arm_left_pivot.SetParent(ragdol_arm_left_pivot, true);
			actual_arm_left_pivot.localPosition = Vector3.zero;
			actual_arm_left_pivot.localRotation = Quaternion.identity;
			actual_arm_left_pivot.localScale = Vector3.one;
			ragdol_arm_left_pivot.GetComponent<Rigidbody>().velocity = velocity;
		}

		// arm right
		Transform ragdol_arm_right_pivot = Util.FindDeepChild(ragdollTransform, "arm_right_pivot");
		Transform actual_arm_right_pivot = Util.FindDeepChild(transform, "arm_right_pivot");

		if (ragdol_arm_right_pivot != null && actual_arm_right_pivot != null) {
			actual_arm_right_pivot.SetParent(ragdol_arm_right_pivot, true);
			actual_arm_right_pivot.localPosition = Vector3.zero;
			actual_arm_right_pivot.localRotation = Quaternion.identity;
			actual_arm_right_pivot.localScale = Vector3.one;
			ragdol_arm_right_pivot.GetComponent<Rigidbody>().velocity = velocity;
		}
		// body
		Transform ragdol_body_pivot = Util.FindDeepChild(ragdollTransform, "body_pivot");
		Transform actual_body_pivot = Util.FindDeepChild(transform, "body_pivot");
		if (ragdol_body_pivot != null && actual_body_pivot != null) {
			actual_body_pivot.SetParent(ragdol_body_pivot, true);
			actual_body_pivot.localPosition = Vector3.zero;
			actual_body_pivot.localRotation = Quaternion.identity;
			actual_body_pivot.localScale = Vector3.one;
			ragdol_body_pivot.GetComponent<Rigidbody>().velocity = velocity;
		}
		// Update and LateUpdate skip null pivots, so clearing these stops the rest-pose easing and
		// aim rotation from pulling on the physics-driven parts. The damage and aim pivots are
		// reset to identity before they are released.
		bodyPivot = null;
		legsPivot = null;

		if (headPivot_damage != null) {
			headPivot_damage.localRotation = Quaternion.identity;
		}
		headPivot_damage = null;
		if (aimUpPivot != null) {
			aimUpPivot.localRotation = Quaternion.identity;
		}
		aimUpPivot = null;
	}

	private IEnumerator ApplyForceOverTime(Rigidbody rb, Vector3 force, Vector3 torque, float timeout) {
		float timeoutTime = Time.time + timeout;
		while (rb != null && Time.time < timeoutTime) {
			rb.AddForce(force);
			rb.AddTorque(torque);
			yield return null;
		}
	} 

	private IEnumerator WaitThenFixRagdoll(Transform[] transforms) {
		yield return null;
		for (int i = 0; i < transforms.Length; i++) {
			if (transforms[i] != null) {
				transforms[i].localPosition = Vector3.zero;
				transforms[i].localRotation = Quaternion.identity;
				transforms[i].localScale = Vector3.one;
			}
		}
	}

	/// <summary>
	/// Stores the body id in PlayerPrefs only when it is unlocked, and reports whether the
	/// selection was made.
	/// </summary>
	public override bool Select() {
		if (!IsUnlocked()) {
			return false;
		}
		PlayerPrefs.SetString("selectedBody", id);
		return true;
	}

	/// <summary>
	/// isBlue is set immediately, so repeated calls during a fade start nothing new.
	/// </summary>
	public void Blueify(float overTime) {
		if (!isBlue) {
			StartCoroutine(BlueifyOverTime(overTime));
			isBlue = true;
		}
	}
	/// <summary>
	/// Renderers are collected once, and only active ones are found. Reading .material gives each
	/// renderer its own material instance. With time 0.5 at 60 fps, t grows by about 0.033 per
	/// frame, so the fade takes about 30 frames. The final loop forces exact cyan because t usually
	/// overshoots 1.
	/// </summary>
	private IEnumerator BlueifyOverTime(float time) {
		var renderers = GetComponentsInChildren<MeshRenderer>();
		if (time <= 0) {
			foreach (var rendere in renderers) {
				rendere.material.color = Color.cyan;
			}
			yield break;
		}
		float t = 0;
		float fadeRate = 1 / time;
		while (t < 1) {
			foreach (var rendere in renderers) {
				if (rendere != null) {
					rendere.material.color = Color.Lerp(Color.white, Color.cyan, t);
				}
			}
			t += Time.deltaTime * fadeRate;
			yield return null;
		}
		foreach (var rendere in renderers) {
			rendere.material.color = Color.cyan;
		}
	}
	/// <summary>
	/// Forwards to the parent NetworkedPlayer when one exists, and otherwise does nothing.
	/// </summary>
	public void ResumeAnimations() {
		var mp = networkedPlayer;
		if (mp != null) {
			mp.ResumeAnimations();
		}
	}

	public void ResetPickup() {
		anim.SetBool("PickingUp", false);
	}
	public void Landed() {
		anim.SetBool("InAir", false);
	}

	/// <summary>
	/// Mirrors Blueify, fading from cyan back to white; a non-positive time applies white at once.
	/// </summary>
	public void UnBlueify(float overTime) {
		if (isBlue) {
			StartCoroutine(UnBlueifyOverTime(overTime));
			isBlue = false;
		}
	}
	private IEnumerator UnBlueifyOverTime(float time) {
		var renderers = GetComponentsInChildren<MeshRenderer>();
		if (time <= 0) {
			foreach (var rendere in renderers) {
				rendere.material.color = Color.white;
			}
			yield break;
		}
		float t = 0;
		float fadeRate = 1 / time;
		while (t < 1) {
			foreach (var rendere in renderers) {
				if (rendere != null) {
					rendere.material.color = Color.Lerp(Color.cyan, Color.white, t);
				}
			}
			t += Time.deltaTime * fadeRate;
			yield return null;
		}
		foreach (var rendere in renderers) {
			rendere.material.color = Color.white;
		}
	}

	/// <summary>
	/// Returns null when the factory gives no object or the object has no Body component.
	/// </summary>
	public static Body Create(bool male) {
		Body b = null;
		GameObject bodyGo = PrefabFactory.Instance.CreateBodyPrefab (male);
		if (bodyGo != null) {
			b = bodyGo.GetComponent<Body> ();
			if (b != null) {
				return b;
			}
		}
		return b;
	}

	public void PlayFootStep() {
		SoundManager.PlaySoundAt(FootstepZone.SurfaceToGameSound(this.surfaceType, stepTick), transform.position, 0.8f);
		this.stepTick = !this.stepTick;
	}

	public void PlayParachuteSound() {
		SoundManager.PlaySoundAt(GameSound.Gameplay_ParachuteClose, transform.position, 1f);
	}

	public void PlayHealingSound() {
		if (this.male) {
			SoundManager.PlaySoundAt(GameSound.Gameplay_MaleHealing, transform.position, 1);
		} else {
			SoundManager.PlaySoundAt(GameSound.Gameplay_FemaleHealing, transform.position, 1);
		}
	}

	/// <summary>
	/// Picks the highest-priority AttackTransform among all descendants, including inactive ones.
	/// Ties keep the first one found, because the comparison is strict, and since bestPriority
	/// starts at -1, only priorities of 0 or more are chosen. With priorities 0, 3 and 3, the first
	/// 3 wins. The weapon's muzzle is moved there, and the returned muzzle flash is handed to the
	/// player's FireEffect.
	/// </summary>
	private void ResolveAttackTransform() {
		this.attackTransform = null;
		int bestPriority = -1;
		foreach (AttackTransform a in base.GetComponentsInChildren<AttackTransform>(true)) {
			if (a.priority > bestPriority) {
				this.attackTransform = a.transform;
				bestPriority = a.priority;
			}
		}
		if (this.attackTransform != null) {
			Weapon weapon = this.attackTransform.GetComponentInParent<Weapon>();
			if (weapon != null) {
				ParticleSystem muzzleFlash = weapon.MoveMuzzle(this.attackTransform);
				NetworkedPlayer np = this.networkedPlayer;
				if (np != null) {
					FireEffect fireEffect = np.GetComponentInChildren<FireEffect>();
					if (fireEffect != null) {
						fireEffect.muzzleFlash = muzzleFlash;
					}
				}
			}
		}
	}

	/// <summary>
	/// Resetting to the rest rotation first means hits don't accumulate. The Euler rotation comes
	/// from the unit vector perpendicular to the hit direction and up. It is scaled by
	/// clamp(damage/20, 0.1, 1) times -15: damage 10 gives 7.5 degrees, damage 1 clamps to 1.5, and
	/// damage 40 caps at 15. A direction parallel to up yields a zero cross product, so no rotation
	/// is applied.
	/// </summary>
	public void TakeDamage(float damage, Vector3 direction) {
		if (this.headPivot_damage != null) {
			this.headPivot_damage.localRotation = defaultHeadRotation;
			this.headPivot_damage.Rotate(Vector3.Cross(direction, Vector3.up).normalized * Mathf.Clamp(Mathf.InverseLerp(0f, 20f, damage), 0.1f, 1f) * -15.0f, Space.World);
		}
	}

	/// <summary>
	/// While movement is locked, every offset holds. Otherwise positions return at 2 units per
	/// second and the head at 120 degrees per second, so a 15-degree damage tilt recovers in 0.125
	/// s.
	/// </summary>
	private void Update() {
		NetworkedPlayer np = this.networkedPlayer;
		if (np != null && np.MovementLocked()) {
			return;
		}
		if (this.bodyPivot != null && this.bodyPivot.localPosition != this.defaultBodyPosition) {
			this.bodyPivot.localPosition = Vector3.MoveTowards(this.bodyPivot.localPosition, this.defaultBodyPosition, 2f * Time.deltaTime);
		}
		if (this.legsPivot != null && this.legsPivot.localPosition != this.defaultLegsPosition) {
			this.legsPivot.localPosition = Vector3.MoveTowards(this.legsPivot.localPosition, this.defaultLegsPosition, 2f * Time.deltaTime);
		}
		if (this.headPivot_damage != null && this.headPivot_damage.localRotation != this.defaultHeadRotation) {
			this.headPivot_damage.localRotation = Quaternion.RotateTowards(this.headPivot_damage.localRotation, this.defaultHeadRotation, 120f * Time.deltaTime);
		}
	}

	/// <summary>
	/// During an emote, body and leg rotations are forced to identity. Otherwise the eased aim
	/// offset is pre-multiplied onto the arm pivot's current local rotation, and only when that
	/// offset isn't identity.
	/// </summary>
	private void LateUpdate() {
		NetworkedPlayer np = this.networkedPlayer;
		if (np != null && np.MovementLocked()) {
			if (np._emoting) {
				if (this.bodyPivot != null) {
					this.bodyPivot.localRotation = Quaternion.identity;
				}
				if (this.legsPivot != null) {
					this.legsPivot.localRotation = Quaternion.identity;
				}
			}
        } else {
			if (this.aimUpPivot != null) {
				
				if (this.aimUpRotation != this.aimUpRotationTarget) {
					// At 900 degrees per second, the full 90-degree swing between AimDown and
					// AimUp takes 0.1 s.
					this.aimUpRotation = Quaternion.RotateTowards(this.aimUpRotation, this.aimUpRotationTarget, 900f * Time.deltaTime);
				}
				if (this.aimUpRotation != Quaternion.identity) {
					this.aimUpPivot.localRotation = this.aimUpRotation * this.aimUpPivot.localRotation;
				}
			}
		}
	}

	public void AimUp() {
		// A -90 degree pitch about local X, which LateUpdate reaches gradually.
		this.aimUpRotationTarget = Quaternion.Euler(-90f, 0f, 0f);
	}

	public void AimDown() {
		this.aimUpRotationTarget = Quaternion.identity;
	}

	/// <summary>
	/// Searches by name on every call instead of returning the cached aimUpPivot.
	/// </summary>
	public Transform RightArmPivot() {
		return Util.FindDeepChild(transform, "arm_right_pivot");
	}

	/// <summary>
	/// Plays the particle system with its children and a quiet 2D shot sound, only when a menu
	/// muzzle is assigned.
	/// </summary>
	public void menuMuzzleEffect() {
		if (menuMuzzle != null) {
			menuMuzzle.Play(true);
			SoundManager.PlaySound2D (GameSound.Gameplay_Fire_1911, 0.3f);
		}
	}

	/// <summary>
	/// Includes inactive items. Destroy takes effect at the end of the frame, so the items still
	/// exist for the rest of this frame.
	/// </summary>
	public void ClearClothing() {
		var items = GetComponentsInChildren<ClothingPart> (true);
		foreach (var item in items) {
			Destroy (item.gameObject);
		}
	}

	/// <summary>
	/// In game, a starter hat is changed to HEAD_ARMOR on the passed Clothing object itself.
	/// Clothing is rigged only once both a head and a damage pivot exist. With a head but no damage
	/// pivot, nothing happens. Without a head, rigging is deferred until one is assigned.
	/// </summary>
	public void RigClothing(Clothing clothing, bool purgeExistingItems, bool inGame = true) {
		if (inGame && clothing.isStarterItem) {
			if (clothing.type == Clothing.Type.HAT){
				clothing.type = Clothing.Type.HEAD_ARMOR;
			}
		}
		if (this.head != null) {
			if (this.headPivot_damage != null) {
				// The damage tilt is zeroed while clothing attaches, so items rig against the rest
				// pose, and it is restored afterward. The right arm slot uses aimUpPivot when
				// rigged, else rightArmPivot.
				Quaternion savedHeadRotation = this.headPivot_damage.localRotation;
				this.headPivot_damage.localRotation = Quaternion.identity;
				clothing.Rig(headPivot, head.NormalTransform(), head.ShootingTransform(), bodyPivot, aimUpPivot != null ? aimUpPivot : rightArmPivot, leftArmPivot, rightLegPivot, leftLegPivot, this.male, purgeExistingItems, false);
                this.headPivot_damage.localRotation = savedHeadRotation;
				Util.MaximizeBoundsForAR(gameObject);
            }
		}
		else {
			StartCoroutine(WaitForHeadThenRigClothing(clothing, purgeExistingItems, inGame));
		}
	}

	/// <summary>
	/// Polls once per frame until a head is assigned, then re-enters RigClothing, which now takes
	/// the head branch. Like any coroutine, it stops if this object is disabled.
	/// </summary>
	private IEnumerator WaitForHeadThenRigClothing(Clothing clothing, bool purgeExistingItems, bool inGame) {
		while (head == null) {
			yield return null;
		}
		RigClothing(clothing, purgeExistingItems, inGame);
	}

}

using UnityEngine;

/// <summary>
/// The rideable dinosaur a rider carries while mounted: its animated model, saddle, attack tuning
/// and the health it has left. The world dinosaur that stands in the arena points at one of these
/// as its basePrefab; mounting spawns a copy under the rider and dismounting returns it to the pool.
/// </summary>
public partial class BaseDinosaur : Photon.MonoBehaviour
{
	public E_DINO_TYPE dinoType = E_DINO_TYPE.RAPTOR;
	public string nameStringId;
	public string descriptionStringId;
	public Sprite thumbnailImg;

	// Health
	public float startingHealth = 100f;
	public float health = 100f;

	// Riding
	public Transform saddleTransform;
	public float saddleOffset = 0f;
	public float turnRate = 180f;
	public float movementMultiplier = 1.2f;
	public E_NAV_GROUP navGroup = E_NAV_GROUP.MEDIUM;
	public float navRadius = 1.2f;
	public float hitboxRadius = 1f;
	public float preferredDistance = 2.5f;

	// Attack
	public float attackReach = 2f;
	public float attackCloseBreadth = 1f;
	public float attackFarBreadth = 2f;
	public float attackDamage = 25f;
	public float attackPeriod = 1f;
	public float attackAnimationDelay = 0.3f;
	public E_EFFECTTYPE attackImpactEffect = E_EFFECTTYPE.MELEE_IMP_BLUNT;
	public float lungeDistance = 2f;
	public float lungeSpeed = 8f;

	// Death
	public GameObject ragdollPrefab;

	private WorldDinosaur worldCounterpart;
	private Animator _animator;
	private NetworkedPlayer.AnimationState animationState = NetworkedPlayer.AnimationState.NONE;
	private float lastAttackTime = float.NegativeInfinity;

	// Animator state names and the triggers that lead into them, for matching two animators.
	private static readonly string[] stateNames = { "Attack", "Run", "Idle" };
	private static readonly string[] stateTriggers = { "Attack", "run", "idle" };

	/// <summary>
	/// The dinosaur's stats live on the dinosaur itself, so stats.health is health.
	/// </summary>
	public BaseDinosaur stats {
		get { return this; }
	}

	/// <summary>
	/// The part that attacks for the rider, handed to the rider's FireEffect.
	/// </summary>
	public BaseDinosaur part {
		get { return this; }
	}

	protected Animator animator {
		get {
			if (_animator == null) {
				_animator = GetComponentInChildren<Animator>();
			}
			return _animator;
		}
	}

	public string NameString() {
		return Localizer.String(nameStringId);
	}

	public string DescriptionString() {
		return string.Format("{0}.", Localizer.String(descriptionStringId));
	}

	/// <summary>
	/// A dead dinosaur never attacks, and a new attack waits until the last one's wind-up is over.
	/// </summary>
	public bool CanAttack() {
		if (health <= 0f) {
			return false;
		}
		return Time.time >= lastAttackTime + attackAnimationDelay;
	}

	/// <summary>
	/// The dinosaur absorbs the damage first. Returns true when this damage kills it; overflow is
	/// the part of the damage its health could not take, which goes on to the rider.
	/// </summary>
	public bool Damage(float amount, out float overflow) {
		overflow = 0f;
		if (amount <= 0f) {
			return false;
		}
		if (health <= 0f) {
			overflow = amount;
			return false;
		}
		if (amount < health) {
			health -= amount;
			return false;
		}
		overflow = amount - health;
		health = 0f;
		return true;
	}

	/// <summary>
	/// Follows the rider's animation: moving states run, everything else idles. The same state is
	/// not triggered twice unless forced.
	/// </summary>
	public void AnimTransition(NetworkedPlayer.AnimationState state, bool force = false) {
		if (animationState == state && !force) {
			return;
		}
		animationState = state;
		if (animator == null) {
			return;
		}
		switch (state) {
			case NetworkedPlayer.AnimationState.RUN:
			case NetworkedPlayer.AnimationState.WALK_FORWARD:
			case NetworkedPlayer.AnimationState.WALK_BACKWARD:
			case NetworkedPlayer.AnimationState.WALK_LEFT:
			case NetworkedPlayer.AnimationState.WALK_RIGHT:
				animator.SetTrigger("run");
				break;
			default:
				animator.SetTrigger("idle");
				break;
		}
	}

	public void DoAttackAnimation(bool lunging) {
		lastAttackTime = Time.time;
		if (animator == null) {
			return;
		}
		animator.SetBool("Lunge", lunging);
		animator.SetTrigger("Attack");
	}

	/// <summary>
	/// Brings two animators of the same dinosaur into the same state. Mounting makes this copy
	/// follow the world dinosaur's animator; dismounting makes the world dinosaur follow this one.
	/// </summary>
	public void MatchAnimations(Animator other, bool dismount = false) {
		if (other == null || animator == null) {
			return;
		}
		Animator from = dismount ? animator : other;
		Animator to = dismount ? other : animator;
		to.speed = from.speed;
		AnimatorStateInfo info = from.GetCurrentAnimatorStateInfo(0);
		for (int i = 0; i < stateNames.Length; i++) {
			if (info.IsName(stateNames[i])) {
				to.SetTrigger(stateTriggers[i]);
				return;
			}
		}
		to.SetTrigger("idle");
	}

	/// <summary>
	/// Leaves a client-local ragdoll of the dinosaur at the given pose, moving at the given
	/// velocity, and removes it after a few seconds.
	/// </summary>
	public void DropRagdoll(Vector3 velocity, Vector3 position, Quaternion rotation) {
		if (ragdollPrefab == null) {
			return;
		}
		GameObject ragdoll = Instantiate(ragdollPrefab, position, rotation);
		if (ragdoll == null) {
			return;
		}
		foreach (Rigidbody body in ragdoll.GetComponentsInChildren<Rigidbody>()) {
			body.velocity = velocity;
		}
		if (MatchManager.Instance() != null) {
			ragdoll.transform.SetParent(MatchManager.Instance().transform, true);
		}
		Destroy(ragdoll, Random.Range(4f, 5f));
	}

	public void ToggleColliders(bool on) {
		foreach (Collider c in GetComponentsInChildren<Collider>(true)) {
			c.enabled = on;
		}
	}

	/// <summary>
	/// Remembers the arena dinosaur this copy stands for while it is ridden.
	/// </summary>
	public void SetWorldCounterpart(WorldDinosaur dino) {
		worldCounterpart = dino;
	}

	/// <summary>
	/// Sent by the rider when the dismount ends, to every client, so each one returns its copy of
	/// this dinosaur to the pool.
	/// </summary>
	[PunRPC]
	protected void DestroyPooled() {
		worldCounterpart = null;
		ObjectPoolManager.DestroyPooled(gameObject);
	}

	/// <summary>
	/// A copy taken from the pool is a fresh dinosaur again.
	/// </summary>
	void OnEnable() {
		health = startingHealth;
		lastAttackTime = float.NegativeInfinity;
		animationState = NetworkedPlayer.AnimationState.NONE;
	}
}

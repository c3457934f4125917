/*
 * A networked grenade whose owning client runs the physics, starts the fuse in Throw and, 1.6 s
 * later, has the arena play the blast on all clients. The owner then sends damage RPCs to players
 * in range and destroys the network object. Other clients keep the body kinematic and ease toward
 * the position and rotation received in OnPhotonSerializeView. explodeTime starts at infinity, so
 * bounce sounds stay silent until Throw has started the fuse. Throw, bounce and water-splash
 * effects also go out by RPC.
 */
using System.Collections;
using System.Collections.Generic;

public partial class Grenade : global::Photon.MonoBehaviour {
	private NetworkedPlayer thrower;
	public UnityEngine.Vector3 syncedPosition;
	private UnityEngine.Quaternion syncedRotation;
	private float explodeTime;
	public bool splashed;
	public float damageRadius;
	private bool synced;
	private float lastBounce;
	public float minDamage;
	public float maxDamage;
	/// <summary>
	/// The default curve maps normalized distance 0 to 1 and distance 1 to 0, so the center gets
	/// maxDamage and the edge gets minDamage.
	/// </summary>
	public global::UnityEngine.AnimationCurve damageFalloffCurve = global::UnityEngine.AnimationCurve.Linear(0f, 1f, 1f, 0f);
	private global::UnityEngine.Rigidbody _rigidbody;

	private global::UnityEngine.Rigidbody rigidbody {
		get {
			if (_rigidbody == null) {
				_rigidbody = GetComponent<global::UnityEngine.Rigidbody>();
			}
			return _rigidbody;
		}
	}

	public Grenade() {
		explodeTime = float.PositiveInfinity;
	}

	private void Start() {
		if (!photonView.isMine) {
			// Remote copies are kinematic so their own physics does not fight the synced
			// transform.
			rigidbody.isKinematic = true;
		}
	}

	private void Update() {
		if (!photonView.isMine) {
			// A factor of 10 × deltaTime closes about a sixth of the remaining gap per frame at 60
			// fps.
			transform.position = global::UnityEngine.Vector3.Lerp(transform.position, syncedPosition, 10f * global::UnityEngine.Time.deltaTime);
			transform.rotation = global::UnityEngine.Quaternion.Slerp(transform.rotation, syncedRotation, 10f * global::UnityEngine.Time.deltaTime);
		}
	}

	public void Throw(global::UnityEngine.Vector3 position, global::UnityEngine.Vector3 velocity, global::NetworkedPlayer thrower) {
		if (!photonView.isMine) {
			return;
		}
		transform.position = position;
		transform.rotation = global::UnityEngine.Random.rotation;
		rigidbody.velocity = velocity;
		splashed = false;
		this.thrower = thrower;
		global::UnityEngine.Collider[] colliders = thrower.colliders;
		// Each of the thrower's colliders ignores every collider on the grenade, so it does not
		// bounce off its thrower.
		foreach (global::UnityEngine.Collider thrower_collider in colliders) {
			global::UnityEngine.Collider[] componentsInChildren = GetComponentsInChildren<global::UnityEngine.Collider>();
			foreach (global::UnityEngine.Collider this_collider in componentsInChildren) {
				global::UnityEngine.Physics.IgnoreCollision(thrower_collider, this_collider);
			}
		}
		StartCoroutine(WaitThenExplode(1.6f));
		photonView.RPC("PlayThrowSound", global::PhotonTargets.All, transform.position);
	}

	private IEnumerator WaitThenExplode(float waitTime) {
		// Recorded so OnCollisionEnter can mute bounces in the last 0.5 s before the blast.
		explodeTime = global::UnityEngine.Time.time + waitTime;
		global::UnityEngine.WaitForSeconds waitForSeconds = new global::UnityEngine.WaitForSeconds(waitTime);
		yield return waitForSeconds;
		global::Arena.Current().photonView.RPC("DoGrenadeEffect", global::PhotonTargets.All, transform.position);
		List<global::NetworkedPlayer> damagedPlayers = new List<global::NetworkedPlayer>();
		global::ColliderDictionaryManager cdm = global::ColliderDictionaryManager.Instance;
		// A player can have several colliders in the sphere; damagedPlayers makes sure each player
		// is hit once.
		global::UnityEngine.Collider[] array = global::UnityEngine.Physics.OverlapSphere(transform.position, damageRadius, 1 << global::UnityEngine.LayerMask.NameToLayer("Players"));
		for (int i = 0; i < array.Length; i++) {
			global::UnityEngine.Collider collider = array[i];
			global::NetworkedPlayer np;
			if (!cdm.TryGet(collider, out np) || !(np != null) || damagedPlayers.Contains(np)) {
				continue;
			}
			damagedPlayers.Add(np);
			// Example with radius 5 at distance 2.5: InverseLerp gives 0.5, the default curve
			// gives 0.5, and min 10 to max 50 gives 30, halved to 15 for the thrower.
			float damage = global::UnityEngine.Mathf.Lerp(minDamage, maxDamage, damageFalloffCurve.Evaluate(global::UnityEngine.Mathf.InverseLerp(0f, damageRadius, global::UnityEngine.Vector3.Distance(transform.position, np.transform.position))));
			if (np == thrower) {
				damage *= 0.5f;
			}
			if (thrower == global::NetworkedPlayer.myPlayer) {
				// Mission progress is reported only from the thrower's own client; a target with
				// no owner is credited to the master client.
				global::MissionsManager.Instance().HitPlayer((!(np.photonView.owner == null)) ? np.photonView.owner : global::PhotonNetwork.masterClient, np.AiPhotonViewId(), global::MissionGoal.GRENADE_KILLS);
			}
			// Teammates take no damage, but the thrower still takes the halved damage.
			if (!thrower.IsTeammate(np) || thrower == np) {
				np.photonView.RPC("HitCheck", global::PhotonTargets.All, damage, transform.position, (np.transform.position - transform.position).normalized, thrower.photonView.viewID, thrower.AiPhotonViewId(), global::Weapon.Effect.NONE);
			}
		}
		global::PhotonNetwork.Destroy(gameObject);
	}

	/// <summary>
	/// The owner writes the transform; receivers snap to the first received values, then ease
	/// toward later ones in Update.
	/// </summary>
	protected void OnPhotonSerializeView(global::PhotonStream stream, global::PhotonMessageInfo info) {
		if (stream.isWriting) {
			syncedPosition = transform.position;
			syncedRotation = transform.rotation;
			stream.SendNext(syncedPosition);
			stream.SendNext(syncedRotation);
			return;
		}
		syncedPosition = (global::UnityEngine.Vector3)stream.ReceiveNext();
		syncedRotation = (global::UnityEngine.Quaternion)stream.ReceiveNext();
		if (!synced) {
			transform.position = syncedPosition;
			transform.rotation = syncedRotation;
			synced = true;
		}
	}

	private void OnCollisionEnter(global::UnityEngine.Collision c) {
		if (!photonView.isMine) {
			return;
		}
		if (explodeTime != float.PositiveInfinity && explodeTime - global::UnityEngine.Time.time > 0.5f && global::UnityEngine.Time.time - lastBounce > 0.05f) {
			if (c.relativeVelocity.magnitude > 1f) {
				// Volume rises with impact speed: 1.5 gives 0.5, and 2 or more gives 1; bounces
				// are at least 0.05 s apart.
				photonView.RPC("PlayBounceSound", global::PhotonTargets.All, transform.position, global::UnityEngine.Mathf.InverseLerp(1f, 2f, c.relativeVelocity.magnitude));
				lastBounce = global::UnityEngine.Time.time;
			}
		}
	}

	public void OnTriggerEnter(global::UnityEngine.Collider other) {
		// Only the owner's first contact with the Water layer plays a splash.
		if (photonView.isMine && !splashed && other.gameObject.layer == global::UnityEngine.LayerMask.NameToLayer("Water")) {
			global::Arena.Current().photonView.RPC("DoGrenadeSplash", global::PhotonTargets.All, transform.position);
			splashed = true;
		}
	}

	[global::PunRPC]
	protected void PlayBounceSound(global::UnityEngine.Vector3 position, float volume) {
		global::SoundManager.PlaySoundAt(global::GameSound.Gameplay_Grenade_Bounce, position, volume);
	}

	[global::PunRPC]
	protected void PlayThrowSound(global::UnityEngine.Vector3 position) {
		global::SoundManager.PlaySoundAt(global::GameSound.Gameplay_Grenade_Throw, position, 1f);
	}
}

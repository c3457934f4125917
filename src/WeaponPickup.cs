using UnityEngine;

/// <summary>
/// Weapon pickup.
/// </summary>
public partial class WeaponPickup : WorldPickup {
	public Weapon.WeaponDescriptor gunDescriptor;
	public UnityEngine.Transform gunParent;
	private bool isDefaultGun;

	public WeaponPickup () { }

	/// <summary>
	/// Drops a default pickup (shotgun)
	/// </summary>
	public static WeaponPickup CreateDefault () {
		// Only the master creates pickups; other clients get null.
		if (!PhotonNetwork.isMasterClient) {
			return null;
		}

		WeaponPickup drop = PickupPool.Instance.NewWeaponPickup ();
		if (drop != null) {
			// SetUp goes to every client first. The default gun then stays hidden until it is
			// dropped, and isHidden reaches other clients through serialization.
			drop.photonView.RPC ("SetUp", PhotonTargets.All, JsonUtility.ToJson (Weapon.defaultDescriptor), true);
			drop.isHidden = true;
		}
		return drop;
	}

	/// <summary>
	/// Create a weapon pickup with the supplied descriptor
	/// </summary>
	public static WeaponPickup CreateFromDescriptor (Weapon.WeaponDescriptor descriptor) {
		if (!PhotonNetwork.isMasterClient) {
			return null;
		}

		WeaponPickup drop = PickupPool.Instance.NewWeaponPickup ();
		if (drop != null) {
			drop.photonView.RPC ("SetUp", PhotonTargets.All, JsonUtility.ToJson (descriptor), false);
			drop.isHidden = false;
		}
		return drop;
	}

	/// <summary>
	/// Creates a random pickup
	/// </summary>
	/// <returns>pickup.</returns>
	/// <param name="ofRarity">Of rarity.</param>
	public static WeaponPickup CreateRandom (Rarity ofRarity = Rarity.COUNT) {
		if (!PhotonNetwork.isMasterClient) {
			return null;
		}

		// The descriptor is fetched before a pooled pickup is taken. If it is empty, the pickup is
		// still returned without SetUp and with its isHidden left unchanged.
		string descriptor = PrefabFactory.Instance.GetWeaponDescriptor (ofRarity);
		WeaponPickup drop = PickupPool.Instance.NewWeaponPickup ();
		if (drop != null && !string.IsNullOrEmpty (descriptor)) {
			drop.photonView.RPC ("SetUp", PhotonTargets.All, descriptor, false);
			drop.isHidden = false;
		}
		return drop;
	}

	/// <summary>
	/// Creates a random pickup
	/// </summary>
	/// <returns>pickup.</returns>
	/// <param name="ofRarity">Of rarity.</param>
	/// <param name="ofType">A gun of this type.</param>
	public static WeaponPickup CreateRandom (Rarity ofRarity, Weapon.Type ofType) {
		if (!PhotonNetwork.isMasterClient) {
			return null;
		}

		string descriptor = PrefabFactory.Instance.GetWeaponDescriptor (ofRarity, ofType);
		WeaponPickup drop = PickupPool.Instance.NewWeaponPickup ();
		if (drop != null && !string.IsNullOrEmpty (descriptor)) {
			drop.photonView.RPC ("SetUp", PhotonTargets.All, descriptor, false);
			drop.isHidden = false;
		}
		return drop;
	}

	/// <summary>
	/// Defines special logic for spawning if the game is in ar mode
	/// (to avoid guns and melee being mixed up)
	/// </summary>
	public static WeaponPickup CreateRandomForArMode (Rarity ofRarity) {
		if (!PhotonNetwork.isMasterClient) {
			return null;
		}

		// If the weights are relative, melee is chosen 0.15 / 3.15, or about 5%, of the time; each
		// gun type gets about 32%.
		Weapon.Type type = Util.WeightedChoice (new float[] {
			0.15f, 1f, 1f, 1f
		}, new Weapon.Type[] {
			Weapon.Type.MELEE, Weapon.Type.LIGHT, Weapon.Type.MEDIUM, Weapon.Type.HEAVY
		});
		// Rarity.COUNT means no rarity was given; it is also the default in CreateRandom.
		if (ofRarity == Rarity.COUNT) {
			ofRarity = Util.WeightedChoice (new float[] {
				1f, 1f, 1f
			}, new Rarity[] {
				Rarity.COMMON, Rarity.UNCOMMON, Rarity.RARE
			});
		}
		if (type == Weapon.Type.MELEE) {
			ofRarity = Rarity.RARE;
		}	// melee weapons only come in RARE for now
		return CreateRandom (ofRarity, type);
	}

	/// <summary>
	/// Creates a light pickup from the light prefab pool
	/// </summary>
	/// <returns>The light.</returns>
	public static WeaponPickup CreateLight () {
		if (!PhotonNetwork.isMasterClient) {
			return null;
		}
		// A throwaway weapon is generated only to produce a descriptor. It is recycled only after
		// its JSON has been sent.
		Weapon weapon = PrefabFactory.Instance.CreateWeaponPrefab (PrefabFactory.Instance.RandomLightPrefabId ()).GetComponent<Weapon> ();
		weapon.Generate ();
		WeaponPickup drop = PickupPool.Instance.NewWeaponPickup ();
		if (drop != null) {
			drop.photonView.RPC ("SetUp", PhotonTargets.All, JsonUtility.ToJson (weapon.descriptor), false);
			drop.isHidden = false;
		}
		weapon.Recycle ();
		return drop;
	}

	/// <summary>
	/// Ensures that new players join and have a description of the gun that is planted in the world, if it is generated.
	/// Can optionally spawn up to two ammo boxes within a 1.5 meter radius on join.
	/// Object must be owned by the master client.
	/// </summary>
	public override void OnPhotonPlayerConnected (PhotonPlayer newPlayer) {
		// Only the owner answers a join. A set-up pickup resends its descriptor to the joiner
		// alone; otherwise recovery broadcasts a new one to everyone.
		if (photonView.isMine) {
			if (isSetUp) {
				photonView.RPC ("SetUp", newPlayer, JsonUtility.ToJson (gunDescriptor), isDefaultGun);
			} else if (ServerSideSettings.CurrentSettings ().lootSetupRecovery_onJoin) {
				string descriptor = PrefabFactory.Instance.GetWeaponDescriptor (Util.WeightedChoice (new float[] {
					4f, 2f, 1f
				}, new Rarity[] {
					Rarity.COMMON, Rarity.UNCOMMON, Rarity.RARE
				}));
				if (!string.IsNullOrEmpty (descriptor)) {
					photonView.RPC ("SetUp", PhotonTargets.All, descriptor, false);
				}
				// If parsing yields no descriptor, the type stays MELEE, which blocks the ammo
				// spawn below.
				Weapon.Type type = Weapon.Type.MELEE;
				Weapon.WeaponDescriptor weapon = JsonUtility.FromJson <Weapon.WeaponDescriptor> (descriptor);
				if (weapon != null) {
					type = weapon.type;
				}
				if (!isHidden && ServerSideSettings.CurrentSettings ().ammoRecovery && type != Weapon.Type.MELEE) {
					bool anyAmmoFoundNearby = false;
					// Any ammo within 1.5 m skips the spawn, so repeated joins do not pile up
					// boxes.
					foreach (Collider other in Physics.OverlapSphere (transform.position, 1.5f, 1 << LayerMask.NameToLayer ("Pickups"), QueryTriggerInteraction.Collide)) {
						if (other.GetComponentInParent <AmmoPickup> () != null) {
							anyAmmoFoundNearby = true;
							break;
						}
					}

					if (!anyAmmoFoundNearby) {
						// With weights 1:4:1, one box is chosen 4/6 of the time, and none or two
						// are each chosen 1/6 of the time.
						int quantity = Util.WeightedChoice (new float[] { 1f, 4f, 1f }, new int[] { 0, 1, 2 });
						for (int i = 0; i < quantity; ++i) {
							UnityEngine.AI.NavMeshHit hit;
							// The drop point is on a random heading, 0.7 to 1.5 m from the pickup.
							Vector3 dropPos = transform.position + Quaternion.Euler (0, Random.Range (0f, 360f), 0) * Vector3.forward * Random.Range (0.7f, 1.5f);
							AmmoPickup ammo = AmmoPickup.Create (type, false);
							// A point with a navmesh edge between it and the pickup is skipped, so
							// fewer than 'quantity' boxes may land.
							if (UnityEngine.AI.NavMesh.Raycast (transform.position, dropPos, out hit, UnityEngine.AI.NavMesh.AllAreas)) {
								continue;
							} else {
								ammo.Drop (dropPos + Vector3.up * 0.25f, Quaternion.Euler (Vector3.up * Random.Range (0f, 360f)), false);
							}
						}
					}
				}
			}
		}
	}

	/// <summary>
	/// Override from default base. If the gun descriptor is a valid gun, generates the gun model at the specified position.
	/// If it is not, or it is set up empty, reruns set up.
	/// </summary>
	protected override void SetUpVisual () {
		// This runs once per setup. SetUp clears hasVisual so a new descriptor is rebuilt.
		if (!hasVisual) {
			// With no descriptor, ask the master instead. DoRequestSetup throttles this, so
			// calling it from Update is fine.
			if (Weapon.WeaponDescriptor.IsNullOrEmpty (gunDescriptor) || !isSetUp) {
				DoRequestSetup ();
				return;
			}
			Weapon weapon = Weapon.CreateFromDescriptor (gunDescriptor);
			if (weapon != null) {
				// Weapons from a previous setup are recycled. The new weapon is not parented yet,
				// so it is not caught by this loop.
				foreach (Weapon bin in GetComponentsInChildren <Weapon>()) {
					bin.Recycle ();
				}

				// Rotation is zeroed so the world-space bounds below match the pickup's own axes.
				// It is restored after the offset is applied.
				Quaternion orientation = transform.rotation;
				transform.rotation = Quaternion.identity;
				gunParent.localPosition = Vector3.zero;
				weapon.transform.SetParent (gunParent);
				weapon.transform.localScale = Vector3.one;
				weapon.transform.localRotation = Quaternion.identity;
				weapon.transform.localPosition = Vector3.zero;
				weapon.HideClothingParts ();

				// The first renderer seeds the bounds. Encapsulating into a default Bounds would
				// also pull in the world origin.
				Bounds totalBoundary = new Bounds ();
				bool firstRend = true;
				foreach (MeshRenderer gunRen in gunParent.GetComponentsInChildren <MeshRenderer> ()) {
					if (firstRend) {
						totalBoundary = gunRen.bounds;
						firstRend = false;
					} else {
						totalBoundary.Encapsulate (gunRen.bounds);
					}
					gunRen.sharedMaterial = PrefabFactory.Instance.ItemMaterial (gunRen.sharedMaterial);
				}
				// This moves the bottom centre of the gun bounds onto the pivot. Example: pivot at
				// y 0, bounds centre at y 0.3, extents.y 0.1 gives an offset of -0.2, so the
				// bottom ends at y 0.
				Vector3 gunOffset = transform.position - (totalBoundary.center - Vector3.up * totalBoundary.extents.y);
				gunParent.position += gunOffset;

				transform.rotation = orientation;

				name = string.Format ("{0} ({1})", gunDescriptor.type.ToString (), gunDescriptor.baseId);
			}
			// These steps also run when no weapon was created. hasVisual still becomes true, so
			// nothing retries until the next SetUp.
			MaximizeBoundsForAR ();

			foreach (LaserPointer laser in GetComponentsInChildren <LaserPointer> ()) {
				laser.Hide ();
			}
			foreach (ParticleSystem system in GetComponentsInChildren <ParticleSystem> ()) {
				system.Stop ();
			}

			DisableShadows ();

			if (isHidden) {
				Hide ();
			} else {
				Show ();
			}

			hasVisual = true;

			// Visibility triggers are turned off once the visual exists. SetUp turns them back on.
			foreach (PickupVisibility visibilityTrigger in GetComponentsInChildren <PickupVisibility>(true)) {
				visibilityTrigger.gameObject.SetActive (false);
			}
		}
	}

	/// <summary>
	/// Sets up the pickup, based off of the supplied descriptor
	/// </summary>
	/// <param name="descriptorJson">Descriptor JSON.</param>
	/// <param name="isDefaultGun">If set to <c>true</c> is default gun.</param>
	[PunRPC]
	public void SetUp (string descriptorJson, bool isDefaultGun) {
		this.isDefaultGun = isDefaultGun;
		Weapon.WeaponDescriptor weaponDescriptor = JsonUtility.FromJson <Weapon.WeaponDescriptor> (descriptorJson);
		// An invalid descriptor keeps the previous descriptor and isSetUp, but the pickup is still
		// registered with the arena below.
		if (!Weapon.WeaponDescriptor.IsNullOrEmpty (weaponDescriptor)) {
			gunDescriptor = weaponDescriptor;
			// This ties the descriptor to this pickup's network view.
			gunDescriptor.worldCounterpartId = photonView.viewID;
			isSetUp = true;
			hasVisual = false;
			foreach (PickupVisibility visibilityTrigger in GetComponentsInChildren <PickupVisibility>(true)) {
				visibilityTrigger.gameObject.SetActive (true);
			}
		}
		if (isDefaultGun) {
			Arena.Current ().RegisterDefaultGunPickup (this);
		} else {
			Arena.Current ().RegisterGunPickup (this);
		}
		DisableShadows ();
		MaximizeBoundsForAR ();
		// prepare visuals if logic has not already been run
		if (ArMatchManager.inArMode || isVisible) {
			SetUpVisual ();
		}
	}

	/// <summary>
	/// Picks up this weapon.
	/// </summary>
	/// <param name="pickerId">Picker identifier.</param>
	/// <param name="descriptorJson">Descriptor JSON.</param>
	[PunRPC]
	void PickUp (int pickerId, string descriptorJson) {
		if (!PhotonNetwork.isMasterClient) {
			return;
		}

		if (isHidden && crateId == -1) {	// if we are hiding for some reason, don't respond to the pickup message
			return;
		}

		PhotonView view = PhotonView.Find (pickerId);
		if (view != null) {
			NetworkedPlayer player;
			if (NetworkedPlayer.TryGetFromPhotonView (view, out player) && player != null) {
				// With no stored descriptor, the picker's JSON is used. If that is empty too, a
				// new descriptor is generated with weights 2:1.5:1 and broadcast.
				if (Weapon.WeaponDescriptor.IsNullOrEmpty (gunDescriptor)) {

					Weapon.WeaponDescriptor gun = JsonUtility.FromJson <Weapon.WeaponDescriptor> (descriptorJson);
					if (Weapon.WeaponDescriptor.IsNullOrEmpty (gun)) {
						descriptorJson = PrefabFactory.Instance.GetWeaponDescriptor (Util.WeightedChoice (new float[] {
							2f, 1.5f, 1f
						}, new Rarity[] {
							Rarity.COMMON, Rarity.UNCOMMON, Rarity.RARE
						}));
						photonView.RPC ("SetUp", PhotonTargets.All, descriptorJson, false);
					}
				} else {
					descriptorJson = JsonUtility.ToJson (gunDescriptor);
				}

				if (!string.IsNullOrEmpty (descriptorJson)) {
					player.photonView.RPC ("EquipGunWithDescriptor", PhotonTargets.All, descriptorJson, false);
					// The pickup is hidden before Uncrate, so the crate drops it from its contents
					// and this pickup's crateId returns to -1.
					isHidden = true;
					Uncrate ();
				}
			}
		}
	}

	/// <summary>
	/// Gets the type of the gun.
	/// </summary>
	/// <returns>The gun type.</returns>
	public Weapon.Type GetGunType () {
		if (gunDescriptor != null) {
			return gunDescriptor.type;
		}
		// No descriptor reads as MELEE, so callers treat the pickup as a non-gun.
		return Weapon.Type.MELEE;
	}

	public override void RegisterWithPlayer (NetworkedPlayer player) {
		// An empty descriptor triggers a setup request instead of a comparison, but only when both
		// settings allow it.
		if (Weapon.WeaponDescriptor.IsNullOrEmpty (gunDescriptor) && ServerSideSettings.CurrentSettings ().allowRequestSetup && ServerSideSettings.CurrentSettings ().allowRequestOnComparison) {
			DoRequestSetup ();
			return;
		}
		if (player != null && player == NetworkedPlayer.myPlayer) {
			player.RegisterWeaponForComparison (this);
		}
	}

	public override void DeregisterWithPlayer (NetworkedPlayer player) {
		if (player != null && player == NetworkedPlayer.myPlayer) {
			player.DeregisterWeaponForComparison (this);
		}
	}

	public override void RecoverSetup () {
		if (photonView.isMine && !isSetUp) {
			// With weights 4:2:1, a common weapon is picked 4/7 of the time, or about 57%.
			Rarity rarity = Util.WeightedChoice (new float[] {
				4f, 2f, 1f
			}, new Rarity[] {
				Rarity.COMMON, Rarity.UNCOMMON, Rarity.RARE
			});
			string descriptor = PrefabFactory.Instance.GetWeaponDescriptor (rarity);
			photonView.RPC ("SetUp", PhotonTargets.All, descriptor, false);

			// This falls back to a random walkable spot when the spawn pose looks unset.
			Vector3 setPos = NonZeroScenePosition ();
			Drop (setPos, sceneOrientation, false);
		}
	}

	/// <summary>
	/// Override. Recovers setup if this pickup was never set up, generates a new descriptor for everyone if the
	/// current one is empty, or otherwise sends the current descriptor to the recipient.
	/// </summary>
	/// <param name="recipient">Recipient.</param>
	[PunRPC]
	protected override void RequestSetup (PhotonPlayer recipient) {
		if (!ServerSideSettings.CurrentSettings ().allowRequestSetup) {
			return;
		}
		// This runs on the master. A pickup that was never set up is recovered for everyone, an
		// empty descriptor is regenerated for everyone, and otherwise only the requester gets the
		// stored one.
		if (!isSetUp) {
			RecoverSetup ();
			return;
		}
		if (Weapon.WeaponDescriptor.IsNullOrEmpty (gunDescriptor)) {
			string descriptor = PrefabFactory.Instance.GetWeaponDescriptor (Util.WeightedChoice (new float[] {
				2f, 1.5f, 1f
			}, new Rarity[] {
				Rarity.COMMON, Rarity.UNCOMMON, Rarity.RARE
			}));
			photonView.RPC ("SetUp", PhotonTargets.All, descriptor, false);
		} else {
			string output = JsonUtility.ToJson (gunDescriptor);
			if (!string.IsNullOrEmpty (output)) {
				photonView.RPC ("SetUp", recipient, output, false);
			}
		}
	}

	public override void DoPickup (int pickerId) {
		// An empty string tells the master that this client has no descriptor, and the master then
		// falls back.
		string descriptor = string.Empty;
		if (!Weapon.WeaponDescriptor.IsNullOrEmpty (gunDescriptor)) {
			descriptor = JsonUtility.ToJson (gunDescriptor);
		}
		photonView.RPC ("PickUp", PhotonTargets.MasterClient, pickerId, descriptor);
	}
}

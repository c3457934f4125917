/*
 * A networked clothing pickup whose item travels as ClothingComboDescriptor JSON. The master
 * client takes an object from the pool and broadcasts SetUp; each client stores the descriptor,
 * registers with the arena and builds the model when needed. Whenever a descriptor is missing, the
 * join, request, recovery and pickup paths roll a random rarity and armor type and broadcast a new
 * one. DoPickup routes to PickUp on the master client, which equips the picker and hides the
 * pickup.
 */
using System;
using UnityEngine;

public partial class ClothingPickup : WorldPickup
{
	public Clothing.ClothingComboDescriptor descriptor;
	public Transform clothingParent;

	/// <summary>
	/// COUNT for either argument means the argument was not given, so the random roll is kept.
	/// Non-master clients get null. If the descriptor JSON is empty, the pooled object is returned
	/// without SetUp.
	/// </summary>
	public static ClothingPickup CreateRandom(Rarity ofRarity = Rarity.COUNT, Clothing.Type ofType = Clothing.Type.COUNT)
	{
		if (!PhotonNetwork.isMasterClient) { return null; }

		//decide on esoteria
		var usedRarity = Util.WeightedChoice(new float[] { 2.0f, 1.5f, 1.0f }, new Rarity[] { Rarity.COMMON, Rarity.UNCOMMON, Rarity.RARE });
		if (ofRarity != Rarity.COUNT)
		{
			usedRarity = ofRarity;
		}

		var usedType = Clothing.RandomArmorType(true);
		if (ofType != Clothing.Type.COUNT)
		{
			usedType = ofType;
		}
		var descriptorJson = PrefabFactory.Instance.GetClothingDescriptor(PrefabFactory.Instance.RandomArmorPrefabId(usedRarity, usedType, true, true));
		
		var newPickup = PickupPool.Instance.NewClothingPickup();
		if (newPickup != null)
		{
			if (!string.IsNullOrEmpty(descriptorJson))
			{
				newPickup.photonView.RPC("SetUp", PhotonTargets.All, descriptorJson);
				newPickup.isHidden = false;
			}
		}
		return newPickup;
	}

	/// <summary>
	/// Only the owner answers a join. A pickup that is set up sends its descriptor to the newcomer
	/// alone. An unset pickup, if the server setting allows, generates a temporary clothing prefab,
	/// broadcasts its descriptor to everyone, then recycles the prefab.
	/// </summary>
	public override void OnPhotonPlayerConnected(PhotonPlayer newPlayer)
	{
		if (photonView.isMine)
		{
			if (isSetUp)
			{
				photonView.RPC("SetUp", newPlayer, JsonUtility.ToJson(descriptor));
			}
			else if (ServerSideSettings.CurrentSettings().lootSetupRecovery_onJoin)
			{
				var usedRarity = Util.WeightedChoice(new float[] { 2.0f, 1.5f, 1.0f }, new Rarity[] { Rarity.COMMON, Rarity.UNCOMMON, Rarity.RARE });
				var usedType = Clothing.RandomArmorType(true);
				var clothing = PrefabFactory.Instance.CreateClothingPrefab(PrefabFactory.Instance.RandomArmorPrefabId(usedRarity, usedType, true, false)).GetComponent<Clothing>();
				clothing.Generate();
				photonView.RPC("SetUp", PhotonTargets.All, JsonUtility.ToJson(clothing.comboDescriptor));
				clothing.Recycle();
			}
		}
	}

	/// <summary>
	/// Builds the model at most once per descriptor, since SetUp clears hasVisual; without a usable
	/// descriptor it requests setup instead.
	/// </summary>
	protected override void SetUpVisual()
	{
		if (!hasVisual)
		{
			if (Clothing.ClothingComboDescriptor.IsNullOrEmpty(descriptor) || !isSetUp)
			{
				DoRequestSetup();
				return;
			}
			foreach (Transform t in clothingParent)
			{
				if (t == clothingParent) { continue; }
				DestroyImmediate(t.gameObject);
			}
			// Rotation is zeroed while the model is placed and measured so the world bounds match
			// the unrotated model, then restored.
			var oldRotation = transform.rotation;
			transform.rotation = Quaternion.identity;
			clothingParent.localPosition = Vector3.zero;
			GameObject clothingObject = Clothing.CreateWorldModelFromDescriptor(descriptor);
			if (clothingObject != null)
			{
				clothingObject.transform.SetParent(clothingParent);
				clothingObject.transform.localScale = Vector3.one;
				clothingObject.transform.localRotation = Quaternion.identity;
				clothingObject.transform.localPosition = Vector3.zero;
			}
			// Bounds start from the first renderer rather than from the default empty Bounds,
			// whose center at the origin would otherwise be swept in.
			Bounds bounds = new Bounds();
			var firstBounds = true;
			foreach (var r in clothingParent.GetComponentsInChildren<MeshRenderer>())
			{
				if (firstBounds)
				{
					bounds = r.bounds;
					firstBounds = false;
				}
				else
				{
					bounds.Encapsulate(r.bounds);
				}
				r.sharedMaterial = PrefabFactory.Instance.ItemMaterial(r.sharedMaterial);
			}

			// Moves the bottom center of the combined bounds onto the pickup position. Example:
			// pickup at (0,0,0), bounds center (0,1,0) and extents.y 0.5 give a bottom of
			// (0,0.5,0) and an offset of (0,-0.5,0).
			var center = transform.position - ((bounds.center - (Vector3.up * bounds.extents.y)));

			clothingParent.position = clothingParent.position + center;

			transform.rotation = oldRotation;

			name = string.Format("{0}", descriptor.type.ToString());

			DisableShadows();
			MaximizeBoundsForAR();

			if (isHidden) { Hide(); }
			else { Show(); }

			hasVisual = true;

			foreach (var v in GetComponentsInChildren<PickupVisibility>(true))
			{
				v.gameObject.SetActive(false);
			}
		}
	}

	/// <summary>
	/// Runs on every receiver. JSON that parses to an empty descriptor keeps the old descriptor and
	/// isSetUp, but the pickup still registers with the arena.
	/// </summary>
	[PunRPC]
	public void SetUp(string descriptorJson)
	{
		var usedDescriptor = JsonUtility.FromJson<Clothing.ClothingComboDescriptor>(descriptorJson);
		if (!Clothing.ClothingComboDescriptor.IsNullOrEmpty(usedDescriptor))
		{
			descriptor = usedDescriptor;
			descriptor.worldCounterpartId = photonView.viewID;

			isSetUp = true;
			hasVisual = false;

			foreach (var v in GetComponentsInChildren<PickupVisibility>(true))
			{
				v.gameObject.SetActive(true);
			}
		}

		if (isHidden)
		{
			Hide();
		}

		Arena.Current().RegisterClothingPickup(this);

		DisableShadows();
		MaximizeBoundsForAR();

		if (ArMatchManager.inArMode || isVisible)
		{
			SetUpVisual();
		}
	}

	/// <summary>
	/// A hidden pickup is refused unless crateId is not -1. The local descriptor wins over the one
	/// the picker sent; if both are empty, a new one is rolled and broadcast before equipping.
	/// </summary>
	[PunRPC]
	void PickUp(int pickerId, string descriptorJson) // called on MasterClient
	{
		if (!PhotonNetwork.isMasterClient) { return; }
		if (isHidden && crateId == -1) { return; }

		var viewer = PhotonView.Find(pickerId);
		NetworkedPlayer player;
		if (viewer != null)
		{
			if (NetworkedPlayer.TryGetFromPhotonView(viewer, out player) && player != null)
			{
				if (Clothing.ClothingComboDescriptor.IsNullOrEmpty(descriptor))
				{
					var recoveryDescriptor = JsonUtility.FromJson<Clothing.ClothingComboDescriptor>(descriptorJson);
					if (Clothing.ClothingComboDescriptor.IsNullOrEmpty(recoveryDescriptor))
					{
						var usedRarity = Util.WeightedChoice(new float[] { 2.0f, 1.5f, 1.0f }, new Rarity[] { Rarity.COMMON, Rarity.UNCOMMON, Rarity.RARE });
						var usedType = Clothing.RandomArmorType(true);
						descriptorJson = PrefabFactory.Instance.GetClothingDescriptor(PrefabFactory.Instance.RandomArmorPrefabId(usedRarity, usedType, true, true));
						photonView.RPC("SetUp", PhotonTargets.All, descriptorJson);
					}
				}
				else descriptorJson = JsonUtility.ToJson(descriptor);
				
				if (!string.IsNullOrEmpty(descriptorJson))
				{
					player.photonView.RPC("EquipClothingWithDescriptor", PhotonTargets.All, descriptorJson);

					// Hiding happens only after an equip was sent, so a pickup that fails to equip
					// stays available.
					isHidden = true;
					Uncrate();
				}
			}
		}
	}

	public Clothing.Type GetClothingType()
	{
		if (descriptor != null)
		{
			return descriptor.type;
		}
		return Clothing.Type.SHIRT;
	}

	/// <summary>
	/// An empty descriptor leads to a setup request only when both settings allow it; otherwise the
	/// local player registers the pickup anyway.
	/// </summary>
	public override void RegisterWithPlayer(NetworkedPlayer player)
	{
		if (Clothing.ClothingComboDescriptor.IsNullOrEmpty(descriptor) && ServerSideSettings.CurrentSettings().allowRequestSetup && ServerSideSettings.CurrentSettings().allowRequestOnComparison)
		{
			DoRequestSetup();
			return;
		}
		if (player != null)
		{
			if (player == NetworkedPlayer.myPlayer)
			{
				player.RegisterClothingForComparison(this);
			}
		}
	}

	public override void DeregisterWithPlayer(NetworkedPlayer player)
	{
		if (player != null)
		{
			if (player == NetworkedPlayer.myPlayer)
			{
				player.DeregisterClothingForComparison(this);
			}
		}
	}

	/// <summary>
	/// Owner-only: sets up a pickup that never was, then drops it at its scene position and
	/// orientation.
	/// </summary>
	public override void RecoverSetup()
	{
		if (photonView.isMine && !isSetUp)
		{
			var usedRarity = Util.WeightedChoice(new float[] { 2.0f, 1.5f, 1.0f }, new Rarity[] { Rarity.COMMON, Rarity.UNCOMMON, Rarity.RARE });
			var usedType = Clothing.RandomArmorType(true);
			var usedDescriptor = PrefabFactory.Instance.GetClothingDescriptor(PrefabFactory.Instance.RandomArmorPrefabId(usedRarity, usedType, true, true));
			photonView.RPC("SetUp", PhotonTargets.All, usedDescriptor);
			Drop(NonZeroScenePosition(), sceneOrientation, false);
		}
	}

	/// <summary>
	/// An unset pickup goes to RecoverSetup, which acts only on the owner. A set pickup with an
	/// empty descriptor gets a new one for all clients; otherwise only the recipient receives the
	/// JSON.
	/// </summary>
	[PunRPC]
	protected override void RequestSetup(PhotonPlayer recipient)
	{
		if (!ServerSideSettings.CurrentSettings().allowRequestSetup) { return; }

		if (!isSetUp)
		{
			RecoverSetup();
			return;
		}

		string descriptorJson;

		if (Clothing.ClothingComboDescriptor.IsNullOrEmpty(descriptor))
		{
			var usedRarity = Util.WeightedChoice(new float[] { 2.0f, 1.5f, 1.0f }, new Rarity[] { Rarity.COMMON, Rarity.UNCOMMON, Rarity.RARE });
			var usedType = Clothing.RandomArmorType(true);
			descriptorJson = PrefabFactory.Instance.GetClothingDescriptor(PrefabFactory.Instance.RandomArmorPrefabId(usedRarity, usedType, true, true));
			photonView.RPC("SetUp", PhotonTargets.All, descriptorJson);
			return;
		}

		descriptorJson = JsonUtility.ToJson(descriptor);
		if (!string.IsNullOrEmpty(descriptorJson))
		{
			photonView.RPC("SetUp", recipient, descriptorJson);
		}
	}

	/// <summary>
	/// An empty string is sent when there is no local descriptor.
	/// </summary>
	public override void DoPickup(int pickerId)
	{
		string usedDescriptor = string.Empty;
		if (!Clothing.ClothingComboDescriptor.IsNullOrEmpty(descriptor))
		{
			usedDescriptor = JsonUtility.ToJson(descriptor);
		}
		photonView.RPC("PickUp", PhotonTargets.MasterClient, pickerId, usedDescriptor);
	}
}

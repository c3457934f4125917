/*
 * Coroutines that equip a networked player with a picked-up armour piece or weapon once its body
 * exists. Each one waits frame by frame until body is set and stores the new descriptor in the
 * slot for its type. It asks the master client, through the arena's RPC, to spawn a pickup for the
 * item being replaced, then rigs the model onto the body and recalculates capacities and cached
 * info. UI and tutorial notifications fire only when the photon view is local and AiPhotonViewId
 * is negative. PickUpWeapon also reads the alreadyCarrying flag to decide whether to drop the old
 * gun and whether to rig the new one.
 */
using System.Collections;
using UnityEngine;
using Photon;
using PhotonHashtable = ExitGames.Client.Photon.Hashtable;

// A Player that is linked to the network, and repsonsible for ensuring entity state is syncrhonized across network.
public partial class NetworkedPlayer : Photon.PunBehaviour
{
    IEnumerator PickUpClothing(Clothing.ClothingComboDescriptor descriptor)
    {
        // A pickup can arrive before the body is created; yielding null waits one frame per check,
        // so nothing is rigged onto a missing body.
        while (body == null)
        {
            yield return null;
        }
		if (this.photonView.isMine && AiPhotonViewId () < 0 && MatchManager.isInTutorial){
			// Tell tutorial manager that player has picked up armor.
			TutorialManager.Current().PlayerPickedUpArmor();
		}
        
        // Update clothing.
        Clothing.ClothingComboDescriptor oldDescriptor = null;
        // The previous descriptor is captured before it is overwritten so it can be dropped below;
        // any type other than the four armour slots ends the coroutine with nothing changed.
        switch (descriptor.type)
        {
            case Clothing.Type.HEAD_ARMOR:
                {
                    oldDescriptor = headDescriptor;
                    headDescriptor = descriptor;
                } break;

            case Clothing.Type.BODY_ARMOR:
                {
                    oldDescriptor = bodyDescriptor;
                    bodyDescriptor = descriptor;
                } break;

            case Clothing.Type.LEG_ARMOR:
                {
                    oldDescriptor = legsDescriptor;
                    legsDescriptor = descriptor;
                } break;

            case Clothing.Type.SHOES:
                {
                    oldDescriptor = feetDescriptor;
                    feetDescriptor = descriptor;
                } break;

            default:
                {
                    yield break;
                }
        }
        
        // Drop the previous descriptor, if there is one.
        if (oldDescriptor != null)
        {
            // The master client is asked to spawn the replaced item half a unit above the player,
            // using its worldCounterpartId to identify the pickup.
            Arena.Current().photonView.RPC("DropClothingPickup", PhotonTargets.MasterClient, transform.position + Vector3.up * 0.5f, transform.rotation, oldDescriptor.worldCounterpartId);
        }

        // Equip the model.
        {
            // Only the first part that has a Clothing component fades in; for example, with three
            // such parts the first fades and the other two are rigged without fading.
            bool shouldFadeInClothing = true;
            Clothing.ClothingDescriptor[] clothingModels = descriptor.clothingParts;
            for (int i = 0; i < clothingModels.Length; ++i)
            {
                Clothing.ClothingDescriptor clothingModelDescriptor = clothingModels[i];
                GameObject clothingModelGO = PrefabFactory.Instance.CreateClothingPrefab(clothingModelDescriptor.id);
                Clothing clothingModel = clothingModelGO.GetComponent<Clothing>();
                if(clothingModel != null)
                {
                    clothingModel.type = descriptor.type;
                    body.RigClothing(clothingModel, shouldFadeInClothing, true);
                    shouldFadeInClothing = false;
                }
            }
        }

        // Player only.
        if (this.photonView.isMine && AiPhotonViewId() < 0)
        {
            UIManager.Instance().DidGetClothing(descriptor);
        }
        
        // Update ammo capacities.
        UpdateAmmoCapacities();

        // These recalculations run after the slot fields change, so they read the newly equipped
        // armour.
        UpdateConsumableCapacities();

		UpdateClothingStats();

        UpdateCachedInfo();
        // Done.
    }
    
    IEnumerator PickUpWeapon(Weapon.WeaponDescriptor descriptor)
    {
        while (body == null)
        {
            yield return null;
        }

        bool shouldShowShopAmmoButton = true;
        // The && pairs bind tighter than ||, so each slot is tested together with its own ammo;
        // for example, holding only a light weapon with lightAmmo 0 leaves the shop button shown.
        // This is evaluated before the slots are updated below.
        if (lightDescriptor != null && lightAmmo > 0 || mediumDescriptor != null && mediumAmmo > 0 || heavyDescriptor != null && heavyAmmo > 0)
        {
            shouldShowShopAmmoButton = false;
        }

		Weapon newWeapon = Weapon.CreateFromDescriptor (descriptor);
		// If no weapon is created, everything except ConfigureAimVisual is skipped.
		if (newWeapon != null)
		{
            // Drop the corresponding weadpon pickup
            Weapon.WeaponDescriptor oldWeapon = null;
			// Types outside these four leave oldWeapon null, so nothing is dropped.
			switch (descriptor.type) {
			case Weapon.Type.MELEE:
				oldWeapon = meleeDescriptor;
				break;
			case Weapon.Type.LIGHT:
                    if (this.photonView.isMine && AiPhotonViewId() < 0 && MatchManager.isInTutorial)
                    {
                        // Tell tutorial manager that local player has picked up SMG.
                        TutorialManager.Current().PlayerPickedUpSMG();
                    }
				oldWeapon = lightDescriptor;
				break;
			case Weapon.Type.MEDIUM:
				oldWeapon = mediumDescriptor;
				break;
			case Weapon.Type.HEAVY:
				oldWeapon = heavyDescriptor;
				break;
			}

            // When alreadyCarrying is set, the old weapon of that type is kept rather than dropped
            // as a pickup.
            if (!alreadyCarrying && oldWeapon != null)
            {
                Arena.Current().photonView.RPC("DropGunPickup", PhotonTargets.MasterClient, (transform.position + Vector3.up * 0.5f), transform.rotation, oldWeapon.worldCounterpartId);
            }

            // if alreadyCarrying OR there is no weapon of the same type being held, simply equip the gun.
            if(alreadyCarrying || currentWeaponDescriptor == null || currentWeaponDescriptor.type == descriptor.type)
            {
				body.RigWeapon (newWeapon);
                newWeapon.ShowConsumableObject(CheckAmmo(newWeapon.type));
				weapon = newWeapon;
                
                // Do some re-setting if the weapon needs an animator.
                if (weapon.needsAnimatorRebind && animator != null)
                {
                    // The rebind comes after weapon is assigned, so the animator rebuilds its
                    // bindings with the new weapon rigged.
                    animator.Rebind();
                }
                currentWeaponDescriptor = descriptor;
                fireEffect.SetGunDescriptor(descriptor);

                UpdateCachedInfo();
                UpdateAnimationTriggers();
            }
            else
            {
                // We already have 2 weapons.
                newWeapon.Recycle();
            }

            // Store this into spare weapon slot in all cases.
            switch (descriptor.type)
            {
                case Weapon.Type.MELEE:
                {
                    meleeDescriptor = descriptor;
                } break;

                case Weapon.Type.LIGHT:
                {
                    lightDescriptor = descriptor;
                } break;

                case Weapon.Type.MEDIUM:
                {
                    mediumDescriptor = descriptor;
                } break;

                case Weapon.Type.HEAVY:
                {
                    heavyDescriptor = descriptor;
                } break;
            }

            // Player only.
            if (this.photonView.isMine && AiPhotonViewId() < 0)
            {
                UIManager.Instance().DidGetWeapon(descriptor, alreadyCarrying, shouldShowShopAmmoButton);
            }

            // The attack origin and ammo capacities are refreshed whether the new weapon was
            // rigged or recycled.
            fireEffect.SetAttackOrigin(body.attackTransform);
            UpdateAmmoCapacities();

            if(!alreadyCarrying && descriptor.isReward)
            {
                // Bonus gun rules.
                receivedBonusGun = true;

                // The StartBonusDescriptor key is deleted only once the player has spawned, so a
                // reward gun taken before spawning leaves the key in place.
                if (hasSpawned)
                {
                    PlayerPrefs.DeleteKey("StartBonusDescriptor");
                }
            }

        }

        // Runs even when weapon creation failed, so the aim visual always matches the current
        // state.
        ConfigureAimVisual();
        yield break;
    }
}

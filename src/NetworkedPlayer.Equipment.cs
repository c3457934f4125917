/*
 * Handles a player's dinosaur mounting and dismounting, equipping clothing and guns, tracking
 * nearby pickups for UI prompts, and managing ammo and health-pack capacities. Equipment arrives
 * as JSON descriptors through Photon RPCs. Each descriptor is parsed and handed to a private
 * method, which starts coroutines that fill inventory slots and build the visible models. The
 * _mounting flag keeps mount and dismount animations from overlapping. Each proximal pickup list
 * is kept sorted by distance so its first entry is the nearest. The per-type ammo counts are
 * checked against capacity fields that UpdateAmmoCapacities recomputes. Gun equipping waits until
 * the Arena reports its guns are set up, and the firstSetup flag makes the capacity recalculation
 * run only once.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using Photon;

public partial class NetworkedPlayer : PunBehaviour
{
    /// <summary>
    /// Runs on every client that receives it, but only while this player is mounted. The instant
    /// path removes the dino right away. Otherwise the rider is animated off over mountTime
    /// seconds.
    /// </summary>
    [PunRPC]
    protected void DismountDino(Vector3 playerPosition, Quaternion playerRotation, Vector3 dismountPosition, Quaternion dismountRotation, float health, bool instant) {
        if (IsOnDino()) {
            // Only the owning client forwards the dismount to the master client, with the dino's
            // view id and health. Without this check, every client that received the RPC would
            // report it again.
            if (photonView != null && photonView.isMine) {
                Arena.Current().photonView.RPC("DismountDino", PhotonTargets.MasterClient, playerPosition, playerRotation, currentDino.photonView.viewID, health);
            }
            // With instant set there is no animation. The local base dino object goes back to the
            // pool, and the rider and fire effect both drop their dino reference in the same
            // frame.
            if (instant) {
                if (baseDinoObj != null) {
                    ObjectPoolManager.DestroyPooled(baseDinoObj.gameObject);
                }
                SetDino(null);
                fireEffect.SetDino(null);
            }
            else {
                DismountOverTime(playerPosition, playerRotation, dismountPosition, dismountRotation, health);
            }
        }
    }

    private void DismountOverTime(Vector3 playerPosition, Quaternion playerRotation, Vector3 dismountPosition,Quaternion dismountRotation, float dinoHealth) {
        // This refuses to start while a mount or dismount coroutine is running. It also refuses
        // when the player is not mounted, is dead, or has no photonView, so two animations never
        // fight over the transform.
        if (!IsOnDino() || _mounting || !IsAlive() || isDead || photonView == null) {
            return;
        }
        StartCoroutine(_dismountOverTime(playerPosition,playerRotation,dismountPosition,dismountRotation,dinoHealth));
    }

    /// <summary>
    /// Moves and turns the player from the current pose to the dismount pose over mountTime
    /// seconds, then clears the dino and restores the player. A dismountPosition of Vector3.zero
    /// means no point was supplied, so the target becomes whatever Ground-layer surface lies up to
    /// 1000 units below playerPosition.
    /// </summary>
    private IEnumerator _dismountOverTime(Vector3 playerPosition, Quaternion playerRotation, Vector3 dismountPosition, Quaternion dismountRotation, float dinoHealth) {
        _mounting = true;
        float timeTaken = 0;
        Vector3 startPosition = transform.position;
        Quaternion startRotation = transform.rotation;
        Vector3 tempDismountPosition = dismountPosition;
        if (tempDismountPosition == Vector3.zero) {
            RaycastHit hit;
            if (Physics.Raycast(playerPosition, Vector3.down, out hit,1000,1 << LayerMask.NameToLayer("Ground"))) {
                tempDismountPosition = hit.point;
            }
        }

        // The player model is made transparent for the whole slide and is faded back in once it
        // finishes.
        SetMaterialAlpha(0f);
        SetAlpha();
        // The lerp fraction is timeTaken / mountTime. For example, with mountTime 0.5, a frame at
        // timeTaken 0.25 places the player halfway. The loop can end with a fraction just below 1,
        // which is why the final position is set again after it.
        while (timeTaken <= mountTime) {
            transform.position = Vector3.Lerp(startPosition, tempDismountPosition, timeTaken / mountTime);
            transform.rotation = Quaternion.Lerp(startRotation, dismountRotation, timeTaken / mountTime);
            timeTaken += Time.deltaTime;
            yield return null;
        }
        if (baseDinoObj != null) {
            // Sent AllBuffered so clients that join later also get the base dino removed.
            baseDinoObj.photonView.RPC("DestroyPooled", PhotonTargets.AllBuffered);
        }
        SetDino(null);
        fireEffect.SetDino(null);
        _mounting = false;
        // After landing, the player is held for 1 second and made invulnerable for 1 second, while
        // the model fades back in over 1.5 seconds.
        Immobilize(1f, false);
        Invulnerate(1f);
        StartCoroutine(FadeInPlayer(1.5f));
        transform.position = tempDismountPosition;
        // Keeps the yaw and roll of the dismount rotation but zeroes the pitch, so the player does
        // not end up tilted by the dino's slope.
        Vector3 euler = dismountRotation.eulerAngles;
        transform.rotation = Quaternion.Euler(0, euler.y, euler.z);
        // Rebind followed by Update(0) resets the animator to its default pose before riding
        // animations could carry over.
        animator.Rebind();
        animator.Update(0f);
    }

    private void MountOverTime(WorldDinosaur dino) {
        // This has the same guards as dismounting, reversed. It will not start when already
        // mounted, mid-animation, dead, or without a photonView.
        if (IsOnDino() || _mounting || !IsAlive() || isDead || photonView == null) {
            return;
        }
        StartCoroutine(_mountOverTime(dino));
    }

    /// <summary>
    /// Slides the player onto dino.seat over mountTime seconds. The seat position is read every
    /// frame, so a moving dino is followed. Only the yaw is turned toward the dino's yaw; the
    /// player's own pitch and roll are kept.
    /// </summary>
    private IEnumerator _mountOverTime(WorldDinosaur dino) {
        _mounting = true;
        float timeTaken = 0;
        Vector3 startPosition = transform.position;

        while (timeTaken <= mountTime) {
            transform.position = Vector3.Lerp(startPosition, dino.seat.position,timeTaken/mountTime);
            timeTaken+=Time.deltaTime;
            Vector3 dinoEuler = dino.transform.eulerAngles;
            Vector3 playerEuler = transform.eulerAngles;
            Vector3 newEuler = new Vector3(playerEuler.x, dinoEuler.y, playerEuler.z);
            // Each frame slerps from the current rotation, not the start, by a growing fraction.
            // The turn therefore eases in and reaches the target once the fraction reaches 1.
            transform.rotation = Quaternion.Slerp(transform.rotation,Quaternion.Euler(newEuler),timeTaken/mountTime);
            yield return null;
        }
        Immobilize(1f, false);
        SetMaterialAlpha(0f);

        // Asks the master for ownership of the world dino. It then network-instantiates the
        // rideable prefab named after the dino type at the dino's pose, and copies the world
        // dino's current health into its stats.
        dino.photonView.RPC("ChangeOwnership", PhotonTargets.MasterClient, photonView.viewID);
        baseDinoObj = PhotonNetwork.Instantiate(dino.dinoType.ToString(), dino.transform.position, dino.transform.rotation, 0).GetComponent<BaseDinosaur>();
        fireEffect.SetDino(baseDinoObj.part);
        baseDinoObj.stats.health = dino.currentHealth;
        // The rider now holds the dino (IsOnDino, the hidden world dino, the dismount button) and may act again.
        SetDino(dino);
        // Buffered to all, so every client, including late joiners, applies the mount to this
        // world dino.
        dino.photonView.RPC("Mount", PhotonTargets.AllBuffered, photonView.viewID);
        _mounting = false;
    }

    [PunRPC]
    protected void EquipClothingWithDescriptor(String descriptorJson)
    {
        Clothing.ClothingComboDescriptor descriptor = JsonUtility.FromJson<Clothing.ClothingComboDescriptor>(descriptorJson);
        if (descriptor != null) {
            equipClothingWithDescriptor(descriptor);
        }
    }

    private void equipClothingWithDescriptor(Clothing.ClothingComboDescriptor descriptor)
    {
        // PickUpClothing (.8) fills the armour slot, drops the replaced piece and updates stats and UI.
        StartCoroutine(PickUpClothing(descriptor));
        // Both coroutines start in the same frame. PickUpClothing runs up to its first yield
        // first, and then this one builds the model for all four slots before it yields.
        StartCoroutine(waitThenEquipClothingWithDescriptor(descriptor));
    }

    /// <summary>
    /// Looks up the model for each of the four slots by the descriptor's indices into the catalog's
    /// clothing list and puts them on the character. The descriptor is remembered as
    /// startingDescriptor only after all four slots are done.
    /// </summary>
    private IEnumerator waitThenEquipClothingWithDescriptor(Clothing.ClothingComboDescriptor descriptor)
    {
        var catalog = Arena.Current().clothingCatalog;
        var headClothingObj = ClothingObjAt(catalog.GetAllClothingObjs(), descriptor.headDescriptorIndex);
        var bodyClothingObj = ClothingObjAt(catalog.GetAllClothingObjs(), descriptor.bodyDescriptorIndex);
        var legsClothingObj = ClothingObjAt(catalog.GetAllClothingObjs(), descriptor.legsDescriptorIndex);
        var feetClothingObj = ClothingObjAt(catalog.GetAllClothingObjs(), descriptor.feetDescriptorIndex);
        EquipClothingOnModel(Clothing.Type.HEAD_ARMOR, headClothingObj);
        EquipClothingOnModel(Clothing.Type.BODY_ARMOR, bodyClothingObj);
        EquipClothingOnModel(Clothing.Type.LEG_ARMOR, legsClothingObj);
        EquipClothingOnModel(Clothing.Type.SHOES, feetClothingObj);
        startingDescriptor = descriptor;
        yield return null;
    }

    /// <summary>
    /// A bounds-checked list read. A null list, a negative index, or an index of Count or more
    /// yields null instead of throwing; for example, index 4 in a list of 4 returns null.
    /// </summary>
    private static T ClothingObjAt<T>(IList<T> clothingObjs, int index) where T : class
    {
        if (clothingObjs == null || index < 0 || index >= clothingObjs.Count) {
            return null;
        }
        return clothingObjs[index];
    }

    [PunRPC]
    protected void EquipGunWithDescriptor(String descriptorJson,bool alreadyCarrying)
    {
        Weapon.WeaponDescriptor descriptor = JsonUtility.FromJson<Weapon.WeaponDescriptor>(descriptorJson);
        if (descriptor != null) {
            equipGunWithDescriptor(descriptor,alreadyCarrying);
        }
    }

    private void equipGunWithDescriptor(Weapon.WeaponDescriptor descriptor, bool alreadyCarrying)
    {
        // PickUpWeapon (.8) fills the weapon slots, drops the replaced gun and updates the UI; it reads alreadyCarrying.
        this.alreadyCarrying = alreadyCarrying;
        StartCoroutine(PickUpWeapon(descriptor));
        StartCoroutine(waitThenEquipGunWithDescriptor(descriptor,alreadyCarrying));
    }

    /// <summary>
    /// Only the local player's own instance acts. It selects the first gun slot that has both a
    /// weapon and ammo, in the order heavy, medium, then light; otherwise it sends index 0. For
    /// example, with heavyAmmo 0 and mediumAmmo 5 on a carried medium gun, button 3 is pressed.
    /// </summary>
    public void TrySwitchGun() {
        if (this != myPlayer) {
            return;
        }
        if (heavyDescriptor != null && heavyAmmo > 0) {
            UIManager.Instance().GunButtonPressed(2);
        }
        else if (mediumDescriptor != null && mediumAmmo > 0) {
            UIManager.Instance().GunButtonPressed(3);
        }
        else if (lightDescriptor != null && lightAmmo > 0) {
            UIManager.Instance().GunButtonPressed(1);
        }
        else {
            UIManager.Instance().GunButtonPressed(0);
        }
    }

    /// <summary>
    /// Builds and attaches the visible gun for a descriptor, once the Arena's gun catalog is ready.
    /// </summary>
    private IEnumerator waitThenEquipGunWithDescriptor(Weapon.WeaponDescriptor descriptor, bool alreadyCarrying)
    {
        //Make sure the catalog is set up
        Arena catalog;
        // This is a do-while, so it always yields at least one frame, then keeps yielding until
        // GunsSetUp reports true.
        do
        {
            catalog = Arena.Current();
            yield return null;
        }
        while (!catalog.GunsSetUp());

        // This runs once per owned player, guarded by handSet. It caches a wrist transform under
        // the rig as leftHand, and the descriptor prefab's forward-facing transform when it has
        // one.
        if (photonView.isMine && !handSet)
        {
            handSet = true;
            Transform rightArm = transform.Find("rig/hips/spine/spine.1/spine.2/spine.3/arm.left/arm.left.001");
            Transform right = rightArm.transform.Find("wrist.right");
            this.leftHand = right;
            GameObject gunPrefab = catalog.GetCorrectObject(descriptor);
            if (gunPrefab.GetComponent<WeaponModel>().GetForwardFacingTransform() != null) {
                this.forward = gunPrefab.GetComponent<WeaponModel>().GetForwardFacingTransform().gameObject;
            }
        }

        //Grab the correct preset object
        GameObject gunModel;
        // A gun already carried is rebuilt from the per-type preset chosen by gunAppearanceIndex,
        // with NullGunPrefab for any other type. A new gun uses the catalog's general lookup.
        if (alreadyCarrying) {
            switch(descriptor.type) {
                case Weapon.Type.LIGHT:
                    gunModel = catalog.GetLightGunObject(descriptor.gunAppearanceIndex);
                    break;
                case Weapon.Type.MEDIUM:
                    gunModel = catalog.GetMediumGunObject(descriptor.gunAppearanceIndex);
                    break;
                case Weapon.Type.HEAVY:
                    gunModel = catalog.GetHeavyGunObject(descriptor.gunAppearanceIndex);
                    break;
                default:
                    gunModel = catalog.NullGunPrefab;
                    break;
            }
        }
        else {
            gunModel = catalog.GetCorrectObject(descriptor);
        }

        // Capacities are recomputed on the first equip only; firstSetup then stays false.
        if (firstSetup) {
            UpdateConsumableCapacities();
            UpdateAmmoCapacities();
            firstSetup=false;
        }
        // For a locally owned human player, equipping a gun type with no ammo left hides the
        // weapon, switches to another gun, and ends here. The current model and descriptor are
        // left unchanged.
        if (photonView.isMine && AiPhotonViewId() < 0) {
            //Set Gun Type
            switch (descriptor.type) {
                case Weapon.Type.LIGHT:
                    if (lightAmmo <= 0) {
                        HideConsumableWeapon();
                        TrySwitchGun();
                        yield break;
                    }
                    break;
                case Weapon.Type.MEDIUM:
                    if (mediumAmmo <= 0) {
                        HideConsumableWeapon();
                        TrySwitchGun();
                        yield break;
                    }
                    break;
                case Weapon.Type.HEAVY:
                    if (heavyAmmo <= 0) {
                        HideConsumableWeapon();
                        TrySwitchGun();
                        yield break;
                    }
                    break;
                default:break;
            }
        }


        //If there is already a gun, take it away
        if (activeWeaponModel != null)
        {
            Destroy(activeWeaponModel);
        }
        //If the player already has a different gun, start reloading
        if (activeDescriptor != null && descriptor.type != activeDescriptor.type)
        {
            StartCoroutine(Reload());
        }

        //Instantiate the model
        activeWeaponModel = Instantiate(gunModel);
        activeWeaponModel.transform.SetParent(clothingParts.transform);
        activeDescriptor = descriptor;
        baseGun = activeWeaponModel.GetComponent<WeaponModel>();
        baseGun.SetDescriptor(activeDescriptor);
        baseGun.SetShooter(this);
        switch (activeDescriptor.type)
        {
            case Weapon.Type.LIGHT:
                activeWeaponModel.transform.localPosition = new Vector3(0.45f, 0f, -0.25f);
                break;
            case Weapon.Type.MEDIUM:
                activeWeaponModel.transform.localPosition = new Vector3(0.1f, 0f, -0.25f);
                break;
            case Weapon.Type.HEAVY:
                activeWeaponModel.transform.localPosition = new Vector3(-0.25f, 0f, -0.25f);
                break;
            default: break;
        }
        activeWeaponModel.transform.localRotation = Quaternion.Euler(new Vector3(0f, 0f, 0f));

        // The magazine attach point and the muzzle emit point are cached from the new model for
        // later use.
        attachMagazineTransform = activeWeaponModel.GetComponent<WeaponModel>().GetMagazineAttachTransform();
        gunEmitTransform = activeWeaponModel.GetComponent<WeaponModel>().GetGunEmitTransform();
        // The reload hint is set only for the local player's own gun, and only when the
        // model has no magazine attach point.
        if (this == myPlayer) {
            UIManager.Instance().SetNeedsReload(attachMagazineTransform == null);
        }
    }

    /// <summary>
    /// Gathers every pickup collider within 2 units on the Pickups layer into the preallocated
    /// ammoColliders buffer, and tries each ammo pickup once. Nothing is collected while mounted.
    /// </summary>
    protected void TryGrabAmmo() {
        if (IsOnDino()) {
            return;
        }
        int numColliders = Physics.OverlapSphereNonAlloc(transform.position, 2, ammoColliders, 1 << LayerMask.NameToLayer("Pickups"));
        // The count is clamped to the buffer length so the loop below can never index past
        // ammoColliders.
        if (numColliders > ammoColliders.Length) {
            numColliders = ammoColliders.Length;
        }
        // grabbedAmmoPickups is reset on every call and used to skip a pickup met through a second
        // collider, so each pickup is tried at most once per call.
        grabbedAmmoPickups.Clear();
        for (int i = 0; i < numColliders; ++i) {
            AmmoPickup ammoPickup;
            if (Arena.TryGetAmmoPickupFromCollider(ammoColliders[i],out ammoPickup) && ammoPickup != null && !grabbedAmmoPickups.Contains(ammoPickup)) {
                TryGetAmmo(ammoPickup);
                grabbedAmmoPickups.Add(ammoPickup);
            }
        }
    }

    //Prompt Stuff

    public void RegisterDinosaurForPrompt(WorldDinosaur dino) {
        // An owned AI player does not use prompts. If it is targeting this dino, it asks the
        // master directly to mount it, then returns.
        if (photonView.isMine && AiPhotonViewId() >= 0) {
            if (dino != null && dino.photonView != null && (this as AIPlayer).TargetingDino()) {
                dino.photonView.RPC("Mount", PhotonTargets.MasterClient, photonView.viewID);
            }
            return;
        }
        // From here on, only the local human player's own instance tracks nearby dinos.
        if (!photonView.isMine || AiPhotonViewId() >= 0) {
            return;
        }
        if (dino == null || dino.dinoType == E_DINO_TYPE.NONE) {
            return;
        }
        //Keep track of closest dino
        WorldDinosaur previousTop = null;
        WorldDinosaur newTop = null;
        // The previous nearest dino is noted before the new one is added, so the prompt can be
        // refreshed only when the nearest changes.
        if (proximalDinos.Count > 0) {
            previousTop = proximalDinos[0];
        }
        if (!proximalDinos.Contains(dino)) {
            proximalDinos.Add(dino);
        }
        // The list is sorted by squared distance, ascending, so index 0 is the nearest. Squaring
        // keeps the order; for example, distances 3 and 4 compare as 9 and 16.
        proximalDinos.Sort((WorldDinosaur d1, WorldDinosaur d2) =>
            Vector3.SqrMagnitude(d1.transform.position - transform.position).CompareTo(Vector3.SqrMagnitude(d2.transform.position - transform.position))
        );
        if (proximalDinos.Count > 0) {
            newTop = proximalDinos[0];
        }
        //If they differ, set the prompt
        if (!IsOnDino() && previousTop != newTop && newTop != null) {
            UIManager.Instance().SetDinoPrompt(newTop);
        }
    }

    public void DeregisterDinosaurForPrompt(WorldDinosaur dino) {
        // This is the reverse of RegisterDinosaurForPrompt, for the local human player only.
        if (!photonView.isMine || AiPhotonViewId() >= 0) {
            return;
        }
        if (dino == null || dino.dinoType == E_DINO_TYPE.NONE) {
            return;
        }
        //Keep track of closest dino
        WorldDinosaur previousTop = null;
        WorldDinosaur newTop = null;
        if (proximalDinos.Count > 0) {
            previousTop = proximalDinos[0];
        }
        if (proximalDinos.Contains(dino)) {
            proximalDinos.Remove(dino);
        }
        proximalDinos.Sort((WorldDinosaur d1, WorldDinosaur d2) =>
            Vector3.SqrMagnitude(d1.transform.position - transform.position).CompareTo(Vector3.SqrMagnitude(d2.transform.position - transform.position))
        );
        if (proximalDinos.Count > 0) {
            newTop = proximalDinos[0];
        }
        //If they differ, set the prompt
        if (!IsOnDino() && previousTop != newTop) {
            UIManager.Instance().SetDinoPrompt(newTop);
        }
    }

    //Comparison Stuff

    public void RegisterClothingForComparison(ClothingPickup clothingPickup) {
        // Keeps one distance-sorted list per clothing type, so each slot shows the nearest pickup
        // of that type for comparison. Only the local human player's own instance tracks them.
        if (!photonView.isMine || AiPhotonViewId() >= 0) {
            return;
        }
        // Pickups with an empty descriptor are not registered.
        if (clothingPickup == null || Clothing.ClothingComboDescriptor.IsNullOrEmpty(clothingPickup.descriptor)) {
            return;
        }
        //First make sure our dictionary has a spot for this type
        if (!proximalClothingPickups.ContainsKey(clothingPickup.descriptor.type)) {
            proximalClothingPickups.Add(clothingPickup.descriptor.type, new List<ClothingPickup>());
        }
        List<ClothingPickup> _proximalPickups = proximalClothingPickups[clothingPickup.descriptor.type];
        //Keep track of closest element of this type
        ClothingPickup previousTop = null;
        ClothingPickup newTop = null;
        if (_proximalPickups.Count > 0) {
            previousTop = _proximalPickups[0];
        }
        if (!_proximalPickups.Contains(clothingPickup)) {
            _proximalPickups.Add(clothingPickup);
        }
        _proximalPickups.Sort((ClothingPickup p1, ClothingPickup p2) =>
            Vector3.SqrMagnitude(p1.transform.position - transform.position).CompareTo(Vector3.SqrMagnitude(p2.transform.position - transform.position))
        );
        if (_proximalPickups.Count > 0) {
            newTop = _proximalPickups[0];
        }
        //If they differ, compare from this slot
        if (previousTop != newTop && newTop != null) {
            UIManager.Instance().SetClothingComparison(clothingPickup.descriptor.type, (IsOnDino() ? null : newTop));
        }
    }

    public void DeregisterClothingForComparison(ClothingPickup clothingPickup) {
        if (!photonView.isMine || AiPhotonViewId() >= 0) {
            return;
        }
        // Unregistering checks only for a null descriptor, so any pickup that was registered can
        // always be removed.
        if (clothingPickup == null || clothingPickup.descriptor == null) {
            return;
        }
        //First make sure our dictionary has a spot for this type
        if (!proximalClothingPickups.ContainsKey(clothingPickup.descriptor.type)) {
            proximalClothingPickups.Add(clothingPickup.descriptor.type, new List<ClothingPickup>());
        }
        List<ClothingPickup> _proximalPickups = proximalClothingPickups[clothingPickup.descriptor.type];
        //Keep track of closest element of this type
        ClothingPickup previousTop = null;
        ClothingPickup newTop = null;
        if (_proximalPickups.Count > 0) {
            previousTop = _proximalPickups[0];
        }
        if (_proximalPickups.Contains(clothingPickup)) {
            _proximalPickups.Remove(clothingPickup);
        }
        _proximalPickups.Sort((ClothingPickup p1, ClothingPickup p2) =>
            Vector3.SqrMagnitude(p1.transform.position - transform.position).CompareTo(Vector3.SqrMagnitude(p2.transform.position - transform.position))
        );
        if (_proximalPickups.Count > 0) {
            newTop = _proximalPickups[0];
        }
        //If they differ, compare from this slot
        if (previousTop != newTop) {
            UIManager.Instance().SetClothingComparison(clothingPickup.descriptor.type, (IsOnDino() ? null : newTop));
        }
    }

    /// <summary>
    /// Works like the clothing comparison, keyed by gun type. It also refreshes the ammo display
    /// for that type whenever the nearest pickup changes.
    /// </summary>
    public void RegisterWeaponForComparison(WeaponPickup weaponPickup) {
        if (!photonView.isMine || AiPhotonViewId() >= 0) {
            return;
        }
        if (weaponPickup == null || Weapon.WeaponDescriptor.IsNullOrEmpty(weaponPickup.gunDescriptor)) {
            return;
        }
        //First make sure our dictionary has a spot for this type
        if (!proximalWeaponPickups.ContainsKey(weaponPickup.gunDescriptor.type)) {
            proximalWeaponPickups.Add(weaponPickup.gunDescriptor.type, new List<WeaponPickup>());
        }
        List<WeaponPickup> _proximalPickups = proximalWeaponPickups[weaponPickup.gunDescriptor.type];
        //Keep track of closest element of this type
        WeaponPickup previousTop = null;
        WeaponPickup newTop = null;
        if (_proximalPickups.Count > 0) {
            previousTop = _proximalPickups[0];
        }
        if (!_proximalPickups.Contains(weaponPickup)) {
            _proximalPickups.Add(weaponPickup);
        }
        _proximalPickups.Sort((WeaponPickup p1, WeaponPickup p2) =>
            Vector3.SqrMagnitude(p1.transform.position - transform.position).CompareTo(Vector3.SqrMagnitude(p2.transform.position - transform.position))
        );
        if (_proximalPickups.Count > 0) {
            newTop = _proximalPickups[0];
        }
        //If they differ, compare from this slot
        if (previousTop != newTop && newTop != null) {
            UIManager.Instance().SetWeaponComparison(weaponPickup.gunDescriptor.type, (IsOnDino() ? null : newTop));
            switch(weaponPickup.gunDescriptor.type) {
                case Weapon.Type.LIGHT:
                    UIManager.Instance().UpdateAmmo(Weapon.Type.LIGHT, lightAmmo, smgCapacity, smgBonusCapacity);
                    break;
                case Weapon.Type.MEDIUM:
                    UIManager.Instance().UpdateAmmo(Weapon.Type.MEDIUM, mediumAmmo, shotgunCapacity, shotgunBonusCapacity);
                    break;
                case Weapon.Type.HEAVY:
                    UIManager.Instance().UpdateAmmo(Weapon.Type.HEAVY, heavyAmmo, rifleCapacity, rifleBonusCapacity);
                    break;
            }
        }
    }

    /// <summary>
    /// Removing a weapon pickup mirrors registering it. Removing the last pickup of a type passes
    /// null to the comparison.
    /// </summary>
    public void DeregisterWeaponForComparison(WeaponPickup weaponPickup) {
        if (!photonView.isMine || AiPhotonViewId() >= 0) {
            return;
        }
        if (weaponPickup == null || weaponPickup.gunDescriptor == null) {
            return;
        }
        //First make sure our dictionary has a spot for this type
        if (!proximalWeaponPickups.ContainsKey(weaponPickup.gunDescriptor.type)) {
            proximalWeaponPickups.Add(weaponPickup.gunDescriptor.type, new List<WeaponPickup>());
        }
        List<WeaponPickup> _proximalPickups = proximalWeaponPickups[weaponPickup.gunDescriptor.type];
        //Keep track of closest element of this type
        WeaponPickup previousTop = null;
        WeaponPickup newTop = null;
        if (_proximalPickups.Count > 0) {
            previousTop = _proximalPickups[0];
        }
        if (_proximalPickups.Contains(weaponPickup)) {
            _proximalPickups.Remove(weaponPickup);
        }
        _proximalPickups.Sort((WeaponPickup p1, WeaponPickup p2) =>
            Vector3.SqrMagnitude(p1.transform.position - transform.position).CompareTo(Vector3.SqrMagnitude(p2.transform.position - transform.position))
        );
        if (_proximalPickups.Count > 0) {
            newTop = _proximalPickups[0];
        }
        //If they differ, compare from this slot
        if (previousTop != newTop) {
            UIManager.Instance().SetWeaponComparison(weaponPickup.gunDescriptor.type, (IsOnDino() ? null : newTop));
            switch(weaponPickup.gunDescriptor.type) {
                case Weapon.Type.LIGHT:
                    UIManager.Instance().UpdateAmmo(Weapon.Type.LIGHT, lightAmmo, smgCapacity, smgBonusCapacity);
                    break;
                case Weapon.Type.MEDIUM:
                    UIManager.Instance().UpdateAmmo(Weapon.Type.MEDIUM, mediumAmmo, shotgunCapacity, shotgunBonusCapacity);
                    break;
                case Weapon.Type.HEAVY:
                    UIManager.Instance().UpdateAmmo(Weapon.Type.HEAVY, heavyAmmo, rifleCapacity, rifleBonusCapacity);
                    break;
            }
        }
    }

    /// <summary>
    /// Health pickups share one list, not a per-type dictionary. Otherwise the nearest-first logic
    /// is the same as for clothing and weapons.
    /// </summary>
    public void RegisterHealthPickupForComparison(HealthPickup healthPickup) {
        if (!photonView.isMine || AiPhotonViewId() >= 0) {
            return;
        }
        if (healthPickup == null) {
            return;
        }
        //Keep track of closest element of this type
        HealthPickup previousTop = null;
        HealthPickup newTop = null;
        if (proximalHealthPickups.Count > 0) {
            previousTop = proximalHealthPickups[0];
        }
        if (!proximalHealthPickups.Contains(healthPickup)) {
            proximalHealthPickups.Add(healthPickup);
        }
        proximalHealthPickups.Sort((HealthPickup p1, HealthPickup p2) =>
            Vector3.SqrMagnitude(p1.transform.position - transform.position).CompareTo(Vector3.SqrMagnitude(p2.transform.position - transform.position))
        );
        if (proximalHealthPickups.Count > 0) {
            newTop = proximalHealthPickups[0];
        }
        //If they differ, compare from this slot
        if (previousTop != newTop && newTop != null) {
            UIManager.Instance().SetHealthPickupComparison((IsOnDino() ? null : newTop));
        }
    }

    public void DeregisterHealthPickupForComparison(HealthPickup healthPickup) {
        if (!photonView.isMine || AiPhotonViewId() >= 0) {
            return;
        }
        if (healthPickup == null) {
            return;
        }
        //Keep track of closest element of this type
        HealthPickup previousTop = null;
        HealthPickup newTop = null;
        if (proximalHealthPickups.Count > 0) {
            previousTop = proximalHealthPickups[0];
        }
        if (proximalHealthPickups.Contains(healthPickup)) {
            proximalHealthPickups.Remove(healthPickup);
        }
        proximalHealthPickups.Sort((HealthPickup p1, HealthPickup p2) =>
            Vector3.SqrMagnitude(p1.transform.position - transform.position).CompareTo(Vector3.SqrMagnitude(p2.transform.position - transform.position))
        );
        if (proximalHealthPickups.Count > 0) {
            newTop = proximalHealthPickups[0];
        }
         //If they differ, compare from this slot
        if (previousTop != newTop) {
            UIManager.Instance().SetHealthPickupComparison((IsOnDino() ? null : newTop));
        }
    }

    private void UpdateConsumableCapacities() {
        // Clamps the carried health packs to healthPackCapacity. Only the owning client does this.
        if (!photonView.isMine) {
            return;
        }
        //Health
        int newHealthCapacity = healthPackCapacity;
        //Drop Excess
        if (healthPacks > newHealthCapacity) {
            int toDrop = healthPacks - newHealthCapacity;
            //Drop Latest Health Pickups
            while(toDrop > 0 && healthPickupIds.Count > 0) {
                int toDropId = healthPickupIds[0];
                Arena.Current().photonView.RPC("DropHealthPickup", PhotonTargets.MasterClient, transform.position + Vector3.up * 0.5f, transform.rotation, toDropId);
                --toDrop;
                healthPickupIds.Remove(toDropId);
            }
            healthPacks = newHealthCapacity;
        }
        healthPackCapacity = newHealthCapacity;
        // Only human players (AiPhotonViewId < 0) update the HUD.
        if (AiPhotonViewId() < 0) {
            UIManager.Instance().UpdateHealthPacks(healthPacks, healthPackCapacity);
        }
    }

    /// <summary>
    /// Recomputes damage resistance, speed and visibility from the four clothing slots. It sums
    /// armorStat and speedStat over the slots that are filled, adds the upgrade bonuses for the
    /// local human player, and converts the totals through the Clothing.Actual functions.
    /// </summary>
    private void UpdateClothingStats() {
        float newArmor = 0f, newSpeed = 0f, newVisibility = 0f;
        if (headDescriptor != null) {
            newArmor += headDescriptor.armorStat;
            newSpeed += headDescriptor.speedStat;
        }
        if (bodyDescriptor != null) {
            newArmor += bodyDescriptor.armorStat;
            newSpeed += bodyDescriptor.speedStat;
        }
        if (legsDescriptor != null) {
            newArmor += legsDescriptor.armorStat;
            newSpeed += legsDescriptor.speedStat;
        }
        if (feetDescriptor != null) {
            newArmor += feetDescriptor.armorStat;
            newSpeed += feetDescriptor.speedStat;
        }
        if (photonView.isMine && AiPhotonViewId() < 0) {
            newArmor += Clothing.ArmorBonus(GameController.armorLevel);
            newSpeed += Clothing.SpeedBonus(GameController.speedLevel);
        }

        damageResistance = Clothing.ActualArmor(newArmor);
        speedMultiplier = Clothing.ActualSpeed(newSpeed);
        // newVisibility is never added to here, so ActualVisibility always receives 0.
        visibilityMultiplier = Clothing.ActualVisibility(newVisibility);
        // The animator speed follows the speed multiplier, so walk cycles match the movement
        // speed.
        if (animator != null) {
            animator.speed = SpeedMultiplier();
        }

        //Visibility handling
        if (photonView.isMine && AiPhotonViewId() < 0) {
            // Any running camera FOV job is killed before a new one starts, so only one
            // field-of-view change runs at a time.
            if (wideViewJob != null) {
                wideViewJob.Kill();
            }
            wideViewJob = new Job(ChangeCameraFov(visibilityMultiplier),true);
        }
    }

    /// <summary>
    /// Resets the capacity of each ammo type that has a gun to that gun's capacity. Whole pickups
    /// over the new limit are dropped, and the count is clamped. A slot with no gun is left
    /// untouched.
    /// </summary>
    private void UpdateAmmoCapacities() {
        if (!photonView.isMine) {
            return;
        }
        int smgCapacity = this.smgCapacity;
        int shotgunCapacity = this.shotgunCapacity;
        int rifleCapacity = this.rifleCapacity;

        int newSmgCapacity = 0;
        int newShotgunCapacity = 0;
        int newRifleCapacity = 0;

        int smgBonusCapacity = this.smgBonusCapacity;
        int shotgunBonusCapacity = this.shotgunBonusCapacity;
        int rifleBonusCapacity = this.rifleBonusCapacity;
        // The new bonus capacities are only ever 0 here. Any slot whose values change therefore
        // ends with its bonus reset to 0.
        int newSmgBonusCapacity = 0;
        int newShotgunBonusCapacity = 0;
        int newRifleBonusCapacity = 0;

        if (lightDescriptor != null) {
            newSmgCapacity = lightDescriptor.capacity;
        }
        if (mediumDescriptor != null) {
            newShotgunCapacity = mediumDescriptor.capacity;
        }
        if (heavyDescriptor != null) {
            newRifleCapacity = heavyDescriptor.capacity;
        }

        if (lightDescriptor == null) {
            newSmgBonusCapacity = 0;
        }
        if (mediumDescriptor == null) {
            newShotgunBonusCapacity = 0;
        }
        if (heavyDescriptor == null) {
            newRifleBonusCapacity = 0;
        }


        if (lightDescriptor != null) {
            // Changes are applied only when the capacity or bonus differs. For example, with
            // smgCapacity 30, bonus 10, lightAmmo 38 and a new gun of capacity 30, the bonus
            // changes, so the limit becomes 30, the excess of 8 is passed to DropExtraAmmo, and
            // lightAmmo becomes 30.
            if (newSmgCapacity != smgCapacity || newSmgBonusCapacity != smgBonusCapacity) {
                this.smgCapacity = newSmgCapacity;
                this.smgBonusCapacity = newSmgBonusCapacity;
                //Drop Excess
                if (lightAmmo > this.smgCapacity + this.smgBonusCapacity) {
                    DropExtraAmmo(lightAmmo - (this.smgCapacity + this.smgBonusCapacity),Weapon.Type.LIGHT);
                    lightAmmo = (this.smgCapacity + this.smgBonusCapacity);
                }
                if (AiPhotonViewId() < 0) {
                    UIManager.Instance().UpdateAmmo(Weapon.Type.LIGHT,lightAmmo, this.smgCapacity, this.smgBonusCapacity);
                }
            }
        }
        if (mediumDescriptor != null) {
            if (newShotgunCapacity != shotgunCapacity || newShotgunBonusCapacity != shotgunBonusCapacity) {
                this.shotgunCapacity = newShotgunCapacity;
                this.shotgunBonusCapacity = newShotgunBonusCapacity;
                //Drop Excess
                if (mediumAmmo > this.shotgunCapacity + this.shotgunBonusCapacity) {
                    DropExtraAmmo(mediumAmmo - (this.shotgunCapacity + this.shotgunBonusCapacity),Weapon.Type.MEDIUM);
                    mediumAmmo = (this.shotgunCapacity + this.shotgunBonusCapacity);
                }
                if (AiPhotonViewId() < 0) {
                    UIManager.Instance().UpdateAmmo(Weapon.Type.MEDIUM,mediumAmmo, this.shotgunCapacity, this.shotgunBonusCapacity);
                }
            }
        }
        if (heavyDescriptor != null) {
            if (newRifleCapacity != rifleCapacity || newRifleBonusCapacity != rifleBonusCapacity) {
                this.rifleCapacity = newRifleCapacity;
                this.rifleBonusCapacity = newRifleBonusCapacity;
                //Drop Excess
                if (heavyAmmo > this.rifleCapacity + this.rifleBonusCapacity) {
                    DropExtraAmmo(heavyAmmo - (this.rifleCapacity + this.rifleBonusCapacity),Weapon.Type.HEAVY);
                    heavyAmmo = (this.rifleCapacity + this.rifleBonusCapacity);
                }
                if (AiPhotonViewId() < 0) {
                    UIManager.Instance().UpdateAmmo(Weapon.Type.HEAVY, heavyAmmo, this.rifleCapacity, this.rifleBonusCapacity);
                }
            }
        }
        // Checks for nearby ammo afterwards, so a slot that can now hold more is topped up from
        // pickups in range.
        TryGrabAmmo();
    }

    /// <summary>
    /// Drops whole ammo pickups of the given type through the master client, taking ids from the
    /// front of that type's list. Each drop is given a random yaw. A type outside light, medium and
    /// heavy drops nothing.
    /// </summary>
    private void DropExtraAmmo(int amount, Weapon.Type ofType) {
        List<int> ammoPickupIds = null;
        switch(ofType) {
            case Weapon.Type.LIGHT:
                ammoPickupIds = smgAmmoPickupIds;
                break;
            case Weapon.Type.MEDIUM:
                ammoPickupIds = shotgunAmmoPickupIds;
                break;
            case Weapon.Type.HEAVY:
                ammoPickupIds = rifleAmmoPickupIds;
                break;
            default:
                return;
        }
        //Drop Latest Ammo Pickups
        while(amount >= AmmoPickup.AmmoAmount(ofType) && ammoPickupIds.Count > 0) {
            int toDropId = ammoPickupIds[0];
            Arena.Current().photonView.RPC("DropAmmoPickup", PhotonTargets.MasterClient, transform.position + Vector3.up * 0.5f, Quaternion.Euler(0f, UnityEngine.Random.Range(0f, 360f), 0f) , toDropId);
            amount -= AmmoPickup.AmmoAmount(ofType);
            ammoPickupIds.Remove(toDropId);
        }
    }

    /// <summary>
    /// Reports whether the given gun type has ammo left. NONE, or any unlisted type, always counts
    /// as having ammo, so attacks without a gun are never blocked.
    /// </summary>
    public bool CheckAmmo(Weapon.Type forWeaponType) {
        switch(forWeaponType) {
            case Weapon.Type.LIGHT:
                return lightAmmo > 0;
            case Weapon.Type.MEDIUM:
                return mediumAmmo > 0;
            case Weapon.Type.HEAVY:
                return heavyAmmo > 0;
        }
        //NONE
        return true;
    }

    /// <summary>
    /// Uses one round of the given type and reports whether the shot may go ahead. Negative counts
    /// are first raised to 0.
    /// </summary>
    public bool SpendAmmo(Weapon.Type forGunType) {
        if (forGunType == Weapon.Type.NONE) {
            return true;
        }

        if (lightAmmo < 0) {
            lightAmmo = 0;
        }
        if (mediumAmmo < 0) {
            mediumAmmo = 0;
        }
        if (heavyAmmo < 0) {
            heavyAmmo = 0;
        }

        switch(forGunType) {
            case Weapon.Type.LIGHT:
                // With no ammo, the weapon is hidden and false is returned. On a non-owning client
                // with ammo above 0, true is returned without decrementing the count.
                if (lightAmmo <= 0) {
                    HideConsumableWeapon();
                    return false;
                }
                if (photonView.isMine) {
                    // Only the owner decrements. For example, with lightAmmo 1 the count becomes 0
                    // and the weapon is hidden, but the call still returns true; the next call
                    // returns false.
                    lightAmmo--;
                    if (lightAmmo <= 0) {
                        HideConsumableWeapon();
                    }
                    if (this == myPlayer) {
                        UIManager.Instance().UpdateAmmo(Weapon.Type.LIGHT,lightAmmo, smgCapacity, smgBonusCapacity);
                    }
                }
                break;
            case Weapon.Type.MEDIUM:
                if (mediumAmmo <= 0) {
                    HideConsumableWeapon();
                    return false;
                }
                if (photonView.isMine) {
                    mediumAmmo--;
                    if (mediumAmmo <= 0) {
                        HideConsumableWeapon();
                    }
                    if (this == myPlayer) {
                        UIManager.Instance().UpdateAmmo(Weapon.Type.MEDIUM,mediumAmmo, shotgunCapacity, shotgunBonusCapacity);
                    }
                }
                break;
            case Weapon.Type.HEAVY:
                if (heavyAmmo <= 0) {
                    HideConsumableWeapon();
                    return false;
                }
                if (photonView.isMine) {
                    heavyAmmo--;
                    if (heavyAmmo <= 0) {
                        HideConsumableWeapon();
                    }
                    if (this == myPlayer) {
                        UIManager.Instance().UpdateAmmo(Weapon.Type.HEAVY, heavyAmmo, rifleCapacity,rifleBonusCapacity);
                    }
                }
                break;
            default:
                return true;
        }
        return true;
    }

    /// <summary>
    /// For each ammo type the crate offers, the owning client asks the master for it. It asks only
    /// when it carries a gun of that type and is below that gun's base plus bonus capacity.
    /// Otherwise a human player is shown a denial for that type, so one crate can lead to up to
    /// three requests or notices.
    /// </summary>
    public void TryGetAmmo(CratePickup cratePickup) {
        if (!photonView.isMine) {
            return;
        }

        if (cratePickup.lightAmmo) {
            if (lightDescriptor != null && lightAmmo < this.smgCapacity + this.smgBonusCapacity) {
                cratePickup.photonView.RPC("RequestAmmo",PhotonTargets.MasterClient, new object[]{photonView.viewID, Weapon.Type.LIGHT});
            }
            else {
                if (AiPhotonViewId() < 0) {
                    UIManager.Instance().DidDenyAmmo(Weapon.Type.LIGHT);
                }
            }
        }
        if (cratePickup.mediumAmmo) {
            if (mediumDescriptor != null && mediumAmmo < this.shotgunCapacity + this.shotgunBonusCapacity) {
                cratePickup.photonView.RPC("RequestAmmo",PhotonTargets.MasterClient, new object[]{photonView.viewID, Weapon.Type.MEDIUM});
            }
            else {
                if (AiPhotonViewId() < 0) {
                    UIManager.Instance().DidDenyAmmo(Weapon.Type.MEDIUM);
                }
            }
        }
        if (cratePickup.heavyAmmo) {
            if (heavyDescriptor != null && heavyAmmo < this.rifleCapacity + this.rifleBonusCapacity) {
                cratePickup.photonView.RPC("RequestAmmo",PhotonTargets.MasterClient, new object[]{photonView.viewID, Weapon.Type.HEAVY});
            }
            else {
                if (AiPhotonViewId() < 0) {
                    UIManager.Instance().DidDenyAmmo(Weapon.Type.HEAVY);
                }
            }
        }
    }
}

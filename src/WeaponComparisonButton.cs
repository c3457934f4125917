/*
 * A button for choosing the weapon pickup that a parent WeaponSlot is comparing. OnPress records
 * the slot's current comparison pickup and fires the Press trigger; for the local player it also
 * sends a PickupGunAnim RPC to all. SelectComparedWeapon clears both Active flags and hands the
 * recorded pickup to the slot, so OnPress must run first for it to pass a pickup. Hide and Show
 * switch every child image's object, guarded by isHidden.
 */
using UnityEngine;
using UnityEngine.UI;

public partial class WeaponComparisonButton : MonoBehaviour
{
    public bool isHidden;
    private Image[] _images;
    private WeaponSlot _weaponSlot;
    private WeaponPickup comparedPickup;
    public GameObject selectionFill;
    private Animator radialFill;

    void Awake()
    {
        // Hide starts the button invisible unless isHidden was already set true.
        radialFill = selectionFill.GetComponentInChildren<Animator>();
        Hide();
    }

    public void OnPress()
    {
        WeaponSlot slot = GetComponentInParent<WeaponSlot>();

        if (slot != null)
        {
            // Without a parent slot, the previously recorded pickup is kept.
            comparedPickup = slot.currentComparisonPickup;
        }

        GetComponent<Animator>().SetTrigger("Press");

        if (NetworkedPlayer.myPlayer != null)
        {
            NetworkedPlayer.myPlayer.photonView.RPC("PickupGunAnim", PhotonTargets.All);
        }
    }

    public void SelectComparedWeapon()
    {
        GetComponent<Animator>().SetBool("Active", false);
        radialFill.SetBool("Active", false);

        WeaponSlot slot = GetComponentInParent<WeaponSlot>();

        if (slot != null)
        {
            slot.SelectComparedWeapon(comparedPickup);
        }
    }

    public void Deactivate()
    {
    }

#region Image Hiding

    private Image[] images
    {
        get
        {
            if (_images == null)
            {
                // Includes inactive children, so images disabled by Hide are still found by Show.
                _images = GetComponentsInChildren<Image>(true);
            }
            return _images;
        }
    }

    private WeaponSlot weaponSlot
    {
        get
        {
            if (_weaponSlot == null)
            {
                _weaponSlot = GetComponentInParent<WeaponSlot>();
            }
            return _weaponSlot;
        }
    }

    public void Hide()
    {
        if (isHidden)
        {
            return;
        }

        foreach (Image image in images)
        {
            image.gameObject.SetActive(false);
        }

        isHidden = true;
    }

    public void Show()
    {
        if (!isHidden)
        {
            return;
        }

        foreach (Image image in images)
        {
            image.gameObject.SetActive(true);
        }

        isHidden = false;
    }

#endregion
}

/*
 * Drives a button inside a ClothingSlot that lets the player take the pickup currently being
 * compared. Awake caches the Animator under selectionFill and hides every child Image. Show and
 * Hide toggle those images, and the isHidden flag makes repeated calls do nothing. OnPress records
 * the slot's current comparison pickup, fires the Press animation and broadcasts a pickup
 * animation. SelectComparedClothing later hands that recorded pickup back to the slot.
 */
using UnityEngine;
using UnityEngine.UI;

public partial class ClothingComparisonButton : MonoBehaviour
{
    /// <summary>
    /// Hide and Show act only when this flag differs from the state they set. If it is ticked in
    /// the inspector, the Hide call in Awake does nothing and the images stay visible.
    /// </summary>
    public bool isHidden;
    private Image[] _images;
    private ClothingSlot _clothingSlot;
    /// <summary>
    /// Captured at press time, so the later selection uses the pickup being compared then. It stays
    /// null if no ClothingSlot parent was found.
    /// </summary>
    private ClothingPickup comparedPickup;
    public GameObject selectionFill;
    private Animator radialFill;

    /// <summary>
    /// Child Images are gathered once, including inactive ones, so Show can find images that Hide
    /// deactivated.
    /// </summary>
    private Image[] images
    {
        get
        {
            if (_images == null)
            {
                _images = base.GetComponentsInChildren<Image>(true);
            }
            return _images;
        }
    }

    private ClothingSlot clothingSlot
    {
        get
        {
            if (_clothingSlot == null)
            {
                _clothingSlot = base.GetComponentInParent<ClothingSlot>();
            }
            return _clothingSlot;
        }
    }

    private void Awake()
    {
        // selectionFill must be assigned before Awake runs, because its Animator is read here.
        radialFill = selectionFill.GetComponentInChildren<Animator>();
        Hide();
    }

    public void OnPress()
    {
        ClothingSlot slot = base.GetComponentInParent<ClothingSlot>();
        if (slot != null)
        {
            comparedPickup = slot.currentComparisonPickup;
        }
        base.GetComponent<Animator>().SetTrigger("Press");
        if (NetworkedPlayer.myPlayer != null)
        {
            // The RPC goes to all clients only when a local networked player exists.
            NetworkedPlayer.myPlayer.photonView.RPC("PickupOtherAnim", PhotonTargets.All, new object[0]);
        }
    }

    public void SelectComparedClothing()
    {
        // Both animators' Active flags are cleared before the recorded pickup goes to the slot. If
        // OnPress never ran, comparedPickup is still null when passed on.
        base.GetComponent<Animator>().SetBool("Active", false);
        radialFill.SetBool("Active", false);
        ClothingSlot slot = base.GetComponentInParent<ClothingSlot>();
        if (slot != null)
        {
            slot.SelectComparedClothing(comparedPickup);
        }
    }

    public void Deactivate()
    {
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
}

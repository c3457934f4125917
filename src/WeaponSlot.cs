/*
 * HUD slot for the player's weapon. Populate shows the equipped weapon's thumbnail and rarity
 * color and remembers its descriptor; SetComparison then shows a nearby pickup beside it with
 * markers for higher, lower or equal damage and fire rate, and SelectComparedWeapon picks that
 * pickup up. Ammo updates drive a count and fill bar, and feedback calls briefly flash images.
 * Weapons are built from descriptors only to read a thumbnail and go straight back to the pool.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SocialPlatforms;
using UnityEngine.UI;

public partial class WeaponSlot : MonoBehaviour
{
	public WeaponPickup currentComparisonPickup;
	private Weapon.WeaponDescriptor currentDescriptor;
	public GameObject ammoStripMaskObj;
	private Job dryFireJob;
	private UnityEngine.Animator[] animators;
	public Image dryFire;
	public Image[] damageStatImages = new Image[0];
	public Image[] rateOfFireStatImages = new Image[0];
	public Image moreAmmo;
	public Image fullAmmo;
	public Image noGunNoAmmo;
	public CanvasGroup flash;
	public Color[] rarityColors = new Color[0];
	public Animator radialAnimator;
	public Image backgroundImage;
	public Image comparisonBackgroundImage;
	public Image selectedThumbnail;
	public Image comparisonThumbnail;
	public Transform weaponParentTransform;
	public Transform comparisonGunParentTransform;
	public Text ammoText;
	public Text ammoText_plus;
	public Image currentAmmo;

	void Awake()
	{
		// Cached once; SetComparison toggles "Active" on every child animator found here.
		animators = GetComponentsInChildren<Animator>();

		if (ammoStripMaskObj != null)
		{
			// The mask stays hidden except while a Flicker runs with it.
			ammoStripMaskObj.SetActive(false);
		}
	}

	public void Populate(Weapon.WeaponDescriptor withDescriptor, bool alreadyCarrying)
	{
		// create and show gun
		Weapon createdWeapon = Weapon.CreateFromDescriptor(withDescriptor);
		// If the descriptor produces no weapon, nothing changes and the previous descriptor stays
		// current.
		if (createdWeapon != null)
		{
            backgroundImage.gameObject.SetActive(true);
            if (radialAnimator != null)
            {
                // Clears the radial only if it sits in the full state.
                if (radialAnimator.GetCurrentAnimatorStateInfo(0).IsName("RadialFull"))
                {
                    radialAnimator.SetTrigger("Clear");
                }
            }
            // if newly equipping a weapon, not taking a look at a comparison weapon, do some extra stuff
            if (!alreadyCarrying)
            {
            	flash.alpha = 1;

				// Equip sound only after the local player has spawned, so filling the slot before
				// spawning is silent.
				if (NetworkedPlayer.myPlayer != null && NetworkedPlayer.myPlayer.hasSpawned)
					SoundManager.PlaySound2D(GameSound.Gameplay_Equip_Weapon);
            }

			// Removes weapons still parented here from earlier showings.
			foreach (Weapon gun in weaponParentTransform.GetComponentsInChildren<Weapon>())
			{
				gun.Recycle();
			}

            // hide any laser pointers
			foreach (LaserPointer lp in createdWeapon.GetComponentsInChildren<LaserPointer>())
			{
				lp.Hide();
			}

			// stop any particles
			foreach (ParticleSystem ps in createdWeapon.GetComponentsInChildren<ParticleSystem>())
			{
				ps.Stop();
			}

			// set background color based on rarity
			if ((int)withDescriptor.rarity < rarityColors.Length)
			{
				// A rarity past the color table keeps the previous background color.
				backgroundImage.color = rarityColors[(int)withDescriptor.rarity];
			}

			// show the thumbnail
            selectedThumbnail.sprite = createdWeapon.thumbnailImg;
            selectedThumbnail.color = Color.white;
            
			// Only the thumbnail is kept; the weapon instance returns to the pool right away.
			ObjectPoolManager.DestroyPooled(createdWeapon.gameObject);
			this.currentDescriptor = withDescriptor;
		}
	}

    public void SetComparison(WeaponPickup forPickup)
    {
	    Weapon createdWeapon = null;
        // A null pickup or descriptor leaves createdWeapon null and takes the branch that switches
        // animators off.
        if (forPickup != null && forPickup.gunDescriptor != null)
        {
	        createdWeapon = Weapon.CreateFromDescriptor(forPickup.gunDescriptor);
        }

        if (createdWeapon != null)
        {
			// Animators turn on only when going from no comparison to one, not when switching
			// between pickups.
			if (currentComparisonPickup == null)
            {
	            foreach (Animator anim in animators)
	            {
		            anim.SetBool("Active", true);
	            }
            }

			PurgeComparisonContents();

            // hide any laser pointers
			foreach (LaserPointer lp in createdWeapon.GetComponentsInChildren<LaserPointer>())
			{
				lp.Hide();
			}

			// stop any particles
			foreach (ParticleSystem ps in createdWeapon.GetComponentsInChildren<ParticleSystem>())
			{
				ps.Stop();
			}
				
			// set background color based on rarity
			if ((int)forPickup.gunDescriptor.rarity < rarityColors.Length)
			{
				comparisonBackgroundImage.color = rarityColors[(int)forPickup.gunDescriptor.rarity];
			}

			// show the thumbnail
            comparisonThumbnail.sprite = createdWeapon.thumbnailImg;
            comparisonThumbnail.color = Color.white;

			ObjectPoolManager.DestroyPooled(createdWeapon.gameObject);


            // set relative comparison visuals
            SetStatVisual(damageStatImages, (currentDescriptor == null ? float.NegativeInfinity : currentDescriptor.damageStat), forPickup.gunDescriptor.damageStat);
            // With no equipped descriptor the old stat is negative infinity, so any finite new
            // stat shows as higher.
            SetStatVisual(rateOfFireStatImages, (currentDescriptor == null ? float.NegativeInfinity : currentDescriptor.rateOfFireStat), forPickup.gunDescriptor.rateOfFireStat);
        }
        else
        {
	        foreach (Animator anim in animators)
	        {
		        anim.SetBool("Active", false);
	        }
        }

        // Stored even when null, which ends the comparison for SelectComparedWeapon.
        currentComparisonPickup = forPickup;

    }

    public void PurgeComparisonContents()
    {
		foreach (Weapon gun in comparisonGunParentTransform.GetComponentsInChildren<Weapon>())
		{
			gun.Recycle();
		}
    }

    void SetStatVisual(Image[] withImages, float oldStat, float newStat)
    {
	    // Expects exactly three images, for higher, lower and equal; any other length leaves them
	    // untouched.
	    if (withImages.Length != 3)
	    {
		    return;
	    }

	    // Old damage 10 against new 12 enables only image 0; 12 against 12 enables only image 2.
	    if (newStat > oldStat)
	    {
		    withImages[0].enabled = true;
		    withImages[1].enabled = false;
		    withImages[2].enabled = false;
	    }
	    else if (newStat < oldStat)
	    {
		    withImages[0].enabled = false;
		    withImages[1].enabled = true;
		    withImages[2].enabled = false;
	    }
	    else
	    {
		    withImages[0].enabled = false;
		    withImages[1].enabled = false;
		    withImages[2].enabled = true;
	    }
    }

    public void SelectComparedWeapon(WeaponPickup referencePickup)
    {
		// Picks up only the pickup currently shown, passing the local player's Photon view id.
		if (currentComparisonPickup != null && currentComparisonPickup == referencePickup)
        {
	        if (NetworkedPlayer.myPlayer != null)
	        {
		        currentComparisonPickup.DoPickup(NetworkedPlayer.myPlayer.photonView.viewID);
	        }
        }
    }

    void Update()
    {
        if (flash.alpha != 0) 
        {
            // Each frame keeps 1 minus 5 times deltaTime of the alpha: about 92 percent at 60 fps,
            // so the flash is mostly gone within a second.
            flash.alpha = Mathf.Lerp(flash.alpha, 0, 5f * Time.deltaTime);
        }
        
    }

	public void UpdateAmmo(int ammo, int capacity, int bonusCapacity)
	{
		if (!ammoText.gameObject.activeSelf)
			ammoText.gameObject.SetActive(true);
		// The plus label shows only when bonus capacity is positive.
		if (bonusCapacity > 0)
		{
			ammoText_plus.gameObject.SetActive(true);
		}
		else
		{
			ammoText_plus.gameObject.SetActive(false);
		}


		ammoText.text = $"{ammo}";

        // InverseLerp clamps to 0..1: 15 ammo with capacity 20 and bonus 10 fills half; a total of
        // zero gives 0.
        if (currentAmmo != null)
            currentAmmo.fillAmount = Mathf.InverseLerp(0, capacity + bonusCapacity, ammo);

	}

	public void GotAmmo()
	{
        StartCoroutine(Flicker(moreAmmo, ammoStripMaskObj));
	}

	public void DeniedAmmo()
	{
		StartCoroutine(Flicker(fullAmmo, ammoStripMaskObj));
	}

	public void DeniedAmmoNoWeapon()
	{
		StartCoroutine(Flicker(noGunNoAmmo));
	}

	public void DryFired()
	{
        if (dryFire != null)
        {
            // Starts a new dry-fire flicker only when none is running, so rapid dry fires do not
            // stack.
            if (dryFireJob == null || (dryFireJob != null && !dryFireJob.running))
            {
                dryFireJob = new Job(Flicker(dryFire));
            }
        }
	}

	IEnumerator Flicker(Image flickerImg, GameObject maskObj = null)
	{
		if (flickerImg == null)
			yield break;

		if (maskObj != null)
			maskObj.SetActive(true);

		flickerImg.enabled = true;
		// The image and optional mask are on only for this wait.
		yield return Util.WaitForSeconds(0.2f, 0.1f);
		flickerImg.enabled = false;

		if (maskObj != null)
			maskObj.SetActive(false);
	}
}

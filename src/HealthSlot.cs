/*
 * Drives one health-item slot in the HUD: Populate reacts to count changes, SetComparison switches
 * the Active flag on every child Animator while a pickup is compared, SelectComparedHealthPickup
 * takes the compared pickup, and UseHealth consumes an item with press or error feedback. Awake
 * must run before SetComparison, which walks the cached animator array.
 */
using UnityEngine;

public partial class HealthSlot : MonoBehaviour {
	public HealthPickup currentComparisonPickup;
	private UnityEngine.Animator[] animators;
	private int lastCount;
	public Animator radialAnimator;
	public Animator cooldownAnimator;


	void Awake ()
    {
        animators = GetComponentsInChildren<Animator>();
	}

    public void Populate(int count)
    {
        if (radialAnimator != null)
        {
            if (radialAnimator.GetCurrentAnimatorStateInfo(0).IsName("RadialFull"))
            {
                radialAnimator.SetTrigger("Clear");
            }
        }

        // lastCount starts at 0, so the sound plays only on a rise: 0 to 1 or 1 to 2 plays, while
        // 2 to 1 or 0 to 0 stays silent.
        if ((count > 0) && (count > lastCount)) SoundManager.PlaySound2D(GameSound.Gameplay_Equip_Weapon, 1);
        lastCount = count;
    }

    public void SetComparison(HealthPickup forPickup)
    {
        if (forPickup == null)
        {
            // A null call after nothing was compared touches no animators.
            if (currentComparisonPickup != null)
            {
                foreach (Animator anim in animators)
                {
                    anim.SetBool("Active", false);
                }
            }
        }
        else
        {
            foreach (Animator anim in animators)
            {
                if (!anim.GetBool("Active"))
                {
                    anim.SetBool("Active", true);
                }
            }
        }
        currentComparisonPickup = forPickup;
    }

    public void SelectComparedHealthPickup(HealthPickup referencePickup)
    {
        if (currentComparisonPickup != null)
        {
            // Acts only for the same pickup last given to SetComparison, and only when the local
            // player has room for it.
            if (currentComparisonPickup == referencePickup)
            {
                if ((NetworkedPlayer.myPlayer != null) && (NetworkedPlayer.myPlayer.HasHealthPackSpace()))
                {
                    currentComparisonPickup.DoPickup(NetworkedPlayer.myPlayer.photonView.viewID);
                }
            }
        }
    }

    public void UseHealth()
    {
        bool healthUsed = false;
        if (NetworkedPlayer.myPlayer != null)
        {
            healthUsed = NetworkedPlayer.myPlayer.UseHealth();
        }

        if (healthUsed)
        {
            cooldownAnimator.SetTrigger("Press");
        }
        else
        {
            // Error fires only from the idle state, so a failed press during cooldown plays just
            // the sound.
            if (cooldownAnimator.GetCurrentAnimatorStateInfo(0).IsName("CooldownIdle"))
            {
                cooldownAnimator.SetTrigger("Error");
            }
            SoundManager.PlaySound2D(GameSound.Menu_Error, 1);
            
        }        
    }
}

/*
 * Offers a bonus weapon before a match starts. It appears only every few calls, only while a
 * rewarded video can be played and only when no bonus is already stored. TryShowPerk decides
 * whether to show the prompt, and PresentStartBonusPrompt builds a preview of a generated weapon
 * and fits it between four limit transforms. The video or gem buttons lead to RewardWithBonusGun,
 * which saves the weapon as JSON in PlayerPrefs. Every path ends in StartGame, which hides the
 * prompt and routes to difficulty select, the death menu's replay or game mode 0, depending on
 * offline mode and where the call came from.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.UI;
using Photon;

public partial class PerkPrompt : UnityEngine.MonoBehaviour
{
    public UnityEngine.Transform bonusPrompt_weaponParentTransform;
    public UnityEngine.Transform bonusPrompt_scalerTransform;
    private int offerInt;
    private Weapon.WeaponDescriptor bonusGunDescriptor;
    private bool inDM;
    public static PerkPrompt perkPrompt;
    public GameObject bonusPrompt;
    public GameObject currencyCanvas;
    public UnityEngine.Transform bonusPrompt_centerTransform;
    public UnityEngine.Transform bonusPrompt_leftLimit;
    public UnityEngine.Transform bonusPrompt_rightLimit;
    public UnityEngine.Transform bonusPrompt_topLimit;
    public UnityEngine.Transform bonusPrompt_bottomLimit;
    public MenuMatchOverMP deathMenu;

    void Awake()
    {
        PerkPrompt.perkPrompt = this;
        // Random.Range on ints excludes the upper bound. The countdown therefore starts at 0–2
        // once a match has run and at 1–2 before any has, so the very first call then never shows
        // the prompt.
        offerInt = (GameController.matchesRun != 0) ? Random.Range(0, 3) : Random.Range(1, 3);
    }

    public static PerkPrompt Instance()
    {
        return PerkPrompt.perkPrompt;
    }

    /// <summary>
    /// Counts offerInt down on each call; at zero or below the prompt is tried and the countdown
    /// restarts at 1–3. If no video is available the count keeps falling below zero, so the prompt
    /// is tried again on the next call. With no prompt on screen the game starts at once, and
    /// inDeathMenu is kept for StartGame.
    /// </summary>
    public void TryShowPerk(bool inDeathMenu = false)
    {
        inDM = inDeathMenu;
        bool promptShown;

        if(offerInt <= 0 && AdController.Instance().IsRewardedVideoAvailable())
        {
            promptShown = PresentStartBonusPrompt();
            offerInt = Random.Range(1, 4);
        }
        else
        {
            offerInt--;
            promptShown = false;
        }

        if(!promptShown)
        { 
            StartGame();
        }
    }

    public void PressedVideo()
    {
        AdController.Instance().ShowRewardedVideoAd(AdController.RewardID.POWER_UP);
    }

    /// <summary>
    /// Costs one gem; with none the press does nothing and the prompt stays open.
    /// </summary>
    public void PressedGems()
    {
        if(GameController.numGems < 1)
        {
            return;
        }

        GameController.GetGems(-1);
        SoundManager.PlaySound2D(GameSound.Menu_GemCollect);
        CurrencyUI.Instance().UpdateUI();
        RewardWithBonusGun();
    }

    /// <summary>
    /// Returns false without touching the UI when a bonus descriptor is already saved, so no new
    /// bonus is offered while one is stored. Otherwise it shows the prompt, spawns the generated
    /// weapon in a slot-like pose, and centres and scales it to fit.
    /// </summary>
    public bool PresentStartBonusPrompt()
    {
        if(PlayerPrefs.HasKey("StartBonusDescriptor"))
        {
            return false;
        }

        bonusPrompt.SetActive(true);
        currencyCanvas.SetActive(false);

        AdController.vidOffered = true;

        // Load gun.
        bonusGunDescriptor = Weapon.GenerateBonusDescriptor();
        Weapon bonusGun = Weapon.CreateFromDescriptor(bonusGunDescriptor);

        // Just in case we accidentally have anything stuck in the weapon parent.
        Weapon[] weaponsToDestroy = bonusPrompt_weaponParentTransform.GetComponentsInChildren<Weapon>();

        foreach(Weapon w in weaponsToDestroy)
        {
            w.Recycle();
        }

        // Disable unused pointers
        foreach(LaserPointer lp in bonusGun.GetComponentsInChildren<LaserPointer>())
        {
            lp.Hide();
        }

        // Set up the weapon parent to mimic a horizontal slot.
        bonusPrompt_scalerTransform.SetParent(bonusPrompt_centerTransform.parent);
        // Both holders are reset after reparenting so a fit scale from an earlier prompt does not
        // carry over. The weapon parent also sits outside the scaler while its bounds are
        // measured, so they are read at full size.
        bonusPrompt_scalerTransform.localScale = Vector3.one;
        bonusPrompt_scalerTransform.localPosition = Vector3.zero;
        bonusPrompt_scalerTransform.localRotation = Quaternion.identity;

        bonusPrompt_weaponParentTransform.SetParent(bonusPrompt_centerTransform.parent);
        bonusPrompt_weaponParentTransform.localPosition = Vector3.zero;

        // Set up weapon to mimic a slotted weapon.
        bonusGun.transform.SetParent(bonusPrompt_weaponParentTransform);
        bonusGun.transform.localScale = Vector3.one;
        bonusGun.transform.localRotation = bonusGun.SlotRotation();
        bonusGun.transform.localPosition = Vector3.zero;
        bonusGun.ShowIcon();

        // Read the mesh bounds afterward so attachments and skins get accounted for.
        List<MeshRenderer> meshes = new List<MeshRenderer>();

        foreach(MeshRenderer mr in bonusGun.GetComponentsInChildren<MeshRenderer>())
        {
            // Renderers under a clothing part are skipped. Others count if they are not on an
            // attachment, sit on an enabled non-magazine attachment, or belong to the weapon's
            // default magazine.
            GunAttachment attachment = mr.GetComponentInParent<GunAttachment>();
            ClothingPart part = mr.GetComponentInParent<ClothingPart>();

            if(part != null)
            {
                continue;
            }

            if(attachment == null || (attachment.isActiveAndEnabled && attachment.type != GunAttachment.Type.MAGAZINE) || (attachment.type == GunAttachment.Type.MAGAZINE && bonusGun.IsDefaultAttachment(attachment)))
            {
                meshes.Add(mr);
            }
        }

        // Hide clothing that will have its mesh baked into the weapon.
        bonusGun.HideClothingParts();

        // The first active renderer's bounds seed the box, because encapsulating into the default
        // empty Bounds would also take in the world origin. With no active renderer the box stays
        // empty at the origin and the scale stays 1.
        Bounds bounds = new Bounds();
        bool first = true;
        
        for(int i = 0; i < meshes.Count; i++)
        {
            if(!meshes[i].gameObject.activeSelf)
            {
                continue;
            }

            if(first)
            {
                bounds = meshes[i].bounds;
                first = false;
            }
            else
            {
                bounds.Encapsulate(meshes[i].bounds);
            }
        }

        meshes.Clear();

        // Adjust the weapon's position to match the center.
        Vector3 diff = bonusPrompt_centerTransform.position - bounds.center;
        // Moves the whole weapon parent so the bounds centre lands on the centre transform.
        bonusPrompt_weaponParentTransform.position += diff;

        // Work out the scale needed to fit within the limits.
        float scalerXWidth = bonusPrompt_rightLimit.position.x - bonusPrompt_leftLimit.position.x;
        float scalerYHeight = bonusPrompt_topLimit.position.y - bonusPrompt_bottomLimit.position.y;
        // Width is fitted first, then height on the already reduced size. Example: limits 2 wide
        // and 1 high with bounds 4 by 3; width gives 0.5, which leaves a height of 1.5, so the
        // factor becomes 0.5 × 1/1.5 ≈ 0.33. Bounds smaller than both limits keep 1, so the weapon
        // is never enlarged.
        float scaler = 1.0f;

        if(bounds.size.x > scalerXWidth)
        {
            scaler = (scalerXWidth / bounds.size.x);
        }

        if(bounds.size.y * scaler > scalerYHeight)
        {
            scaler *= (scalerYHeight / (bounds.size.y * scaler));
        }

        // Reparent to scaler.
        bonusPrompt_weaponParentTransform.SetParent(bonusPrompt_scalerTransform, true);
        bonusPrompt_scalerTransform.localScale = Vector3.one * scaler;

        // Set weapon and children to UI layer.
        Util.SetLayerRecursively(bonusGun.gameObject, LayerMask.NameToLayer("UI"));

        return true;
    }

    /// <summary>
    /// The JSON saved under "StartBonusDescriptor" also makes PresentStartBonusPrompt decline
    /// further prompts while it exists. With no descriptor generated, nothing is saved but the game
    /// still starts.
    /// </summary>
    public void RewardWithBonusGun()
    {
        if(bonusGunDescriptor != null)
        {
            string js = JsonUtility.ToJson(bonusGunDescriptor);
            
            if(!string.IsNullOrEmpty(js))
            {
                PlayerPrefs.SetString("StartBonusDescriptor", js);
            }
        }

        StartGame();
    }

    public void StartGame()
    {
        // During a menu transition the call does nothing, leaving the prompt open.
        if(MenuTransition.Instance().IsTransitioning())
        {
            return;
        }

        currencyCanvas.SetActive(true);
        bonusPrompt.SetActive(false);
        SoundManager.PlaySound2D(GameSound.Menu_gunshot);

        // Offline, the death menu goes to difficulty select; online, it replays through the death
        // menu. Outside the death menu both cases go to game mode 0.
        if (NetworkManagerTorrinex.IsInOfflineMode())
        {
            if (inDM)
            {
                DifficultySelect.Instance().Show(true);
            }
            else
            {
                GameModeSelect.Instance().SelectGameMode(0);
            }
        }
        else
        {
            if (inDM)
            {
                deathMenu.PlayAgain(null);
            }
            else
            {
                GameModeSelect.Instance().SelectGameMode(0);
            }
        }
    }
}

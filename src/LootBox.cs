/*
 * Runs a loot crate screen. StartLootBox shows the crate for a rarity and plays its opening
 * animations, GiveLoot picks a random gem amount and reveals the matching prize, ShowItemUIText
 * shows the buttons for it, and FinishLootBox awards or declines the prize and closes the screen
 * after a short delay. ResetLootBox hides the prize visuals and buttons and clears the flags
 * before each opening. A respin restarts the same rarity without counting again toward the
 * open-loot mission.
 */
using UnityEngine;
using System.Collections;
using System;

public partial class LootBox : MonoBehaviour {
	private int numGemsToGive;
	public GameObject[] gems;
	public UnityEngine.Object clothingLootVisual;
	private bool lootIsGems;
	/// <summary>
	/// Set by RestartLootbox so the next GiveLoot skips mission progress; GiveLoot clears it.
	/// </summary>
	private bool respin;
	private Rarity lootRarity;
	private bool doneOpening;
	private bool noDuplicates;
	private bool touched;
	public string clothingLootId;
	private bool lastPrizeWasDuplicate;
	public GameObject[] crateTops;
	public GameObject[] crateBottoms;
	public Animation lootBoxAnim;
	public Animation radialLightAnim;
	public Animation prizeAnim;
	public GameObject radialLight;
	public GameObject playButtons;
	public GameObject rePlay;
	public GameObject acceptGemsButton;
	public UnityEngine.UI.Text title;

	void Awake()
	{
		ResetLootBox();
	}

	void Start()
	{

	}

	/// <summary>
	/// Same rarity again, flagged as a respin, with duplicates allowed.
	/// </summary>
	public void RestartLootbox()
	{
		respin = true;
		StartLootBox((int)lootRarity, false);
	}

    /// <summary>
    /// boxType is cast to Rarity; only 0 to 2 light a crate top and bottom, and any other value
    /// shows none.
    /// </summary>
    public void StartLootBox(int boxType, bool noDuplicates)
    {
		transform.parent.gameObject.SetActive(true);
		lootRarity = (Rarity)boxType;
		this.noDuplicates = noDuplicates;

		//turn on bottom and top of correct color
		for(int i=0;i<3;i++){
			crateTops[i].SetActive(boxType==i);
			crateBottoms[i].SetActive(boxType==i);
		}

        ResetLootBox();
        SoundManager.PlaySound2D(GameSound.Menu_CrateOpen, 1.0f);
        lootBoxAnim.Play("CrateIn");
        // CrateOpen is queued to play after CrateIn ends.
        lootBoxAnim.PlayQueued("CrateOpen");
    }

    public void ResetLootBox()
    {
		//hide prizes
		foreach(GameObject x in gems) {
			x.SetActive(false);
		}
	
		if (radialLight != null)
            radialLight.SetActive(false);

		if (playButtons != null)
			playButtons.SetActive (false);

		if (rePlay != null) {
			rePlay.SetActive (false);
		}

		touched = false;
		doneOpening = false;

		// Removes any clothing visual left from a previous opening.
		if(clothingLootVisual != null) {
			Destroy(clothingLootVisual);
		}

		title.gameObject.SetActive(false);
    }


    public void FinishLootBox(bool useItem)
    {
        if (useItem)
        {
            // Gems go to the trophy road when that menu is open, otherwise to the currency UI.
            if (lootIsGems) {
            	if (MenusManager.Instance().GetCurMenuType() == MenuType.TROPHY_ROAD)
            	{
					MenuTrophyRoad.Instance.AwardGems(numGemsToGive);
            	}
            	else
            	{
            		CurrencyUI.Instance().GiveRewardedGems( numGemsToGive );
            	}
            }
			else if (!string.IsNullOrEmpty(clothingLootId)) {
            	SoldierStand.Instance().Repopulate();
				SoundManager.PlaySound2D(GameSound.Gameplay_Equip_Clothing, 1.0f);
			}
		}
        else
        {
			SoundManager.PlaySound2D(GameSound.Menu_Back, 1.0f);
		}
		
        playButtons.SetActive(false);
		rePlay.SetActive (false);
		acceptGemsButton.SetActive(false);
		
        radialLightAnim.Play("RadialLightOut");
		prizeAnim.Play("CrateItemOut");

		// Counts every finished opening, accepted or not; the first one advances the menu
		// tutorial, then progress is saved.
		PlayerPrefs.SetInt("numLootOpened", PlayerPrefs.GetInt("numLootOpened",0) + 1);
		if(PlayerPrefs.GetInt("numLootOpened",0) == 1) {
			GameController.IncrementMenuTutorialStatus();
		}
		GameController.Save();
		StartCoroutine(CloseLootBoxMenu());
	}

	//this needs to happen after the hide animation has finished playing
	IEnumerator CloseLootBoxMenu() {
		yield return Util.WaitForSeconds(0.1f, 0.1f);
		// Join prompts go back to the mode they had before the switch.
		JoinGamePromptController.Instance().RestoreDisplayMode();

    	//need to make sure we don't destroy the platform
		if(clothingLootVisual != null) {
			Destroy(clothingLootVisual);
		}
		transform.parent.gameObject.SetActive(false);
    }



	public void OpenLootBox() {
	    SoundManager.PlaySound2D(GameSound.Menu_OpenLootCrate, 1.0f);
	}

	/// <summary>
	/// Gem prizes get the title and the accept button; other prizes get the play buttons.
	/// </summary>
	public void ShowItemUIText() {
	    doneOpening = true;
	    if (lootIsGems) {
	    	title.gameObject.SetActive(true);
			rePlay.SetActive (false);
	    	playButtons.SetActive (false);
			acceptGemsButton.SetActive(true);
	    } else {
	    	title.gameObject.SetActive(false);
	    	rePlay.SetActive (false);
	    	acceptGemsButton.SetActive(false);
	    	playButtons.SetActive (true);
		}
	}

	/// <summary>
	/// Waits until the end of the frame before setting the scale and layer of the whole hierarchy.
	/// </summary>
	IEnumerator DelayedLayerSwitch(Transform t, int layer, Vector3 desiredScale) {
		yield return Util.WaitForEndOfFrame;
		t.localScale = desiredScale;
		Util.SetLayerRecursively(t.gameObject, layer);
	}

	public void GiveLoot() {
		Clothing clothingToGive = null;

		// Set true here, so every prize takes the gem path.
		lootIsGems = true;

		if(lootIsGems) {
			lastPrizeWasDuplicate = false;

			GameObject prizeGO = null;

			//decide on a value
			float[] probabilities = new float[]      {1f, 1f, 1f, 1f,1f,.9f,.9f,.9f,.9f,.9f,.9f,.9f,1.1f,1.1f,1.1f};
			// Each weight pairs with the value at the same index, so both arrays must keep the
			// same length.
			int[] possibleValues = new int[]      {15, 16, 17, 18,19,20,21,22,23,24,25,30, 40, 50, 100};
			numGemsToGive = Util.WeightedChoice( probabilities, possibleValues );

			// The amount picks the visual: 15 to 19 uses gems[0], 20 to 30 gems[1], and 40, 50 or
			// 100 gems[2]; 30, for example, shows gems[1].
			if(numGemsToGive < 20) {
				prizeGO = gems[0];
			} else if(numGemsToGive < 40) {
				prizeGO = gems[1];
			} else {
				prizeGO = gems[2];
			}

			prizeGO.SetActive(true);
			title.text = string.Format("{0} {1}", numGemsToGive, Localizer.String("gr_10"));
		}

	    radialLight.SetActive(true);

		prizeAnim.Play("CrateItem");

		// Respins do not advance the open-loot mission.
		if(!respin) {
			//count for any boxes, it doesn't matter which
			MissionsManager.Instance().ProgressMissions(MissionGoal.OPEN_LOOT, 1);
		}
		respin = false;

		if(clothingToGive != null) {
			ObjectPoolManager.DestroyPooled(clothingToGive.gameObject);
		}
	}



	public void PressedWatchAdForRespin()
	{
		// Requests a rewarded video under the RE_SPIN reward id.
		AdController.Instance().ShowRewardedVideoAd(AdController.RewardID.RE_SPIN);
	}
}

/*
 * Drives the emote screen: it tracks the icon being shown (currentEmote), redraws every icon and
 * the action button, and turns a press of that button into equipping, a gem purchase or a trip to
 * the trophy road. Prices come from a fixed id table kept twice, in ChangeButtonUI for display and
 * in PressedEquipButtonOnclik for charging, so both must change together. Watched ads raise a
 * shared counter that EmoteIcon.IsUnlocked turns into a stored unlock. Enabling the screen may
 * also make a native Android call on alternate visits.
 */
using UnityEngine;

public partial class EmoteUI : MonoBehaviour
{
	private EmoteIcon currentEmote;
	// Scene data: the icons of the emote screen (the scene is not in the repository): the emotes of the price table
	// below that the prefab factory lists, the first-priced first, and the default emote 5.
	public EmoteIcon[] emoteIcons = { Icon(6, EmotePurchaseType.DIAMONDS, 50), Icon(2, EmotePurchaseType.DIAMONDS, 100),
		Icon(21, EmotePurchaseType.TROPHY, 250), Icon(5, EmotePurchaseType.NONE, 0) };
	public static EmoteUI emoteUI;
	public UnityEngine.UI.Text buttonText;
	public GameObject adImg;
	public GameObject diamondImg;
	public GameObject trophyImg;

	/// <summary>
	/// Builds a stand-alone icon. The preview gets an AnimationSprites with one frame because
	/// EmoteIcon.UpdateUI fetches that component on the selected icon and restarts it. The preview
	/// starts hidden.
	/// </summary>
	static EmoteIcon Icon(int id, EmotePurchaseType purchaseType, int purchaseAmount)
	{
		EmoteIcon icon = new GameObject("EmoteIcon" + id).AddComponent<EmoteIcon>();
		icon.emoteID = id;
		icon.purchaseType = purchaseType;
		icon.purchaseAmount = purchaseAmount;
		icon.lockImg = SceneObjects.Blank("lockImg", 1)[0];
		icon.checkmark = SceneObjects.Blank("checkmark", 1)[0];
		icon.outline = SceneObjects.Blank("outline", 1)[0];
		icon.preview = SceneObjects.Blank("preview", 1)[0];
		icon.preview.SetActive(false);
		icon.preview.AddComponent<UnityEngine.UI.Image>();
		icon.preview.AddComponent<AnimationSprites>().frames = new Sprite[1];
		return icon;
	}

	public static EmoteUI Instance()
	{
		return EmoteUI.emoteUI;
	}

	private void Awake()
	{
		// Instance() returns null until this Awake has run.
		EmoteUI.emoteUI = this;
	}

	private void OnEnable()
	{
		foreach (EmoteIcon emoteIcon in this.emoteIcons)
		{
			// Picks the icon whose id is the equipped emote; if none matches, the previous
			// currentEmote stays.
			this.currentEmote = ((emoteIcon.emoteID != GameController.selectedEmoteType) ? this.currentEmote : emoteIcon);
		}

		this.UpdateUI();
		BiaoQinAD();
	}

	public void androidGGinit()
	{
		Purchaser.GGIsReward = false;
		// Clears Purchaser.GGIsReward, then calls GGinit on the current Android activity through
		// the UnityPlayer class.
		AndroidJavaClass androidJavaClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
		AndroidJavaObject androidJavaObject = androidJavaClass.GetStatic<AndroidJavaObject>("currentActivity");
		androidJavaObject.Call("GGinit", new object[0]);
	}

	public void BiaoQinAD()
	{
		Debug.Log("此处表情界面ad");
		// This only happens when GGInt is "2" or "3". The wBiaoQin flag then alternates: the first
		// enable sets it to 1, and the next calls androidGGinit and resets it to 0, so the native
		// call comes on every second visit.
		bool yyy = Purchaser.GGInt == "2" || Purchaser.GGInt == "3";
		if (yyy)
		{
			if (PlayerPrefs.GetInt("wBiaoQin", 0) == 0)
			{
				PlayerPrefs.SetInt("wBiaoQin", 1);
			}
			else
			{
				if (PlayerPrefs.GetInt("wBiaoQin", 0) == 1)
				{
					androidGGinit();
					PlayerPrefs.SetInt("wBiaoQin", 0);
				}
			}
		}
	}

	public void UpdateUI1()
	{
		// Same as UpdateUI, but it labels the button straight from the icon's purchase type and
		// amount instead of from the id table.
		foreach (EmoteIcon emoteIcon in this.emoteIcons)
		{
			emoteIcon.UpdateUI(emoteIcon == this.currentEmote);
		}

		this.adImg.SetActive(false);
		this.diamondImg.SetActive(false);
		this.trophyImg.SetActive(false);

		if (this.currentEmote.IsEquipped())
		{
			this.buttonText.text = Localizer.String("gr_506");
			return;
		}

		if (this.currentEmote.IsUnlocked())
		{
			this.buttonText.text = Localizer.String("gr_507");
			return;
		}

		this.ChangeButtonUI();
		switch (this.currentEmote.purchaseType)
		{
		case EmotePurchaseType.AD:
			this.adImg.SetActive(true);
			this.buttonText.text = string.Format("{0}/{1}", PlayerPrefs.GetInt("EmoteAdsWatched", 0), this.currentEmote.purchaseAmount);
			break;
		case EmotePurchaseType.DIAMONDS:
			this.diamondImg.SetActive(true);
			this.buttonText.text = this.currentEmote.purchaseAmount.ToString();
			break;
		case EmotePurchaseType.TROPHY:
			this.trophyImg.SetActive(true);
			this.buttonText.text = this.currentEmote.purchaseAmount.ToString();
			break;
		case EmotePurchaseType.IAP:
			this.buttonText.text = Purchaser.Instance().GetPrice(this.currentEmote.purchaseID);
			break;
		case EmotePurchaseType.VIP:
			this.buttonText.text = Localizer.String("gr_382");
			break;
		}
	}

	public void UpdateUI()
	{
		foreach (EmoteIcon emoteIcon in this.emoteIcons)
		{
			emoteIcon.UpdateUI(emoteIcon == this.currentEmote);
		}

		// Hides all three currency images first, so at most the one chosen below stays visible.
		this.adImg.SetActive(false);
		this.diamondImg.SetActive(false);
		this.trophyImg.SetActive(false);
		// Equipped is checked before unlocked; each case gets its own localized label and no price
		// image.
		if (this.currentEmote.IsEquipped())
		{
			this.buttonText.text = Localizer.String("gr_506");
			return;
		}

		if (this.currentEmote.IsUnlocked())
		{
			this.buttonText.text = Localizer.String("gr_507");
			return;
		}
		this.ChangeButtonUI();
	}

	/// <summary>
	/// Shows the price of the locked emote from the same fixed table that PressedEquipButtonOnclik
	/// charges: gems for most ids, a trophy count for the trophy-road emotes. Ids outside the table
	/// show their own purchase type.
	/// </summary>
	public void ChangeButtonUI()
	{
		int gems = 0;
		int trophies = 0;
		// For example, id 21 is not a gem id, so gems stays 0 and trophies 250 shows the trophy
		// image; id 5 is in neither list and falls through to its purchase type.
		switch (this.currentEmote.emoteID)
		{
		case 6: gems = 50; break;
		case 2: gems = 100; break;
		case 11: gems = 100; break;
		case 3: gems = 150; break;
		case 1: gems = 200; break;
		case 0: gems = 300; break;
		case 8: gems = 400; break;
		case 7: gems = 400; break;
		case 9: gems = 500; break;
		case 10: gems = 600; break;
		case 4: gems = 700; break;
		case 12: gems = 800; break;
		case 13: gems = 900; break;
		case 14: gems = 900; break;
		case 15: gems = 1000; break;
		case 16: gems = 1000; break;
		case 21: trophies = 250; break;
		case 19: trophies = 1200; break;
		case 17: trophies = 3200; break;
		case 20: trophies = 6050; break;
		case 18: trophies = 10000; break;
		}

		if (gems > 0)
		{
			this.diamondImg.SetActive(true);
			this.buttonText.text = gems.ToString();
			return;
		}

		if (trophies > 0)
		{
			this.trophyImg.SetActive(true);
			this.buttonText.text = trophies.ToString();
			return;
		}

		switch (this.currentEmote.purchaseType)
		{
		case EmotePurchaseType.AD:
			this.adImg.SetActive(true);
			this.buttonText.text = string.Format("{0}/{1}", PlayerPrefs.GetInt("EmoteAdsWatched", 0), this.currentEmote.purchaseAmount);
			break;
		case EmotePurchaseType.DIAMONDS:
			this.diamondImg.SetActive(true);
			this.buttonText.text = this.currentEmote.purchaseAmount.ToString();
			break;
		case EmotePurchaseType.TROPHY:
			this.trophyImg.SetActive(true);
			this.buttonText.text = this.currentEmote.purchaseAmount.ToString();
			break;
		case EmotePurchaseType.IAP:
			this.buttonText.text = Purchaser.Instance().GetPrice(this.currentEmote.purchaseID);
			break;
		case EmotePurchaseType.VIP:
			this.buttonText.text = Localizer.String("gr_382");
			break;
		}
	}

	public void PressedEmoteIcon(EmoteIcon icon)
	{
		// Selecting an icon only changes what is shown; nothing is bought or equipped until the
		// button is pressed.
		this.currentEmote = icon;
		this.UpdateUI();
	}

	public void PressedEquipButton()
	{
		// The order matters: an equipped emote gives a dry-fire sound, an unlocked one is
		// equipped, and only a locked emote reaches the price table.
		if (this.currentEmote.IsEquipped())
		{
			SoundManager.PlaySound2D(GameSound.Gameplay_DryFire, 1f);
			return;
		}

		if (this.currentEmote.IsUnlocked())
		{
			this.currentEmote.Equip();
			this.UpdateUI();
			return;
		}

		PressedEquipButtonOnclik();
	}
	public void PressedBUYGems(int index)
	{
		int id = this.currentEmote.emoteID;
		// index is the gem price. With 120 gems and a price of 100, the unlock key is set and 20
		// gems remain; otherwise an info message is shown and nothing changes.
		if (GameController.numGems >= index)
		{
			PlayerPrefs.SetInt("unlockedEmote" + id, 1);
			GameController.GetGems(-index);
			GameController.Save();
			this.UpdateUI();
			CurrencyUI.Instance().UpdateUI();
			SoundManager.PlaySound2D(GameSound.Menu_Coin_ChaChing, 1f);
		}
		else
		{
			Debug.Log("钻石不足！！！");
			InfoAnimController.Instance().ShowInfo("钻石不足");
		}
	}
	public void PressedBUYT(int index)
	{
		// Trophy emotes are not bought here; the trophy road opens at the given trophy count.
		MenuTrophyRoad.SetStartLocation(index);
		MenusManager.Instance().OpenMenu(MenuType.TROPHY_ROAD);
	}
	public void PressedEquipButtonOnclik()
	{
		// Mirrors the ChangeButtonUI table; ids outside it, such as 5, do nothing here.
		int id = this.currentEmote.emoteID;
		if (id == 6)
        {
			PressedBUYGems(50);
		}
		else if (id == 2)
		{
			PressedBUYGems(100);
		}
		else if (id == 11)
		{
			PressedBUYGems(100);
		}
		else if (id == 3)
		{
			PressedBUYGems(150);
		}
		else if (id == 1)
		{
			PressedBUYGems(200);
		}
		else if (id == 0)
		{
			PressedBUYGems(300);
		}
		else if (id == 8)
		{
			PressedBUYGems(400);
		}
		else if (id == 7)
		{
			PressedBUYGems(400);
		}
		else if (id == 9)
		{
			PressedBUYGems(500);
		}
		else if (id == 10)
		{
			PressedBUYGems(600);
		}
		else if (id == 4)
		{
			PressedBUYGems(700);
		}
		else if (id == 12)
		{
			PressedBUYGems(800);
		}
		else if (id == 13)
		{
			PressedBUYGems(900);
		}
		else if (id == 14)
		{
			PressedBUYGems(900);
		}
		else if (id == 15)
		{
			PressedBUYGems(1000);
		}
		else if (id == 16)
		{
			PressedBUYGems(1000);
		}
		else if (id == 21)
		{
			PressedBUYT(250);
		}
		else if (id == 19)
		{
			PressedBUYT(1200);
		}
		else if (id == 17)
		{
			PressedBUYT(3200);
		}
		else if (id == 20)
		{
			PressedBUYT(6050);
		}
		else if (id == 18)
		{
			PressedBUYT(10000);
		}

	}
	public void PressedEquipButton1()
	{
		if (this.currentEmote.IsEquipped())
		{
			SoundManager.PlaySound2D(GameSound.Gameplay_DryFire, 1f);
			return;
		}

		if (this.currentEmote.IsUnlocked())
		{
			this.currentEmote.Equip();
			this.UpdateUI();
			return;
		}
		
		// Purchase-type variant of the button: DIAMONDS charges purchaseAmount or opens the coin
		// shop, AD requests a rewarded video, TROPHY opens the trophy road, and IAP and VIP go to
		// Purchaser.
		switch (this.currentEmote.purchaseType)
		{
        case EmotePurchaseType.AD:
			AdController.Instance().ShowRewardedVideoAd(AdController.RewardID.EMOTE_UNLOCK);
			break;
		case EmotePurchaseType.DIAMONDS:
			if (GameController.numGems >= this.currentEmote.purchaseAmount)
			{
				// Unlock runs before the gems are taken, and then both are saved together.
				this.currentEmote.Unlock();
				GameController.GetGems(-this.currentEmote.purchaseAmount);
				GameController.Save();
				this.UpdateUI();
				CurrencyUI.Instance().UpdateUI();
				SoundManager.PlaySound2D(GameSound.Menu_Coin_ChaChing, 1f);
			}
			else
			{
				Purchaser.Instance().ShowCoins();
			}
			break;
        case EmotePurchaseType.TROPHY:
			MenuTrophyRoad.SetStartLocation(this.currentEmote.purchaseAmount);
			MenusManager.Instance().OpenMenu(MenuType.TROPHY_ROAD);
			break;
		case EmotePurchaseType.IAP:
			Purchaser.Instance().BuyProductID(this.currentEmote.purchaseID);
			break;
		case EmotePurchaseType.VIP:
			Purchaser.Instance().OpenDiamondWindow();
			break;
		}
	}

	public void WatchedRewardedAdForEmote()
	{
		// Raises the counter shared by all AD emotes. The UpdateUI that follows calls IsUnlocked,
		// which stores the unlock once the count reaches purchaseAmount.
		PlayerPrefs.SetInt("EmoteAdsWatched", PlayerPrefs.GetInt("EmoteAdsWatched", 0) + 1);
		this.UpdateUI();
		SoundManager.PlaySound2D(GameSound.Menu_unlock, 1f);
	}
}

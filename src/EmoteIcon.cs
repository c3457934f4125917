/*
 * One icon on the emote screen that decides from its purchase type whether its emote is unlocked.
 * It shows the lock, checkmark, outline and preview to match, and passes presses to EmoteUI. Equip
 * writes GameController.selectedEmoteType, which IsEquipped compares against.
 */
using UnityEngine;

public partial class EmoteIcon : MonoBehaviour
{
	public int emoteID;
	public EmotePurchaseType purchaseType;
	public int purchaseAmount;
	public string purchaseID;
	public GameObject lockImg;
	public GameObject checkmark;
	public GameObject outline;
	public GameObject preview;

	public void UpdateUI(bool isSelected)
	{
		this.lockImg.SetActive(!this.IsUnlocked());
		this.checkmark.SetActive(this.IsEquipped());
		this.outline.SetActive(isSelected);
		this.preview.SetActive(isSelected);
		if (isSelected)
		{
			AnimationSprites component = this.preview.GetComponent<AnimationSprites>();
			component.RestartPreview(this.IsEquipped());
		}
	}

	public bool IsUnlocked()
	{
		if (this.purchaseType == EmotePurchaseType.NONE)
		{
			return true;
		}

		if (this.purchaseType == EmotePurchaseType.VIP)
		{
			// A VIP unlock follows the membership on every call and is never written to
			// PlayerPrefs.
			return Purchaser.Instance().IsDiamondMember();
		}

		if (this.purchaseType == EmotePurchaseType.AD)
		{
			
			// All AD emotes share one EmoteAdsWatched counter. With purchaseAmount 3 and a count
			// of 3, the first call stores the unlock key and records the achievement, so a UI
			// refresh alone can commit the unlock.
			bool result = PlayerPrefs.GetInt("EmoteAdsWatched", 0) >= this.purchaseAmount || PlayerPrefs.GetInt("unlockedEmote" + this.emoteID, 0) == 1;
			if (result && PlayerPrefs.GetInt("unlockedEmote" + this.emoteID, 0) == 0)
			{
				AchievementTracker.UnlockedEmote();
				PlayerPrefs.SetInt("unlockedEmote" + this.emoteID, 1);
				GameController.Save();
				AchievementTracker.Save();
			}

			return result;
		}

		return PlayerPrefs.GetInt("unlockedEmote" + this.emoteID, 0) == 1;
	}

	public bool IsEquipped()
	{
		return GameController.selectedEmoteType == this.emoteID;
	}

	public void Unlock()
	{
		if (!this.IsUnlocked())
		{
			AchievementTracker.UnlockedEmote();
			AchievementTracker.Save();
		}
		PlayerPrefs.SetInt("unlockedEmote" + this.emoteID, 1);
	}

	public void Equip()
	{
		GameController.SelectEmoteType(this.emoteID);
	}
	
	public void OnPressed()
	{
		EmoteUI.Instance().PressedEmoteIcon(this);
    }
}

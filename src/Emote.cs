/*
 * Holds one emote's unlock rules and stores whether it is unlocked in PlayerPrefs under
 * "unlockedEmote" plus the id. EmoteIcon and EmoteUI build the same key by concatenation. Unlock
 * conditions come in through TryUnlockByCount or TryUnlockByIdentifier, and the first matching
 * definition calls Unlock.
 */
using UnityEngine;

public partial class Emote : MonoBehaviour
{
	public int id;
	public float rarity;
	private string _key;
	public Head.UnlockDefinition[] unlockDefinitions;
	public Sprite displaySprite;
	public EmoteEffect effect;

	public float SelectionWeight()
	{
		// Clamps rarity and writes it back. A rarity of 0 gives a factor of 1, which returns 18,
		// so common emotes weigh far more; a rarity of 0.5 gives 0.5.
		this.rarity = Mathf.Clamp01(this.rarity);
		var factor = 1f - this.rarity;
		if (factor == 1f)
		{
			return factor * 18f;
		}

		return factor;
	}

	private string key
	{
		get
		{
			if (string.IsNullOrEmpty(this._key))
			{
				this._key = Emote.Key(this.id);
			}

			return this._key;
		}
	}

	private static string Key(int id)
	{
		return string.Format("unlockedEmote{0}", id);
	}

	public bool TryUnlockByCount(Head.UnlockType unlockType, int count)
	{
		// Only the first matching definition unlocks; later ones are not checked.
		foreach (Head.UnlockDefinition unlockDefinition in this.unlockDefinitions)
		{
			if (unlockDefinition.UnlockByCount(unlockType, count))
			{
				this.Unlock();
				return true;
			}
		}

		return false;
	}

	public void TryUnlockByIdentifier(Head.UnlockType unlockType, string identifier)
	{
		foreach (Head.UnlockDefinition unlockDefinition in this.unlockDefinitions)
		{
			if (unlockDefinition.UnlockByIdentifier(unlockType, identifier))
			{
				this.Unlock();
				return;
			}
		}
	}

	public void Unlock()
	{
		PlayerPrefs.SetInt(this.key, 1);
	}

	public bool IsUnlocked()
	{
		return PlayerPrefs.GetInt(this.key, 0) == 1;
	}

	public static bool IsUnlocked(int id)
	{
		//5 is ALWAYS unlocked
		if (id == 5)
		{
			return true;
		}

		return PlayerPrefs.GetInt(Key(id), 0) == 1;
	}

	public void ForceUnlock()
	{
		if (!this.IsUnlocked())
		{
			AchievementTracker.UnlockedEmote();
			AchievementTracker.Save();
		}

		// Unlock by itself does not save, so GameController.Save follows it.
		this.Unlock();
		GameController.Save();
	}
}

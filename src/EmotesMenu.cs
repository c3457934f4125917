/*
 * Keeps a static handle to the emote list and passes unlock events to every EmoteEntry under
 * content, then redraws the rows.
 */
using UnityEngine;

public partial class EmotesMenu : MonoBehaviour
{
	public static EmotesMenu _instance;
	public Transform content;

	public static EmotesMenu instance
	{
		get
		{
			return EmotesMenu._instance;
		}
	}
		
	private void Awake()
	{
		EmotesMenu._instance = this;
	}

	public void RefreshAll()
	{
		foreach (EmoteEntry emoteEntry in this.content.GetComponentsInChildren<EmoteEntry>())
		{
			emoteEntry.Refresh();
		}
	}

	public void ProcessIAP(string iapID)
	{
		// Passing true includes inactive rows, so hidden entries unlock too; each entry tries both
		// IAP kinds. RefreshAll then redraws only the active rows.
		foreach (EmoteEntry emoteEntry in this.content.GetComponentsInChildren<EmoteEntry>(true))
		{
			emoteEntry.TryUnlockByIdentifier(Head.UnlockType.IAP_SINGLE, iapID);
			emoteEntry.TryUnlockByIdentifier(Head.UnlockType.IAP_PACK, iapID);
		}

		this.RefreshAll();
	}

	public void ProcessInstaUnlock()
	{
		foreach (EmoteEntry emoteEntry in this.content.GetComponentsInChildren<EmoteEntry>(true))
		{
			emoteEntry.TryUnlockByCount(Head.UnlockType.FOLLOW_INSTA, 1);
		}

		this.RefreshAll();
	}

	public bool ProcessShares(int shareNum)
	{
		foreach (EmoteEntry emoteEntry in this.content.GetComponentsInChildren<EmoteEntry>(true))
		{
			// Stops at the first entry that unlocks, so one call unlocks at most one emote; the
			// result tells whether any did.
			if (emoteEntry.TryUnlockByCount(Head.UnlockType.SHARES, shareNum))
			{
				this.RefreshAll();
				return true;
			}
		}

		return false;
	}
}

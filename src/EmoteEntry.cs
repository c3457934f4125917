/*
 * A menu row that passes unlock checks to its Emote and keeps a per-emote watched-video count in
 * PlayerPrefs. It redraws its sprite, a text listing the unlock definitions, and a cyan highlight
 * when its emote is the selected one. Pressing a row selects its emote and refreshes every row
 * through the parent EmotesMenu.
 */
using UnityEngine;
using UnityEngine.UI;

public partial class EmoteEntry : MonoBehaviour
{
	private string _watchedVideosKey;

	[SerializeField] private Emote emote = null;
	[SerializeField] private Text infoText = null;
	[SerializeField] private Image sprite = null;
	[SerializeField] private Image selectedImg = null;

	private string watchedVideosKey
	{
		get
		{
			if (string.IsNullOrEmpty(this._watchedVideosKey))
			{
				// This reads emote.id, so the emote must be assigned before first use; the methods
				// below check it for null first.
				this._watchedVideosKey = string.Format("watchedVideos_emote_{0}", this.emote.id);
			}

			return this._watchedVideosKey;
		}
	}

	public bool TryUnlockByCount(Head.UnlockType unlockType, int count)
	{
		if (this.emote == null)
		{
			return false;
		}

		return this.emote.TryUnlockByCount(unlockType, count);
	}

	public void TryUnlockByIdentifier(Head.UnlockType unlockType, string identifier)
	{
		if (this.emote == null)
		{
			return;
		}

		this.emote.TryUnlockByIdentifier(unlockType, identifier);
	}

	public int GetWatchedVideos()
	{
		if (this.emote == null)
		{
			return 0;
		}

		return PlayerPrefs.GetInt(this.watchedVideosKey);
	}

	public void SetWatchedVideos(int count)
	{
		if (this.emote == null)
		{
			return;
		}

		PlayerPrefs.SetInt(this.watchedVideosKey, count);
	}

	private void OnEnable()
	{
		this.Refresh();
	}

	public void Refresh()
	{
		if (this.emote == null)
		{
			return;
		}

		this.infoText.text = string.Empty;
		this.sprite.sprite = this.emote.displaySprite;
		foreach (Head.UnlockDefinition unlockDefinition in this.emote.unlockDefinitions)
		{
			// Each definition is appended after a space, so two definitions give " [A: 1, x]  [B:
			// 2, y] ".
			this.infoText.text = string.Format("{0} {1}", this.infoText.text, string.Format("[{0}: {1}, {2}] ", unlockDefinition.unlockType, unlockDefinition.count, unlockDefinition.identifier));
		}

		this.selectedImg.color = this.emote.id != GameController.selectedEmoteType ? Color.white : Color.cyan;
	}

	public void OnPressed()
	{
		if (this.emote == null)
		{
			return;
		}

		GameController.SelectEmoteType(this.emote.id);
		// Refreshing all rows clears the highlight on the row that was selected before.
		this.GetComponentInParent<EmotesMenu>().RefreshAll();

		Util.LogFormat("Selected emote {0}", this.emote.name);
	}
}

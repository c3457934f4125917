/*
 * Represents one cell in an emblem list. It forwards lock, unlock and unlocked queries to its
 * Emblem and keeps a per-emblem watched-video count in PlayerPrefs. Refresh toggles its locked,
 * selected, badge and outline markers. Every member returns early, or returns 0 or false, when no
 * emblem is assigned.
 */
using UnityEngine;
using UnityEngine.UI;

public partial class EmblemEntry : MonoBehaviour
{
    public Emblem emblem;
    public string _watchedVideosKey;
    public Image sprite;
    public GameObject lockedIcon;
    public GameObject selectedIcon;
    public GameObject badgeIcon;
    public GameObject outline;

    /// <summary>
    /// The key is built once from emblem.id and cached in _watchedVideosKey; for example, id 7
    /// gives "watchedVideos_emblem_7". A non-empty value already in that public field is used
    /// unchanged.
    /// </summary>
    private string watchedVideosKey
    {
        get
        {
            if (string.IsNullOrEmpty(_watchedVideosKey))
            {
                _watchedVideosKey = string.Format("watchedVideos_emblem_{0}", emblem.id);
            }

            return _watchedVideosKey;
        }
    }

    public void TryLockByAchievement(AchievementDefinition ach)
    {
        if (emblem == null)
        {
            return;
        }

        emblem.TryLockByAchievement(ach);
    }

    public bool TryUnlockByAchievement(AchievementDefinition ach)
    {
        if (emblem == null)
        {
            return false;
        }

        return emblem.TryUnlockByAchievement(ach);
    }

    public int GetWatchedVideos()
    {
        if (emblem == null)
        {
            return 0;
        }

        return PlayerPrefs.GetInt(watchedVideosKey, 0);
    }

    public void SetWatchedVideos(int count)
    {
        if (emblem == null)
        {
            return;
        }

        PlayerPrefs.SetInt(watchedVideosKey, count);
    }

    public bool IsUnlocked()
    {
        if (emblem == null)
        {
            return false;
        }

        return emblem.IsUnlocked();
    }

    /// <summary>
    /// viewedEmblem is compared by reference, so only the entry holding that same Emblem instance
    /// shows its outline; the default null shows no outline.
    /// </summary>
    public void Refresh(Emblem viewedEmblem = null)
    {
        if (emblem == null)
        {
            return;
        }

        sprite.sprite = emblem.sprite;
        lockedIcon.SetActive(!emblem.IsUnlocked());
        selectedIcon.SetActive(emblem.id == GameController.selectedEmblemId);
        badgeIcon.SetActive(emblem.IsUnlockedAndUnseen());
        outline.SetActive(emblem == viewedEmblem);
    }

    public void OnPressed()
    {
        Debug.Log("徽章");
    }

    /// <summary>
    /// Finds the nearest EmblemsMenu among the parents and has it show this emblem.
    /// </summary>
    public void OnPressed1()
    {
        if (emblem == null)
        {
            return;
        }

        GetComponentInParent<EmblemsMenu>().ViewEmblem(emblem);
    }
}

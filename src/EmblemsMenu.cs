/*
 * Drives an emblem-browsing panel. Awake publishes the component as a static instance, and
 * ViewEmblem fills the title, description, lock and equip indicators and completion bar for one
 * emblem and remembers it. RefreshAll then hands that remembered emblem to every EmblemEntry under
 * content and asks the parent StatsWindow to refresh its emblem UI. EquipViewedEmblem selects the
 * remembered emblem through GameController and views it again. ProcessAchievement and
 * UndoAchievement walk all entries, including inactive ones, to unlock or relock emblems for an
 * achievement before refreshing.
 */
using System.Collections.Generic;
using UnityEngine;

public partial class EmblemsMenu : MonoBehaviour
{
    /// <summary>
    /// Emblem last passed to ViewEmblem, possibly null; RefreshAll passes it to every entry and
    /// EquipViewedEmblem acts on it.
    /// </summary>
    private Emblem _viewedEmblem;
    /// <summary>
    /// Assigned in Awake, so when several menus exist the last one to wake is the one returned.
    /// </summary>
    public static EmblemsMenu _instance;
    public Transform content;
    public UnityEngine.UI.Text titleText;
    public UnityEngine.UI.Text descriptionText;
    public GameObject lockObj;
    public GameObject equipObj;
    public GameObject completionSlider_parent;
    public UnityEngine.UI.Image completionSlider_image;
    public UnityEngine.UI.Text completionSlider_text;
    
    public static EmblemsMenu instance
    {
        get { return _instance; }
    }

    void Awake()
    {
        _instance = this;
    }

    void OnEnable()
    {
    }

    void OnEnable1()
    {
        // Passing true also collects inactive children, but the activeSelf check below still skips
        // entries whose own object is disabled.
        EmblemEntry[] entries = this.GetComponentsInChildren<EmblemEntry>(true);
        foreach(EmblemEntry entry in entries)
        {
            // Pressing the matching entry returns early, so RefreshAll here runs only when no
            // visible entry holds the selected emblem id.
            if(entry.gameObject.activeSelf && entry.emblem != null && entry.emblem.id == GameController.selectedEmblemId)
            {
                entry.OnPressed();
                return;
            }
        }

        RefreshAll();
        return;
    }

    public void ViewEmblem(Emblem emblem)
    {
        _viewedEmblem = emblem;

        if (emblem != null)
        {
            titleText.text = emblem.TitleText();
            descriptionText.text = emblem.DescriptionText();

            lockObj.SetActive(!emblem.IsUnlocked());
            // Equip is offered only for an unlocked emblem whose id differs from the currently
            // selected one.
            equipObj.SetActive(emblem.IsUnlocked() && emblem.id != GameController.selectedEmblemId);

            float completion;
            string completionText;
            // When GetCompletion returns false, the bar is hidden rather than left showing an
            // earlier emblem's value.
            if (emblem.GetCompletion(out completion, out completionText))
            {
                completionSlider_parent.SetActive(true);
                completionSlider_image.fillAmount = completion;
                completionSlider_text.text = completionText;
            }
            else
            {
                completionSlider_parent.SetActive(false);
            }

            // Cameras. 
            emblem.View();
        }
        else // Clear.
        {
            titleText.text = string.Empty;
            descriptionText.text = string.Empty;

            lockObj.SetActive(false);
            equipObj.SetActive(false);
            completionSlider_parent.SetActive(false);
        }

        // Runs in both branches, so entries are refreshed even when the view is cleared with null.
        this.RefreshAll();
    }

    public void EquipViewedEmblem()
    {
        // Null or locked emblems are ignored, so this never selects a locked emblem.
        if(_viewedEmblem == null || !_viewedEmblem.IsUnlocked())
        {
            return;
        }

        GameController.SelectEmblem(_viewedEmblem.id);
        SoundManager.PlaySound2D(GameSound.Gameplay_DryFire);

        // Viewing again recomputes the lock and equip indicators against the new selection and
        // refreshes every entry.
        this.ViewEmblem(_viewedEmblem); // Refresh.
    }

    public void RefreshAll()
    {        
        // Refresh results UI - has to be global.
        StatsWindow statsWindow = base.GetComponentInParent<StatsWindow>();
        statsWindow.RefreshEmblemsUI();
        // Do the same for all entries in this window.
        EmblemEntry[] emblemEntries = content.GetComponentsInChildren<EmblemEntry>();
        foreach(EmblemEntry entry in emblemEntries)
        {
            entry.Refresh(_viewedEmblem);
        }
    }

    public void UndoAchievement(AchievementDefinition ach)
    {
        EmblemEntry[] emblemEntries = content.GetComponentsInChildren<EmblemEntry>(true);
        for (int i = 0; i < emblemEntries.Length; ++i)
        {
            emblemEntries[i].TryLockByAchievement(ach);
        }

        this.RefreshAll();
    }

    public List<Emblem> ProcessAchievement(AchievementDefinition ach)
    {
        List<Emblem> results = new List<Emblem>();

        EmblemEntry[] emblemEntries = content.GetComponentsInChildren<EmblemEntry>(true);
        for (int i = 0; i < emblemEntries.Length; ++i)
        {
            EmblemEntry entry = emblemEntries[i];
            // Already-unlocked entries are skipped, so the result lists only emblems that this
            // achievement newly unlocked.
            if (!entry.IsUnlocked())
            {
                if (entry.TryUnlockByAchievement(ach))
                {
                    results.Add(entry.emblem);
                }
            }
        }

        // The UI is refreshed only when at least one emblem changed state.
        if (results.Count > 0)
        {
            this.RefreshAll();
        }

        return results; // Can be empty.
    }
}

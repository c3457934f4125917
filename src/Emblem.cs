/*
 * Represents one emblem whose unlocked and viewed state lives in PlayerPrefs under keys built from
 * its id. Achievement reports unlock it when any of its definitions is satisfied, and a report for
 * a matching goal can lock it again. Emblems with no definitions always count as unlocked.
 * GetCompletion turns tracker progress on the first definition into a fraction and a display
 * string.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public partial class Emblem : MonoBehaviour
{
	public AchievementDefinition[] achievementDefinitions;
	public int id;
	public float rarity;
	private string _key_unlocked;
	private string _key_viewed;
	public Sprite sprite;
	public string stringId_title;
	public string stringId_achievement;

	public float SelectionWeight()
	{
		// Clamping writes back to the field. Weight is 1 - rarity, so 0.25 gives 0.75, 1 gives 0,
		// and exactly 0 gives 18.
		rarity = Mathf.Clamp01(rarity);
		
		float wt = 1.0f - rarity;
		
		if (wt == 1.0f)
		{
			wt *= 18.0f;
		}
		
		return wt;
	}

	/// <summary>
	/// The key is built on first read and cached, so later changes to id do not change it.
	/// </summary>
	public string key_unlocked
	{
		get 
		{
			if (String.IsNullOrEmpty(_key_unlocked))
			{
				_key_unlocked = Key_Unlocked(id);
			}
			return _key_unlocked;
		}
	}
	
	static string Key_Unlocked(int id)
	{
		return String.Format("emblem_{0}_unlocked", id);
	}
	
	public string key_viewed
	{
		get 
		{
			if (String.IsNullOrEmpty(_key_viewed))
			{
				_key_viewed = String.Format("emblem_{0}_viewed", id);
			}
			return _key_viewed;
		}
	}
	
	/// <summary>
	/// Locking matches on goal only and ignores the modifiers and amounts of both definitions.
	/// </summary>
	public void TryLockByAchievement(AchievementDefinition ach)
	{
		if (!IsUnlocked()) return;
		
		foreach (AchievementDefinition achDef in achievementDefinitions)
		{
			if (achDef.goal == ach.goal)
			{
				Lock();
				break;
			}
		}
	}
	
	public bool TryUnlockByAchievement(AchievementDefinition ach)
	{
		if (IsUnlocked()) return false;
		
		foreach (AchievementDefinition achDef in achievementDefinitions)
		{
			if (achDef.SatisfiedBy(ach))
			{
				Unlock();
				return true;
			}
		}
		return false;
	}
	
	public void Unlock()
	{
		// The analytics event is sent only when the emblem moves from locked to unlocked and a
		// network manager exists; the flag is written either way.
		if (!IsUnlocked() && NetworkManagerTorrinex.Instance() != null)
		{
			Dictionary<string, object> extraData = new Dictionary<string, object>();
			extraData.Add("emblemId", id);
			AnalyticsManager.CustomEvent("unlockedEmblem", extraData);
		}
		PlayerPrefs.SetInt(key_unlocked, 1);
		GameController.Save();
	}
	
	public void Lock()
	{
		// A selected emblem that gets locked falls back to id 0, which the static IsUnlocked
		// always treats as unlocked.
		if (GameController.selectedEmblemId == id)
		{
			GameController.SelectEmblem(0);
		}
		PlayerPrefs.SetInt(key_unlocked, 0);
		PlayerPrefs.SetInt(key_viewed, 0);
	}
	
	public bool IsUnlocked()
	{
		// filter out pure visual emblems
		if (achievementDefinitions.Length == 0) return true;
		
		return (PlayerPrefs.GetInt(key_unlocked, 0) == 1);
	}
	
	public static bool IsUnlocked(int id)
	{
		if (id == 0) return true;

		return (PlayerPrefs.GetInt(Key_Unlocked(id), 0) == 1);
	}
	
	public bool HasBeenViewed()
	{
		return (PlayerPrefs.GetInt(key_viewed, 0) == 1);
	}
	
	public void View()
	{
		if (!IsUnlocked()) return;
		
		PlayerPrefs.SetInt(key_viewed, 1);
	}
	
	public bool IsUnlockedAndUnseen()
	{
		// filter out pure visual emblems
		if (achievementDefinitions.Length == 0) return false;
		
		return IsUnlocked() && !HasBeenViewed();
	}
	
	public string TitleText()
	{
		return Localizer.String(stringId_title);
	}
	
	public string DescriptionText()
	{
		return Localizer.String(stringId_achievement);
	}
	
	public bool GetCompletion(out float progress, out string count)
	{
		// Only the first definition counts, and only a TOTAL goal above 1 has a meaningful count.
		if (achievementDefinitions.Length == 0 ||
			achievementDefinitions[0].scope != E_ACH_SCOPE.TOTAL ||	 
			achievementDefinitions[0].amount <= 1)
		{
			progress = 0f;
			count = string.Empty;
			return false;
		}
		
		float achVal = AchievementTracker.GetProgress(achievementDefinitions[0].goal, achievementDefinitions[0].modifiers);
		
		achVal = Mathf.Min(achVal, achievementDefinitions[0].amount);
		
		progress = achVal / achievementDefinitions[0].amount;
		float roundedAch= Mathf.Round(achVal * 100f) / 100f;

		if (achievementDefinitions[0].goal == E_ACH_GOAL.RED_ZONE)
		{
			// Red-zone amounts are seconds shown as mm:ss: 95 of 300 gives "01:35/05:00".
			TimeSpan goalTime = TimeSpan.FromSeconds(Mathf.RoundToInt(achievementDefinitions[0].amount));
			TimeSpan myTime = TimeSpan.FromSeconds(Mathf.RoundToInt(achVal));
			count = string.Format("{0}:{1}/{2}:{3}", myTime.Minutes.ToString("D2"),myTime.Seconds.ToString("D2"),goalTime.Minutes.ToString("D2"),goalTime.Seconds.ToString("D2"));
        }
		else if (achievementDefinitions[0].goal == E_ACH_GOAL.LEAGUE)
		{
			// League progress comes from highest trophies rather than the tracker value and
			// overwrites the progress computed above.
			int total = TrophyRoadManager.highestTrophies;
			int max = (int)achievementDefinitions[0].amount;
			if (total > max) total = max;
			count = string.Format("{0}/{1}", total, max);
			progress = Mathf.InverseLerp(0f, max, total);
        }
		else
		{
			// Example: 7.5 of 20 shows "7.5/20" with progress 0.375.
			count = string.Format("{0}/{1}", roundedAch.ToString("G"), achievementDefinitions[0].amount.ToString("G"));
		}
		return true;
	}

	public void ForceUnlock ()
	{
		this.Unlock();
		GameController.Save();
	}
}

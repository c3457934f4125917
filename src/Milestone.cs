/*
 * Tracks one trophy-road milestone's reached and claimed flags, saved in PlayerPrefs under keys
 * built from the GameObject name. Reach marks the milestone reached once and logs an analytics
 * event. Claim unlocks the prize object (emblem, emote or head, checked in that order), awards
 * gems or a loot box depending on prize type, marks it claimed and saves the game. VerifyUnlock
 * re-applies the unlock for milestones that are both reached and claimed, for example after Load
 * has restored the flags.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

[Serializable]
public partial class Milestone : MonoBehaviour
{
	private bool reached;
	public bool claimed;
	public int trophies;
	public E_MILESTONE_PRIZE prizeType;
	public GameObject prizeObj;
	public int prizeAmount;

	public string key_reached
	{
		get
		{
			// Keys depend on the object's name, so a renamed milestone will not find its saved
			// flags.
			return string.Format ("milestone_{0}_reached", name);
		}
	}

	public string key_claimed
	{
		get
		{
			return string.Format ("milestone_{0}_claimed", name);
		}
	}


	/// <summary>
	/// Gets the sprite for the prize
	/// </summary>
	/// <returns>The prize sprite (emblem/animator thing).</returns>
	public Sprite GetPrizeSprite()
	{
		// Checks emblem, then head, then emote; an object with none of these gives null.
		if (prizeObj == null)
			return null;

		Emblem emblem = prizeObj.GetComponent<Emblem> ();

		if (emblem != null)
		{
			return PrefabFactory.Instance.GetEmblemSprite (emblem.id);
		}

		Head head = prizeObj.GetComponent<Head> ();

		if (head != null)
		{
			return head.trophyRoadSprite;
		}

		Emote emote = prizeObj.GetComponent<Emote> ();

		if (emote != null)
		{
			return PrefabFactory.Instance.GetEmoteSprite (emote.id);
		}

		return null;
	}

	public void Load()
	{
		// Any stored value other than 1, including a missing key, reads as false.
		reached = PlayerPrefs.GetInt (key_reached, 0) == 1;
		claimed = PlayerPrefs.GetInt (key_claimed, 0) == 1;
		Debug.LogFormat ("claimed is {0} after load", claimed);
	}

	public void Save()
	{
		PlayerPrefs.SetInt (key_reached, reached ? 1 : 0);
		PlayerPrefs.SetInt (key_claimed, claimed ? 1 : 0);	
	}

	public bool Reach()
	{
		// Returns true only on the first call, so callers can react to a newly reached milestone.
		if (!reached)
		{
			Dictionary<string, object> dict = new Dictionary<string, object> 
			{
				{ "trophies", trophies},
			};

			AnalyticsManager.CustomEvent ("ReachedMilestone", dict);

			reached = true;

			return true;
		}

		return false;
	}

	public virtual bool Claim()
	{
		// An already-claimed milestone returns true without awarding the prize again.
		if (HasBeenClaimed ())
			return true;
		
		if (prizeObj != null)
		{
			Emblem emblem = prizeObj.GetComponent<Emblem> ();

			if (emblem != null)
			{
				emblem.ForceUnlock ();
			}
			else
			{
				Emote emote = prizeObj.GetComponent<Emote> ();

				if (emote != null)
				{
					emote.ForceUnlock ();
				}
				else
				{
					Head head = prizeObj.GetComponent<Head> ();

					if (head != null)
					{
						head.ForceUnlock ();
					}
				}
			}
		}

		if (prizeType == E_MILESTONE_PRIZE.GEMS)
		{
			MenuTrophyRoad.Instance.AwardGems (prizeAmount);
		}
		else if (prizeType == E_MILESTONE_PRIZE.PRIZE_BOX)
		{
			MenuTrophyRoad.Instance.AwardLootBox ();
		}

		claimed = true;

		Dictionary<string, object> dict = new Dictionary<string, object> 
		{
			{ "trophies", trophies},
			{ "prizeType", prizeType.ToString() },
		};

		AnalyticsManager.CustomEvent ("ClaimedMilestone", dict);

		GameController.Save ();

		return true;
	}

	public bool HasBeenReached()
	{
		return reached;
	}

	public bool HasBeenClaimed()
	{
		return claimed;
	}

	public void VerifyUnlock()
	{
		// Unlock is used here rather than ForceUnlock, and the first matching component wins.
		if (reached && claimed && prizeObj != null)
		{
			Emblem emblem = prizeObj.GetComponent<Emblem> ();

			if (emblem != null)
			{
				emblem.Unlock ();
				return;
			}

			Emote emote = prizeObj.GetComponent<Emote> ();

			if (emote != null)
			{
				emote.Unlock ();
				return;
			}

			Head head = prizeObj.GetComponent<Head> ();

			if (head != null)
			{
				head.Unlock ();
				return;
			}
		}
	}
}

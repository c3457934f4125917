/*
 * Keeps three deadlines, for the prize, rewarded videos and the special offer, in PlayerPrefs as
 * binary DateTime strings. Awake reads all three; each Set method moves its deadline the given
 * minutes past UnbiasedTime's current time and writes it. The prize and rewarded-video checks
 * report available once their deadline has passed, while the special offer check is true only
 * while time remains. A static field holds the latest awakened instance.
 */
using System;
using UnityEngine;

public partial class TorrinexTimer : MonoBehaviour
{
	private System.DateTime prizeTime;
	private System.DateTime specialOfferTime;
	private System.DateTime rewardedVidsTime;
	public static TorrinexTimer torrinexTimer;

	private void Awake()
	{
		// A missing key falls back to the current time, so the prize and rewarded videos are
		// available at once and the special offer starts out unavailable.
		this.prizeTime = this.ReadTimestamp("prizeTime", UnbiasedTime.Instance.Now());
		this.rewardedVidsTime = this.ReadTimestamp("rewardedVidsTime", UnbiasedTime.Instance.Now());
		this.specialOfferTime = this.ReadTimestamp("specialOfferTime", UnbiasedTime.Instance.Now());
		TorrinexTimer.torrinexTimer = this;
	}

	public static TorrinexTimer Instance()
	{
		return TorrinexTimer.torrinexTimer;
	}

	public void SetNewPrizeTime(float mins)
	{
		this.prizeTime = UnbiasedTime.Instance.Now().AddMinutes(mins);
		this.WriteTimestamp("prizeTime", this.prizeTime);
	}

	public bool PrizeAvailable()
	{
		if ((this.prizeTime - UnbiasedTime.Instance.Now()).TotalSeconds <= 0.0)
		{
			return true;
		}
		return false;
	}

	public float GetTimeLeft()
	{
		// Negative once the deadline has passed.
		return (float)(this.prizeTime - UnbiasedTime.Instance.Now()).TotalSeconds;
	}

	public string GetTimerString()
	{
		TimeSpan timeSpan = this.prizeTime - UnbiasedTime.Instance.Now();
		// Hours are unpadded, while minutes and seconds take two digits: 1 h 5 min 9 s gives
		// 1:05:09. TimeSpan.Hours leaves out whole days.
		return string.Format("{0}:{1:D2}:{2:D2}", timeSpan.Hours, timeSpan.Minutes, timeSpan.Seconds);
	}

	public void SetNewRewardedAdsTime(float mins)
	{
		this.rewardedVidsTime = UnbiasedTime.Instance.Now().AddMinutes(mins);
		this.WriteTimestamp("rewardedVidsTime", this.rewardedVidsTime);
	}

	public bool RewardedAdsAvailable()
	{
		if ((this.rewardedVidsTime - UnbiasedTime.Instance.Now()).TotalSeconds <= 0.0)
		{
			return true;
		}
		return false;
	}

	public string GetRATimerString()
	{
		TimeSpan timeSpan = this.rewardedVidsTime - UnbiasedTime.Instance.Now();
		return string.Format("{0}:{1:D2}:{2:D2}", timeSpan.Hours, timeSpan.Minutes, timeSpan.Seconds);
	}

	private DateTime ReadTimestamp(string key, DateTime defaultValue)
	{
		// The default "0" marks an unset key. A stored string that is not numeric makes
		// Convert.ToInt64 throw.
		long num = Convert.ToInt64(PlayerPrefs.GetString(key, "0"));
		if (num == 0L)
		{
			return defaultValue;
		}
		return DateTime.FromBinary(num);
	}

	private void WriteTimestamp(string key, DateTime time)
	{
		// ToBinary keeps the DateTime kind, so FromBinary in ReadTimestamp restores the same
		// value.
		PlayerPrefs.SetString(key, time.ToBinary().ToString());
	}

	public void SetNewSOTime(float mins)
	{
		this.specialOfferTime = UnbiasedTime.Instance.Now().AddMinutes(mins);
		this.WriteTimestamp("specialOfferTime", this.specialOfferTime);
	}

	public bool SpecialOfferAvailable()
	{
		// Unlike the prize and video checks, this one is true while the deadline is still ahead.
		if ((this.specialOfferTime - UnbiasedTime.Instance.Now()).TotalSeconds <= 0.0)
		{
			return false;
		}
		return true;
	}

	public float GetSOTimeLeft()
	{
		return (float)(this.specialOfferTime - UnbiasedTime.Instance.Now()).TotalSeconds;
	}

	public string GetSOTimerString()
	{
		TimeSpan timeSpan = this.specialOfferTime - UnbiasedTime.Instance.Now();
		return string.Format("{0}:{1:D2}:{2:D2}", timeSpan.Hours, timeSpan.Minutes, timeSpan.Seconds);
	}
}

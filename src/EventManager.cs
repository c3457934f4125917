/*
 * Runs a coin timer of minutesPerReup minutes whose next payout time is stored in PlayerPrefs as
 * ticks and read from UnbiasedTime. GetTimeUntilReup pays out and moves the payout time forward
 * once it has passed. FastTrack moves the payout time to now. DoNotifications reschedules the
 * return reminders.
 */
using System;
using UnityEngine;

public partial class EventManager : MonoBehaviour
{
	private System.DateTime nextReup;
	public System.DateTime now;
	private static bool didFastTrack;
	public string nextReupTicksKey = "nextReupTicks";
	public static EventManager _instance;
	public string fastTrackKey = "fastTrack";
	public static int minutesPerReup = 60;
	public static int coinsPerReup = 20;

	public static EventManager instance
	{
		get
		{
			if (_instance == null)
			{
				// The instance is found lazily, so the static methods still work when none has
				// registered, and they return early if none exists.
				_instance = GameObject.FindObjectOfType<EventManager>();
			}
			return _instance;
		}
	}

	void Awake()
	{
		LoadFromPlayerPrefs();
	}

	public static void FastTrack()
	{
		if (instance == null)
		{
			return;
		}

		instance.nextReup = UnbiasedTime.Instance.Now();
		didFastTrack = true;
		instance.SaveToPlayerPrefs();
	}

	public static void ClearFastTrack()
	{
		if (instance == null)
		{
			return;
		}

		didFastTrack = false;
		instance.SaveToPlayerPrefs();
	}

	public static TimeSpan GetTimeUntilReup(out int coins)
	{
		coins = 0;

		// During the first two seconds of play, or without an instance, no coins are paid and a
		// full interval is reported.
		if (instance == null || Time.time <= 2)
		{
			return new TimeSpan(0, minutesPerReup, 0);
		}

		
		instance.now = UnbiasedTime.Instance.Now();

		if (instance.now >= instance.nextReup)
		{
			// reward the player and set the next reup!
			Debug.LogFormat("[COINS] NOW is '{0}' minutes past the reup", (instance.now - instance.nextReup).TotalMinutes);

			TimeSpan moreTime = instance.now - instance.nextReup;
			// Example with 60-minute intervals and 20 coins: being 130 minutes late gives
			// (int)130/60 = 2, so 20 + 40 = 60 coins, and nextReup moves 180 minutes, which ends
			// 50 minutes after now. A gap of 30 days or more pays a flat 100 and restarts an hour
			// from now.
			if (moreTime.TotalDays >= 30)
			{
				coins = 100;
				instance.nextReup = instance.now + new TimeSpan(0, minutesPerReup, 0);
			}
			else
			{
				coins = coinsPerReup + (coinsPerReup * ((int)(instance.now - instance.nextReup).TotalMinutes / minutesPerReup));
				instance.nextReup += new TimeSpan(0, minutesPerReup + (minutesPerReup * ((int)(instance.now - instance.nextReup).TotalMinutes / minutesPerReup)), 0);
			}

			instance.SaveToPlayerPrefs();

			return new TimeSpan(0, 0, 0);
		}
        else
        {
			return instance.nextReup - instance.now;
		}
	}

	void LoadFromPlayerPrefs()
	{
		bool doneReup = false;
		if (PlayerPrefs.HasKey(nextReupTicksKey))
		{
			Debug.LogFormat("[COINS] Deriving reup from '{0}' ticks", PlayerPrefs.GetString(nextReupTicksKey));
			long tickReup = 0;
			if (long.TryParse(PlayerPrefs.GetString(nextReupTicksKey), out tickReup))
			{
				this.nextReup = new DateTime(tickReup);
				doneReup = true;
			}
		}

		didFastTrack = PlayerPrefs.GetInt(fastTrackKey, 0) == 1;

		// Missing or unparsable ticks start a fresh interval and save it.
		if (!doneReup)
		{
			Debug.LogFormat("[COINS] Generating NEW reup");
			this.nextReup = UnbiasedTime.Instance.Now() + new TimeSpan(0, minutesPerReup, 0);
			SaveToPlayerPrefs();
		}
	}

	void SaveToPlayerPrefs()
	{
		PlayerPrefs.SetString(nextReupTicksKey, nextReup.Ticks.ToString());
		PlayerPrefs.SetInt(fastTrackKey, didFastTrack ? 1 : 0);
		GameController.Save();
		

	}
    #region Notifications

    public void DoNotifications()
    {			
		Notifications.RegisterForNotifications(); 
		// Cancelling first drops earlier reminders before the new ones are scheduled.
		Notifications.CancelAllNotifications();
		Notifications.SetUpReturnNotifications();
	}
	#endregion

}

/*
 * Wraps an Android local-notification library: each message is scheduled a number of minutes ahead
 * with the app icon, using the text as both title and message.
 */
using UnityEngine;
using System;

using Assets.SimpleAndroidNotifications;

using NotificationIcon = Assets.SimpleAndroidNotifications.Enums.NotificationIcon;

public class Notifications : MonoBehaviour
{
	public static void RegisterForNotifications()
	{

	}

	public static void SetLocalNotification(string text, int minutes, bool withBadge = true)
	{
		var title = text;
		var message = text;
		NotificationManager.SendWithAppIcon(TimeSpan.FromMinutes(minutes), title, message, Color.white, NotificationIcon.Bell);
	}

	public static void CancelAllNotifications()
	{
		// Clears both scheduled and already shown notifications.
		NotificationManager.CancelAll ();
		NotificationManager.CancelAllDisplayed();
	}

	private static void ResetAppBadgeIcon()
	{
	}

    #region Return Notifications

    public static void SetUpReturnNotifications()
	{
		// The minutes are days times 1440, so four days is 5760 and thirty days is 43200.
		SetLocalNotification(Localizer.String("gr_464", false, new string[0]), 4 * 60 * 24, false); // 四天
		SetLocalNotification(Localizer.String("gr_465", false, new string[0]), 7 * 60 * 24, false); // 七天
		SetLocalNotification(Localizer.String("gr_466", false, new string[0]), 30 * 60 * 24, false); // 30天
	}

	#endregion
}

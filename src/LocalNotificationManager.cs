/*
 * Schedules Android local notifications through the Etcetera plugin. Every scheduled id is stored
 * in PlayerPrefs as a comma-separated string, so later calls can cancel them.
 * ScheduleLocalNotifications cancels the stored ids and then queues up to three reminders.
 * ScheduleLocalChestNotification queues one reminder whose delay depends on the chest type.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Prime31;

public class LocalNotificationManager
{
	#region Member Fields
	/// <summary>
	/// Each stored id is followed by this separator, including the last one.
	/// </summary>
	private const char NOTIFICATION_SPLIT = ',';

	private const string ALERT_ACTION_PLAY = "Play";
	
	private const string RETENTION_TITLE = "Battle Bears Ultimate";
	private const string RETENTION_ONE_MESSAGE = "A new challenge awaits! Can you find the chest within?";
	private const string RETENTION_TWO_MESSAGE = "The arena awaits! Return and let's shoot some bears!";
	private const string RETENTION_THREE_MESSAGE = "Plenty of items to be discovered and bears to shoot in Battle Bears Ultimate! Come on back!";

	private const string CHEST_ALERT_ACTION = "Claim Free Chest";
	private const string CHEST_ALERT_MESSAGE = "Your Free Chest is Ready!";
	#endregion



	#region LocalNotificationManager Constructor, Init, Schedule, and Cancel
	public LocalNotificationManager() 
	{

	}

	public static void Init()
	{
	}

	/// <summary>
	/// The first reminder is skipped when 10 seconds or fewer remain until the next day. The other
	/// two fire one week, and one week plus three days, after scheduling.
	/// </summary>
	public static void ScheduleLocalNotifications()
	{
		int secondsUntilNextDay = (int)TimeManager.Instance.GetSecondsUntilNextDay();

		CancelLocalNotifications(); // always cancel previously scheduled notifications


		if (secondsUntilNextDay > 10)
		{
			ScheduleAndroidNotification(secondsUntilNextDay, RETENTION_TITLE, RETENTION_ONE_MESSAGE, string.Empty, string.Empty);
		}

		// the rest can be statically scheduled
		ScheduleAndroidNotification(Constants.DurationConstants.ONE_WEEK_IN_SECONDS, RETENTION_TITLE, RETENTION_TWO_MESSAGE, string.Empty, string.Empty);
		ScheduleAndroidNotification(Constants.DurationConstants.ONE_WEEK_IN_SECONDS + (Constants.DurationConstants.TWENTY_FOUR_HOUR_IN_SECONDS * 3), RETENTION_TITLE, RETENTION_THREE_MESSAGE, string.Empty, string.Empty);
	}

	public static void ScheduleLocalChestNotification(Enums.ChestType chestType)
	{
		// Common waits 24 hours and Premium 48; any other chest type leaves the delay at zero.
		int seconds = 0;
		switch (chestType)
		{
			case Enums.ChestType.Common: seconds = Constants.DurationConstants.TWENTY_FOUR_HOUR_IN_SECONDS; break;
			case Enums.ChestType.Premium: seconds = (Constants.DurationConstants.TWENTY_FOUR_HOUR_IN_SECONDS * 2); break;
		}

		ScheduleAndroidNotification(seconds, "BB Overclock", CHEST_ALERT_MESSAGE, string.Empty, string.Empty);
	}

	public static void CancelLocalNotifications()
	{
		ClearAndroidNotifications();
	}
	#endregion



	#region Helper Methods
	/// <summary>
	/// Reads the stored ids, schedules the new notification, appends its id and rewrites the whole
	/// list. For example, stored "5," plus new id 9 becomes "5,9,".
	/// </summary>
	public static void ScheduleAndroidNotification(int seconds, string title, string message, string tickerText, string extraData)
	{
		string newKeyString = string.Empty;
		List<int> notificationIds = GetAndroidNotificationIds();

		AndroidNotificationConfiguration config = new AndroidNotificationConfiguration(seconds, title, message, tickerText);
		config.extraData = extraData;
		config.smallIcon = "notificationiconsmall";
		config.largeIcon = "notificationiconlarge";

		int notificationId = EtceteraAndroid.scheduleNotification(config);
		notificationIds.Add(notificationId);


		foreach (int keyId in notificationIds)
		{
			newKeyString += keyId.ToString() + NOTIFICATION_SPLIT.ToString();
		}

		PlayerPrefs.SetString("NotificationIds", newKeyString);
		PlayerPrefs.Save();
	}

	/// <summary>
	/// Cancels every id currently stored in PlayerPrefs.
	/// </summary>
	private static void ClearAndroidNotifications()
	{
		List<int> notificationIds = GetAndroidNotificationIds();
		foreach (int keyId in notificationIds)
		{
			Logger.Debug("cancelling notification id: " + keyId);
			EtceteraAndroid.cancelNotification(keyId);
		}
	}

	/// <summary>
	/// Splitting "5,9," yields "5", "9" and an empty string. TryParse rejects the empty entry and
	/// any non-numeric one, giving [5, 9]. No stored value gives an empty list.
	/// </summary>
	private static List<int> GetAndroidNotificationIds()
	{
		List<int> localNotificationIds = new List<int>();
		string keyString = PlayerPrefs.GetString("NotificationIds", string.Empty);

		if (!string.IsNullOrEmpty(keyString))
		{
			string[] keys = keyString.Split(NOTIFICATION_SPLIT);

			foreach (string id in keys)
			{
				int intId = 0;
				if (Int32.TryParse(id, out intId))
				{
					localNotificationIds.Add(intId);
				}
			}
		}

		return localNotificationIds;
	}
	#endregion
}

/// <summary>
/// Schedules and cancels local notifications. The daily one waits local next midnight minus local
/// now, so at 23:00 it waits 3600 seconds.
/// </summary>
public static class LocalNotification
{
	public static void CancelAllNotification()
	{
		LocalNotifications.CancelAll();
	}

	public static void SendTodayChallengeNotification()
	{
		LocalNotifications.Schedule("2048 Daily Challenges", "A new daily challenge is ready. Come and play!",
			GameUtils.getTomorrowTimeSecond() - GameUtils.getCurrentTimeSecondLocalTime());
	}

	public static void SendNextSpinNotification(int seconds)
	{
		LocalNotifications.Schedule("Lucky Wheel", "Your free spin is ready!", seconds);
	}
}

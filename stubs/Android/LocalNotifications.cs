// Stand-in for the game's Android plugin com.wildcard.core.LocalNotifications (Java, called through
// AndroidJavaClass): nothing is shown; the notifications set and the cancellations are kept.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace com.wildcard.core
{
	public static class LocalNotifications
	{
		public class Notification
		{
			public int Id;
			public DateTime Due;
			public string Title;
			public string Message;
			public string Ticker;
		}

		// Stand-in only: the notifications set and not cancelled, and how many times all were cancelled.
		public static readonly List<Notification> Scheduled = new List<Notification>();
		public static int Cancellations;

		public static void SetNotification(int id, string activityClass, long delayMs, string title, string message, string ticker,
			int sound, int vibrate, int lights, string bigIcon, string smallIcon, int color)
		{
			Scheduled.Add(new Notification { Id = id, Due = DateTime.UtcNow.AddMilliseconds(delayMs), Title = title, Message = message, Ticker = ticker });
			Debug.Log("LocalNotifications: \"" + title + "\" set for " + DateTime.UtcNow.AddMilliseconds(delayMs).ToString("u"));
		}

		public static void CancelNotifications()
		{
			Scheduled.Clear();
			Cancellations++;
		}
	}
}

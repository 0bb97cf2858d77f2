/*
 * Schedules local reminder notifications when the app goes to the background or is destroyed, and
 * clears them when it starts or returns to the foreground. Awake picks the implementation: on
 * Android it calls a Java plugin class through AndroidJavaClass, and on any other platform
 * DefaultImpl only logs. Every registration clears existing notifications first. It then builds
 * new ones from the active challenges that ChallengeManager enumerates: two for each charging
 * challenge, and one if any rewards are uncollected.
 */
using System.Collections.Generic;
using UnityEngine;

public class LocalNotificationManager : MonoBehaviour
{
	private Impl notificationImpl;

	/// <summary>
	/// Register and ReRegister do nothing, and IsRegistered is false, unless a subclass overrides
	/// them; AndroidImpl overrides only IsRegistered.
	/// </summary>
	private abstract class Impl
	{
		public abstract void CreateNotification(System.DateTime scheduledDate, string title, string message, string ticker);
		public abstract void ClearNotifications();

		public virtual void Register()
		{
		}
		
		public virtual void ReRegister()
		{
		}

		public virtual bool IsRegistered { get { return false; } }
	}

	private class DefaultImpl : Impl
	{
		public override void CreateNotification(System.DateTime scheduledDate, string title, string message, string ticker)
		{
			Debug.LogWarning("CreatingNotfication: " + title);
		}

		public override void ClearNotifications()
		{
			Debug.LogWarning("Clearing Notfications");
		}
	}

	private class AndroidImpl : Impl
	{
		private const string fullClassName = "com.wildcard.core.LocalNotifications";
		private const string unityClass = "com.unity3d.player.UnityPlayerNativeActivity";

		public override void CreateNotification(System.DateTime scheduledDate, string title, string message, string ticker)
		{
    		Debug.LogWarning("CreatingNotfication: " + title);
			// The delay is scheduledDate minus the current UTC time, truncated to whole seconds; a
			// date already past gives zero or a negative delay.
			CreateNotification(0, (long)(scheduledDate - System.DateTime.UtcNow).TotalSeconds, title, message, ticker, Color.white, true, true, true, string.Empty);
		}

		public override void ClearNotifications()
		{
			Debug.LogWarning("Clearing Notfications");
			CancelNotifications();
		}

		private static void CreateNotification(int id, long delay, string title, string message, string ticker, Color32 bgColor, bool sound = true, bool vibrate = true, bool lights = true, string bigIcon = "")
		{
			Debug.Log("delay: " + delay);
			using (AndroidJavaClass plugin = new AndroidJavaClass(fullClassName))
			{
				// The delay is passed in milliseconds. The colour is packed as r·65536 + g·256 +
				// b, so white becomes 255·65536 + 255·256 + 255 = 16777215.
				plugin.CallStatic("SetNotification", id, unityClass, delay * 1000, title, message, ticker, 
					sound ? 1 : 0, vibrate ? 1 : 0, lights ? 1 : 0, bigIcon, "notify_icon_small", 
					bgColor.r * 256 * 256 + bgColor.g * 256 + bgColor.b);
			}
		}

		private static void CancelNotifications()
		{
			using (AndroidJavaClass plugin = new AndroidJavaClass(fullClassName))
			{
				plugin.CallStatic("CancelNotifications");
			}
		}

		public override bool IsRegistered {get {return true;}}
	}

	private static LocalNotificationManager sharedManager = null;
	private void Awake()
	{
		sharedManager = this;
		DontDestroyOnLoad(gameObject);
		
		if (Application.platform == RuntimePlatform.Android)
		{
			notificationImpl = new AndroidImpl();
		}
		
		// Any platform without its own implementation falls back to the logging one, so
		// notificationImpl is never null after Awake.
		if (notificationImpl == null)
		{
			notificationImpl = new DefaultImpl();
		}
	}

	void Start() 
	{
		ClearNotifications(); // clear out possibly old notifications before registering for new ones
	}

	void OnDestroy()
	{
		// Also schedules on destroy, so reminders are in place when the app is closed and not just
		// paused.
		RegisterNotifications();
	}

	void OnApplicationPause(bool backgrounded)
	{
		if (backgrounded)
		{
			// Going to the background schedules reminders; returning to the foreground clears them
			// and gives the implementation a chance to re-register.
			RegisterNotifications();
		}
		else
		{
			ClearNotifications();
			notificationImpl.ReRegister();
		}
	}

	private void ClearNotifications()
	{
		notificationImpl.ClearNotifications();
	}

	private void RegisterNotifications()
	{
		// Clearing first keeps repeated background transitions from stacking duplicate
		// notifications.
		ClearNotifications();

		RegisterChallenges();
	}
	
	public static void Register()
	{
		sharedManager.notificationImpl.Register();
	}
	
	public static bool IsRegistered
	{
		get
		{
			return sharedManager.notificationImpl.IsRegistered;
		}
	}
	
	private void RegisterChallenges()
	{
		List<ActiveChallenge> chargingChallenges = new List<ActiveChallenge>();
		List<ActiveChallenge> uncollectedChallenges = new List<ActiveChallenge>();
		List<ActiveChallenge> unstartedChallenges = new List<ActiveChallenge>();
		ChallengeManager.EnumerateActiveChallenges(delegate(ActiveChallenge challenge)
		{
			// Only Charging and Completed challenges produce notifications; states not listed in
			// the switch are ignored.
			switch (challenge.state)
			{
				case ChallengeState.Charging:
					chargingChallenges.Add(challenge);
					break;
				case ChallengeState.Completed:
					uncollectedChallenges.Add(challenge);
					break;
				case ChallengeState.Available:
					unstartedChallenges.Add(challenge);
					break;
			}
		});
		
		// handle charging challenges first!
		if (chargingChallenges.Count > 0)
		{
			// Sorted by ascending availableTimeStamp, so notifications are created in the order
			// the challenges become ready.
			chargingChallenges.Sort(delegate(ActiveChallenge x, ActiveChallenge y) {
				return x.availableTimeStamp.CompareTo(y.availableTimeStamp);
			});
			
			int i = 0;
			for (; i < chargingChallenges.Count; i++) // register 2 per charging challenge
			{
				ActiveChallenge challenge = chargingChallenges[i];
				System.DateTime date = challenge.availableTimeStamp;
				string title = "Challenges are Ready!";
				string msg = "Come on in, your next challenge is ready!";
				string ticker = "Ultimate Cribbage has a Challenge Ready for you!";
            	notificationImpl.CreateNotification(date, title, msg, ticker);

				// A second reminder, 38 hours after the challenge becomes available.
				date = challenge.availableTimeStamp + new System.TimeSpan(38, 0, 0);
				title = "Challenges are Ready!";
				msg = "Quit slacking! You've got a challenge to complete!";
				ticker = "Ultimate Cribbage has a Challenge Ready for you!";
				notificationImpl.CreateNotification(date, title, msg, ticker);
			}
		}
		
		if (uncollectedChallenges.Count > 0)
		{
			// just enough to get the word out
			System.DateTime date = System.DateTime.UtcNow + new System.TimeSpan(22, 0, 0);
			string title = "You have Rewards waiting for you in Ultimate Cribbage!";
			string msg = "You can collect your Challenges in Ultimate Cribbage! Collect your Medals today!";
			string ticker = "Collect Your Rewards in Ultimate Cribbage!";
			notificationImpl.CreateNotification(date, title, msg, ticker);
		}
	}
}

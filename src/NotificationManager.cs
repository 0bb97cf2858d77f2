/*
 * Keeps a lazily created shared instance that maps notification names to lists of callbacks, and
 * the static AddObserver, RemoveObserver and PostNotification forward to it. Observers are matched
 * for removal by each delegate's Target. Removing without a name scans every list, and a name
 * whose list empties is dropped from the map. Posting iterates a copy of the list, so callbacks
 * may add or remove observers during a post. An exception in one callback is logged and does not
 * stop the others.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class NotificationManager {

	private bool debugEnabled = false;

	private Dictionary<string, List<Action<Notification> > > notifications = new Dictionary<string, List<Action<Notification>>>();
	private static NotificationManager __sharedManager = null;
	private static NotificationManager SharedManager { get { if(__sharedManager == null) { __sharedManager = new NotificationManager(); } return __sharedManager; } }

	public static void AddObserver(string name, Action<Notification> callback) {

		SharedManager._AddObserver(name, callback);
	}

	private void _AddObserver(string name, Action<Notification> callback) {
		// Null or empty names are rejected with a log message and nothing is registered.
		if (name == null || name == string.Empty) {
			Debug.Log("Null name specified for notification in AddObserver.");
			return;
		}

		if (debugEnabled) {
			Debug.Log("AddObserver: " + callback.Target.GetType().Name + ":" + name);
		}

		if (!notifications.ContainsKey(name)) {
			notifications[name] = new List<Action<Notification>>();
		}

		List<Action<Notification>> notifyList = notifications[name];
		// Duplicates are not checked, so adding the same callback twice makes it run twice per
		// post.
		notifyList.Add(callback);
	}

	public static void RemoveObserver(object observer) {
		RemoveObserver(observer, null);
	}

	public static void RemoveObserver(object observer, string name) {
		SharedManager._RemoveObserver(observer, name);
	}

	/// <summary>
	/// Matches are collected first and removed after the loop, since a List cannot be changed while
	/// foreach walks it.
	/// </summary>
	public void _RemoveObserver(object observer, string name) {
		var actionsToRemove = new List<Action<Notification>>();

		if (name != null && name != string.Empty) {
			if (debugEnabled) {
				Debug.Log("removing observer: " + observer.GetType().Name + " for " + name);
			}

			List<Action<Notification>> notifyList = null;
			if (notifications.TryGetValue(name, out notifyList)) {
				foreach (var action in notifyList) {
					if (action.Target == observer) {
						actionsToRemove.Add(action);
					}
				}

				foreach (var action in actionsToRemove) {
					notifyList.Remove(action);
				}

				actionsToRemove.Clear();

				if (notifyList.Count == 0) {
					notifications.Remove(name);
				}

			}
		} else {
			//remove all observations related to this observer
			var emptyNotifications = new List<string>();

			foreach (var pair in notifications) {
				var notificationName = pair.Key;
				var notifyList = pair.Value;

				foreach (var action in notifyList) {
					if (action.Target == observer) {
						actionsToRemove.Add(action);
					}
				}

				foreach (var action in actionsToRemove) {
					if (debugEnabled) {
						Debug.Log("removing observer: " + observer.GetType().Name + " for " + pair.Key);
					}

					notifyList.Remove(action);
				}

				actionsToRemove.Clear();

				if (notifyList.Count == 0) {
					emptyNotifications.Add(notificationName);
				}
			}

			// Emptied names are removed only after the dictionary loop ends, because removing keys
			// from a Dictionary during its enumeration throws.
			foreach (var emptyNotification in emptyNotifications) {
				notifications.Remove(emptyNotification);
			}

			emptyNotifications.Clear();
		}
	}

	public static void PostNotification(string aName) {
		PostNotification(null, aName);
	}

	public static void PostNotification(object aSender, string aName) { 
		PostNotification(aSender, aName, null);
	}

	public static void PostNotification(object aSender, string aName, object aData) { 
		SharedManager.PostNotification(new Notification(aSender, aName, aData));
	}
    
	private void PostNotification(Notification aNotification) {
		if (aNotification.name == null || aNotification.name == string.Empty) {
			Debug.LogError("Null name sent to PostNotification.");
			return;
		}

		if (notifications.ContainsKey(aNotification.name)) {
			var notifyList = notifications[aNotification.name];
			var observers = notifyList.ToArray();

			for (int i = 0; i < observers.Length; i++) {

				try {
					observers[i](aNotification);
				} catch (Exception e) {
					Debug.LogError("Exception when posting notification " + aNotification.name + ": " + e.Message + "\n" + e.StackTrace);
					Debug.LogException(e);
				}
			}
		} else {
			// Posting a name that has no observers is silent unless debugEnabled is set.
			if (debugEnabled) {
				Debug.LogWarning("No event found: " + aNotification.name);
			}
		}
	}
}

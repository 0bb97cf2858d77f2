using System;
using UnityEngine;

/// <summary>
/// Runs an action that needs the network: at once when the network is reachable, otherwise it
/// tells the player a connection is required and runs the action, and closes, once reachability
/// returns.
/// </summary>
public class ConnectionRequiredDialog : PresentableCanvas
{
	/// <summary>
	/// Without the prefab the wait happens all the same, only nothing is shown.
	/// </summary>
	public static void Show(Action handler)
	{
		if (SystemInfoManager.IsReachable)
		{
			if (handler != null)
			{
				handler();
			}
			return;
		}

		AnalyticsManager.Log_Tutorial_ConnectionRequired();

		var waiter = new ReachabilityWaiter();
		waiter.handler = handler;
		waiter.dialog = LoadPrefab<ConnectionRequiredDialog>();
		NotificationManager.AddObserver(SystemInfoManager.ReachabilityUpdatedNotification, waiter.ReachabilityUpdated);
	}

	/// <summary>
	/// The observer lives apart from the dialog, so the wait does not depend on the prefab.
	/// </summary>
	class ReachabilityWaiter
	{
		public Action handler;
		public ConnectionRequiredDialog dialog;

		public void ReachabilityUpdated(Notification notification)
		{
			if (!SystemInfoManager.IsReachable)
			{
				return;
			}

			NotificationManager.RemoveObserver(this, SystemInfoManager.ReachabilityUpdatedNotification);
			if (dialog != null)
			{
				dialog.Dismiss();
			}
			if (handler != null)
			{
				handler();
			}
		}
	}
}

/*
 * A persistent notification whose Show passes its handler to the base controller.
 */
using UnityEngine;

public class NoMugNotification : PersistantNotificationController {
	public void Show (System.Action handler) {
		base.Show (handler);
	}
}

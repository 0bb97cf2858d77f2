/*
 * On entering its animator state, tells a NotificationController that it closed, or else a
 * PersistantNotificationController that it finished; with neither present, it does nothing.
 */
using UnityEngine;

public class NotificationDismissed : StateMachineBehaviour {

	public override void OnStateEnter (Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {
		var notification = animator.GetComponent<NotificationController> ();
		if (notification != null) {
			notification.NotificationClosed ();
		} else {
			var persistant = animator.GetComponent<PersistantNotificationController> ();
			if (persistant != null) {
				persistant.NotificationFinished ();
			}
		}
	}
}

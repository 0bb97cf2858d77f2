/*
 * Closes an animated notification once: the closed flag makes later NotificationClosed calls do
 * nothing, so the finish callback fires at most one time before the object is destroyed.
 */
using UnityEngine;

[RequireComponent(typeof(Animator))]
public class NotificationController : MonoBehaviour {
    public NotificationFinishedHandler NotificationFinished;

    private bool closed = false;

    public void NotificationClosed() {
        if (!closed) {
            closed = true;

            if (NotificationFinished != null) {
                NotificationFinished();
            }

            DestroyObject(this.gameObject);
        }
    }
}

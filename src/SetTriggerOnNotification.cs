using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Helper script that will set an animation trigger on notification.
/// </summary>
[RequireComponent(typeof(Animator))]
public class SetTriggerOnNotification : MonoBehaviour {

    public string notificationName;
    public string triggerName;
    public bool oneTimeOnly;

    // Local vars.
    Animator animator;

    void Start() {
        // Only null is checked; an empty string passes through.
        if (notificationName == null) {
            Debug.LogWarning("Missing notification name");
            return;
        }
        if (triggerName == null) {
            Debug.LogWarning("Missing trigger name, will not respond to '" + notificationName + "'");
            return;
        }

        animator = GetComponent<Animator>();

        // The observer is registered with this component as owner, so RemoveObserver(this) also
        // drops it.
        NotificationManager.AddObserver(notificationName, (n) => {
            animator.SetTrigger(triggerName);

            // Remove observer if we only get notified once.
            if (oneTimeOnly) {
                // With oneTimeOnly the trigger fires on the first notification only.
                NotificationManager.RemoveObserver(this);
            }
        });
    }

    /// <summary>
    /// Cleanup on destroy keeps the lambda from touching a destroyed animator.
    /// </summary>
    void OnDestroy() {
        // Remove any observer, we've already been destroyed.
        NotificationManager.RemoveObserver(this);
    }
}

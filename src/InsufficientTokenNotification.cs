/*
 * Keeps one notification instance reachable through a static field set in Awake, which also hides
 * the object, so Show works only after Awake has run. Show raises the Canvas above other dialogs,
 * reactivates the object and restarts the animator, and NotificationFinished hides it again.
 */
using UnityEngine;

public class InsufficientTokenNotification : MonoBehaviour
{
    Animator animator;
    static InsufficientTokenNotification sharedNotification;

    public static void Show()
    {
        sharedNotification.ShowNotification();
    }

    void Awake()
    {
        animator = GetComponent<Animator>();
        sharedNotification = this;
        gameObject.SetActive(false);
    }

    void ShowNotification()
    {
        // A Show call while the notification is already visible does nothing, so the running
        // animation is not restarted.
        if (!gameObject.activeInHierarchy)
        {
            Canvas canvas = GetComponent<Canvas>();
            if (canvas != null)
            {
                canvas.sortingOrder = DialogController.NextSortingId();
            }

            gameObject.SetActive(true);
            animator.SetTrigger("Trig-Reset");
        }
    }

    public void NotificationFinished()
    {
        gameObject.SetActive(false);
    }
}

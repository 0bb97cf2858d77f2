/*
 * Fires the configured Animator trigger each time the named notification is posted, from Start
 * onward. It calls RemoveObserver for itself when destroyed.
 */
using UnityEngine;
using UnityEngine.UI;
using PlayFab;
using PlayFab.ClientModels;

[RequireComponent(typeof(Animator))]
public class TriggerAnimationOnNotification : MonoBehaviour
{
    public string notificationName;
    public string triggerName;

    void Start()
    {
        NotificationManager.AddObserver(notificationName, delegate(Notification notification)
        {
            GetComponent<Animator>().SetTrigger(triggerName);
        });
    }

    void OnDestroy()
    {
        NotificationManager.RemoveObserver(this);
    }
}

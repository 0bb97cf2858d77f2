/*
 * A store dialog, opened with a trigger name and an optional headline, that keeps the last
 * purchased catalog item from "purchaseCompleted" notifications. On dismissal it logs that item's
 * id (or null if nothing was bought), runs the completion handler and closes.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using PlayFab.ClientModels;

[RequireComponent(typeof(Canvas))]
public class QuickStoreCanvas : StoreCanvas
{
    [SerializeField]
    private UnityEngine.UI.Text titleLabel;

    string message;
    Action completionHandler;
    CatalogItem item;
    public string trigger;

    /// <summary>
    /// The trigger, message and handler are set right after instantiation, before Start applies the
    /// message.
    /// </summary>
    public static void Show(string trigger, string message = null, Action handler = null)
    {
        GameObject prefab = Resources.Load<GameObject>("Prefabs/QuickStoreCanvas");
        GameObject go = Instantiate(prefab);
        QuickStoreCanvas canvas = go.GetComponent<QuickStoreCanvas>();
        canvas.trigger = trigger;
        canvas.message = message;
        canvas.completionHandler = handler;
    }

    protected override void Start()
    {
        base.Start();

        // Without a message, the title keeps the prefab's text.
        if (message != null)
        {
            titleLabel.text = message;
        }

        NotificationManager.AddObserver("purchaseCompleted", delegate(Notification n) {
            item = n.data as CatalogItem;
        });
    }
        
    void OnDestroy()
    {
        NotificationManager.RemoveObserver(this);
    }

    void StartDismiss()
    {
        GetComponent<Animator>().SetTrigger("Trig-Dismiss");
    }

    public override void Dismiss()
    {
        AnalyticsManager.Log_QuickStore_Result(item == null ? null : item.ItemId);
        if (completionHandler != null)
        {
            completionHandler.Invoke();
        }
        base.Dismiss();
    }
}

/*
 * Instantiates the purchase success prefab from resources and, when dismissed, runs the optional
 * completion handler before the base dismissal. StoreItemButton shows it after a successful
 * purchase.
 */
using System;
using UnityEngine;

public class StorePurchaseSuccessNotification : PresentableCanvas
{
    Action completionHandler;

    public static void Show(Action handler = null)
    {
        GameObject prefab = Resources.Load<GameObject>("Prefabs/StorePurchaseSuccess");
        GameObject go = Instantiate(prefab);
        StorePurchaseSuccessNotification canvas = go.GetComponent<StorePurchaseSuccessNotification>();
        canvas.completionHandler = handler;
    }

    public override void Dismiss()
    {
        if (completionHandler != null)
        {
            completionHandler.Invoke();
        }
        base.Dismiss();
    }
}

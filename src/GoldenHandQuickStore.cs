/*
 * A store dialog that lays out one golden hand purchase card per store item and loads no special
 * offers. Show loads the prefab and keeps a completion handler. Both a purchase and a plain
 * dismissal log a store result (the granted item count, or 0) before running the handler and
 * closing.
 */
using System;
using PlayFab;
using PlayFab.ClientModels;
using UnityEngine;

[RequireComponent(typeof(Canvas))]
public class GoldenHandQuickStore : PresentableStore
{
    Action completionHandler;

    [SerializeField]
    [Header("Prefabs")]
    private RectTransform purchaseCardPrefab;

    public static void Show(Action handler = null)
    {
        var canvas = PresentableGameObject.LoadPrefab<GoldenHandQuickStore>("Prefabs/Dialogs/GoldenHandQuickStore");
        canvas.completionHandler = handler;
    }

    protected override void LoadStoreItems(PlayfabStore store, Action handler)
    {
        for (int i = 0; i < store.items.Count; i++)
        {
            var purchaseCardGO = Instantiate(purchaseCardPrefab);
            var storeItemButton = purchaseCardGO.GetComponent<GoldenHandPurchaseButton>();
            storeItemButton.storeItem = store.items[i];
            purchaseCardGO.SetParent(container, false);
        }
        flowLayout.SizeToFit();
        handler();
    }

    protected override void LoadSpecialOffers(ItemInstance[] specialOffers, Action handler)
    {
        // Completes immediately, so the base class's wait for both loads can finish.
        handler();
    }

    public void Purchased(ItemInstance[] items)
    {
        AnalyticsManager.Log_GoldenHand_StoreResult(items.Length);
        GoldenHandPurchaseSuccessDialog.Show(items);
        _Dismiss();
    }

    public override void Dismiss()
    {
        AnalyticsManager.Log_GoldenHand_StoreResult(0);
        _Dismiss();
    }

    /// <summary>
    /// Calls base.Dismiss directly rather than the override, so a purchase is not followed by a
    /// second result logged as 0.
    /// </summary>
    private void _Dismiss()
    {
        if (completionHandler != null)
        {
            completionHandler.Invoke();
        }

        base.Dismiss();
    }
}

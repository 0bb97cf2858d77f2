/*
 * A store button for a time-limited offer. The offer's custom data names the catalog item actually
 * purchased, which is loaded before the base start and pricing run. The countdown ends at the
 * offer's expiration in UTC. The button removes itself when a consumed-item notification matches
 * its offer's item id, and a successful purchase logs the offer and consumes it.
 */
using System;
using PlayFab;
using PlayFab.ClientModels;
using UnityEngine;

public class StoreSpecialOfferButton : StoreItemButton
{
    [SerializeField]
    private CountdownTimer countdownTimer;

    [NonSerialized]
    public ItemInstance itemInstance;

    protected override void Start()
    {
        CatalogItem offerCatalogItem = PlayFabManager.CatalogItemForOffer(itemInstance);
        OfferCustomData customData = OfferCustomData.Parse(offerCatalogItem.CustomData);
        PlayFabManager.GetDefaultCatalogItem(customData.purchaseItem, delegate (CatalogItem catalogItem) {
            this.catalogItem = catalogItem;
            base.Start();
        });

        countdownTimer.finishTime = itemInstance.Expiration.Value.ToUniversalTime();

        NotificationManager.AddObserver("pfm:itemdInstanceConsumed", delegate(Notification n) {
            ItemInstance item = n.data as ItemInstance;
            if (item.ItemId == itemInstance.ItemId) {
                DestroyObject(gameObject);
            }
        });
    }

    protected override void OnPurchased()
    {
        AnalyticsManager.LogOfferPurchased(source, itemInstance);
        PlayFabManager.ConsumeOffer(itemInstance);
        base.OnPurchased();
    }
}

/*
 * A button for a real-money store item. Start resolves the catalog item from the store item's id
 * unless one was already assigned, then Reload shows the store's price string or a cached price.
 * PurchaseProduct starts an in-app purchase behind an activity overlay and, depending on the
 * result, shows a pending notice, an error or a success notification. It closes the enclosing
 * store on every outcome except an error.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using PlayFab;
using PlayFab.ClientModels;

public class StoreItemButton : MonoBehaviour
{
    public string source;

    [SerializeField]
    protected UnityEngine.UI.Text costLabel;

    [NonSerialized]
    public StoreItem storeItem;

    [NonSerialized]
    public CatalogItem catalogItem;

    /// <summary>
    /// Copied from the store item when it has a display position; otherwise it stays 0.
    /// </summary>
    [NonSerialized]
    public uint displayPosition;

    PresentableStore presentableStore;

    void Awake()
    {
        // Null when the button is not inside a store, in which case purchase outcomes leave no
        // store to close.
        presentableStore = GetComponentInParent<PresentableStore>();
    }

    protected virtual void Start()
    {
        // A preassigned catalog item, as the special offer subclass sets, skips the lookup; with
        // neither item set, nothing is loaded.
        if (catalogItem == null)
        {
            if (storeItem != null)
            {
                if (storeItem.DisplayPosition.HasValue)
                {
                    displayPosition = storeItem.DisplayPosition.Value;
                }
                PlayFabManager.GetDefaultCatalogItem(storeItem.ItemId, delegate (CatalogItem item)
                {
                    catalogItem = item;
                    Reload();
                });
            }
        }
        else
        {
            Reload();
        }
    }

    /// <summary>
    /// Reads the "RM" real-currency price, so the catalog item must be loaded first.
    /// </summary>
    public uint RealMoneyPrice
    {
        get { return catalogItem.RealCurrencyPrices["RM"]; }
    }

    protected virtual void Reload()
    {
        if (costLabel != null)
        {
            // A platform store product, when present, supplies the localized price string;
            // otherwise the cached price for the id is shown.
            StoreProduct product = StoreManager.GetStoreProduct(catalogItem.ItemId);
            if (product == null)
            {
                costLabel.text = StoreManager.GetCachedPrice(catalogItem.ItemId);
            }
            else
            {
                costLabel.text = product.priceString;
            }
        }
    }

    protected void PurchaseProduct(string source, string trigger)
    {
        ActivityOverlay overlay = ActivityOverlay.Show();
        PurchaseManager.MakeInAppPurchase(catalogItem.ItemId, source, trigger, delegate (PurchaseResult result)
        {
            overlay.Dismiss();

            if (result.inProgress)
            {
                InfoDialog.ShowPurchaseInProgress();
                if (presentableStore != null)
                {
                    presentableStore.Dismiss();
                }
            }
            else if (result.isSuccess)
            {
                // OnPurchased runs before the store closes, so subclasses act while it is still
                // open.
                OnPurchased();
                if (presentableStore != null)
                {
                    presentableStore.Dismiss();
                }
                StorePurchaseSuccessNotification.Show();
            }
            else if (result.isError)
            {
                ErrorCanvas.Show(result.ErrorMessage);
            }
            else if (result.isCancelled)
            {
                if (presentableStore != null)
                {
                    presentableStore.Dismiss();
                }
            }
        });
    }

    protected virtual void OnPurchased()
    {
    }

    public virtual void PurchaseProduct()
    {
        PurchaseProduct(source, "StoreButton");
    }

    void OnDestroy()
    {
        NotificationManager.RemoveObserver(this);
    }
}

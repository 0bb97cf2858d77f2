/*
 * Serves as the base for store dialogs that fetch a store by its identifier and fill a container
 * with item buttons and special offer buttons. Subclasses implement the two loaders and call the
 * supplied handler when they finish. Each handler sets a flag and calls ReorderItems, which does
 * nothing until both flags are set. If the store cannot be fetched, an error is shown and the
 * dialog is destroyed.
 */
using System;
using PlayFab;
using PlayFab.ClientModels;
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public abstract class PresentableStore : PresentableCanvas
{
    [SerializeField]
    protected RectTransform container;

    [SerializeField]
    protected string storeIdentifier;

    protected FlowLayout flowLayout;

    bool specialOffersLoaded;
    bool storeItemsLoaded;

    protected List<StoreItemButton> storeItemButtons = new List<StoreItemButton>();
    protected List<StoreSpecialOfferButton> storeSpecialOfferButtons = new List<StoreSpecialOfferButton>();

    protected override void Awake()
    {
        base.Awake();
        // The container must carry a FlowLayout, which subclasses resize after adding items.
        flowLayout = container.GetComponent<FlowLayout>();
    }

    protected virtual void Start()
    {
        // With no identifier, the error is shown but the dialog stays open.
        if (storeIdentifier != null)
        {
            PlayFabManager.GetStore(storeIdentifier, delegate(PlayfabStore store)
            {
                if (store == null)
                {
                    ErrorCanvas.Show("Could not load the store. Please check your network connection and try again.");
                    DestroyObject(gameObject);
                }
                else
                {
                    Debug.LogFormat("Store {0} loaded with {1} items", storeIdentifier, store.items.Count);
                    // Both loads start in the same callback and may finish in either order.
                    LoadSpecialOffers(SpecialOfferManager.ActiveOffers, SpecialOffersLoaded);
                    LoadStoreItems(store, StoreItemsLoaded);
                }
            });
        }
        else
        {
            ErrorCanvas.Show("Could not load the store. Please check your network connection and try again.");
        }
    }

    void SpecialOffersLoaded()
    {
        specialOffersLoaded = true;
        ReorderItems();
    }

    void StoreItemsLoaded()
    {
        storeItemsLoaded = true;
        ReorderItems();
    }

    void ReorderItems()
    {
        if (!storeItemsLoaded) { return; }
        if (!specialOffersLoaded) { return; }

        // With no offers, the items are left in the order they were added.
        if (storeSpecialOfferButtons.Count == 0) { return; }

        // Moving each button to the end in turn leaves the offers in list order, followed by the
        // items, after any other children of the container.
        for (int i = 0; i < storeSpecialOfferButtons.Count; i++)
        {
            storeSpecialOfferButtons[i].transform.SetAsLastSibling();
        }

        for (int i = 0; i < storeItemButtons.Count; i++)
        {
            storeItemButtons[i].transform.SetAsLastSibling();
        }
    }

    protected abstract void LoadStoreItems(PlayfabStore store, Action handler);

    protected abstract void LoadSpecialOffers(ItemInstance[] specialOffers, Action handler);

    StoreItemButton GetCheapestStoreItem()
    {
        StoreItemButton cheapestItem = null;
        foreach (StoreItemButton button in storeItemButtons)
        {
            if (cheapestItem == null || cheapestItem.RealMoneyPrice > button.RealMoneyPrice)
            {
                cheapestItem = button;
            }
        }

        return cheapestItem;
    }
}

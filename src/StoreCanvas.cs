/*
 * The main store dialog. Each regular item loads a prefab from resources named after its item id.
 * Up to two active special offers each load a prefab from an asset bundle named in the offer's
 * custom data. Buttons are added to the container and recorded in the base class lists, so they
 * can be reordered once both loads report back.
 */
using System;
using System.Linq;
using PlayFab;
using PlayFab.ClientModels;
using UnityEngine;
using UnityEngine.UI;
using Newtonsoft.Json;

[RequireComponent(typeof(Canvas))]
public class StoreCanvas : PresentableStore
{
    Action completionHandler;

    public static void Show(Action handler = null)
    {
        var canvas = PresentableGameObject.LoadPrefab<StoreCanvas>("Prefabs/StoreCanvas");
        canvas.completionHandler = handler;
    }

    protected override void LoadStoreItems(PlayfabStore store, Action handler)
    {
        for (int i = 0; i < store.items.Count; i++)
        {
            StoreItem si = store.items[i];
            // The resource path is "Prefabs/Store/" plus the item id, so every store item needs a
            // matching prefab with a StoreItemButton.
            GameObject prefab = Resources.Load<GameObject>("Prefabs/Store/" + si.ItemId);
            GameObject go = Instantiate(prefab);
            StoreItemButton button = go.GetComponent<StoreItemButton>();
            button.storeItem = store.items[i];
            button.transform.SetParent(container, false);
            storeItemButtons.Add(button);
        }
        flowLayout.SizeToFit();
        handler();
    }

    protected override void LoadSpecialOffers(ItemInstance[] specialOffers, Action handler)
    {
        // Only the first two offers are shown. For example, five offers give 2, and an empty array
        // gives 0, so the handler runs at once.
        int offerCount = Mathf.Min(2, specialOffers.Length);

        if (offerCount == 0)
        {
            handler();
        }
        else
        {
            // Bundle loads finish in any order, so this countdown, shared by the callbacks, calls
            // the handler when the last one returns.
            int remaining = offerCount;
            for (int i = 0;  i < offerCount; i++)
            {
                // Copies the index for the callback, because the for loop variable is shared by
                // all iterations and has moved on by the time the callback runs.
                int offerIndex = i;
                CatalogItem catalogItem = PlayFabManager.CatalogItemForOffer(specialOffers[i]);
                // The custom data supplies the bundle key and the prefab path within the bundle.
                var customData = JsonConvert.DeserializeObject<OfferCustomData>(catalogItem.CustomData);
                PlayFabManager.GetAssetBundle(customData.assetBundleKey, delegate(AssetBundle assetBundle) {
                    // A bundle that failed to load is null.
                    GameObject prefab = null;
                    if (assetBundle != null) {
                        Debug.Log(string.Join(", ", assetBundle.GetAllAssetNames()));
                        prefab = assetBundle.LoadAsset<GameObject>(customData.storePrefabPath);
                    }

                    // An offer without its prefab is left out, but still counts towards the handler.
                    if (prefab == null) {
                        Debug.LogErrorFormat("Could not find prefab: {0}", customData.storePrefabPath);
                        if (--remaining <= 0)
                        {
                            handler();
                        }
                        return;
                    }
                    GameObject go = Instantiate(prefab);
                    RectTransform rt = go.GetComponent<RectTransform>();
                    StoreSpecialOfferButton button = go.GetComponent<StoreSpecialOfferButton>();
                    button.itemInstance = specialOffers[offerIndex];
                    // Offer buttons take the store identifier as their purchase source.
                    button.source = storeIdentifier;
                    rt.SetParent(container, false);
                    storeSpecialOfferButtons.Add(button);

                    if (--remaining <= 0)
                    {
                        handler();
                    }

                });
            }
        }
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

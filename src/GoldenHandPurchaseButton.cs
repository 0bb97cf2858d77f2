/*
 * Acts as a purchase card in the golden hand quick store: it fills its labels from the catalog
 * entry and buys its item with the "CN" virtual currency. It locks the parent store's canvas group
 * while a purchase or coin top-up is in progress. The group is unlocked on error or when the coin
 * quick store closes, and on success the granted items are handed to the parent store.
 */
using UnityEngine;
using UnityEngine.UI;
using PlayFab;
using PlayFab.ClientModels;

public class GoldenHandPurchaseButton : MonoBehaviour
{
    private Button button;

    /// <summary>
    /// Set by GoldenHandQuickStore right after instantiation, before Start reads it.
    /// </summary>
    [HideInInspector]
    public StoreItem storeItem;

    [SerializeField]
    private Text titleLabel;

    [SerializeField]
    private Text descriptionLabel;

    [SerializeField]
    private Text costLabel;

    private GoldenHandQuickStore goldenHandQuickStore;

    void Start()
    {
        goldenHandQuickStore = GetComponentInParent<GoldenHandQuickStore>();
        button = GetComponent<Button>();
        PlayFabManager.GetDefaultCatalogItem(storeItem.ItemId, delegate(CatalogItem item) {
            titleLabel.text = item.DisplayName;
            descriptionLabel.text = item.Description;
            // The click listener is added only after the catalog item arrives, so the card cannot
            // be bought before its labels are filled.
            button.onClick.AddListener(PurchaseProduct);
        });
        costLabel.text = storeItem.VirtualCurrencyPrices["CN"].ToString();
    }

    void PurchaseProduct()
    {
        goldenHandQuickStore.canvasGroup.interactable = false;
        int additionalCoinsRequired = PlayFabManager.GetAdditionalCoinsRequired(storeItem);
        // Zero means the balance covers the price. Any other value opens the coin quick store with
        // the shortfall, for example "You need 40 more coins".
        if (additionalCoinsRequired == 0)
        {
            PlayFabManager.PurchaseItem(storeItem.ItemId, (int) storeItem.VirtualCurrencyPrices["CN"], 
                (ItemInstance[] items, string error) => {
                    if (error == null)
                    {
                        SoundManager.PlaySound("purchaseWithCoins");
                        PlayFabManager.GetDefaultCatalogItem(storeItem.ItemId, (CatalogItem item) => {
                            AnalyticsManager.LogSpentCredits(item, "GoldenHandStore", "Buy");
                        });
                        goldenHandQuickStore.Purchased(items);
                    }
                    else
                    {
                        ErrorCanvas.Show(error);
                        goldenHandQuickStore.canvasGroup.interactable = true;
                    }
            });
        }
        else
        {
            QuickStoreCanvas.Show("GoldenHand", "You need " + additionalCoinsRequired + " more coins", delegate {
                goldenHandQuickStore.canvasGroup.interactable = true;
                    });
        }
    }
}

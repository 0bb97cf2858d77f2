using System;
using UnityEngine;
using PlayFab;
using PlayFab.ClientModels;

/// <summary>
/// The purchase button of a timed special offer dialog. It sells the offer's purchase item, shows
/// the time left on the offer, and after a purchase consumes the offer and closes the dialog.
/// </summary>
public class SpecialOffer : StoreItemButton
{
	[SerializeField]
	private CountdownTimer countdownTimer;

	[NonSerialized]
	public ItemInstance itemInstance;

	[NonSerialized]
	public string location;

	protected override void Start()
	{
		AnalyticsManager.LogSpecialOfferPresented();

		if (countdownTimer != null && itemInstance.Expiration.HasValue)
		{
			countdownTimer.finishTime = itemInstance.Expiration.Value.ToUniversalTime();
		}

		OfferCustomData customData = PlayFabManager.GetOfferCustomData(itemInstance);
		PlayFabManager.GetDefaultCatalogItem(customData.purchaseItem, (CatalogItem item) =>
		{
			catalogItem = item;
			base.Start();
		});
	}

	public override void PurchaseProduct()
	{
		PurchaseProduct(location, "SpecialOffer");
	}

	protected override void OnPurchased()
	{
		AnalyticsManager.LogSpecialOfferPurchased(itemInstance);
		AnalyticsManager.LogOfferPurchased(location, itemInstance);
		PlayFabManager.ConsumeOffer(itemInstance);

		TimedSpecialOfferDialog dialog = GetComponentInParent<TimedSpecialOfferDialog>();
		if (dialog != null)
		{
			dialog.Dismiss();
		}
		base.OnPurchased();
	}
}

/*
 * Asks the player to confirm a coin purchase of a catalog item. Show instantiates the prefab and
 * stores the item and handler for Start. Start picks an icon by the item's tags, places a copy
 * where the placeholder was, and fills in the cost and description. CancelPurchase and
 * ConfirmPurchase set confirmed and call Dismiss, which logs Buy or Cancel, passes confirmed to
 * the handler, then closes.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using PlayFab.ClientModels;
using Cribbage;

public class PurchaseConfirmationDialog : PresentableCanvas {
	public RectTransform iconPlaceholder;
	public Text descriptionLabel;
	public Text purchaseAmountLabel;

	[Header("Prefabs")]
	public LeaguePrefab[] leaguePrefabs;
	public GameModePrefab[] gameModePrefabs;
	public RectTransform goldenHandPrefab;

	/// <summary>
	/// Starts false, so any dismissal that does not go through ConfirmPurchase is logged and
	/// reported as a cancel.
	/// </summary>
	private bool confirmed = false;
	CatalogItem item;
	private Action<bool> completionHandler;

	public static void Show(CatalogItem item, Action<bool> handler) {
		var dialogResource = Resources.Load<GameObject>("Prefabs/PurchaseConfirmationDialog");
		var dialogGO = Instantiate(dialogResource);
		var dialog = dialogGO.GetComponent<PurchaseConfirmationDialog>();
		dialog.completionHandler = handler;
		dialog.item = item;
	}

	/// <summary>
	/// Returns the prefab of the first entry matching the item's league, or null when none matches.
	/// </summary>
	private RectTransform FindLeaguePrefab() {
		RectTransform icon = null;
		LeagueType league = PurchaseManager.GetLeagueType(item);
		for (int i = 0; i < leaguePrefabs.Length; i++) {
			var leaguePrefab = leaguePrefabs[i];
			if (leaguePrefab.league == league) {
				icon = leaguePrefab.prefab;
				break;
			}
		}

		return icon;
	}

	/// <summary>
	/// Returns the prefab of the first entry matching the item's game mode, or null when none
	/// matches.
	/// </summary>
	private RectTransform FindGameModePrefab() {
		GameMode gameMode = PurchaseManager.GetGameMode(item);
		RectTransform icon = null;
		for (int i = 0; i < gameModePrefabs.Length; i++) {
			var gameModePrefab = gameModePrefabs[i];
			if (gameModePrefab.gameMode == gameMode) {
				icon = gameModePrefab.prefab;
				break;
			}
		}

		return icon;
	}

	void Start() {
		RectTransform iconPrefab = null;

		var cost = PurchaseManager.GetCoinCost(item);
		purchaseAmountLabel.text = cost.ToString();
		// Tags are checked in this order, and the first one present decides the icon.
		if (item.Tags.Contains("Difficulty")) {
			iconPrefab = FindLeaguePrefab();
			// A difficulty price is per medal, so the label shows the total; for example 100 coins
			// with 3 medals remaining shows 300.
			purchaseAmountLabel.text = (cost * LeagueManager.MedalsRemaining).ToString();
		} else if (item.Tags.Contains("GameMode")) {
			iconPrefab = FindGameModePrefab();
		} else if (item.Tags.Contains("GoldenHand")) {
			iconPrefab = goldenHandPrefab;
		}

		// The copy takes the placeholder's parent, position, scale and rotation.
		var newIcon = Instantiate(iconPrefab);
		newIcon.SetParent(iconPlaceholder.parent, false);
		newIcon.localPosition = iconPlaceholder.localPosition;
		newIcon.localScale = iconPlaceholder.localScale;
		newIcon.localRotation = iconPlaceholder.localRotation;

		DestroyObject(iconPlaceholder.gameObject);
		// The field now points at the new icon, since the placeholder object is destroyed.
		iconPlaceholder = newIcon;
		descriptionLabel.text = item.Description;
	}

	public override void Dismiss() {
		if (confirmed) {
			AnalyticsManager.Log_PurchaseConfirmation_Result(item.ItemId, "Buy");
		} else {
			AnalyticsManager.Log_PurchaseConfirmation_Result(item.ItemId, "Cancel");
		}

		if (completionHandler != null) {
			completionHandler(confirmed);
		}
		base.Dismiss();
	}

	public void CancelPurchase() {
		confirmed = false;
		Dismiss();
	}

	public void ConfirmPurchase() {
		confirmed = true;
		Dismiss();
	}
}

/*
 * Shows a newly unlocked main-menu feature. Show returns false without displaying anything when
 * the item is already unlocked, not available, or its purchase id is bought; otherwise it loads
 * the prefab and returns true. Start places the item's unlock prefab at featureLocation's origin
 * and sets the title.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class MainMenuUnlockedDialog : PresentableCanvas {
	public RectTransform featureLocation;
	public Text titleLabel;

	private UnlockableItem item;
	private Action<bool> completionHandler;

	public static bool Show(string id, Action<bool> handler = null) {
		// Looks up the item by id, then applies the same checks as the overload below.
		return Show(UnlockManager.GetItem(id), handler);
	}

	public static bool Show(UnlockableItem item, Action<bool> handler = null) {
		if (item.Unlocked || ! item.Available || PurchaseManager.IsPurchased(item.purchaseId)) {
			return false;
		}

		var dialog = LoadPrefab<MainMenuUnlockedDialog>("Prefabs/MainMenuUnlockedDialog");
		dialog.item = item;
		dialog.completionHandler = handler;

		return true;
	}

	protected void Start() {
		var featurePrefab = Resources.Load<Transform>(item.unlockPrefabPath);
		var featureOutlet = Instantiate(featurePrefab);

		featureOutlet.SetParent(featureLocation, false);
		featureOutlet.localPosition = Vector3.zero;
		titleLabel.text = item.title;
	}

	public override void Dismiss() {
		// The unlock is recorded before the handler runs, so the handler already sees the item as
		// unlocked.
		UnlockManager.UnlockItem(item.id);
		if (completionHandler != null) {
			completionHandler(true);
		}
		base.Dismiss();
	}
}

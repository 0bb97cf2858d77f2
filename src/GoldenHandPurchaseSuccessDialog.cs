using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using PlayFab.ClientModels;

/// <summary>
/// Shown after golden hands are bought. Its animation calls StartDeal, which deals the bought hands
/// onto the player's golden hand count one at a time.
/// </summary>
public class GoldenHandPurchaseSuccessDialog : PresentableCanvas
{
	public Text countLabel;
	public float dealInterval = 0.2f;

	ItemInstance[] items;

	/// <summary>
	/// Also tells the game that the player's golden hands increased, with or without the prefab.
	/// </summary>
	public static void Show(ItemInstance[] items)
	{
		NotificationManager.PostNotification(null, GoldenHandManager.HandsIncreasedNotification, GoldenHandManager.handsAvailable);

		var dialog = LoadPrefab<GoldenHandPurchaseSuccessDialog>();
		if (dialog != null)
		{
			dialog.items = items;
		}
	}

	int BoughtCount
	{
		get { return items == null ? 0 : items.Length; }
	}

	void Start()
	{
		countLabel.text = Mathf.Max(0, GoldenHandManager.handsAvailable - BoughtCount).ToString();
	}

	public void StartDeal()
	{
		StartCoroutine(Deal());
	}

	IEnumerator Deal()
	{
		int total = GoldenHandManager.handsAvailable;
		for (int count = Mathf.Max(0, total - BoughtCount) + 1; count <= total; count++)
		{
			yield return new WaitForSeconds(dealInterval);
			countLabel.text = count.ToString();
		}
	}
}

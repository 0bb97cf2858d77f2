using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shows a short notice: a feature that needs the network while offline, or a purchase that the
/// store is still processing.
/// </summary>
public class InfoDialog : PresentableCanvas
{
	public Text titleLabel;
	public Text messageLabel;

	string title;
	string message;

	public static void ShowFeatureOffline()
	{
		Show("Offline", "This feature needs an internet connection. Please check your connection and try again.");
	}

	public static void ShowPurchaseInProgress()
	{
		Show("Purchase in progress", "Your purchase is being processed. It will be added to your account as soon as it completes.");
	}

	/// <summary>
	/// Without the prefab the notice is only logged.
	/// </summary>
	static void Show(string title, string message)
	{
		var dialog = LoadPrefab<InfoDialog>();
		if (dialog == null)
		{
			Debug.Log(title + ": " + message);
			return;
		}

		dialog.title = title;
		dialog.message = message;
	}

	void Start()
	{
		titleLabel.text = title;
		messageLabel.text = message;
	}
}

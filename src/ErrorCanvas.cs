using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shows an error message; the handler runs when the player closes it.
/// </summary>
public class ErrorCanvas : PresentableCanvas
{
	public Text messageLabel;

	string message;
	Action completionHandler;

	public static void Show(string message)
	{
		Show(message, null);
	}

	/// <summary>
	/// Without the prefab the message is logged and the handler runs at once.
	/// </summary>
	public static void Show(string message, Action handler)
	{
		var canvas = LoadPrefab<ErrorCanvas>();
		if (canvas == null)
		{
			Debug.LogError(message);
			if (handler != null)
			{
				handler();
			}
			return;
		}

		canvas.message = message;
		canvas.completionHandler = handler;
	}

	void Start()
	{
		messageLabel.text = message;
	}

	public override void Dismiss()
	{
		if (completionHandler != null)
		{
			completionHandler();
		}
		base.Dismiss();
	}
}

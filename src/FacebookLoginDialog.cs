using System;
using UnityEngine;

/// <summary>
/// Offers the Facebook login. Login goes through the Facebook login UI and links the account (via
/// AppController.LoginToFacebook), showing any error; the handler runs when the dialog closes.
/// </summary>
public class FacebookLoginDialog : PresentableCanvas
{
	string source;
	Action completionHandler;

	/// <summary>
	/// Without the prefab nothing is offered and the handler runs at once.
	/// </summary>
	public static void Show(string source, Action handler = null)
	{
		var dialog = LoadPrefab<FacebookLoginDialog>();
		if (dialog == null)
		{
			if (handler != null)
			{
				handler();
			}
			return;
		}

		dialog.source = source;
		dialog.completionHandler = handler;
	}

	/// <summary>
	/// An error keeps the dialog open so the player can try again or cancel.
	/// </summary>
	public void Login()
	{
		AnalyticsManager.Log_Facebook_LoginAccepted();
		canvasGroup.interactable = false;
		var overlay = ActivityOverlay.Show();
		AppController.LoginToFacebook(source, (string error) =>
		{
			overlay.Dismiss();
			if (error != null)
			{
				AnalyticsManager.Log_Facebook_LoginError();
				ErrorCanvas.Show(error);
				canvasGroup.interactable = true;
			}
			else
			{
				Dismiss();
			}
		});
	}

	public void Cancel()
	{
		AnalyticsManager.Log_Facebook_LoginRejected();
		Dismiss();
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

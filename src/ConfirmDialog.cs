using System;
using UnityEngine;

/// <summary>
/// Asks the player to confirm; the handler gets true for Confirm and false for Cancel.
/// </summary>
public class ConfirmDialog : PresentableCanvas
{
	Action<bool> completionHandler;
	bool confirmed;

	/// <summary>
	/// Without the prefab nobody can confirm, so the handler gets false at once.
	/// </summary>
	public static void Show(Action<bool> handler)
	{
		var dialog = LoadPrefab<ConfirmDialog>();
		if (dialog == null)
		{
			if (handler != null)
			{
				handler(false);
			}
			return;
		}

		dialog.completionHandler = handler;
	}

	public void Confirm()
	{
		confirmed = true;
		Dismiss();
	}

	public void Cancel()
	{
		confirmed = false;
		Dismiss();
	}

	public override void Dismiss()
	{
		if (completionHandler != null)
		{
			completionHandler(confirmed);
		}
		base.Dismiss();
	}
}

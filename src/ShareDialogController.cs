using UnityEngine;

/// <summary>
/// A dialog whose share button posts a picture of the screen with the dialog's message to
/// Facebook, and thanks the player when it went through.
/// </summary>
public class ShareDialogController : DialogController
{
	protected virtual string ShareMessage()
	{
		return string.Empty;
	}

	public void Share()
	{
		Texture2D screenShot = new Texture2D(Screen.width, Screen.height);
		screenShot.ReadPixels(new Rect(0, 0, Screen.width, Screen.height), 0, 0);
		screenShot.Apply();

		FacebookManager.ShareScreenShot(ShareMessage(), screenShot, (success) =>
		{
			if (success)
			{
				FacebookThanksForSharingDialog.Show(null);
			}
		});
	}
}

using System;

public class AdUnavailableDialog : PresentableCanvas
{
	Action completionHandler;

	public static void Show(Action handler = null)
	{
		// Uses its own prefab path; a missing prefab leaves dialog null and the assignment fails.
		var dialog = LoadPrefab<AdUnavailableDialog>("Prefabs/AdUnavailable");
		dialog.completionHandler = handler;
	}

	/// <summary>
	/// The handler runs before base destruction and observer removal.
	/// </summary>
	public override void Dismiss()
	{
		if (completionHandler != null)
			completionHandler();

		base.Dismiss();
	}
}

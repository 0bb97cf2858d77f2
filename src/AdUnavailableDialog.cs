using System;

public class AdUnavailableDialog : PresentableCanvas
{
	Action completionHandler;

	public static void Show(Action handler = null)
	{
		// Uses its own prefab path; a missing prefab leaves fp null and the assignment fails.
		var fp = LoadPrefab<AdUnavailableDialog>("Prefabs/AdUnavailable");
		fp.completionHandler = handler;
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

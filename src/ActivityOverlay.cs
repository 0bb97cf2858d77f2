using System;
using UnityEngine;

/// <summary>
/// A busy overlay that blocks the screen while the game waits for a reply; Dismiss removes it.
/// </summary>
public class ActivityOverlay : PresentableCanvas
{
	/// <summary>
	/// Never null: without the prefab a bare overlay stands in, so callers can still dismiss it.
	/// </summary>
	public static ActivityOverlay Show()
	{
		var overlay = LoadPrefab<ActivityOverlay>();
		if (overlay == null)
		{
			overlay = new GameObject("ActivityOverlay", new Type[] { typeof(Canvas) }).AddComponent<ActivityOverlay>();
		}
		return overlay;
	}
}

using UnityEngine;

/// <summary>
/// Presents a gift to the player; what the gift is comes with its prefab.
/// </summary>
public class GiftCollectionDialog : PresentableCanvas
{
	public static void Show()
	{
		LoadPrefab<GiftCollectionDialog>();
	}
}

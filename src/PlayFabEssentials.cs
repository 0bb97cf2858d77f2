using System.Collections.Generic;
using UnityEngine;
using PlayFab;
using PlayFab.ClientModels;

/// <summary>
/// What the offer-validation tool works from: the title's catalog as last loaded, and the asset
/// bundles downloaded for perks, by catalog item id.
/// </summary>
public static class PlayFabEssentials
{
	public static Dictionary<string, AssetBundle> DownloadedAssetBundles = new Dictionary<string, AssetBundle>();

	/// <summary>
	/// A copy of the default catalog; empty until the catalog has been loaded.
	/// </summary>
	public static List<CatalogItem> catalogItemCache
	{
		get
		{
			if (PlayFabDataStore.defaultCatalog == null)
			{
				return new List<CatalogItem>();
			}
			return new List<CatalogItem>(PlayFabDataStore.defaultCatalog);
		}
	}
}

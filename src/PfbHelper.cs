using System;
using UnityEngine;
using Newtonsoft.Json;
using PlayFab;
using PlayFab.ClientModels;

/// <summary>
/// Steps of the offer-validation tool: download a perk offer's asset bundle, check the offer's
/// custom data, and load the perk prefab (the offer's dialog prefab) from the downloaded bundles.
/// </summary>
public static class PfbHelper
{
	/// <summary>
	/// The outcome of a step: its data on success, otherwise the reason it failed.
	/// </summary>
	public class Result<T>
	{
		public bool success;
		public string failureMessage;
		public T successData;

		public static Result<T> Success(T data)
		{
			return new Result<T> { success = true, successData = data };
		}

		public static Result<T> Failure(string message)
		{
			return new Result<T> { success = false, failureMessage = message };
		}
	}

	/// <summary>
	/// The bundle is kept in PlayFabEssentials.DownloadedAssetBundles under the item id; the
	/// handler gets null when the item is unknown, its data is invalid or the download fails.
	/// </summary>
	public static void DownloadAssetBundleForPerk(string itemId, Action<AssetBundle> handler)
	{
		CatalogItem item = PlayFabEssentials.catalogItemCache.Find((CatalogItem i) => i.ItemId == itemId);
		Result<OfferCustomData> check = item == null ? null : ValidatePerk(item);
		if (check == null || !check.success)
		{
			handler(null);
			return;
		}

		PlayFabManager.GetAssetBundle(check.successData.assetBundleKey, (AssetBundle bundle) =>
		{
			if (bundle != null)
			{
				PlayFabEssentials.DownloadedAssetBundles[itemId] = bundle;
			}
			handler(bundle);
		});
	}

	public static Result<OfferCustomData> ValidatePerk(CatalogItem item)
	{
		if (string.IsNullOrEmpty(item.CustomData))
		{
			return Result<OfferCustomData>.Failure(item.ItemId + " has no custom data");
		}

		OfferCustomData data;
		try
		{
			data = OfferCustomData.Parse(item.CustomData);
		}
		catch (JsonException e)
		{
			return Result<OfferCustomData>.Failure(item.ItemId + " has unreadable custom data: " + e.Message);
		}

		if (data == null || string.IsNullOrEmpty(data.assetBundleKey))
		{
			return Result<OfferCustomData>.Failure(item.ItemId + " names no asset bundle");
		}
		if (string.IsNullOrEmpty(data.dialogPrefabPath))
		{
			return Result<OfferCustomData>.Failure(item.ItemId + " names no prefab");
		}
		return Result<OfferCustomData>.Success(data);
	}

	/// <summary>
	/// Searches the downloaded bundles for the prefab and returns a new instance of it.
	/// </summary>
	public static Result<PresentableGameObject> LoadPerkPrefab(OfferCustomData data)
	{
		foreach (AssetBundle bundle in PlayFabEssentials.DownloadedAssetBundles.Values)
		{
			string path = bundle.FindAssetPath(data.dialogPrefabPath);
			if (path == null)
			{
				continue;
			}

			GameObject prefab = bundle.LoadAsset<GameObject>(path);
			if (prefab == null)
			{
				return Result<PresentableGameObject>.Failure("could not load " + path);
			}

			GameObject go = UnityEngine.Object.Instantiate(prefab);
			PresentableGameObject instance = go.GetComponent<PresentableGameObject>();
			if (instance == null)
			{
				UnityEngine.Object.Destroy(go);
				return Result<PresentableGameObject>.Failure(path + " has no PresentableGameObject");
			}
			return Result<PresentableGameObject>.Success(instance);
		}
		return Result<PresentableGameObject>.Failure("no downloaded bundle holds " + data.dialogPrefabPath);
	}
}

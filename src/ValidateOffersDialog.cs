/*
 * Runs a diagnostic pass over cached catalog items whose ids start with "Perk" and lack "TCK",
 * logging into a UI text field. For each item the Start coroutine ensures its asset bundle is
 * present, validates it, loads its perk prefab, inspects its PerkBase component, then releases the
 * instance, prefab and bundle before the next item. Show only hands the type to the inherited
 * LoadPrefab.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using PlayFab;
using PlayFab.ClientModels;

public class ValidateOffersDialog : PresentableCanvas
{
	public static void Show ()
	{
		LoadPrefab<ValidateOffersDialog>();
	}

	[SerializeField]
	UnityEngine.UI.Text testOutput;

	private IEnumerator Start ()
	{
		yield return new WaitForSeconds(2f);

		List<CatalogItem> items = PlayFabEssentials.catalogItemCache;
		foreach (CatalogItem eachItem in items)
		{
			if (eachItem.ItemId.StartsWith("Perk") && !eachItem.ItemId.Contains("TCK"))
			{
				bool assetLoaded = false;
				AssetBundle downloadedBundle = null;
				if (PlayFabEssentials.DownloadedAssetBundles.ContainsKey(eachItem.ItemId))
				{
					Log("Loading item {0}", eachItem.ItemId);
					assetLoaded = true;
				}
				else
				{
					Log("Downloading item {0}", eachItem.ItemId);
					PfbHelper.DownloadAssetBundleForPerk(eachItem.ItemId, (assetBundle) => { downloadedBundle = assetBundle; assetLoaded = true; });
					// Polls every 0.1 s until the download callback sets assetLoaded; nothing else
					// proceeds until then.
					yield return new WaitForSeconds(1f);
					while (assetLoaded == false) yield return new WaitForSeconds(0.1f);
				}

				OfferCustomData parsedPerk;
				var perkValidation = PfbHelper.ValidatePerk(eachItem);
				if (!perkValidation.success)
				{
					Log("  ERROR {0}", perkValidation.failureMessage);
					continue;
				}
				parsedPerk = perkValidation.successData;

				var prefabLoad = PfbHelper.LoadPerkPrefab(parsedPerk);
				if (!prefabLoad.success)
				{
					Log("  ERROR loading Prefab: {0}", prefabLoad.failureMessage);
					continue;
				}
				Log("   prefab loaded");

				PresentableGameObject prefab = prefabLoad.successData;
				if (prefab == null)
				{
					Log("  ERROR instantiating Prefab: {0}", prefabLoad.failureMessage);
					continue;
				}

				var instance = prefab.GetComponent<PerkBase>();
				if (instance == null)
				{
					Log("Perk Prefab has no PerkBase component!");
					continue;
				}

				// PerkCat8 is the only accepted auto-active type; others are logged and skipped.
				// Zero supported game types is reported, but the item still completes.
				var autoActivate = instance as IAutoActive;
				if (autoActivate != null)
				{
					if (!(autoActivate is PerkCat8))
					{
						Log("Unknown IAutoActive perk found! {0}", autoActivate.GetType().Name);
						continue;
					}
					PerkCat8 perkCat8 = autoActivate as PerkCat8;
					if (perkCat8.SupportedGameTypes.Count <= 0)
						Log("RESULT: Cat 8 perk doesn't have supported game types");
					Log("   SupportedGameTypes is {0}", perkCat8.SupportedGameTypes.Count);
				}
				else if (prefab.GetComponent<PerkBase>().isActive)
				{
					Log("   OnStart is: {0}", prefab.GetComponent<PerkBase>().OnStart.ToString());
				}
				Log("   Complete for {0}\n", eachItem.ItemId);

				// Cleanup instance and prefab
				Destroy(instance.gameObject);
				prefab.Unload();
				prefab = null;

				// Cleanup AssetBundle to prepare for next download
				instance = null;
				// Unload(true) also frees objects loaded from the bundle. Items that left the loop
				// through continue skip this release, so only fully checked items are removed from
				// DownloadedAssetBundles here.
				PlayFabEssentials.DownloadedAssetBundles[eachItem.ItemId].Unload(true);
				PlayFabEssentials.DownloadedAssetBundles.Remove(eachItem.ItemId);
				yield return new WaitForSeconds(1f);
			}
		}
		Log("<b>Process Complete.</b>\n\n<b> NOTE:</b> Unable to test " +
			"any CAT 6 perks in automated patch 'server-side' tool");
	}

	/// <summary>
	/// With no arguments, args is an empty array and string.Format still runs, so braces in msg must
	/// form valid format items.
	/// </summary>
	private void Log (string msg, params object[] args)
	{
		// args is null only when a caller passes null explicitly; Log("  ERROR {0}", "x") appends
		// "  ERROR x" plus a newline.
		if (args != null)
			testOutput.text += string.Format(msg, args) + '\n';
		else
			testOutput.text += msg + '\n';
	}
}

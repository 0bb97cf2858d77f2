using UnityEngine;
using System;
using PlayFab;
using PlayFab.ClientModels;
using Newtonsoft.Json;

/// <summary>
/// Dialog prefab for a timed special offer, loaded from an asset bundle named in the offer's
/// catalog custom data; one instance per shown offer.
/// </summary>
public class TimedSpecialOfferDialog : PresentableGameObject
{
  public SpecialOffer specialOffer;

  PlayFab.ClientModels.ItemInstance m_offerItem;
  /// <summary>
  /// Setting this also pushes the item into specialOffer, so the two stay in step.
  /// </summary>
  PlayFab.ClientModels.ItemInstance offerItem
  {
    get
    {
      return m_offerItem;
    }
    set
    {
      m_offerItem = value;
      specialOffer.itemInstance = value;
    }
  }

  string location
  {
    set
    {
      specialOffer.location = value;
    }
  }

  /// <summary>
  /// Returns the first offer whose catalog item has class "TimedSpecialOffer", or null if the store
  /// isn't ready or none qualify.
  /// </summary>
  static PlayFab.ClientModels.ItemInstance firstAvailableOffer
  {
    get
    {
      if (StoreManager.IsReady)
      {
        for (int i = 0; i < PlayFabManager.Offers.Count;  i++)
        {
          var offer = PlayFabManager.Offers [i];
          var catalogItem = PlayFabManager.CatalogItemForOffer (offer);
          if (catalogItem != null)
          {
            if (catalogItem.Tags.Contains ("test"))
            {
              Debug.LogWarning ("Skipping test offer");
              // Offers tagged "test" are removed from the offer list, so they are skipped on later
              // lookups too.
              PlayFabManager.RemoveOffer (offer);
            }
            else if (catalogItem.ItemClass != "TimedSpecialOffer")
            {
              Debug.LogWarning ("Skipping unsupported offer");
            }
            else
            {
              return offer;
            }
          }
        }
      }
      return null;
    }
  }

  /// <summary>
  /// Stored under a PlayFab key; MinValue when unset, so the first popup is never blocked by the
  /// time check.
  /// </summary>
  static DateTime nextDisplayDate
  {
    get
    {
      if (PlayFabManager.HasValue ("tso:previousPopupDate"))
      {
        return PlayFabManager.GetObjectValue<DateTime> ("tso:previousPopupDate");
      }
      return DateTime.MinValue;
    }

    set
    {
      PlayFabManager.SetObjectValue ("tso:previousPopupDate", value);
    }
  }

  /// <summary>
  /// Rate-limited entry point: at most one popup per hour, and the clock only moves on when a popup
  /// was actually started.
  /// </summary>
  public static bool ShowPopup (string location, Action<bool> handler = null)
  {
    bool showing = false;
    if (DateTime.UtcNow > nextDisplayDate)
    {
      showing = Show (location, handler);
      if (showing)
      {
        nextDisplayDate = DateTime.UtcNow + TimeSpan.FromHours (1.0);
      }
    }
    return showing;
  }


  /// <summary>
  /// Picks the first available offer; with none, the handler gets false and nothing shows.
  /// </summary>
  public static bool Show (string location, Action<bool> handler = null)
  {
    var offer = firstAvailableOffer;
    return Show (location, offer, handler);
  }

  /// <summary>
  /// Returns true once the download is requested, before the prefab exists; a failed load later
  /// reports false through the handler instead.
  /// </summary>
  public static bool Show (string location, PlayFab.ClientModels.ItemInstance offer, Action<bool> handler = null)
  {
    if (offer == null)
    {
      if (handler != null)
      {
        handler (false);
      }
      return false;
    }

    var catalogItem = PlayFabManager.CatalogItemForOffer (offer);
    var customData = JsonConvert.DeserializeObject<OfferCustomData> (catalogItem.CustomData);

    PlayFabManager.GetAssetBundle (customData.assetBundleKey,
                                  (assetBundle) =>
      {
        Debug.Log ("TimedSpecialOfferDialog.Start: Download Finished");

        // Counted as a view even if the prefab then fails to load.
        PlayFabUserSettings.IncrementSpecialOfferViews (offer);

        GameObject prefab = null;
        if (assetBundle != null)
        {
          var assetPath = assetBundle.FindAssetPath (customData.dialogPrefabPath);
          if (assetPath != null)
          {
            prefab = assetBundle.LoadAsset<GameObject> (assetPath);
          }
          else
          {
            Debug.LogErrorFormat ("Could not load special offer prefab: {0}", customData.dialogPrefabPath);
          }
        }

        if (prefab != null)
        {
          var go = Instantiate (prefab);
          var controller = go.GetComponent<TimedSpecialOfferDialog> ();
          controller.offerItem = offer;
          controller.location = location;
          controller.completionHandler = handler;
        }
        else if (handler != null)
        {
          handler (false);
        }
      });

    return true;
  }

  private Action<bool> completionHandler;

  public void OnUserDismissed ()
  {
    Dismiss ();
  }

  /// <summary>
  /// Dismissing always reports true to the handler, before the base dismissal runs.
  /// </summary>
  public override void Dismiss ()
  {
    if (completionHandler != null)
    {
      completionHandler (true);
    }
    base.Dismiss ();
  }
}

using UnityEngine;
using System;

/// <summary>
/// Offers a double-XP perk in exchange for watching a rewarded ad.
/// </summary>
public class XPBonusTimedOfferDialog : PresentableCanvas
{
  const string BonusPerkId = "perk.offer.xp.double";
  /// <summary>
  /// Two days in seconds: 60 * 60 * 24 * 2 = 172800.
  /// </summary>
  const float kTimeThreshold = 60 * 60 * 24 * 2;

  /// <summary>
  /// All checks must pass and a rewarded ad must be available; the first session never shows the
  /// offer.
  /// </summary>
  static bool ShouldShowOffer
  {
    get
    {
      if (SessionManager.IsFirstSession)
      {
        Debug.Log ("Is not first session");
        return false;
      }

      if (!AppController.TimedXPBonusEnabled)
      {
        Debug.Log ("Bonus is not enabled");
        return false;
      }

      if (PerkManager.ActivePerkWithId (BonusPerkId) != null)
      {
        Debug.Log ("Active perk");
        return false;
      }

      if (!IsValidSession)
      {
        Debug.Log ("Is not valid session");
        return false;
      }

      if (!IsValidTimeFrame)
      {
        Debug.Log ("Is not valid time frame");
        return false;
      }

      return AdManager.HasIncentivizedAd (AdManager.RewardedAdLocation.XPBonusOffer);
    }
  }

  /// <summary>
  /// True until a next-session mark is stored, then only once SessionCount reaches it.
  /// </summary>
  static bool IsValidSession
  {
    get
    {
      var val = StorageManager.LocalValue ("nextBonusOfferSession");
      if (val == null)
      {
        return true;
      }
      long nextSession = (long)val;
      return nextSession <= SessionManager.SessionCount;
    }
  }


  /// <summary>
  /// True when no timestamp is stored or more than two days have passed since the last dismissal.
  /// </summary>
  static bool IsValidTimeFrame
  {
    get
    {
      var val = StorageManager.LocalValue ("lastBonusOfferTimeStamp");
      if (val == null)
      {
        return true;
      }
      DateTime prevDate = (DateTime)val;
      return (DateTime.UtcNow - prevDate).TotalSeconds > kTimeThreshold;
    }
  }

  public static void Reset ()
  {
    StorageManager.SetLocalValue ("nextBonusOfferSession", null);
    StorageManager.SetLocalValue ("lastBonusOfferTimeStamp", null);
  }

  /// <summary>
  /// Sets both marks so the session and time checks pass right away.
  /// </summary>
  public static void SetupForTest ()
  {
    StorageManager.SetLocalValue ("nextBonusOfferSession", SessionManager.SessionCount - 1);
    var diff = TimeSpan.FromSeconds (kTimeThreshold);
    var prevDate = DateTime.UtcNow.Subtract (diff);
    StorageManager.SetLocalValue ("lastBonusOfferTimeStamp", prevDate);
  }

  Action<bool> completionHandler;

  /// <summary>
  /// Returns false without loading anything when the offer should not show.
  /// </summary>
  public static bool Show (Action<bool> handler = null)
  {
    if (!ShouldShowOffer)
    {
      return false;
    }

    var controller = LoadPrefab<XPBonusTimedOfferDialog> ("Prefabs/XPBonusTimedOfferDialog");
    controller.completionHandler = handler;

    return true;
  }


  void Start ()
  {
  }

  /// <summary>
  /// Declining pushes the next offer five sessions ahead and restarts the two-day window.
  /// </summary>
  public override void Dismiss ()
  {
    if (completionHandler != null)
    {
      completionHandler (false);
    }

    // set the next offer session
    var nextSession = SessionManager.SessionCount + 5;
    StorageManager.SetLocalValue ("nextBonusOfferSession", nextSession);
    StorageManager.SetLocalValue ("lastBonusOfferTimeStamp", DateTime.UtcNow);
    AnalyticsManager.Log_Offer_TimedXPBoostResult (false);

    base.Dismiss ();
  }

  /// <summary>
  /// The handler gets whether the ad succeeded. The session mark is cleared only on success, and
  /// the dialog is destroyed without calling Dismiss, so the decline bookkeeping is skipped.
  /// </summary>
  public void ShowAd ()
  {

    AdManager.ShowIncentivizedAd (AdManager.RewardedAdLocation.XPBonusOffer, (success, reward) =>
    {
      Debug.Log ("Rewarded video complete: " + success);
      if (success)
      {
        PerkManager.ActivatePerk (BonusPerkId);
        StorageManager.SetLocalValue ("nextBonusOfferSession", null);
      }
      if (completionHandler != null)
      {
        completionHandler (success);
      }
      AnalyticsManager.Log_Offer_TimedXPBoostResult (true);

      Destroy (gameObject);
    });

  }
}

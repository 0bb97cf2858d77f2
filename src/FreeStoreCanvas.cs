/*
 * Shows a free-rewards dialog whose three XP bonus buttons and coin offer each trigger a rewarded
 * video ad. ShowPopup allows display only when no XP bonus perk is active and enough sessions have
 * passed since the session stored under a local key. Show loads the prefab and stores a completion
 * handler, which Dismiss invokes. Once started, the canvas records the current session, sets
 * button states from the perk's remaining time, and recomputes them on perk notifications. Each ad
 * callback builds a reward, shows it for collection on success and logs the outcome, and the count
 * of rewarded videos displayed is reported on dismissal.
 */
using System;
using UnityEngine;
using PlayFab.ClientModels;

public class FreeStoreCanvas : PresentableCanvas
{
    [SerializeField]
    private FreeButton[] xpBonusButtons;

    [SerializeField]
    [Header("Coin Offer Elements")]
    private RectTransform coinOffersTitle;

    [SerializeField]
    private RectTransform coinOfferButton;

    [SerializeField]
    private RectTransform moreCoinOffersButton;

    [SerializeField]
    private RectTransform coinOffersSection;

    /// <summary>
    /// Set by Show right after the prefab is loaded, and run once by Dismiss.
    /// </summary>
    Action completionHandler;
    /// <summary>
    /// Incremented on each "rewardedVideoDisplayed" notification received while this canvas
    /// observes, and passed to analytics on dismissal.
    /// </summary>
    int viewCount;

    public static bool ShouldPopup
    {
        get
        {
            // A popup is due only when no XP bonus perk is active and either no session is stored
            // (0) or at least three sessions have passed since the last display. For example, a
            // stored 5 with a current count of 7 gives 2, so there is no popup, while a count of 8
            // gives 3 and shows it.
            return XPBonusPerk == null && (lastSessionDisplayed == 0 || SessionManager.SessionCount - lastSessionDisplayed >= 3);
        }
    }

    /// <summary>
    /// Returns false without showing anything when ShouldPopup is false. Otherwise it shows the
    /// canvas and returns true at once, before the canvas is dismissed; the handler receives true
    /// only when the canvas's completion runs.
    /// </summary>
    public static bool ShowPopup(Action<bool> handler = null)
    {
        if (!ShouldPopup)
        {
            return false;
        }

        FreeStoreCanvas.Show(() =>
        {
            if (handler != null)
            {
                handler(true);
            }
        });

        return true;
    }

    public static void Show(Action handler = null)
    {
        var canvas = PresentableGameObject.LoadPrefab<FreeStoreCanvas>("Prefabs/Dialogs/FreeStoreCanvas");
        canvas.completionHandler = handler;
    }

    /// <summary>
    /// Persists the session count across launches under a local storage key. A null stored value
    /// converts to 0, which ShouldPopup reads as never displayed.
    /// </summary>
    static int lastSessionDisplayed
    {
        get { return Convert.ToInt32(StorageManager.LocalValue("fsc:lastSessionDisplayed")); }
        set { StorageManager.SetLocalValue("fsc:lastSessionDisplayed", value); }
    }

    void Start()
    {
        // Recording the session here, when the canvas is displayed, restarts the three-session gap
        // checked by ShouldPopup.
        lastSessionDisplayed = (int)SessionManager.SessionCount;
        UpdateButtons();
        UpdateCoinOffers();

        // Button states depend on the perk's remaining time, so they are recomputed whenever a
        // perk is created or its expiry changes.
        NotificationManager.AddObserver("perk:created", delegate(Notification n)
        {
            UpdateButtons();
        });

        NotificationManager.AddObserver("perk:expiryChanged", delegate(Notification n)
        {
            UpdateButtons();
        });

        NotificationManager.AddObserver("rewardedVideoDisplayed", delegate(Notification n)
        {
            viewCount++;
        });
    }

    /// <summary>
    /// Visibility is fixed: the title, the section and the single offer button are shown, and the
    /// button for more offers is hidden.
    /// </summary>
    void UpdateCoinOffers()
    {
        coinOffersTitle.gameObject.SetActive(true);
        coinOffersSection.gameObject.SetActive(true);
        coinOfferButton.gameObject.SetActive(true);
        moreCoinOffersButton.gameObject.SetActive(false);
    }

    void UpdateButtons()
    {
        // With no perk, only the first button is available. Each higher tier becomes available
        // once the tier below it is active, and lower tiers are disabled.
        ActivePerk perk = XPBonusPerk;

        if (perk == null)
        {
            xpBonusButtons[0].state = FreeButton.State.Available;
            xpBonusButtons[1].state = FreeButton.State.Unavailable;
            xpBonusButtons[2].state = FreeButton.State.Unavailable;
        }
        else
        {
            // Under 2 hours remaining means tier 1, under 4 tier 2, otherwise tier 3.
            double hoursRemaining = perk.HoursRemaining;
            // For example, 3.0 hours fails this test and passes the next one, so the first button
            // is disabled, the second is shown as activated and the third is offered.
            if (hoursRemaining < 2)
            {
                xpBonusButtons[0].state = FreeButton.State.Activated;
                xpBonusButtons[1].state = FreeButton.State.Available;
                xpBonusButtons[2].state = FreeButton.State.Unavailable;
            }
            else if (hoursRemaining < 4)
            {
                xpBonusButtons[0].state = FreeButton.State.Disabled;
                xpBonusButtons[1].state = FreeButton.State.Activated;
                xpBonusButtons[2].state = FreeButton.State.Available;
            }
            else
            {
                xpBonusButtons[0].state = FreeButton.State.Disabled;
                xpBonusButtons[1].state = FreeButton.State.Disabled;
                xpBonusButtons[2].state = FreeButton.State.Activated;
            }
        }
    }

    /// <summary>
    /// Looked up fresh on every access, so ShouldPopup and UpdateButtons both see the current perk;
    /// callers treat null as no active XP bonus perk.
    /// </summary>
    static ActivePerk XPBonusPerk
    {
        get { return PerkManager.ActivePerkWithId("perk.offer.xp.double"); }
    }

    /// <summary>
    /// Logs the number of rewarded videos seen before running the completion handler and then the
    /// base dismissal.
    /// </summary>
    public override void Dismiss()
    {
        AnalyticsManager.Log_FreeStore_Dismissed(viewCount);

        if (completionHandler != null)
        {
            completionHandler.Invoke();
        }

        base.Dismiss();
    }

    /// <summary>
    /// The three XP ad methods share the XPBonusOffer ad location and differ only in the reward
    /// amount: 2, 4 and 12 for the first, second and third buttons. If no ad is ready, the
    /// unavailable-ad dialog is shown instead.
    /// </summary>
    public void ShowXPAd1()
    {
        Debug.Log("ShowXPAd1");
        if (AdManager.HasIncentivizedAd(AdManager.RewardedAdLocation.XPBonusOffer))
        {
            AdManager.ShowIncentivizedAd(AdManager.RewardedAdLocation.XPBonusOffer, delegate(bool success, int amount)
            {
                // The reward is built before success is checked, so analytics logs it for failed
                // views as well.
                var reward = new XPBonusReward(2);

                if (success)
                {
                    Debug.LogFormat("XP 1 Success: {0}", amount);
                    CollectRewardCanvas.Show(reward);
                }
                else
                {
                    Debug.LogError("Something failed presenting XP Video Ad 1");
                }

                AnalyticsManager.Log_VideoWatched(reward, success);
            });
        }
        else
        {
            AdUnavailableDialog.Show();
        }
    }

    public void ShowXPAd2()
    {
        Debug.Log("ShowXPAd2");
        if (AdManager.HasIncentivizedAd(AdManager.RewardedAdLocation.XPBonusOffer))
        {
            AdManager.ShowIncentivizedAd(AdManager.RewardedAdLocation.XPBonusOffer, delegate(bool success, int amount)
            {
                var reward = new XPBonusReward(4);

                if (success)
                {
                    Debug.LogFormat("XP 2 Success: {0}", amount);
                    CollectRewardCanvas.Show(reward);
                }
                else
                {
                    Debug.LogError("Something failed presenting XP Video Ad 2");
                }

                AnalyticsManager.Log_VideoWatched(reward, success);
            });
        }
        else
        {
            AdUnavailableDialog.Show();
        }
    }

    public void ShowXPAd3()
    {
        Debug.Log("ShowXPAd3");
        if (AdManager.HasIncentivizedAd(AdManager.RewardedAdLocation.XPBonusOffer))
        {
            AdManager.ShowIncentivizedAd(AdManager.RewardedAdLocation.XPBonusOffer, delegate(bool success, int amount)
            {
                var reward = new XPBonusReward(12);

                if (success)
                {
                    Debug.LogFormat("XP 3 Success: {0}", amount);
                    CollectRewardCanvas.Show(reward);
                }
                else
                {
                    Debug.LogError("Something failed presenting XP Video Ad 3");
                }

                AnalyticsManager.Log_VideoWatched(reward, success);
            });
        }
        else
        {
            AdUnavailableDialog.Show();
        }
    }

    public void ShowCoinsAd()
    {
        if (AdManager.HasIncentivizedAd(AdManager.RewardedAdLocation.Coins))
        {
            AdManager.ShowIncentivizedAd(AdManager.RewardedAdLocation.Coins, delegate(bool success, int amount)
            {
                // Unlike the XP offers, the coin amount comes from the ad callback rather than a
                // fixed value.
                var reward = new CoinReward(amount);

                if (success)
                {
                    Debug.LogFormat("Coin Ad Success: {0}", amount);
                    CollectRewardCanvas.Show(reward);
                }
                else
                {
                    Debug.LogError("Something failed presenting Coins Video Ad");
                }

                AnalyticsManager.Log_VideoWatched(reward, success);
            });
        }
        else
        {
            AdUnavailableDialog.Show();
        }
    }
}

/*
 * Decides when to ask the player for a store review. Notifications registered in Start mark a
 * pending prompt and record the event that caused it. ShowReview later shows the prompt only if
 * every gate in IsEnabled and ShouldShowReview passes. All state lives in StorageManager local
 * values, so counts, the unhappy flag and the reviewed marker carry across sessions. The player's
 * choice updates that state and is logged with the trigger name.
 */
using System;
using UnityEngine;

public class ReviewManager : MonoBehaviour
{
    const string LastReviewedVersionKey = "rm:lastReviewedVersion";

    #region - Unity

    void Start()
    {
        // On the first launch of a 1.4.2 build after an upgrade, all review state is cleared, so
        // earlier refusals and reviews no longer block prompts.
        if (!SessionManager.IsFirstSession && SessionManager.IsNewVersion) {
            if (SystemInfoManager.BundleVersion.StartsWith("1.4.2")) {
                UserIsUnhappy = false;
                DeclinedCount = 0;
                LastLevelDisplayed = 0;
                // The setter ignores its value and always stores null, which clears the reviewed
                // marker.
                hasReviewed = false;
            }
        }

        // An unhappy player gets no observers at all, so no trigger can be recorded in this
        // session.
        if (UserIsUnhappy) return;

        NotificationManager.AddObserver("ChallengeCollected", (n) => {
            if (!IsEnabled) return;

            TriggerEventOccurred("MedalCollected");
        });

        NotificationManager.AddObserver("LevelUpdated", (n) => {
            if (!IsEnabled) return;

            // A random roll marks a prompt on only about one level-up in four.
            if(UnityEngine.Random.Range(0f, 1f) <= 0.25f) {
                TriggerEventOccurred("LevelUp");
            }

        });

        NotificationManager.AddObserver("FreeStoreAdWatched", (n) => {
            if (!IsEnabled) return;

            TriggerEventOccurred("WatchedVideoAd");
        });

        NotificationManager.AddObserver(PurchaseManager.PurchaseCompletedNotification, (n) => {
            if (!IsEnabled) return;

            // Only notifications whose data is a StoreProduct count as an in-app purchase trigger.
            if (n.data is StoreProduct) {
                TriggerEventOccurred("PurchasedIAP");
            }
        });
    }

    #region - Triggers

    /// <summary>
    /// Shared gate for recording triggers and for showing: the player is not unhappy, is at level 4
    /// or higher, and has fewer than 4 Later choices.
    /// </summary>
    static bool IsEnabled { get {
        if (UserIsUnhappy) return false;
        if (LevelManager.level < 4) return false;
        if (DeclinedCount >= 4) return false;
            return true;
        } }

    static bool ShowOnNextOpportunity {
        get { return StorageManager.LocalValue<bool>("rm:showNow"); }
        set { StorageManager.SetLocalValue("rm:showNow", value); }
    }

    static bool UserIsUnhappy {
        get { return StorageManager.LocalValue<bool>("rm:userUnhappy"); }
        set { StorageManager.SetLocalValue("rm:userUnhappy", value); }
    }

    public static int DeclinedCount {
        // Convert.ToInt32 turns a missing (null) stored value into 0.
        get { return Convert.ToInt32(StorageManager.LocalValue("rm:laterCount")); }
        set { StorageManager.SetLocalValue("rm:laterCount", value); }
    }

    public static int LastLevelDisplayed {
        get { return Convert.ToInt32(StorageManager.LocalValue("rm:lastLevelDisplayed")); }
        set { StorageManager.SetLocalValue("rm:lastLevelDisplayed", value); }
    }

    public static string TriggerName {
        get {
            String name = StorageManager.LocalValue<String>("rm:triggerName");
            // Unset names read as "Unknown", so results logged after the name was cleared still
            // carry a label.
            if (name == null) name = "Unknown";
            return name;
        }
        set { StorageManager.SetLocalValue("rm:triggerName", value); }
    }

    /// <summary>
    /// Overwrites any earlier pending trigger, so only the latest event's name is logged with the
    /// prompt.
    /// </summary>
    void TriggerEventOccurred(String triggerName) {
        ShowOnNextOpportunity = true;
        TriggerName = triggerName;
    }



    #endregion
    #endregion

    #region - Constants

    /// <summary>
    /// Only Amazon, Google Play and iOS builds have a review address. Any other platform throws
    /// NotSupportedException when the Now choice reads this.
    /// </summary>
    static string ReviewURL {
        get {
            if (SystemInfoManager.IsAmazonStore) { return "amzn://apps/android?p=com.example.cardgame"; }
            if (SystemInfoManager.IsGooglePlay) { return "market://details?id=com.example.cardgame"; }
            if (SystemInfoManager.IsBuildIOS) { return "http://itunes.apple.com/WebObjects/MZStore.woa/wa/viewContentsUserReviews?id=000000000&pageNumber=0&sortOrdering=2&type=Purple+Software&mt=8"; }
            throw new NotSupportedException();
        }
    }

    static string SurveyURL { get { return "https://www.surveymonkey.com/r/EXAMPLE"; } }
    #endregion

    #region - Reviews

    static bool isReviewSupported { get { return SystemInfoManager.IsRuntimePlatform(RuntimePlatform.Android, RuntimePlatform.IPhonePlayer); } }

    public static bool hasReviewed {
        // Any stored value counts as reviewed; the Now choice stores the bundle version here.
        get { return StorageManager.LocalValue(LastReviewedVersionKey) != null; }
        private set {
            StorageManager.SetLocalValue(LastReviewedVersionKey, null);
        }
    }

    static bool ShouldShowReview { get {
            if (!IsEnabled) return false;
            // Only after a trigger since the last prompt.
            if (!ShowOnNextOpportunity) return false;
            // Allows at most one prompt per player level, because ShowReview records the level it
            // showed at.
            if (LastLevelDisplayed == LevelManager.level) return false;
            if (hasReviewed) return false;
            return true;
        } }

    /// <summary>
    /// Leaves the unhappy flag and the last displayed level unchanged.
    /// </summary>
    public static void Reset() {
        DeclinedCount = 0;
        StorageManager.SetLocalValue(LastReviewedVersionKey, null);
    }

    /// <summary>
    /// Returns false without showing anything when a gate fails, and true as soon as the canvas is
    /// shown; the choice arrives later through the canvas callback. The level and the cleared
    /// pending flag are saved before showing, so whatever the player picks, the prompt won't repeat
    /// on this level.
    /// </summary>
    public static bool ShowReview(Action<bool> completionHandler = null) {
        if (!ShouldShowReview) return false;

        LastLevelDisplayed = LevelManager.level;
        ShowOnNextOpportunity = false;

        ReviewMeCanvas.Show((ReviewMeCanvas.ReviewResult result) => {
            switch (result) {
                case ReviewMeCanvas.ReviewResult.Now:
                    Application.OpenURL(ReviewURL);
                    StorageManager.SetLocalValue(LastReviewedVersionKey, SystemInfoManager.BundleVersion);
                    AnalyticsManager.Log_ReviewResult(TriggerName, "PositiveClick");
                    TriggerName = null;
                    break;
                case ReviewMeCanvas.ReviewResult.Later:
                    // The fourth Later brings DeclinedCount to 4, which keeps IsEnabled false
                    // until Reset.
                    DeclinedCount++;
                    AnalyticsManager.Log_ReviewResult(TriggerName, "PositiveDismiss");
                    TriggerName = null;
                    break;
                case ReviewMeCanvas.ReviewResult.Survey:
                    var request = WebViewRequest.GetRequest(SurveyURL);
                    WebView.Show(request, () => {
                        // In the survey case the completion handler runs here, when the web view
                        // closes, and not after the switch.
                        if (completionHandler != null) completionHandler(true);
                    });
                    AnalyticsManager.Log_ReviewResult(TriggerName, "NegativeClick");
                    TriggerName = null;
                    UserIsUnhappy = true;
                    return;
                case ReviewMeCanvas.ReviewResult.DeclinedSurvey:
                    // Declining the survey also marks the player unhappy, which blocks prompts and
                    // stops Start from registering observers from then on.
                    UserIsUnhappy = true;
                    AnalyticsManager.Log_ReviewResult(TriggerName, "NegativeDismiss");
                    TriggerName = null;
                    break;
            }
            if (completionHandler != null) completionHandler(true);
        });
        return true;
    }
    #endregion
}

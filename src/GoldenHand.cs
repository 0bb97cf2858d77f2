using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Tutorial dialog for the golden hand
/// </summary>
public class GoldenHandTutorialDialog : PresentableCanvas {

    /// <summary>
    /// Clicking this transform will dismiss the dialog
    /// </summary>
    public Transform dismissClickArea;

    /// <summary>
    /// Called after the tutorial is dismissed
    /// </summary>
    private Action completionHandler;

    /// <summary>
    /// Whether this dialog has been shown or not
    /// </summary>
    public static bool HasShownTutorial {
        get {
            // This key is shared with the setter; changing it makes every player see the tutorial
            // again.
            return StorageManager.LocalFlag("gh_tut_shown");
        }
        set {
            StorageManager.SetLocalFlag("gh_tut_shown", value);
        }
    }


    /// <summary>
    /// Show the golden hand tutorial dialog, if it has not been shown yet for this player
    /// </summary>
    public static void Show(Action handler = null) {
        // When the tutorial is skipped the handler runs at once, so callers continue their flow
        // either way.
        if (!GoldenHandManager.IsUnlocked || HasShownTutorial) {
            if (handler != null) {
                handler();
            }
            return;
        }

        var dialog = LoadPrefab<GoldenHandTutorialDialog>("Prefabs/GoldenHandTutorialDialog");
        dialog.completionHandler = handler;
    }


    // Use this for initialization
    private void Start () {
        // The flag is set as soon as the dialog starts, so the tutorial is not shown again even if
        // it is never dismissed.
        HasShownTutorial = true;
	}

    /// <summary>
    /// Called after the animation has looped, so we can dismiss the dialog
    /// </summary>
    public void HasLooped() {
        dismissClickArea.gameObject.SetActive(true);
    }

    /// <summary>
    /// Dismiss the dialog, and invoke completion handler
    /// </summary>
    public override void Dismiss() {
        if (completionHandler != null) {
            completionHandler();
        }

        HasShownTutorial = true;
        base.Dismiss();
    }
}

/// <summary>
/// Dialog for when player has unlocked the golden hand
/// </summary>
public class GoldenHandUnlockedDialog : PresentableCanvas {

    /// <summary>
    /// Called after the dialog is dismissed
    /// </summary>
    private Action completionHandler;

    /// <summary>
    /// Show the unlocked dialog, if not already unlocked
    /// </summary>
    public static void Show(Action handler = null) {
        // Once unlocked, the dialog is skipped and Unlock is not called again.
        if (GoldenHandManager.IsUnlocked) {
            if (handler != null) {
                handler();
            }
            return;
        }

        var dialog = LoadPrefab<GoldenHandUnlockedDialog>("Prefabs/GoldenHandUnlockedDialog");
        dialog.completionHandler = handler;
    }

    /// <summary>
    /// Dismiss the dialog, and invoke completion handler
    /// </summary>
    public override void Dismiss() {
        // Unlocking before the handler runs means a handler that calls
        // GoldenHandTutorialDialog.Show sees the power as unlocked, so the tutorial appears
        // instead of being skipped.
        GoldenHandManager.Unlock();

        if (completionHandler != null) {
            completionHandler();
        }

        base.Dismiss();
    }
}

using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Dialog that appears when we detect that Facebook token is no longer valid.
/// </summary>
public class ResetDialog : PresentableCanvas {
    // Completion action: Bool param denotes whether the user cancelled or confirmed a reset.
    private Action<bool> completionHandler;

    /// <summary>
    /// Show the dialog.
    /// </summary>
    /// <param name="handler">completion handler.</param>
    public static void Show(Action<bool> handler = null) {
        // Loads without a null check; a missing prefab makes the Instantiate call fail.
        GameObject prefab = Resources.Load<GameObject>("Prefabs/ResetDialog");
        GameObject go     = Instantiate(prefab);
        ResetDialog dialog       = go.GetComponent<ResetDialog>();
        dialog.completionHandler = handler;
    }

    /// <summary>
    /// Reset the local Facebook data.
    /// </summary>
    public void Reset() {
        // Reset only dismisses after the confirm dialog returns true; cancelling leaves this
        // dialog open.
        ConfirmDialog.Show((bool confirmed) => {
            if (confirmed) {
                // Reset reports true to the handler, a retry that logs in reports false, so the
                // bool does not mean login success.
                Dismiss(success: true);
                AnalyticsManager.Health_FB_Login_InvalidTokenDialog("Reset");
            }
        });
    }

    /// <summary>
    /// Try again to connect the Facebook account.
    /// </summary>
    public void TryAgain() {
        AnalyticsManager.Health_FB_Login_InvalidTokenDialog("TryAgain");
        FacebookManager.ShowLoginUI((result) => {
            // Cancel leaves the dialog open so the user can pick Reset or try again.
            if (result.IsCancelled) {
                AnalyticsManager.Health_FB_Login_InvalidTokenDialog_Retry("Cancelled");
            }
            else if (result.IsError) {
                AnalyticsManager.Health_FB_Login_InvalidTokenDialog_Retry(result.error.code.ToString());
                // Errors also keep the dialog open; only the error canvas is shown on top.
                ErrorCanvas.Show(result.ErrorMessage, null);
            }
            else {
                // Success.
                AnalyticsManager.Health_FB_Login_InvalidTokenDialog_Retry("Success");
                Dismiss(success: false);
            }
        });
    }

    /// <summary>
    /// Dismiss the canvas and execute the completion handler.
    /// </summary>
    /// <param name="success">True if the Facebook account is successfully connected.</param>
    public void Dismiss(bool success) {
        // The handler runs before the object is destroyed, so it may still read this dialog.
        if (completionHandler != null)
            completionHandler(success);
        Dismiss();
    }    
}

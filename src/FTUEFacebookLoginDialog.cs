using UnityEngine;

/// <summary>
/// First-run prompt offering Facebook login or guest play.
/// </summary>
public class FTUEFacebookLoginDialog : MonoBehaviour
{

  void Awake ()
  {
    AnalyticsManager.Log_Tutorial_LoginDisplayed ();
  }

  void Start ()
  {
    LocalUserSessings.FTUEFacebookLoginDisplayed = true;
  }

  public void UserSelectedLogin ()
  {
    // The overlay is dismissed on both the error and success paths.
    var overlay = ActivityOverlay.Show ();
    AppController.LoginToFacebook ("FTUE", (result) =>
    {
      if (result != null)
      {
        ErrorCanvas.Show (result);
      }
      else
      {
        // Cleared on success so the prompt does not return; new accounts go to the first game.
        LocalUserSessings.FTUEFacebookLoginDisplayed = false;
        if (PlayFabManager.IsNewAccount)
        {
          AppController.StartFirstGame ();
        }
        else
        {
          AppController.ShowMainMenu ();
        }
        AnalyticsManager.Log_Tutorial_LoginResult ("Login");
      }
      overlay.Dismiss ();
    });
  }

  public void UserSelectedGuest ()
  {
    AnalyticsManager.Log_Tutorial_LoginResult ("Guest");
    LocalUserSessings.FTUEFacebookLoginDisplayed = false;
    AppController.StartFirstGame ();
  }
}

/*
 * Chooses the first screen at startup: the FTUEFacebookLogin scene when the login screen is
 * flagged as displayed, the player is not logged in, or the account is new; otherwise it resets
 * challenges, calls CompleteRecharge(0) on the first active one and opens the main menu.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class LoadFirstGame : MonoBehaviour {
	public static void Load() {
		SceneManager.LoadScene ("FTUEFacebookLogin");
	}

	void Start() {
        if (LocalUserSessings.FTUEFacebookLoginDisplayed || !PlayFabManager.IsLoggedIn || PlayFabManager.IsNewAccount)
        {
            Load();
        }
        else
        {
            ChallengeManager.Reset();
            ChallengeManager.ActiveChallenges[0].CompleteRecharge(0);

            AppController.ShowMainMenu();
        }
	}
}

using Facebook.Unity;
using PlayFab.ClientModels;
using Tests.Support;
using UnityEngine;
using Xunit;

namespace Tests.Facebook
{
	public class FacebookTests
	{
		static bool Logged(string name, string result)
		{
			return StandInLog.LoggedEvents.Exists(e => e.Name == name && (string)e.Parameters["Result"] == result);
		}

		[Fact]
		public void CancelledLoginsAndFailedGraphCallsTakeTheirPaths()
		{
			Fresh.Run(() =>
			{
				TestGame.Boot();
				TestGame.RunUntil(() => PlayFabManager.IsLoggedIn && FacebookManager.State == FacebookManager.ManagerState.Initialized);

				// A manual login is cancelled: no account is linked and the handler gets no error.
				bool done = false;
				string loginError = "none";
				AppController.LoginToFacebook("Test", error =>
				{
					loginError = error;
					done = true;
				});
				TestGame.RunUntil(() => done);
				Assert.Null(loginError);
				Assert.False(FacebookManager.IsSignedIn);
				Assert.False(AppManager.HasLoggedInToFacebook);
				Assert.Equal(FacebookManager.ManagerState.Initialized, FacebookManager.State);
				Assert.True(Logged("Health_FB_Login_Attempt", "Cancelled"));

				// A share with nobody signed in asks for the login; when that is cancelled the share's handler gets false.
				bool? shared = null;
				FacebookManager.ShareScreenShot("Test", new Texture2D(4, 4), success => shared = success);
				TestGame.RunUntil(() => shared != null);
				Assert.False(shared.Value);

				// A share asked for while a login is on its way waits for it; that login is cancelled, so the share gets false.
				bool? loginCancelled = null;
				shared = null;
				FacebookManager.ShowLoginUI(result => loginCancelled = result.IsCancelled);
				FacebookManager.ShareScreenShot("Test", new Texture2D(4, 4), success => shared = success);
				TestGame.RunUntil(() => shared != null);
				Assert.True(loginCancelled);
				Assert.False(shared.Value);

				// Linking Facebook to the game server account is refused without a token, and the caller hears of it.
				PlayFabSigninResult linked = null;
				PlayFabManager.ConnectToFacebook(result => linked = result);
				TestGame.RunUntil(() => linked != null);
				Assert.True(linked.IsError);

				// The invalid-token dialog stays open when its retry is cancelled.
				ResetDialog dialog = new GameObject("ResetDialog").AddComponent<ResetDialog>();
				dialog.TryAgain();
				TestGame.RunUntil(() => Logged("Health_FB_Login_InvalidTokenDialog_Retry", "Cancelled"));
				EngineHost.Step();
				Assert.True(dialog);

				// A Graph call fails and its error reaches the caller.
				string graphError = null;
				FacebookManager.FetchPurchaseData(new CatalogItem[] { new CatalogItem { ItemId = "coins.100", CatalogVersion = "Store" } }, (error, purchases) => graphError = error);
				TestGame.RunUntil(() => graphError != null);

				// The login prompt just shown is not shown again within a day.
				new GameObject("FBLoginPrompt").AddComponent<FacebookLoginPrompt>();
				bool skipped = false;
				FacebookLoginPrompt.Show("Test", () => skipped = true);
				Assert.True(skipped);
			});
		}
	}
}

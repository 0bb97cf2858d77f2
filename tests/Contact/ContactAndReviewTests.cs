using System;
using System.Text;
using com.wildcard.core;
using Newtonsoft.Json.Linq;
using Tests.Support;
using UnityEngine;
using Xunit;

namespace Tests.Contact
{
	public class ContactAndReviewTests
	{
		[Fact]
		public void ContactPostsTheDiagnosticsAndTheReviewPromptFollowsItsRules()
		{
			Fresh.Run(() =>
			{
				TestGame.Boot();
				TestGame.RunUntil(() => PlayFabManager.IsLoggedIn);

				// The sidebar's contact opens the support page in a web view, posting the diagnostics.
				GameObject go = new GameObject("Sidebar");
				go.AddComponent<Animator>();
				SidebarController sidebar = go.AddComponent<SidebarController>();
				sidebar.sidebar = go.transform;
				sidebar.UserSelectedContact();
				TestGame.RunUntil(() => WebViewPlugin.Pages.Count > 0);
				WebViewPlugin.Page page = WebViewPlugin.Pages[0];
				Assert.StartsWith("https://www.support.example/", page.Url);
				Assert.StartsWith("parameters=", page.PostData);
				JObject diagnostics = JObject.Parse(Encoding.UTF8.GetString(Convert.FromBase64String(page.PostData.Substring("parameters=".Length))));
				Assert.Equal(PlayFabManager.PlayFabId, (string)diagnostics["playFabId"]);
				Assert.Equal(0f, Time.timeScale);

				// A page shown with a handler runs it when the page is closed (the plugin's callback).
				bool closed = false;
				WebView.Show(WebViewRequest.GetRequest("https://www.support.example/survey"), () => closed = true);
				TestGame.RunUntil(() => WebViewPlugin.Pages.Count > 1);
				foreach (WebViewImpl view in UnityEngine.Object.FindObjectsOfType<WebViewImpl>())
					AndroidJavaClass.UnitySendMessage(view.name, "onClosed", "");
				TestGame.RunUntil(() => closed);
				Assert.Equal(1f, Time.timeScale);

				// The review prompt waits for level 4, fewer than four declines, a level not prompted at
				// before and a trigger since the last prompt (a watched ad: a level-up is one only at
				// random, so levels are set here).
				Assert.False(ReviewManager.ShowReview());
				PlayFabManager.UpdateExperience(4, 0);
				NotificationManager.PostNotification("FreeStoreAdWatched");
				ReviewManager.DeclinedCount = 4;
				Assert.False(ReviewManager.ShowReview());
				ReviewManager.DeclinedCount = 0;
				ReviewManager.LastLevelDisplayed = 4;
				Assert.False(ReviewManager.ShowReview());
				PlayFabManager.UpdateExperience(5, 0);
				// The prompt's prefab is an engine asset that is not shipped, so showing it stops there.
				Assert.Throws<ArgumentException>(() => ReviewManager.ShowReview());
				Assert.Equal(5, ReviewManager.LastLevelDisplayed);
				PlayFabManager.UpdateExperience(6, 0);
				Assert.False(ReviewManager.ShowReview());
			});
		}
	}
}

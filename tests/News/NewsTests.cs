using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using Microsoft.AspNetCore.Builder;
using Newtonsoft.Json.Linq;
using Tests.Support;
using UnityEngine;
using Xunit;

namespace Tests.News
{
	public class NewsTests
	{
		// The answer comes over the network in real time, so frames are run with a short pause.
		static void RunUntil(Func<bool> done)
		{
			Stopwatch clock = Stopwatch.StartNew();
			while (!done() && clock.Elapsed.TotalSeconds < 20)
			{
				EngineHost.Step();
				Thread.Sleep(1);
			}
			Assert.True(done(), "The news request did not finish in time.");
		}

		[Fact]
		public void StoriesAreFetchedAndCachedStatsSentAndAFailureLogged()
		{
			Fresh.Run(() =>
			{
				WebApplication server = NewsServer.Start(0);
				string url = server.Urls.First() + "/story";
				TestGame.Boot();
				GameObject.Find("NewsManager").GetComponent<NewsManager>().url = url;

				// The published stories (the ended one is not) are cached.
				RunUntil(() => NewsManager.getMessages().Count == 2);
				Assert.NotNull(NewsManager.getMessage("daily-challenges"));
				Assert.Null(NewsManager.getMessage("holiday-bonus"));

				// On a device east of UTC a story's end is still the server's UTC time.
				string zone = Environment.GetEnvironmentVariable("TZ");
				Environment.SetEnvironmentVariable("TZ", "Asia/Kolkata");
				TimeZoneInfo.ClearCachedData();
				try
				{
					Assert.Equal((uint)(new DateTime(2099, 12, 31, 23, 59, 59, DateTimeKind.Utc) - DateTime.UtcNow).TotalHours, NewsManager.getMessage("muggins-mode").storyExpiresHours);
				}
				finally
				{
					Environment.SetEnvironmentVariable("TZ", zone);
					TimeZoneInfo.ClearCachedData();
				}

				// A view is sent with the next request; the server keeps it and the client clears it.
				NewsManager.getMessage("daily-challenges").markViewed();
				Assert.Single(NewsService.StoryCache.stats);
				NewsManager.retrieveMessages();
				RunUntil(() => NewsService.StoryCache.stats.Count == 0);
				Assert.Contains("daily-challenges", File.ReadAllText(NewsServer.StatsPath));
				Assert.Equal(1u, NewsManager.getMessage("daily-challenges").storyViews);

				// An answer that is no news (a missing page) is logged as such.
				GameObject.Find("NewsManager").GetComponent<NewsManager>().url = url + "-missing";
				NewsManager.retrieveMessages();
				RunUntil(() => TestGame.Errors.Exists(e => e.Contains("HTTP 404")));

				// Without the server the error is logged and the cache stays.
				server.StopAsync().Wait();
				NewsManager.retrieveMessages();
				RunUntil(() => TestGame.Errors.Exists(e => e.Contains(new Uri(url).Authority)));
				Assert.Equal(2, NewsManager.getMessages().Count);
			});
		}

		[Fact]
		public void StatsKeptOverARestartAreSentOnce()
		{
			string folder = Fresh.NewDataFolder();
			Fresh.Run(folder, () =>
			{
				WebApplication server = NewsServer.Start(0);
				TestGame.Boot();
				GameObject.Find("NewsManager").GetComponent<NewsManager>().url = server.Urls.First() + "/story";
				RunUntil(() => NewsManager.getMessages().Count == 2);
				NewsManager.getMessage("daily-challenges").markViewed();
				server.StopAsync().Wait();
			});
			Fresh.Run(folder, () =>
			{
				// The view kept from the last launch goes with this launch's view and click.
				WebApplication server = NewsServer.Start(0);
				TestGame.Boot();
				GameObject.Find("NewsManager").GetComponent<NewsManager>().url = server.Urls.First() + "/story";
				NewsManager.getMessage("daily-challenges").markViewed();
				NewsManager.getMessage("daily-challenges").markClicked();
				RunUntil(() => NewsService.StoryCache.stats.Count == 0);
				server.StopAsync().Wait();
				JToken kept = JObject.Parse(File.ReadAllText(NewsServer.StatsPath))["daily-challenges"];
				Assert.Equal(2, kept["views"].Count());
				Assert.Single(kept["clicks"]);
			});
			// Once sent, they are not sent again.
			Fresh.Run(folder, () => Assert.Empty(NewsService.StoryCache.stats));
		}
	}
}

using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using Microsoft.AspNetCore.Builder;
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

				// A view is sent with the next request; the server keeps it and the client clears it.
				NewsManager.getMessage("daily-challenges").markViewed();
				Assert.Single(NewsService.StoryCache.stats);
				NewsManager.retrieveMessages();
				RunUntil(() => NewsService.StoryCache.stats.Count == 0);
				Assert.Contains("daily-challenges", File.ReadAllText(NewsServer.StatsPath));
				Assert.Equal(1u, NewsManager.getMessage("daily-challenges").storyViews);

				// Without the server the error is logged and the cache stays.
				server.StopAsync().Wait();
				NewsManager.retrieveMessages();
				RunUntil(() => TestGame.Errors.Exists(e => e.Contains(new Uri(url).Authority)));
				Assert.Equal(2, NewsManager.getMessages().Count);
			});
		}
	}
}

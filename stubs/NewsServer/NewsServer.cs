// Stand-in for the game's news server: answers NewsManager's POST /story with the stories in NewsStories.json
// (beside the program) and keeps the view and click stats the client sends in NewsStats.json in the data folder
// (GAME_DATA_PATH, else <local application data>/Cribbage).
//   dotnet run --project stubs/NewsServer [port]      (port 3000 by default, on 127.0.0.1)
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;

public static class NewsServer
{
	const string TimeFormat = "yyyy'-'MM'-'dd'T'HH':'mm':'ss'.'fff'Z'";
	static readonly object statsLock = new object();

	public static void Main(string[] args)
	{
		WebApplication app = Start(args.Length > 0 ? int.Parse(args[0], CultureInfo.InvariantCulture) : 3000);
		Console.WriteLine("News server at " + app.Urls.First() + "/story; stories from " + StoriesPath + "; stats in " + StatsPath);
		app.WaitForShutdown();
	}

	// Starts the server on 127.0.0.1 (port 0 takes a free one; app.Urls gives the address).
	public static WebApplication Start(int port)
	{
		WebApplicationBuilder builder = WebApplication.CreateSlimBuilder();
		builder.Logging.ClearProviders();
		builder.WebHost.UseUrls("http://127.0.0.1:" + port);
		WebApplication app = builder.Build();
		app.MapPost("/story", Answer);
		app.Start();
		return app;
	}

	static string StoriesPath
	{
		get { return Path.Combine(AppContext.BaseDirectory, "NewsStories.json"); }
	}

	public static string StatsPath
	{
		get
		{
			string folder = Environment.GetEnvironmentVariable("GAME_DATA_PATH");
			if (string.IsNullOrEmpty(folder))
				folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Cribbage");
			Directory.CreateDirectory(folder);
			return Path.Combine(folder, "NewsStats.json");
		}
	}

	// The stories not yet ended are published; their content is sent when the stories file changed
	// since the client's last request (all of it when the client has none).
	static async Task Answer(HttpContext context)
	{
		string app = context.Request.Headers["app-identifier"];
		string body = await new StreamReader(context.Request.Body).ReadToEndAsync();
		JsonObject answer = new JsonObject();
		if (string.IsNullOrEmpty(app))
		{
			context.Response.StatusCode = 400;
			answer["error"] = "The app-identifier header is required";
		}
		else
		{
			int kept = body.Trim().Length > 0 ? KeepStats(JsonNode.Parse(body)["stats"] as JsonObject) : 0;
			DateTime now = DateTime.UtcNow;
			JsonArray published = new JsonArray();
			JsonArray stories = new JsonArray();
			bool changed = !DateTime.TryParse(context.Request.Headers["last-request-date"], CultureInfo.InvariantCulture,
				DateTimeStyles.AdjustToUniversal, out DateTime since) || File.GetLastWriteTimeUtc(StoriesPath) > since;
			foreach (JsonNode story in JsonNode.Parse(File.ReadAllText(StoriesPath)).AsArray())
			{
				string end = (string)story["endDate"];
				if (end != null && DateTime.Parse(end, CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal) < now)
					continue;
				published.Add((string)story["id"]);
				if (changed)
					stories.Add(story.DeepClone());
			}
			answer["publishedStoryIds"] = published;
			answer["stories"] = stories;
			answer["timeStamp"] = now.ToString(TimeFormat, CultureInfo.InvariantCulture);
			Console.WriteLine("POST /story from " + app + ": " + stories.Count + " of " + published.Count + " stories sent, " + kept + " stats kept");
		}
		context.Response.ContentType = "application/json";
		await context.Response.WriteAsync(answer.ToJsonString());
	}

	// Adds the client's {storyId: {"views": [times], "clicks": [times]}} to the stats file; returns the number of entries.
	static int KeepStats(JsonObject stats)
	{
		if (stats == null)
			return 0;
		int count = 0;
		lock (statsLock)
		{
			JsonObject all = File.Exists(StatsPath) ? JsonNode.Parse(File.ReadAllText(StatsPath)).AsObject() : new JsonObject();
			foreach (var story in stats)
			{
				JsonObject kept = all[story.Key] as JsonObject;
				if (kept == null)
					all[story.Key] = kept = new JsonObject();
				foreach (var list in story.Value.AsObject())
				{
					JsonArray times = kept[list.Key] as JsonArray;
					if (times == null)
						kept[list.Key] = times = new JsonArray();
					foreach (JsonNode time in list.Value.AsArray())
					{
						times.Add(time.DeepClone());
						count++;
					}
				}
			}
			File.WriteAllText(StatsPath, all.ToJsonString());
		}
		return count;
	}
}

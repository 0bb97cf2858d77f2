/*
 * Story and NewsResponse mirror the server's JSON answer, and NewsStory wraps one Story with local
 * view and click counts and works out its time window from the date strings. StoryCache is a
 * lazily loaded singleton kept as JSON in StorageManager under "StoryCache". It merges each
 * response by story id and drops ids the server no longer publishes. It also listens for the view
 * and click notifications that NewsStory posts, and records a UTC time stamp for each one. Both
 * the merge and the recording save the whole cache again.
 */
using NewsService;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;


namespace NewsService {
[JsonObject(MemberSerialization.OptIn)]
internal class Story
{
	[JsonProperty]
	public string id;

	[JsonProperty]
	public string title;

	[JsonProperty]
	public string body;

	[JsonProperty]
	public string callToAction;

	[JsonProperty]
	public string iconUrl;

	[JsonProperty]
	public string imageUrl;

	[JsonProperty]
	public string link;

	[JsonProperty]
	public string startDate;

	[JsonProperty]
	public string endDate;

	[JsonProperty]
	public string expiration;

	[JsonProperty]
	public uint maxViews;

	[JsonProperty]
	public uint maxClicks;
}

[JsonObject(MemberSerialization.OptIn)]
internal class NewsResponse
{
	[JsonProperty]
	public string error;

	[JsonProperty]
	public List<string> publishedStoryIds;

	[JsonProperty]
	public List<Story> stories;

	[JsonProperty]
	public string timeStamp;
}
}

/// <summary>
/// Opt-in JSON keeps the private _story and counter fields in the saved cache, so the counts
/// survive a restart.
/// </summary>
[JsonObject(MemberSerialization.OptIn)]
public class NewsStory {
	public const string StoryClickedNotification = "NewsStoryClickedNotification";
	public const string StoryViewedNotification = "NewsStoryViewedNotification";

	[JsonProperty]
	Story _story = null;

	// Statistics
	[JsonProperty]
	uint _storyClicks = 0;

	[JsonProperty]
	uint _storyViews = 0;

	/// <summary>
	/// Used by the deserializer; _story stays null until the JSON fills it, so the getters need a
	/// loaded story.
	/// </summary>
	public NewsStory() { }
	internal NewsStory(Story story) {
		_story = story;
	}

	public string storyId {
		get {
			return _story.id;
		}
	}

	public string storyTitle {
		get {
			return _story.title;
		}
	}

	public string storyContent {
		get {
			return _story.body;
		}
	}

	public string storyIconURL {
		get {
			return _story.iconUrl;
		}
	}
		
	public uint storyViews {
		get {
			return _storyViews;
		}
	}

	public uint storyClicks {
		get {
			return _storyClicks;
		}
	}

	public DateTime startDate {
		get {
			DateTime val = DateTime.MinValue;
			if (_story.startDate != null) {
				// AdjustToUniversal makes the parsed time UTC, so it compares directly with
				// DateTime.UtcNow; a missing start gives MinValue, which counts as already
				// started.
				val = DateTime.Parse (_story.startDate, CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal);
			}
			return val;
		}
	}

	public DateTime endDate {
		get {
			// A missing end gives MaxValue, meaning the story never expires; storyShowExpiration
			// treats exactly that value as having no expiration to show.
			DateTime val = DateTime.MaxValue;
			if (_story.endDate!= null) {
				val = DateTime.Parse (_story.endDate, CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal);
			}
			return val;
		}
	}

	public uint storyMaxClicks {
		get {
			return _story.maxClicks;
		}
	}

	public uint storyMaxViews {
		get {
			return _story.maxViews;
		}
	}

	public string storyLink {
		get {
			return _story.link;
		}
	}

	public bool storyShowExpiration {
		get {
			return endDate < DateTime.MaxValue;
		}
	}

	public uint storyExpiresHours {
		get {
			uint hours = 0;
			if (storyShowExpiration && isActive) {
				// The isActive check means the end is not yet past. An end 30.7 hours away yields
				// 30, because the cast to uint drops the fraction.
				hours = (uint)(endDate - DateTime.UtcNow).TotalHours;
			}

			return hours;
		}
	}

	public bool isExpired {
		get {
			return (endDate < (DateTime.UtcNow));
		}
	}

	/// <summary>
	/// The active window includes both ends: at exactly startDate or exactly endDate the story
	/// still counts as active.
	/// </summary>
	public bool isActive {
		get {
			if (isExpired) {
				return false;
			}
			if (startDate > DateTime.UtcNow) {
				return false;
			}
			return true;
		}
	}
		

	/// <summary>
	/// The StoryCache observer for this notification adds a time stamp to the stats and saves them,
	/// on top of this local count.
	/// </summary>
	public void markViewed() {
		++_storyViews;
		NotificationManager.PostNotification (this, StoryViewedNotification);
	}

	public void markClicked() {
		++_storyClicks;
		NotificationManager.PostNotification (this, StoryClickedNotification);
	}

	/// <summary>
	/// Only the server data is replaced; the view and click counts and the object that callers
	/// already hold stay the same.
	/// </summary>
	internal void UpdateStory(Story story)
	{
		_story = story;
	}
}

namespace NewsService {
[JsonObject(MemberSerialization.OptIn)]
public class StoryCache
{
	static StoryCache s_sharedCache = null;

	[JsonProperty]
	string _lastRequestDate;
	[JsonProperty]
	Dictionary<string,NewsStory> _storyCache;

	/// <summary>
	/// Keyed by story id, then by "views" or "clicks", each holding the time stamps of the events
	/// that have not yet been uploaded.
	/// </summary>
	[JsonProperty]
	Dictionary<string, Dictionary<string, List<string>>> _storyStats;

	/// <summary>
	/// Created on demand because saved JSON may not hold this field.
	/// </summary>
	Dictionary<string, NewsStory> storyCache {
		get {
			if (_storyCache == null) {
				_storyCache = new Dictionary<string,NewsStory> ();
			}
			return _storyCache;
		}
	}

	Dictionary<string, Dictionary<string, List<string>>> storyStats {
		get {
			if (_storyStats == null) {
				_storyStats = new Dictionary<string, Dictionary<string, List<string>>> ();
			}
			return _storyStats;
		}
	}

	void addStoryView(NewsStory story)
	{
		// For example, the first view of story "a" builds {"a":{"views":[stamp]}}, and later views
		// append to that list.
		if (!storyStats.ContainsKey (story.storyId)) {
			storyStats [story.storyId] = new Dictionary <string, List<string>>();
		}
		var storyStat = storyStats [story.storyId];
		if (!storyStat.ContainsKey ("views")) {
			storyStat ["views"] = new List<string>();
		}

		var views = storyStat ["views"];
		views.Add (TimeStamp);
		Save ();
	}

	void addStoryClick(NewsStory story)
	{		
		if (!storyStats.ContainsKey (story.storyId)) {
			storyStats [story.storyId] = new Dictionary <string, List<string>>();
		}
		var storyStat = storyStats [story.storyId];
		if (!storyStat.ContainsKey ("clicks")) {
			storyStat ["clicks"] = new List<string>();
		}

		var clicks = storyStat ["clicks"];
		clicks.Add (TimeStamp);
		Save ();
	}

	/// <summary>
	/// Marked as the JSON constructor, so the observers are registered both for a new cache and for
	/// one restored from storage.
	/// </summary>
	[JsonConstructor]
	public StoryCache() {
		_lastRequestDate = null;
		NotificationManager.AddObserver (NewsStory.StoryClickedNotification, (n) => {
			var story = n.sender as NewsStory;
			addStoryClick(story);
		});

		NotificationManager.AddObserver (NewsStory.StoryViewedNotification, (n) => {
			var story = n.sender as NewsStory;
			addStoryView(story);
		});
	}
		
	public static string TimeStamp {
		get {
			// UTC to the millisecond with a literal Z suffix, quoted so that culture separators
			// cannot change the format.
			return DateTime.UtcNow.ToString ("yyyy'-'MM'-'dd'T'HH':'mm':'ss'.'fff'Z'");
		}
	}
		
	public static string lastRequestDate {
		get {
			return sharedCache._lastRequestDate;
		}
	}

	public static List<NewsStory> stories {
		get {
			// A new list each call, so callers cannot change the cache through it; the order
			// follows the dictionary's enumeration.
			return new List<NewsStory>(sharedCache.storyCache.Values);
		}
	}
		
	public static Dictionary<string, Dictionary<string, List<string>>> stats {
		get {
			return sharedCache.storyStats;	
		}
	}

	public static List<NewsStory> activeStories {
		get {
			List<NewsStory> actives = new List<NewsStory> ();
			var allStories = stories;
			for (int i=0; i<allStories.Count; ++i) {
				if (allStories [i].isActive) {
					actives.Add (allStories [i]);
				}
			}
			return actives;
		}
	}

	internal static NewsStory storyWithId(string storyId)
	{
		NewsStory story = null;
		sharedCache.storyCache.TryGetValue (storyId, out story);
		return story;
	}

	internal static void updateCache(NewsResponse updateInfo)
	{
		sharedCache._updateCache (updateInfo);
	}
		
	/// <summary>
	/// Example: with {a, b} cached, stories [c] and published ids [a, c], c is added and b is
	/// removed, leaving {a, c}. The request date is stored only when something changed.
	/// </summary>
	void _updateCache(NewsResponse updateInfo)
	{
		bool needsSave = false;

		// Add new stories
		var stories = updateInfo.stories;
		if (stories != null && stories.Count > 0) {
			AddStories(stories);
			needsSave = true;
		}

		var publishedIds = updateInfo.publishedStoryIds;
		// The keys are copied first, because removing entries while enumerating the live key
		// collection would throw.
		var currentIds = new List <string>(storyCache.Keys);
		for (int i=0; i < currentIds.Count; ++i) {
			var key = currentIds [i];
			if (publishedIds.Contains (key) == false) {
				storyCache.Remove (key);
				needsSave = true;
			}
		}

		// Save time stamp from 200
		if (needsSave) {
			_lastRequestDate = updateInfo.timeStamp;
			Save ();
		}
	}

	void AddStories(List<Story> stories)
	{
		for (int i=0; i < stories.Count; ++i) {
			var story = stories [i];
			NewsStory currentStory = null;
			// An existing entry is updated in place, so its counts survive the refresh.
			if (storyCache.TryGetValue (story.id, out currentStory)) {
				// Update
				currentStory.UpdateStory (story);
			} else {
				// Add
				storyCache [story.id] = new NewsStory (story);
			}
		}
	}

	void storyUpdated(Story story) { }

	public static void clearStats()
	{
		// Saved at once, so stats the server already holds are not sent again after a restart.
		sharedCache.storyStats.Clear ();
		Save ();
	}
		
	static StoryCache sharedCache {
		get {
			if (s_sharedCache == null) {				
				// Loads the saved JSON on first access, or starts empty when nothing is stored.
				string serialized = StorageManager.LocalValue("StoryCache") as string;
				if (serialized != null) {
					s_sharedCache = Newtonsoft.Json.JsonConvert.DeserializeObject<StoryCache> (serialized);
				} else {
					s_sharedCache = new StoryCache ();
				}
			}
			return s_sharedCache;
		}
	}
		
	/// <summary>
	/// Writes the whole cache, with its stories, counts, stats and request date, every time.
	/// </summary>
	static void Save (){
		string serialized = Newtonsoft.Json.JsonConvert.SerializeObject (sharedCache);
		StorageManager.SetLocalValue ("StoryCache", serialized);
	}
}
}

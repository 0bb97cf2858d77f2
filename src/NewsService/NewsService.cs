/*
 * Holds an app identifier and builds a header set of bundle, app, advertising, local time and
 * locale values, then passes it with a fixed story address to UnityWebRequest.Post.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;
using UnityEngine.Networking;

namespace NewsService {
	// Internal service wrapper
	public class NewsService {
		private const string kUrl = "https://news.example/story";

		static string appIdentifier;

		// Class API methods
		public static void initializeWithAppIdentifier(string appId) {
			appIdentifier = appId;
		}

		/// <summary>
		/// appIdentifier is whatever initializeWithAppIdentifier last stored, and null before any
		/// call.
		/// </summary>
		public static void fetchNews(Action<List<NewsStory>, string> handler) {
			var headers = new Dictionary<string, string>();
			headers["Accept"] = "application/json";
			headers["Content-type"] = "application/json";
			headers["bundle-id"] = SystemInfoManager.BundleIdentifier;
			headers["bundle-version"] = SystemInfoManager.BundleVersion;
			headers["app-identifier"] = appIdentifier;
			headers["ad-identifier"] = SystemInfoManager.AdvertisingIdentifier;
			headers["local-time"] = StoryCache.TimeStamp;
			headers["client-locale"] = CultureInfo.CurrentCulture.Name;
			UnityWebRequest.Post(kUrl, headers);
		}
	}
}

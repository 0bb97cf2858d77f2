using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using PlayFab;
using PlayFab.ClientModels;
using UnityEngine.Networking;
using Newtonsoft.Json;

public class NewsManager : MonoBehaviour {
	public const string NewsManagerUpdated = "newsManagerUpdated";
	public string url = "http://localhost:3000/story";
	private const float kNewsRefreshTime = 120.0f;

	private float refreshTime;

	public string iOSApplicationID;
	public string androidApplicationID;

	enum State {
		Initializing,
		Idle,
		RequestInProgress
	}

	private State currentState = State.Initializing;

	static NewsManager sharedManager = null;

	#region Public API
	string applicationId {
		get {
			#if UNITY_ANDROID
			return androidApplicationID;
			#else
			return iOSApplicationID;
			#endif
		}
	}

	void Awake() {		
		sharedManager = this;
		DontDestroyOnLoad (this.gameObject);
	}

	void Start() {
		if (applicationId == null) {
			Debug.LogError ("Application identifier is not set");
			return;
		}

		retrieveMessages();
	}

	void Update() {
		if (sharedManager.currentState == State.Idle && Time.time > refreshTime){
			retrieveMessages();
		}
	}

	void resetTimer() {
		refreshTime = Time.time + kNewsRefreshTime;
	}

	public static void retrieveMessages() {
		sharedManager.currentState = State.RequestInProgress;
		sharedManager.fetchNewsInternal((stories, error) => {
			if (error != null) {
				Debug.LogError(error);
			}
			sharedManager.resetTimer();
			sharedManager.currentState = State.Idle;
		});
	}

	void fetchNewsInternal (Action<List<NewsStory>, string> handler) {
		StartCoroutine(fetchNewsCoroutine(handler));
	}

	byte[] GetUploadData()
	{
		byte[] data = null;
		if (NewsService.StoryCache.stats.Count > 0) {
			var wrapper = new Dictionary<string, object> { { "stats", NewsService.StoryCache.stats } };
			string content = Newtonsoft.Json.JsonConvert.SerializeObject (wrapper);
			data = System.Text.Encoding.UTF8.GetBytes (content);
		}
		return data;
	}

	IEnumerator fetchNewsCoroutine (Action<List<NewsStory>,string> handler) {
		// Store Data
		byte[] data = GetUploadData();

		var request = new UnityWebRequest(url);	
		request.SetRequestHeader("accept", "application/json");
		request.SetRequestHeader("Content-type", "application/json");
		request.SetRequestHeader("bundle-id", SystemInfoManager.BundleIdentifier);
		request.SetRequestHeader("bundle-version", SystemInfoManager.BundleVersion);
		request.SetRequestHeader("app-identifier", applicationId);
		request.SetRequestHeader("ad-identifier", SystemInfoManager.AdvertisingIdentifier);
		request.SetRequestHeader("local-time", NewsService.StoryCache.TimeStamp);
		request.SetRequestHeader("client-locale", SystemInfoManager.Locale);

		var reqDate = NewsService.StoryCache.lastRequestDate;
		if (reqDate != null) {
			request.SetRequestHeader("last-request-date", reqDate);
		}


		// Commit Handlers
		if (data != null) {
			request.uploadHandler = new UploadHandlerRaw(data);
		}
		else {
			request.uploadHandler = new UploadHandlerRaw(data);
		}
		request.downloadHandler = new DownloadHandlerBuffer();
		request.method = "POST";

		// Async (non-blocking) Yield
		var op = request.Send();
		while (op.isDone == false) {			
			yield return null;	// Return control to the calling thread ASAP
		}

		// Network Error
		if (request.isError) {
			handler(null, request.error);
			yield break;
		}		
		var text = request.downloadHandler.text;
		NewsService.NewsResponse result = null;
		try {
			result = Newtonsoft.Json.JsonConvert.DeserializeObject<NewsService.NewsResponse> (text);
		} catch (JsonException) {
		}
		// An HTTP error page or an empty body is no news answer.
		if (result == null) {
			handler(null, "Unreadable news response, HTTP " + request.responseCode);
			yield break;
		}
		if (result.error != null) {
			handler(null, result.error);
			yield break;
		}

		// Success - Parse
		NewsService.StoryCache.clearStats ();
		if (result.stories != null) {
			NewsService.StoryCache.updateCache (result);
			handler (NewsService.StoryCache.stories, null);
			NotificationManager.PostNotification (NewsManagerUpdated);
		} else {
			// No Data
			handler(null, null);
		}
	}

	public static List<NewsStory> getMessages () {
		return NewsService.StoryCache.stories;
	}

	public static NewsStory getMessage(string messageId) {
		return NewsService.StoryCache.storyWithId (messageId);
	}
	#endregion
}

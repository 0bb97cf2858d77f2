/*
 * Opens a web request either through Application.OpenURL or, on an Android player, in an embedded
 * web view component on a new GameObject. WebViewRequest holds the URL, the method and the form
 * fields, and can be built only through its GET and POST factories. The embedded path hands the
 * request to WebViewImpl, which owns the load and the closing.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Text;
using Newtonsoft.Json;

public class WebView {

	public static void Show(WebViewRequest request, System.Action completionHandler = null) {
		// Held at false; the editor and every player but Android's still open the system browser.
		bool useInAppBrowser = false;

		if (useInAppBrowser || Application.isEditor || Application.platform != RuntimePlatform.Android) {
			Application.OpenURL(request.urlWithQueryString);
			// The external path calls completionHandler right away; the embedded path calls it when
			// the web view closes.
			if (completionHandler != null) completionHandler();
		} else {
			WebViewImpl webView = null;
			GameObject go = new GameObject();
			// Gives each web view GameObject a random hex suffix, and Awake passes this name to
			// the Android plugin.
			go.name = "WebView_" + Random.Range(1000, 10000000).ToString("X");
			webView = go.AddComponent<WebView.WebViewAndroid>();

			Debug.Log("New web view: " + go.name + "->" + webView.GetType().Name);
			webView.debugEnabled = true;
			webView.completionHandler = completionHandler;
			// AddComponent runs Awake at once but Start only later, so this request is queued and
			// loaded after initialization.
			webView.LoadRequest(request);
		}
	}

	/// <summary>
	/// Implements every abstract member as a no-op.
	/// </summary>
	private class WebViewImplDefault : WebViewImpl {

		public override void InitInternal(){
		}

		public override void SetCenterPositionWithScale(Vector2 center, Vector2 scale){
		}

		public override void SetMargins (int left, int top, int right, int bottom)
		{
		}

		public override void SetVisibility (bool visible)
		{
		}

		protected override void LoadRequestInternal (WebViewRequest request)
		{
		}

		public override void EvaluateJS (string js)
		{
		}
	}

	private class WebViewAndroid : WebViewImpl {

		AndroidJavaObject webView;

		void Awake(){
			webView = new AndroidJavaObject("com.wildcard.core.WebViewPlugin", name);
		}

		public override void InitInternal() {
			webView.Call("Init");
		}

		public override void SetCenterPositionWithScale(Vector2 center, Vector2 scale){
		}

		public override void SetMargins (int left, int top, int right, int bottom)
		{
			webView.Call("SetMargins", left, top, right, bottom);
		}

		public override void SetVisibility (bool visible)
		{
			webView.Call("SetVisibility", visible);
		}

		protected override void LoadRequestInternal (WebViewRequest request)
		{
			// Any type other than GET is posted with the prebuilt postData string.
			if (request.requestType == WebViewRequest.RequestType.GET) {
				webView.Call("LoadURL", request.url);
			} else {
				webView.Call("PostURL", request.url, request.postData);
			}
		}

		public override void EvaluateJS (string js) 
		{
			webView.Call("LoadURL", "javascript:" + js);
		}

		/// <summary>
		/// Tears down the plugin when Close destroys the GameObject.
		/// </summary>
		protected void OnDestroy(){
			webView.Call("Destroy");
			webView.Dispose();
		}
	}
}



public class WebViewRequest {

	public string url;
	public RequestType requestType;
	public string postData;
	Dictionary<string,string> postParams;

	public enum RequestType
	{
		GET, POST
	}

	/// <summary>
	/// Private, so requests are built only through GetRequest and PostRequest.
	/// </summary>
	WebViewRequest(){
	}

	public string urlWithQueryString {
		get {
			var sb = new StringBuilder();
			sb.Append(url);
			// GET requests leave postParams null, so their URL is returned unchanged.
			if (postParams == null || postParams.Count == 0) {
				return sb.ToString();
			}
			sb.Append('?');
			bool first = true;
			foreach (var key in postParams.Keys) {
				if(!first) {
					sb.Append("&");
				}
				first = false;
				// Values are escaped and keys are not. With url "u" and pairs a=1 and b=2 the
				// result is "u?a=1&b=2", in dictionary enumeration order.
				sb.AppendFormat("{0}={1}",key,WWW.EscapeURL(postParams[key]));
			}
			return sb.ToString();
		}
	}


	public static WebViewRequest GetRequest(string url) {
		var request = new WebViewRequest();
		request.requestType = RequestType.GET;
		request.url = url;
		return request;
	}

	public static WebViewRequest PostRequest(string url, Dictionary<string,string> postData) {
		var request = new WebViewRequest();
		request.requestType = RequestType.POST;
		request.url = url;

		Debug.Log(JsonConvert.SerializeObject(postData));

		request.postParams = postData;
		var sb = new StringBuilder();
		foreach (var key in postData.Keys) {
			if(sb.Length != 0) {
				sb.Append("&");
			}
			// Joined as key=value with & between pairs, without escaping.
			sb.AppendFormat("{0}={1}",key,postData[key]);
		}

		request.postData = sb.ToString();

		Debug.Log ("WebViewRequest.postData: " + request.postData);
		return request;
	}
}

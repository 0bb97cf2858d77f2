// Stand-in for the game's Android plugin com.wildcard.core.WebViewPlugin (Java, made through AndroidJavaObject):
// no page is shown; the pages loaded or posted are kept, and the plugin's callbacks go to the named object.
using System.Collections.Generic;
using UnityEngine;

namespace com.wildcard.core
{
	public class WebViewPlugin
	{
		public class Page
		{
			public string Url;
			public string PostData;
		}

		// Stand-in only: every page loaded (PostData null) or posted, in order.
		public static readonly List<Page> Pages = new List<Page>();

		readonly string receiver;

		public WebViewPlugin(string gameObjectName)
		{
			receiver = gameObjectName;
		}

		public void Init()
		{
			AndroidJavaClass.UnitySendMessage(receiver, "onInitComplete", "");
		}

		public void SetMargins(int left, int top, int right, int bottom)
		{
		}

		public void SetVisibility(bool visible)
		{
		}

		// A "javascript:" URL runs script in the current page; it is not a page of its own.
		public void LoadURL(string url)
		{
			if (!url.StartsWith("javascript:"))
				Open(url, null);
		}

		public void PostURL(string url, string postData)
		{
			Open(url, postData);
		}

		public void Destroy()
		{
		}

		void Open(string url, string postData)
		{
			Pages.Add(new Page { Url = url, PostData = postData });
			Debug.Log("WebViewPlugin: " + (postData == null ? "load " : "post ") + url);
			AndroidJavaClass.UnitySendMessage(receiver, "onLoadComplete", url);
		}
	}
}

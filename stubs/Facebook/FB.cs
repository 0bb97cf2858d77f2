// Stand-in for the Facebook Unity SDK (Facebook.Unity): a sign-in service where nobody is signed in.
// Init succeeds, logins are cancelled, Graph calls fail; answers come on a later frame.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Facebook.Unity
{
	public delegate void InitDelegate();
	public delegate void FacebookDelegate<T>(T result) where T : IResult;

	public enum HttpMethod
	{
		GET,
		POST
	}

	public interface IResult
	{
		string Error { get; }
		IDictionary<string, object> ResultDictionary { get; }
		string RawResult { get; }
		bool Cancelled { get; }
	}

	public interface ILoginResult : IResult { }
	public interface IGraphResult : IResult { }
	public interface IAppInviteResult : IResult { }

	public interface IPayResult : IResult
	{
		long ErrorCode { get; }
	}

	public class AccessToken
	{
		AccessToken() { }

		// Nobody signs in here, so there is never a current token.
		public static AccessToken CurrentAccessToken { get; private set; }

		public string TokenString { get; private set; }
		public string UserId { get; private set; }
	}

	public static class FB
	{
		public static bool IsInitialized { get; private set; }

		public static bool IsLoggedIn
		{
			get { return AccessToken.CurrentAccessToken != null; }
		}

		public static void Init(InitDelegate onInitComplete)
		{
			EngineHost.Post(() =>
			{
				IsInitialized = true;
				if (onInitComplete != null)
				{
					onInitComplete();
				}
			});
		}

		/// <summary>
		/// Does nothing here; the SDK logs an app activation event.
		/// </summary>
		public static void ActivateApp()
		{
		}

		/// <summary>
		/// Always answers as cancelled here, without showing a login dialog as the SDK does.
		/// </summary>
		public static void LogInWithReadPermissions(IEnumerable<string> permissions = null, FacebookDelegate<ILoginResult> callback = null)
		{
			Answer(callback, Result.Cancel());
		}

		public static void LogOut()
		{
		}

		/// <summary>
		/// Always fails here without sending the query; the SDK sends a Graph API request.
		/// </summary>
		public static void API(string query, HttpMethod method, FacebookDelegate<IGraphResult> callback = null, WWWForm formData = null)
		{
			Answer(callback, Result.Fail("Not logged in"));
		}

		public static void LogAppEvent(string logEvent, float? valueToSum = null, Dictionary<string, object> parameters = null)
		{
			StandInLog.LoggedEvents.Add(new StandInLog.AppEvent(logEvent, valueToSum, null, parameters));
		}

		public static void LogPurchase(float purchaseAmount, string currency = null, Dictionary<string, object> parameters = null)
		{
			StandInLog.LoggedEvents.Add(new StandInLog.AppEvent("fb_mobile_purchase", purchaseAmount, currency, parameters));
		}

		public static class Mobile
		{
			public static void AppInvite(Uri appLinkUrl, Uri previewImageUrl = null, FacebookDelegate<IAppInviteResult> callback = null)
			{
				Answer(callback, Result.Cancel());
			}
		}

		static void Answer<T>(FacebookDelegate<T> callback, T result) where T : IResult
		{
			if (callback != null)
			{
				EngineHost.Post(() => callback(result));
			}
		}
	}

	class Result : ILoginResult, IGraphResult, IAppInviteResult, IPayResult
	{
		public string Error { get; private set; }
		public IDictionary<string, object> ResultDictionary { get; private set; }
		public string RawResult { get; private set; }
		public bool Cancelled { get; private set; }
		public long ErrorCode { get; private set; }

		public static Result Cancel()
		{
			Result r = new Result();
			r.Cancelled = true;
			r.RawResult = "{\"cancelled\":true}";
			r.ResultDictionary = new Dictionary<string, object> { { "cancelled", true } };
			return r;
		}

		public static Result Fail(string error)
		{
			Result r = new Result();
			r.Error = error;
			return r;
		}
	}

	// Stand-in only (not an SDK member): the app events and purchases logged, for tests to read.
	public static class StandInLog
	{
		public class AppEvent
		{
			public readonly string Name;
			public readonly float? ValueToSum;
			public readonly string Currency;
			public readonly Dictionary<string, object> Parameters;

			public AppEvent(string name, float? valueToSum, string currency, Dictionary<string, object> parameters)
			{
				Name = name;
				ValueToSum = valueToSum;
				Currency = currency;
				Parameters = parameters;
			}
		}

		public static readonly List<AppEvent> LoggedEvents = new List<AppEvent>();
	}
}

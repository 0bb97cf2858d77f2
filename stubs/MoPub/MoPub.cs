// Stand-in for the MoPub ads SDK (MoPub, MoPubManager, MoPubMediationSetting): there is never an ad,
// so every request and show answers with the matching failure event on a later frame.
using System;
using System.Collections.Generic;
using UnityEngine;

public static class MoPub
{
	public static void initializeRewardedVideo()
	{
		MoPubStandIn.Calls.Add("initializeRewardedVideo");
	}

	public static void loadInterstitialPluginsForAdUnits(string[] adUnitIds)
	{
		MoPubStandIn.Calls.Add("loadInterstitialPluginsForAdUnits " + string.Join(",", adUnitIds));
	}

	public static void loadRewardedVideoPluginsForAdUnits(string[] adUnitIds)
	{
		MoPubStandIn.Calls.Add("loadRewardedVideoPluginsForAdUnits " + string.Join(",", adUnitIds));
	}

	public static void requestInterstitialAd(string adUnitId)
	{
		MoPubStandIn.Calls.Add("requestInterstitialAd " + adUnitId);
		EngineHost.Post(() => MoPubManager.InterstitialFailed(adUnitId));
	}

	public static void showInterstitialAd(string adUnitId)
	{
		MoPubStandIn.Calls.Add("showInterstitialAd " + adUnitId);
		EngineHost.Post(() => MoPubManager.InterstitialFailed(adUnitId));
	}

	public static void requestRewardedVideo(string adUnitId, List<MoPubMediationSetting> mediationSettings = null)
	{
		MoPubStandIn.Calls.Add("requestRewardedVideo " + adUnitId);
		EngineHost.Post(() => MoPubManager.RewardedVideoFailed(adUnitId));
	}

	public static void showRewardedVideo(string adUnitId)
	{
		MoPubStandIn.Calls.Add("showRewardedVideo " + adUnitId);
		EngineHost.Post(() => MoPubManager.RewardedVideoFailedToPlay(adUnitId));
	}
}

public static class MoPubManager
{
	public class RewardedVideoData
	{
		public float amount;
	}

// The events the stand-in never raises (no ad is ever loaded or shown) are still there to subscribe to.
#pragma warning disable 0067
	public static event Action<string> onInterstitialClickedEvent;
	public static event Action<string> onInterstitialDismissedEvent;
	public static event Action<string> onInterstitialExpiredEvent;
	public static event Action<string> onInterstitialFailedEvent;
	public static event Action<string> onInterstitialLoadedEvent;
	public static event Action<string> onInterstitialShownEvent;
	public static event Action<string> onRewardedVideoClosedEvent;
	public static event Action<string> onRewardedVideoExpiredEvent;
	public static event Action<string> onRewardedVideoFailedEvent;
	public static event Action<string> onRewardedVideoFailedToPlayEvent;
	public static event Action<string> onRewardedVideoLeavingApplicationEvent;
	public static event Action<string> onRewardedVideoLoadedEvent;
	public static event Action<string> onRewardedVideoShownEvent;
	public static event Action<RewardedVideoData> onRewardedVideoReceivedRewardEvent;
#pragma warning restore 0067

	internal static void InterstitialFailed(string adUnitId)
	{
		if (onInterstitialFailedEvent != null)
		{
			onInterstitialFailedEvent(adUnitId);
		}
	}

	internal static void RewardedVideoFailed(string adUnitId)
	{
		if (onRewardedVideoFailedEvent != null)
		{
			onRewardedVideoFailedEvent(adUnitId);
		}
	}

	internal static void RewardedVideoFailedToPlay(string adUnitId)
	{
		if (onRewardedVideoFailedToPlayEvent != null)
		{
			onRewardedVideoFailedToPlayEvent(adUnitId);
		}
	}
}

// Mediation settings for one ad network: its name under "adVendor" plus the options added.
public class MoPubMediationSetting : Dictionary<string, object>
{
	public MoPubMediationSetting(string adVendor)
	{
		Add("adVendor", adVendor);
	}
}

// Stand-in only (not an SDK member): the MoPub calls made, as "method argument", for tests to read.
public static class MoPubStandIn
{
	public static readonly List<string> Calls = new List<string>();
}

// Stand-in for the AppsFlyer attribution SDK (static AppsFlyer): there is no server, so calls are only kept.
using System.Collections.Generic;

public static class AppsFlyer
{
	public static void init(string devKey)
	{
		AppsFlyerStandIn.Calls.Add("init " + devKey);
	}

	public static void setAppID(string appleAppId)
	{
		AppsFlyerStandIn.Calls.Add("setAppID " + appleAppId);
	}

	public static void setIsDebug(bool shouldEnable)
	{
		AppsFlyerStandIn.Calls.Add("setIsDebug " + shouldEnable);
	}

	public static void getConversionData()
	{
		AppsFlyerStandIn.Calls.Add("getConversionData");
	}

	public static void trackAppLaunch()
	{
		AppsFlyerStandIn.Calls.Add("trackAppLaunch");
	}

	public static void createValidateInAppListener(string objectName, string callbackMethod, string callbackFailedMethod)
	{
		AppsFlyerStandIn.Calls.Add("createValidateInAppListener " + objectName);
	}

	public static void loadConversionData(string objectName, string callbackMethod, string callbackFailedMethod)
	{
		AppsFlyerStandIn.Calls.Add("loadConversionData " + objectName);
	}

	public static void validateReceipt(string publicKey, string purchaseData, string signature, string price, string currency, Dictionary<string, string> extraParams)
	{
		AppsFlyerStandIn.Calls.Add("validateReceipt " + price + " " + currency);
	}

	public static void trackRichEvent(string eventName, Dictionary<string, string> eventValues)
	{
		AppsFlyerStandIn.Calls.Add("trackRichEvent " + eventName);
		AppsFlyerStandIn.TrackedEvents.Add(new KeyValuePair<string, Dictionary<string, string>>(eventName, eventValues));
	}
}

// Stand-in only (not an SDK member): the calls made ("method argument") and the events tracked, for tests to read.
public static class AppsFlyerStandIn
{
	public static readonly List<string> Calls = new List<string>();
	public static readonly List<KeyValuePair<string, Dictionary<string, string>>> TrackedEvents = new List<KeyValuePair<string, Dictionary<string, string>>>();
}

// Stand-in for the game's Android plugin com.wildcard.core.SystemInfo (Java, called through AndroidJavaClass):
// answers for this machine; reachability is sent to the "SystemInfoManager" object as the plugin's receiver does.
using System;
using System.Globalization;
using System.IO;
using System.Net.NetworkInformation;
using Newtonsoft.Json.Linq;
using UnityEngine;

namespace com.wildcard.core
{
	public static class SystemInfo
	{
		static bool s_Listening;
		static string s_Reachability;

		// Stand-in only: a test may set the network state ("NotReachable", "ReachableViaWiFi", ...); null follows the machine.
		public static string ReachabilityOverride
		{
			get { return s_Reachability; }
			set
			{
				s_Reachability = value;
				if (s_Listening)
					ReportReachability();
			}
		}

		// Starts listening for connectivity changes; the current state is reported at once, as Android does
		// for a newly registered receiver.
		public static void Initialize()
		{
			if (!s_Listening)
			{
				s_Listening = true;
				NetworkChange.NetworkAvailabilityChanged += (sender, e) => ReportReachability();
			}
			ReportReachability();
		}

		static string Reachability
		{
			get { return s_Reachability ?? (NetworkInterface.GetIsNetworkAvailable() ? "ReachableViaWiFi" : "NotReachable"); }
		}

		// Stand-in only: whether the device has a network now (the game server stand-in answers only then).
		internal static bool IsOnline
		{
			get { return Reachability != "NotReachable"; }
		}

		static void ReportReachability()
		{
			AndroidJavaClass.UnitySendMessage("SystemInfoManager", "onReachabilityUpdated", Reachability);
		}

		public static string SystemLocale()
		{
			string name = CultureInfo.CurrentCulture.Name;
			return name.Length == 0 ? "en_US" : name.Replace('-', '_');
		}

		// Android counts a screen of tablet proportions (4:3, 16:10) as a tablet.
		public static string DeviceType()
		{
			float ratio = Math.Max(Screen.width, Screen.height) / (float)Math.Min(Screen.width, Screen.height);
			return ratio < 1.7f ? "Tablet" : "Phone";
		}

		// The package's version name, which the build also writes into its BuildInfo data file.
		public static string FullBundleVersion()
		{
			TextAsset buildInfo = Resources.Load<TextAsset>("BuildInfo");
			return buildInfo == null ? null : (string)JObject.Parse(buildInfo.text)["longVersion"];
		}

		public static string BundleIdentifier()
		{
			return "com.example.cardgame";
		}

		// Made on first use and kept in the data folder, as the device keeps its advertising id.
		public static string AdvertisingIdentifier()
		{
			string path = Path.Combine(EngineHost.DataPath, "Device.json");
			JObject device = File.Exists(path) ? JObject.Parse(File.ReadAllText(path)) : new JObject();
			if (device["advertisingId"] == null)
			{
				device["advertisingId"] = Guid.NewGuid().ToString();
				File.WriteAllText(path, device.ToString());
			}
			return (string)device["advertisingId"];
		}

		// Not installed by the Amazon app store.
		public static bool IsPackageFromAmazon()
		{
			return false;
		}

		// The device's clipboard, which the engine reads as GUIUtility.systemCopyBuffer.
		public static void SetClipboardString(string text)
		{
			GUIUtility.systemCopyBuffer = text;
		}
	}
}

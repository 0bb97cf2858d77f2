/*
 * Builds the game configuration from title-data JSON in two stages. An outer object holds a
 * version and the configuration as a nested JSON string. That string is parsed again into
 * Configuration, and then the platform's ad overrides are applied. Only members marked
 * JsonProperty take part in serialization.
 */
using System;
using System.Collections.Generic;

using Newtonsoft.Json;

namespace PlayFab
{
	[JsonObject(MemberSerialization.OptIn)]
	public class TitleData
	{
		[JsonProperty]
		public uint version;
		
		[JsonProperty]
		public Configuration configuration;
		
		[JsonConstructor]
		public TitleData()
		{}
		
		public TitleData(string json)
		{
			try
			{
				// The outer parse reads configuration as raw text. For example,
				// {"version":3,"configuration":"{\"settings\":{...}}"} gives version 3 and a
				// string that is deserialized separately below.
				var container = JsonConvert.DeserializeObject<DataContainer>(json);
				if(container.configuration != null)
				{
					configuration = JsonConvert.DeserializeObject<Configuration>(container.configuration);
					configuration.PropogateOverrides();
				}

				// Version is assigned after the configuration step, so an exception there leaves
				// version at 0 and the error is logged.
				version = container.version;

			}
			catch(Exception ex)
			{
				UnityEngine.Debug.LogError("Failed to deserialize configuration: " + ex.ToString());
			}
		}

		[JsonObject(MemberSerialization.OptIn)]
		private class DataContainer
		{
			[JsonProperty]
			public uint version;
			
			[JsonProperty]
			public string configuration;
		}
	}

	[JsonObject(MemberSerialization.OptIn)]
	public class Configuration
	{
		[JsonProperty]
		public AdConfiguration adConfiguration;

		[JsonProperty]
		public Dictionary<string, AdConfiguration> adConfigurationOverrides;

		[JsonProperty]
		public PlayerStates playerStates;

		[JsonProperty]
		public AppSettings settings;

		public Configuration()
		{
		}

		public void PropogateOverrides()
		{
			// The key is the platform identifier, which the Android implementation gives as "goog"
			// for Google Play and "amzn" otherwise.
			string overrideKey = SystemInfoManager.PlatformIdentifer;
			if(adConfigurationOverrides.ContainsKey(overrideKey))
			{
				AdConfiguration theOverride = adConfigurationOverrides[overrideKey];
				// Only the two ad values are copied from the matching override into the base
				// configuration. A value missing from the override JSON keeps its AdConfiguration
				// field default, such as 0.017.
				adConfiguration.InterstitialAdValue = theOverride.InterstitialAdValue;
				adConfiguration.RewardedVideoValue = theOverride.RewardedVideoValue;
			}
		}
	}

	[JsonObject(MemberSerialization.OptIn)]
	public class AppSettings
	{
		[JsonProperty]
		public uint DisableAdsSpendThreshold;
	}

	[JsonObject(MemberSerialization.OptIn)]
	public class AdConfiguration
	{
		[JsonProperty]
		public float InterstitialAdValue = 0.017f;

		[JsonProperty]
		public float RewardedVideoValue = 0.010f;
	}

	[JsonObject(MemberSerialization.OptIn)]
	public class PlayerStates
	{
		[JsonProperty]
		public PlayerStateConfiguration New;

		[JsonProperty]
		public PlayerStateConfiguration Lower;

		[JsonProperty]
		public PlayerStateConfiguration Middle;

		[JsonProperty]
		public PlayerStateConfiguration Upper2;
		
		[JsonProperty]
		public PlayerStateConfiguration Upper;
	}

	[JsonObject(MemberSerialization.OptIn)]
	public class PlayerStateConfiguration
	{
		[JsonProperty]
		public uint offerPrice;

		[JsonProperty]
		public bool displayAds;

		[JsonProperty]
		public bool incentiveDoubleXP;

		[JsonProperty]
		public bool incentiveGoldenHands;

		[JsonProperty]
		public bool incentiveCoins;

		[JsonProperty]
		public bool freeStore;
	}
}

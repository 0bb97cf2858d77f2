using System;
using System.Collections.Generic;
using UnityEngine;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;


public class SystemInfoManager
{
	public enum DeviceType 
	{ 
		Uninitialized,
		Phone,
		Tablet,
		Desktop,
		Web,
		Unknown,
	};

	public enum Reachability
	{
		Unknown = 0,
		NotReachable,
		ReachableViaWiFi,
		ReachableViaWWAN
	};

	public const string ReachabilityUpdatedNotification = "sim:ReachabilityUpdatedNotification";

	private static SystemInfoImpl s_systemInfoImpl = null;
	
	private static SystemInfoImpl systemInfoImpl
	{
		get
		{
			if(null == s_systemInfoImpl)
			{
				GameObject go = new GameObject("SystemInfoManager");
				s_systemInfoImpl = SystemInfoImpl.Create(go);
			}

			return s_systemInfoImpl;
		}
	}

	public static string GetDiagnosticInfoCompressed()
	{
		string unzipped = GetDiagnosticInfo();
		byte[] data = System.Text.Encoding.UTF8.GetBytes(unzipped);
		return Convert.ToBase64String(Compression.Compress(data));
	}

	public static string GetDiagnosticInfo()
	{
		var dict = new Dictionary<string, object>();
		dict["bundleVersion"] = BundleVersion;
		dict["bundleIdentifier"] = "com.example.Cribbage";
		dict["deviceModel"] = UnityEngine.SystemInfo.deviceModel;
		dict["unity:deviceType"] = UnityEngine.SystemInfo.deviceType;
		dict["deviceType"] = deviceType;
		dict["operatingSystem"] = UnityEngine.SystemInfo.operatingSystem;
		dict["runtimePlatform"] = Application.platform;
		dict["platform"] = Platform;
		if(!(string.IsNullOrEmpty(PlayFabManager.PlayFabId)))
		{
			dict["playFabId"] = PlayFabManager.PlayFabId;
		}
		var converter = new StringEnumConverter();
		return JsonConvert.SerializeObject(dict, Formatting.None, converter);
	}

	public static string BundleVersion
	{
		get { return systemInfoImpl.bundleVersion; }
	}
	
	public static string BundleIdentifier
	{
		get { return systemInfoImpl.bundleIdentifier; }
	}

	public static string AdvertisingIdentifier
	{
		get { return systemInfoImpl.advertisingIdentifier; }
	}

	public static bool IsRuntimePlatform(RuntimePlatform platform)
	{
		return Application.platform == platform;
	}

	public static bool IsRuntimePlatform(RuntimePlatform platform, RuntimePlatform platform2)
	{
		return IsRuntimePlatform(platform) || IsRuntimePlatform(platform2);
	}

	public static bool IsRuntimePlatform(RuntimePlatform platform, RuntimePlatform platform2, RuntimePlatform platform3)
	{
		return IsRuntimePlatform(platform, platform2) || IsRuntimePlatform(platform3);
	}

	public static string Platform
	{
		get
		{
			string current = "editor";
			if(false == Application.isEditor)
			{
				switch(Application.platform)
				{
				case RuntimePlatform.Android:
					if(IsAmazonStore)
						current = "amazon";
					else
						current = "google";
					break;

				case RuntimePlatform.IPhonePlayer:
					current = "ios";
					break;

				case RuntimePlatform.WebGLPlayer:
					current = "facebook";
					break;

				default:
					current = "unknown";
					break;
				}
			}

			return current;
		}
	}

	public static bool IsGooglePlay
	{
		get { return systemInfoImpl.IsGoogleStore; }
	}

	public static bool IsAmazonStore
	{
		get { return systemInfoImpl.IsAmazonStore; }
	}

	public static bool IsFacebook
	{
		get
		{
			return IsRuntimePlatform(RuntimePlatform.WebGLPlayer);
		}
	}

	public static bool IsBuildWebGL
	{
		get { return systemInfoImpl.IsBuildWebGL; }
	}

	public static bool IsBuildIOS
	{
		get { return systemInfoImpl.IsBuildIOS; }
	}

	public static bool IsBuildAndroid
	{
		get { return systemInfoImpl.IsBuildAndroid; }
	}

	public static bool IsRuntimeWebGL
	{
		get
		{
			return IsBuildWebGL && Application.platform == RuntimePlatform.WebGLPlayer;
		}
	}

	public static bool IsRuntimeEditor
	{
		get
		{
			#if UNITY_EDITOR
			return true;
			#else
			return false;
			#endif
		}
	}

	public static bool IsRuntimeIOS
	{
		get
		{
			return IsBuildIOS && Application.platform == RuntimePlatform.IPhonePlayer;
		}
	}

	public static bool IsRuntimeAndroid
	{
		get
		{
			return IsBuildAndroid && Application.platform == RuntimePlatform.Android;
		}
	}

	public static bool IsRunTimeGooglePlay
	{
		get { return IsRuntimeAndroid && IsGooglePlay; }
	}

	public static bool IsRuntimeAmazon
	{
		get { return IsRuntimeAndroid && IsAmazonStore; }
	}

	public static DeviceType deviceType
	{
		get { return systemInfoImpl.deviceType; }
	}

	public static bool IsTablet
	{
		get { return deviceType == DeviceType.Tablet; }
	}

	public static bool IsPhone
	{
		get { return deviceType == DeviceType.Phone; }
	}

	public static string Locale
	{
		get { return systemInfoImpl.locale; }
	}

	public static bool CanOpenApp(string appIdentifer)
	{
		return systemInfoImpl.CanOpenApp(appIdentifer);
	}

	public static string PlatformIdentifer
	{
		get { return systemInfoImpl.PlatformIdentifer; }
	}

	public static string ClipboardContents
	{
		set { systemInfoImpl.ClipboardContents = value; }
	}

	public static bool IsReachable
	{
		get { return systemInfoImpl.IsReachable; }
	}

	public static Reachability CurrentReachability
	{
		get { return systemInfoImpl.lastReachabilty; }
	}

	private abstract class SystemInfoImpl : MonoBehaviour
	{
		private List<string> m_loggedStatements;
		public Reachability lastReachabilty = Reachability.Unknown;

		protected string _locale = null;
		protected DeviceType _deviceType = DeviceType.Uninitialized;
		protected string _bundleVersion = null;
		protected string _bundleIdentifier = null;
		protected string _advertisingIdentifier = null;
		private BuildInfo _buildInfo = null;

		public abstract string locale { get; }
		public abstract DeviceType deviceType { get; }
		public abstract string bundleVersion { get; }
		public abstract string bundleIdentifier { get; }

		protected virtual void Awake()
		{
			DontDestroyOnLoad(gameObject);
		}

		public List<string> loggedStatements
		{
			get 
			{
				if(null == m_loggedStatements)
					m_loggedStatements = new List<string>();

				return m_loggedStatements;
			}
		}	

		private void Start()
		{
			System.Text.StringBuilder sb = new System.Text.StringBuilder();
			sb.AppendLine("*********");
			sb.AppendLine(SystemInfo.deviceModel);
			sb.AppendLine(deviceType.ToString());
			sb.AppendLine(SystemInfo.deviceName);
			sb.AppendLine(SystemInfo.deviceType.ToString());
			sb.AppendLine(SystemInfo.maxTextureSize.ToString());
			sb.AppendLine(Platform);
			Debug.Log(sb.ToString());

			//hook into get all debug.log statements
			Application.logMessageReceived += HandleLog;
		}	

		void HandleLog (string message, string stackTrace, LogType type)
		{
			string result = null;
			switch(type)
			{
			case LogType.Error:
			case LogType.Assert:
			case LogType.Exception:
				result = string.Format("<color=red>ERROR: {0}\n{1}</color>", message, stackTrace);
				break;
			default:
				return;
			}
			
			loggedStatements.Add(result);
			while(loggedStatements.Count > 10)
			{
				loggedStatements.RemoveAt(0);
			}
		}

		private void onReachabilityUpdated(string value)
		{
			Debug.Log ("onReachabilityUpdated: " + value);
			Reachability newValue = (Reachability) Enum.Parse(typeof(Reachability), value);
			if(newValue != lastReachabilty)
			{
				Debug.Log("updating reachability: " + newValue);
				lastReachabilty = newValue;
				NotificationManager.PostNotification(SystemInfoManager.ReachabilityUpdatedNotification);
			}
		}

		public virtual string advertisingIdentifier
		{
			get { return null; }
		}

		public virtual bool IsAmazonStore
		{
			get { return false; }
		}

		public virtual bool IsGoogleStore
		{
			get { return false; }
		}

		public virtual bool IsIPhoneStore
		{
			get { return false; }
		}

		public virtual bool IsBuildWebGL
		{
			get { return false; }
		}

		public virtual bool IsBuildAndroid
		{
			get { return false; }
		}

		public virtual bool IsBuildIOS
		{
			get { return false; }
		}

		public virtual bool CanOpenApp(string appIdentifer)
		{
			return false;
		}

		public virtual bool IsReachable
		{
			get { return true; }
		}

		public virtual string PlatformIdentifer
		{
			get { return "Editor"; }
		}

		public virtual string ClipboardContents
		{
			get { return GUIUtility.systemCopyBuffer; }
			set { GUIUtility.systemCopyBuffer = value; }
		}

		protected BuildInfo buildInfo
		{
			get
			{
				if(null == _buildInfo)
				{
					_buildInfo = Resources.Load<BuildInfo>("BuildInfo");
				}

				return _buildInfo;
			}
		}

		public static SystemInfoImpl Create(GameObject go)
		{
			return go.AddComponent<SystemInfoAndroid>();
		}
	}

	private class SystemInfoAndroid : SystemInfoImpl
	{
		private AndroidJavaClass pluginClass;

		public SystemInfoAndroid() { }

		private bool? isAmazonStore;
		private bool? isGooglePlay;

		protected override void Awake()
		{
			base.Awake();

			pluginClass = new AndroidJavaClass("com.wildcard.core.SystemInfo");
			pluginClass.CallStatic("Initialize");
		}

		public override string locale
		{
			get
			{
				if(null == _locale)
				{
					_locale = pluginClass.CallStatic<string>("SystemLocale");
				}

				
				return _locale;
			}
		}
		
		public override DeviceType deviceType
		{
			get
			{
				if(DeviceType.Uninitialized == _deviceType)
				{
					string androidDeviceType = pluginClass.CallStatic<string>("DeviceType");
					_deviceType = (DeviceType) Enum.Parse(typeof(DeviceType), androidDeviceType);
				}
				
				
				return _deviceType;
			}			
		}

		public override string bundleVersion
		{
			get
			{
				if(null == _bundleVersion)
				{
					_bundleVersion = pluginClass.CallStatic<string>("FullBundleVersion");
				}
				
				
				return _bundleVersion;
			}
		}

		public override string bundleIdentifier
		{
			get
			{
				if(null == _bundleIdentifier)
				{
					_bundleIdentifier = pluginClass.CallStatic<string>("BundleIdentifier");
				}
				
				
				return _bundleIdentifier;
			}
		}
		
		public override string advertisingIdentifier
		{
			get
			{
				if(null == _advertisingIdentifier)
				{
					_advertisingIdentifier = pluginClass.CallStatic<string>("AdvertisingIdentifier");
				}

				
				return _advertisingIdentifier;
			}
		}
		
		public override bool IsAmazonStore
		{
			get
			{
				if(null == isAmazonStore)
				{
					if(false == Application.isEditor && RuntimePlatform.Android == Application.platform)
					{
						isAmazonStore = pluginClass.CallStatic<bool>("IsPackageFromAmazon");
					}
					else
					{
						isAmazonStore = false;
					}
				}


				return isAmazonStore.Value;
			}
		}

		public override bool IsGoogleStore
		{
			get
			{
				if(null == isGooglePlay)
				{
					isGooglePlay = !IsAmazonStore;
				}

				return isGooglePlay.Value;
			}
		}

		public override bool IsBuildAndroid
		{
			get
			{
				return true;
			}
		}
		
		public override string PlatformIdentifer
		{
			get
			{
				if(IsGooglePlay)
					return "goog";

				return "amzn";
			}
		}

		public override string ClipboardContents
		{
			get
			{
				return null;
			}

			set
			{
				pluginClass.CallStatic("SetClipboardString", value);
			}
		}

		public override bool IsReachable
		{
			get { return (lastReachabilty == Reachability.ReachableViaWiFi 
							|| lastReachabilty == Reachability.ReachableViaWWAN); }
		}

	}
}

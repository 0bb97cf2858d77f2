// Stand-in for the base class and enums of the game server SDK's PlayStream event models
// (PlayFab.PlayStreamModels), which src/PlayFab/PlayStreamModels/PlayStreamEventModels.cs derives from.
namespace PlayFab.PlayStreamModels
{
	public abstract class PlayStreamEventBase { }

	public enum AlertLevel { Warn, Alert, Critical }
	public enum AlertStates { Triggered, Recovered, ManuallyClosed }
	public enum ContinentCode { AF, AN, AS, EU, NA, OC, SA }
	public enum CountryCode { US, CA, GB, DE, FR, AU }
	public enum LoginIdentityProvider { Unknown, PlayFab, Custom, Facebook, IOSDevice, AndroidDevice }
	public enum MetricUnit { Value, Count, Percent, Milliseconds }
	public enum NewsStatus { None, Unpublished, Published, Archived }
	public enum PushNotificationPlatform { ApplePushNotificationService, GoogleCloudMessaging }
	public enum Region { USCentral, USEast, EUWest, Singapore, Japan, Brazil, Australia }
	public enum StatisticResetIntervalOption { Never, Hour, Day, Week, Month }
	public enum TaskInstanceStatus { Succeeded, Starting, InProgress, Failed, Aborted, Pending }
}

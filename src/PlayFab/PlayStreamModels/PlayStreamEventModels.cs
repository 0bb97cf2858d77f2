/*
 * Declares plain data classes for PlayFab PlayStream event payloads and the nested records they
 * carry. None of them has methods, so all behaviour lies in the code that fills and reads their
 * public fields. Each event class extends PlayStreamEventBase and adds its own payload fields. The
 * [Serializable] classes below are the nested value types those payloads reference, such as task
 * identifiers, API settings and cloud script results.
 */
using System;
using System.Collections.Generic;

namespace PlayFab.PlayStreamModels
{
    /// <summary>
    /// Has the same fields as TitleModifiedGameBuildEventData, and its int fields read 0 when
    /// nothing sets them.
    /// </summary>
    public class TitleAddedGameBuildEventData : PlayStreamEventBase
    {
        public string BuildId;
        /// <summary>
        /// Region is declared elsewhere, and the list stays null rather than empty when nothing
        /// assigns it.
        /// </summary>
        public List<Region> Regions;
        public int MinFreeGameSlots;
        public int MaxGamesPerHost;
        public string UserId;
        public string DeveloperId;
    }

    /// <summary>
    /// Carries complete settings objects from before and after the change, so a reader finds what
    /// changed by comparing them field by field.
    /// </summary>
    public class TitleAPISettingsChangedEventData : PlayStreamEventBase
    {
        public APISettings PreviousSettingsValues;
        public APISettings SettingsValues;
        public string UserId;
        public string DeveloperId;
    }

    /// <summary>
    /// Deleted is a plain bool, so a missing value reads as false rather than unknown.
    /// </summary>
    public class TitleCatalogUpdatedEventData : PlayStreamEventBase
    {
        public string CatalogVersion;
        public bool Deleted;
        public string UserId;
        public string DeveloperId;
    }

    /// <summary>
    /// Has the same fields as TitleHighErrorRateEventData; Level and AlertState are nullable and
    /// stay null when not sent.
    /// </summary>
    public class TitleClientRateLimitedEventData : PlayStreamEventBase
    {
        public string GraphUrl;
        public string AlertEventId;
        public string API;
        public string ErrorCode;
        public AlertLevel? Level;
        public AlertStates? AlertState;
    }

    /// <summary>
    /// Summary is typed object, so its shape is not fixed here and a reader must check its runtime
    /// type.
    /// </summary>
    public class TitleCompletedTaskEventData : PlayStreamEventBase
    {
        public string TaskType;
        public string TaskInstanceId;
        public bool IsAborted;
        /// <summary>
        /// Unlike IsAborted, this is nullable, so a missing abort time stays null instead of
        /// becoming a default date.
        /// </summary>
        public DateTime? AbortedAt;
        public TaskInstanceStatus? Result;
        public object Summary;
    }

    /// <summary>
    /// Has the same fields as TitleDeletedTaskEventData; both name the task with a NameIdentifier.
    /// </summary>
    public class TitleCreatedTaskEventData : PlayStreamEventBase
    {
        public NameIdentifier ScheduledTask;
        public string UserId;
        public string DeveloperId;
    }

    public class TitleDeletedTaskEventData : PlayStreamEventBase
    {
        public NameIdentifier ScheduledTask;
        public string UserId;
        public string DeveloperId;
    }

    /// <summary>
    /// LimitValue and Value are non-nullable doubles, unlike the nullable ones in the limit-change
    /// events, so missing values read as 0.
    /// </summary>
    public class TitleExceededLimitEventData : PlayStreamEventBase
    {
        public string LimitId;
        public string LimitDisplayName;
        public MetricUnit? Unit;
        public double LimitValue;
        public double Value;
        /// <summary>
        /// Values are typed object, so the type of each entry depends on the payload.
        /// </summary>
        public Dictionary<string, object> Details;
    }

    public class TitleHighErrorRateEventData : PlayStreamEventBase
    {
        public string GraphUrl;
        public string AlertEventId;
        public string API;
        public string ErrorCode;
        public AlertLevel? Level;
        public AlertStates? AlertState;
    }

    /// <summary>
    /// Holds a player's recovery email address along with the reset id.
    /// </summary>
    public class TitleInitiatedPlayerPasswordResetEventData : PlayStreamEventBase
    {
        public string PlayerId;
        public string PlayerRecoveryEmailAddress;
        public string PasswordResetId;
        public string UserId;
        public string DeveloperId;
    }

    /// <summary>
    /// Every numeric field is nullable, so a change may report only some of the prices and values.
    /// </summary>
    public class TitleLimitChangedEventData : PlayStreamEventBase
    {
        public string LimitId;
        public string LimitDisplayName;
        public MetricUnit? Unit;
        public string TransactionId;
        public double? PreviousPriceUSD;
        public double? PreviousValue;
        public double? PriceUSD;
        public double? Value;
    }

    public class TitleModifiedGameBuildEventData : PlayStreamEventBase
    {
        public string BuildId;
        public List<Region> Regions;
        public int MinFreeGameSlots;
        public int MaxGamesPerHost;
        public string UserId;
        public string DeveloperId;
    }

    /// <summary>
    /// DateCreated is a non-nullable DateTime that reads DateTime.MinValue when unset, while Status
    /// is nullable.
    /// </summary>
    public class TitleNewsUpdatedEventData : PlayStreamEventBase
    {
        public string NewsId;
        public string NewsTitle;
        public DateTime DateCreated;
        public NewsStatus? Status;
    }

    public class TitlePermissionsPolicyChangedEventData : PlayStreamEventBase
    {
        public string PolicyName;
        public string NewPolicy;
        public string UserId;
        public string DeveloperId;
    }

    public class TitlePublishedCloudScriptEventData : PlayStreamEventBase
    {
        public int Revision;
        public string UserId;
        public string DeveloperId;
    }

    /// <summary>
    /// Adds level names and the acting user and developer ids to the fields of
    /// TitleLimitChangedEventData.
    /// </summary>
    public class TitleRequestedLimitChangeEventData : PlayStreamEventBase
    {
        public string LimitId;
        public string LimitDisplayName;
        public MetricUnit? Unit;
        public string TransactionId;
        public string PreviousLevelName;
        public double? PreviousPriceUSD;
        public double? PreviousValue;
        public string LevelName;
        public double? PriceUSD;
        public double? Value;
        public string UserId;
        public string DeveloperId;
    }

    /// <summary>
    /// Names its task with NameId rather than NameIdentifier; the two have the same fields but are
    /// separate types and do not convert into each other.
    /// </summary>
    public class TitleScheduledCloudScriptExecutedEventData : PlayStreamEventBase
    {
        public NameId ScheduledTask;
        public string FunctionName;
        public ExecuteCloudScriptResult CloudScriptExecutionResult;
    }

    /// <summary>
    /// Disabled and Deleted are bool?, which gives three states, where null means the event did not
    /// state the flag.
    /// </summary>
    public class TitleSecretKeyEventData : PlayStreamEventBase
    {
        public string SecretKeyId;
        public string SecretKeyName;
        public bool? Disabled;
        public DateTime? ExpiryDate;
        public bool? Deleted;
        public string UserId;
        public string DeveloperId;
    }

    /// <summary>
    /// Parameter is typed object, and ScheduledByUserId is kept separate from UserId.
    /// </summary>
    public class TitleStartedTaskEventData : PlayStreamEventBase
    {
        public NameIdentifier ScheduledTask;
        public string TaskType;
        public object Parameter;
        public string TaskInstanceId;
        public string ScheduledByUserId;
        public string UserId;
        public string DeveloperId;
    }

    /// <summary>
    /// StatisticVersion is a uint here but an int in PlayerStatistic, so copying between the two
    /// needs a cast.
    /// </summary>
    public class TitleStatisticVersionChangedEventData : PlayStreamEventBase
    {
        public string StatisticName;
        public uint StatisticVersion;
        public StatisticResetIntervalOption? ScheduledResetInterval;
        public DateTime? ScheduledResetTime;
    }

    public class TitleStoreUpdatedEventData : PlayStreamEventBase
    {
        public string CatalogVersion;
        public string StoreId;
        public bool Deleted;
        public string UserId;
        public string DeveloperId;
    }

    public class TitleUpdatedTaskEventData : PlayStreamEventBase
    {
        public NameIdentifier ScheduledTask;
        public bool HasRenamed;
        public string UserId;
        public string DeveloperId;
    }

    /// <summary>
    /// Unlike the event classes above, every class from here on carries [Serializable], so
    /// serializers that require that attribute accept them.
    /// </summary>
    [Serializable]
    public class CouponGrantedInventoryItem
    {
        public string InstanceId;
        public string ItemId;
        public string CatalogVersion;
    }

    [Serializable]
    public class LogStatement
    {
        /// <summary>
        /// Level is a string here, not the AlertLevel type that the alert events use.
        /// </summary>
        public string Level;
        public string Message;
        public object Data;
    }

    [Serializable]
    public class ScriptExecutionError
    {
        public string Error;
        public string Message;
        public string StackTrace;
    }

    /// <summary>
    /// Holds one cloud script run's result, its log list, its resource counts and an optional
    /// ScriptExecutionError.
    /// </summary>
    [Serializable]
    public class ExecuteCloudScriptResult
    {
        public string FunctionName;
        public int Revision;
        public object FunctionResult;
        public List<LogStatement> Logs;
        public double ExecutionTimeSeconds;
        public double ProcessorTimeSeconds;
        public uint MemoryConsumedBytes;
        public int APIRequestsIssued;
        public int HttpRequestsIssued;
        public ScriptExecutionError Error;
    }

    /// <summary>
    /// ContinentCode and CountryCode are non-nullable here but nullable in EventLocation, so an
    /// unset value reads as the enum's default member.
    /// </summary>
    [Serializable]
    public class PlayerLocation
    {
        public ContinentCode ContinentCode;
        public CountryCode CountryCode;
        public string City;
        public double? Latitude;
        public double? Longitude;
    }

    [Serializable]
    public class AdCampaignAttribution
    {
        public string Platform;
        public string CampaignId;
        /// <summary>
        /// Being non-nullable, this reads DateTime.MinValue when unset.
        /// </summary>
        public DateTime AttributedAt;
    }

    [Serializable]
    public class PushNotificationRegistration
    {
        public PushNotificationPlatform? Platform;
        public string NotificationEndpointARN;
    }

    [Serializable]
    public class PlayerLinkedAccount
    {
        public LoginIdentityProvider? Platform;
        public string PlatformUserId;
        public string Username;
        public string Email;
    }

    [Serializable]
    public class PlayerStatistic
    {
        public string Id;
        public int StatisticVersion;
        public int StatisticValue;
        public string Name;
    }

    /// <summary>
    /// Has the same shape as NameId below, but the two are kept as distinct types.
    /// </summary>
    [Serializable]
    public class NameIdentifier
    {
        public string Name;
        public string Id;
    }

    /// <summary>
    /// Every flag is a plain bool that defaults to false.
    /// </summary>
    [Serializable]
    public class APISettings
    {
        public bool AllowClientToAddVirtualCurrency;
        public bool AllowClientToSubtractVirtualCurrency;
        public bool AllowClientToPostPlayerStatistics;
        public bool AllowClientToStartGames;
        public bool AllowServerToDeleteUsers;
        public bool UseSandboxPayments;
        public bool UseExternalGameServerProvider;
        public bool AllowNonUniquePlayerDisplayNames;
    }

    [Serializable]
    public class EventLocation
    {
        public ContinentCode? ContinentCode;
        public CountryCode? CountryCode;
        public string City;
        public double? Latitude;
        public double? Longitude;
    }

    [Serializable]
    public class NameId
    {
        public string Name;
        public string Id;
    }

    /// <summary>
    /// Holds the parent trigger and event ids plus a TriggeredEvents flag.
    /// </summary>
    [Serializable]
    public class PlayStreamEventHistory
    {
        public string ParentTriggerId;
        public string ParentEventId;
        public bool TriggeredEvents;
    }
}

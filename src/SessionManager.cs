/*
 * Tracks sessions and detects whether the app version changed since the previous launch. Awake
 * publishes the instance for the static properties, then records a session. It then compares the
 * bundle version with the last stored one, either right away or once StorageManager reports it is
 * ready. A session is also recorded when the app resumes after more than five minutes paused. The
 * static version properties read the shared instance, so they throw until Awake has run.
 */
using UnityEngine;
using System;
using PlayFab.ClientModels;

public class SessionManager : MonoBehaviour {
    #region - Typedef

    public enum VersionDifference {
        Major,
        Minor,
        Build
    }

    #endregion

    #region - Static Instance

    /// <summary>
    /// Session manager can expose a singleton because it can hold version information on a single session, and audits it against highest version number
    /// </summary>
    private static SessionManager sharedManager;

    const string LastLaunchVersionKey = "lastLaunchVersion";

    #endregion

    #region - Version Information

    private bool isNewVersion;
    private bool isNewMinorVersion;
    private bool isNewMajorVersion;

    #endregion

    #region - Unity

    /// <summary>
    /// Checks version info and asks analytics to log a session
    /// </summary>
    void Awake() {

        DontDestroyOnLoad(this.gameObject);

        sharedManager = this;

        // this should be guarenteed by checkpoint manager, but just in case...
        if (StorageManager.IsReady()) {
            RecordSessionStart();
            InitializeVersionInfo();
        }
        else {
            NotificationManager.AddObserver("StorageManagerInitializedNotification", (obj) => {
                RecordSessionStart();
                InitializeVersionInfo();
                NotificationManager.RemoveObserver(this, "StorageManagerInitializedNotification");
            });
        }
    }

    void InitializeVersionInfo() {

        string bundleVersion = SystemInfoManager.BundleVersion;
        // First sessions set no flags and only store the version at the end.
        if (!IsFirstSession) {
            string lastVersion = StorageManager.LocalValue(LastLaunchVersionKey) as string;
            // A non-first session with no stored version is treated as both a major and a minor
            // change.
            if (lastVersion == null) {
                isNewVersion = true;
                isNewMajorVersion = true; // ensure that a full score reset occurs
                isNewMinorVersion = true; // ensure that a full score reset occurs
                StorageManager.SetLocalValue(LastLaunchVersionKey, bundleVersion);
            }
            else if (lastVersion != bundleVersion) {
                isNewVersion = true;

                // Compares the first two dot-separated parts: 1.4.2 to 2.0.0 is major, 1.4.2 to
                // 1.5.0 is minor, and 1.4.2 to 1.4.3 only sets isNewVersion. A version with fewer
                // than two parts throws IndexOutOfRangeException here.
                var lastVersionComponents = lastVersion.Split('.');
                var versionComponents = bundleVersion.Split('.');

                if (lastVersionComponents[0] != versionComponents[0]) {
                    isNewMajorVersion = true;
                }
                else if (lastVersionComponents[1] != versionComponents[1]) {
                    isNewMinorVersion = true;
                }

                StorageManager.SetLocalValue(LastLaunchVersionKey, bundleVersion);
            }
        }

        // This write runs on every path, so the stored version always ends up as the current
        // bundle version.
        StorageManager.SetLocalValue(LastLaunchVersionKey, bundleVersion);
    }

    #endregion

    #region - Properties

    public static bool IsFirstSession {
        // SessionCount comes from PlayFabManager, so a count of 0 or 1 both read as the first
        // session.
        get { return SessionCount <= 1; }
    }

    public static bool IsNewVersion {
        get { return SessionManager.sharedManager.isNewVersion; }
    }

    public static bool IsNewMajorVersion {
        get { return SessionManager.sharedManager.isNewMajorVersion; }
    }

    public static bool IsNewMinorVersion {
        get {
            // Uses | so that a major change also counts as a minor one.
            return SessionManager.sharedManager.isNewMajorVersion |
                SessionManager.sharedManager.isNewMinorVersion;
        }
    }

    #endregion

    #region - Session Tracking

    /// <summary>
    /// Starts at construction time, so a resume without an earlier pause measures from when the
    /// component was created.
    /// </summary>
    DateTime pauseTime = DateTime.UtcNow;

    void OnApplicationPause(bool pauseStatus) {
        if (pauseStatus == true) {
            pauseTime = DateTime.UtcNow;
        }
        else {
            var diff = (DateTime.UtcNow - pauseTime).TotalSeconds;
            // Pauses longer than 300 seconds count as a new session; shorter ones continue the
            // current session.
            if (diff > 300) {
                RecordSessionStart();
            }
        }
    }

    void RecordSessionStart () {
        PlayFabManager.RecordSession(DateTime.UtcNow);
    }

    public static long SessionCount {
        get {
            return PlayFabManager.sessionCount;
        }
    }

    #endregion
}

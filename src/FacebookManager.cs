/*
 * Wraps the Facebook SDK in one persistent MonoBehaviour whose ManagerState runs from Started
 * through Initializing and Initialized to SigningIn, LoadingUserData and Ready, posting
 * UserStateUpdatedNotification on each change. Awake registers the instance and starts FB.Init.
 * The login, purchase lookup and event logging coroutines poll currentState or FB.IsInitialized
 * each frame until the stage they need is reached. A successful login starts LoadUserData, which
 * reads /me into loggedInUser and then fills the profile sprite from the disk cache or the Graph
 * picture endpoint. Static members forward to sharedManager, so Awake must have run before they
 * are used.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using Facebook;
using Facebook.Unity;
using FacebookMiniJSON = Facebook.MiniJSON.Json;
using Newtonsoft.Json;
using PlayFab;
using PlayFab.ClientModels;

public class FacebookManager : DebuggableMonoBehavior
{
    public const string UserStateUpdatedNotification = "FacebookUserStateUpdated";
    /// <summary>
    /// Holds the same string as UserStateUpdatedNotification, so observers of either name receive
    /// every state change.
    /// </summary>
    public const string UserLoginCompletedNotification = UserStateUpdatedNotification;
    public const string UserSwitchedNotification = "UserSwitchedNotification";
    public const string UserProfileUpdated = "fm:UserProfileUpdated";
    public const string UserProfilePictureUpdated = "fm:UserProfilePictureUpdated";

    /// <summary>
    /// Ready is set only by LoadUserData, and IsSignedIn tests for it, so a finished Facebook login
    /// does not count as signed in until the profile has been parsed.
    /// </summary>
    public enum ManagerState
    {
        Started,
        Initializing,
        Initialized,
        SigningIn,
        LoadingUserData,
        Ready,
    }

    // Saved data
    private UserProfile loggedInUser;
    /// <summary>
    /// Set by LoadUserData from the disk cache, or later by the LoadPicture callback once a
    /// download finishes; it stays null until then and after a Graph error.
    /// </summary>
    private Sprite loggedInUserProfileImage;

    // Internal state
    private ManagerState currentState = ManagerState.Started;

    /// <summary>
    /// Maps a Graph picture path built by GetPictureURL to its downloaded sprite for the rest of
    /// the session, so LoadPicture can answer a repeat request without a network call.
    /// </summary>
    private Dictionary<string, Sprite> imageCache = new Dictionary<string, Sprite>();

    #region Properties and Singleton Static Accessors

    // Singleton Stuff
    static FacebookManager sharedManager = null;

    /// <summary>
    /// Setting the current state again is ignored, so a repeated transition neither logs nor posts
    /// a notification.
    /// </summary>
    private void SetCurrentState(ManagerState state)
    {
        if (currentState != state)
        {
            Info(currentState + " -> " + state);
            currentState = state;
            NotificationManager.PostNotification(this, UserStateUpdatedNotification);
        }
    }

    #endregion

    #region Initialization
    void Awake()
    {
        // A second instance logs an error and returns without touching any state, so the first
        // instance stays as sharedManager.
        if (sharedManager != null)
        {
            Debug.LogError("Facebook manager is being initialized more than once");
            return;
        }

        sharedManager = this;
        // DontDestroyOnLoad keeps the singleton and its cached profile alive across scene loads.
        DontDestroyOnLoad(this);

        // set up
        SetCurrentState(ManagerState.Initializing);

        // Call FB.Init() and pass in the optional callback method we want.
        if (!FB.IsInitialized)
        {
            Info("FB.Init");
            FB.Init(OnFacebookInitComplete);
        }
        else
        {
            Debug.LogWarning("Skipping facebook initialization");
            // When the SDK is already initialized, the callback is run directly so the state still
            // advances to Initialized.
            OnFacebookInitComplete();
        }
    }

    /// <summary>
    /// FB.ActivateApp is called only on Android and iOS players; on other platforms activation is
    /// skipped.
    /// </summary>
    void ActivateApp()
    {
        if (SystemInfoManager.IsRuntimePlatform(RuntimePlatform.Android, RuntimePlatform.IPhonePlayer))
        {
            FB.ActivateApp();
        }
    }

    /// <summary>
    /// On resume the app is activated again, or FB.Init is retried if the SDK never finished
    /// initializing. While Awake's own FB.Init is still pending nothing is done, so no second init
    /// call is started.
    /// </summary>
    void OnApplicationPause(bool paused)
    {
        if (currentState != ManagerState.Initializing)
        {
            if (!paused)
            {
                if (FB.IsInitialized)
                {
                    ActivateApp();
                }
                else
                {
                    FB.Init(OnFacebookInitComplete);
                }
            }
        }
    }

    /// <summary>
    /// Marks the SDK as ready but does not sign in; SignIn or ShowLoginUI must be called after
    /// this.
    /// </summary>
    void OnFacebookInitComplete()
    {
        Debug.Log("OnFacebookInitComplete");

        ActivateApp();

        SetCurrentState(ManagerState.Initialized);

        Info("Not signed in");
    }
    #endregion

    #region Login/out Methods
    /// <summary>
    /// Always false, so a failed login passes its error to the handler instead of retrying.
    /// </summary>
    bool IsFacebookRequired()
    {
        return false;
    }

    #endregion

    #region Login / Logout
    /// <summary>
    /// False before Awake has run, and true only in Ready, not while the profile is still loading.
    /// </summary>
    public static bool IsSignedIn
    {
        get
        {
            if (null == sharedManager)
                return false;

            return sharedManager.currentState == ManagerState.Ready;
        }
    }

    public static bool IsSigningIn
    {
        get
        {
            if (null == sharedManager)
                return false;

            return sharedManager.currentState == ManagerState.SigningIn;
        }
    }

    /// <summary>
    /// Reads the SDK token directly, without regard to currentState.
    /// </summary>
    public static bool HasAccessToken
    {
        get { return Facebook.Unity.AccessToken.CurrentAccessToken != null; }
    }

    /// <summary>
    /// Wraps the single permission in a list for the list overload.
    /// </summary>
    private void StartLoginToFacebook(string scope, Action<FacebookSigninResult> handler = null)
    {
        List<string> permissionsList = new List<string>();
        permissionsList.Add(scope);
        StartLoginToFacebook(permissionsList, handler);
    }

    /// <summary>
    /// Leads to one of three outcomes: immediate success when already Ready with every requested
    /// permission, queuing behind a sign-in in progress, or a new LoginToFacebook coroutine.
    /// HasPermissions is reached only when IsSignedIn is true, because &amp;&amp; short-circuits.
    /// </summary>
    private void StartLoginToFacebook(List<string> scope, Action<FacebookSigninResult> handler)
    {
        Info("StartLoginToFacebook");

        if (IsSignedIn && HasPermissions(scope))
        {
            Info("Already logged in");
            handler(FacebookSigninResult.ResultWithSuccess());
        }
        else if (currentState == ManagerState.SigningIn)
        {
            Info("Waiting for sign-in to complete");
            StartCoroutine(WaitForSigninToComplete(handler));
        }
        else
        {
            StartCoroutine(LoginToFacebook(scope, handler));
        }
    }
    #endregion

    #region UserData

    /// <summary>
    /// Returns true only when a stored id exists and differs from userId, and then replaces the
    /// stored id; otherwise nothing is written.
    /// </summary>
    private bool UpdateUserId(string userId)
    {
        bool userIdChanged = false;
        if (PlayerPrefs.HasKey("fm:lastUserId"))
        {
            userIdChanged = PlayerPrefs.GetString("fm:lastUserId") != userId;
        }

        if (userIdChanged)
        {
            PlayerPrefs.SetString("fm:lastUserId", userId);
        }

        return userIdChanged;
    }

    /// <summary>
    /// A call made while a load is already running exits at once without calling its handler.
    /// Otherwise it waits for reachability, requests the /me fields including permissions, and
    /// polls a flag that the Graph callback sets, because FB.API reports through a delegate rather
    /// than through the coroutine.
    /// </summary>
    private IEnumerator LoadUserData(Action<LoadUserDataResult> handler = null)
    {
        LoadUserDataResult result = new LoadUserDataResult();
        bool done = false;
        Info("LoadUserData");
        if (currentState == ManagerState.LoadingUserData)
        {
            yield break;
        }

        SetCurrentState(ManagerState.LoadingUserData);

        Info("Waiting for connection");
        while (!SystemInfoManager.IsReachable)
        {
            yield return null;
        }

        Info("Loading user info");
        done = false;
        FB.API("/me?fields=id,first_name,name,currency,permissions&redirect=false", HttpMethod.GET, delegate (IGraphResult fbResult)
        {
            Debug.Log("APICallback");
            // The callback only records its outcome; all state changes happen back in the
            // coroutine once done is set.
            if (fbResult.Error != null)
            {
                Error("FacebookManager: " + fbResult.RawResult);
                FacebookError fbError = FacebookError.FromResult(fbResult);
                result = LoadUserDataResult.ResultWithError(fbError);
            }
            else
            {
                UserProfileResult userProfileResult = JsonConvert.DeserializeObject<UserProfileResult>(fbResult.RawResult);
                loggedInUser = new UserProfile(userProfileResult);
            }
            done = true;
        });

        while (!done)
        {
            yield return null;
        }

        // On a Graph error the handler receives the error, and no profile, picture or Ready state
        // is set.
        if (result.IsError)
        {
            if (handler != null)
            {
                handler(result);
            }
            yield break;
        }

        // Ready is set before the picture is fetched, so IsSignedIn and CurrentUser can be used
        // while ProfileSprite may still be null.
        SetCurrentState(ManagerState.Ready);
        NotificationManager.PostNotification(UserProfileUpdated);

        Info("Loading user profile picture");
        // For a user id of 42 the key is fb-picture-42.
        string cacheKey = string.Format("fb-picture-{0}", loggedInUser.id);
        Texture2D pictureTexture = CacheManager.textureNamed(cacheKey, "facebook");
        if (pictureTexture == null)
        {
            LoadPicture(loggedInUser, delegate (UserProfile user, Sprite image)
            {
                Info("MyPictureCallback");

                loggedInUserProfileImage = image;
                // The downloaded texture is written to the disk cache so later sessions build the
                // sprite directly; a Graph error gives no sprite and nothing to cache.
                if (image != null)
                {
                    CacheManager.setTextureNamed(image.texture, cacheKey, "facebook");
                }
            });
        }
        else
        {
            // The cached texture becomes a sprite that covers the whole texture, with its pivot at
            // the centre.
            Sprite profileSprite = Sprite.Create(pictureTexture, new Rect(0, 0,
                                                   pictureTexture.width, pictureTexture.height),
                                                   new Vector2(0.5f, 0.5f));
            loggedInUserProfileImage = profileSprite;
        }

        NotificationManager.PostNotification(UserProfilePictureUpdated);

        NotificationManager.PostNotification(this, "UserProfileUpdated");

        // The state is already Ready at this point, so this call posts nothing further.
        SetCurrentState(ManagerState.Ready);

        if (handler != null)
        {
            handler(result);
        }
    }

    /// <summary>
    /// Waits for SDK initialization and for network reachability before deciding, since a login can
    /// be requested from Awake onward. The state is checked again after the waits because another
    /// sign-in may have started in the meantime.
    /// </summary>
    private IEnumerator LoginToFacebook(List<string> scope, Action<FacebookSigninResult> handler)
    {
        Info("LoginToFacebook");

        Info("Waiting for initialization");

        while (currentState == ManagerState.Initializing)
        {
            yield return null;
        }

        Info("Waiting for reachable");

        while (!SystemInfoManager.IsReachable)
        {
            yield return null;
        }

        if (currentState == ManagerState.SigningIn)
        {
            Info("Waiting for signin to complete");
            StartCoroutine(WaitForSigninToComplete(handler));
            yield break;
        }

        if (!IsSignedIn || !HasPermissions(scope))
        {
            // A first login also asks for email, public_profile and user_friends, adding them to
            // the caller's own list if they are missing.
            if (!IsSignedIn)
            {
                if (!scope.Contains("email"))
                {
                    scope.Add("email");
                }

                if (!scope.Contains("public_profile"))
                {
                    scope.Add("public_profile");
                }

                if (!scope.Contains("user_friends"))
                {
                    scope.Add("user_friends");
                }
            }

            Info("Logging in: " + JsonConvert.SerializeObject(scope));
            // SigningIn is set before the dialog opens so that concurrent requests queue in
            // WaitForSigninToComplete.
            SetCurrentState(ManagerState.SigningIn);
            FB.LogInWithReadPermissions(scope, delegate (ILoginResult result)
            {
                Info("Login result received");
                FacebookError error = null;
                // Analytics records Cancelled, Success, or the Facebook error code.
                if (result.Error == null)
                {
                    if (result.Cancelled)
                    {
                        AnalyticsManager.Health_FB_Login_Attempt("Cancelled");
                    }
                    else
                    {
                        AnalyticsManager.Health_FB_Login_Attempt("Success");
                    }
                }
                else
                {
                    Info("Login result: " + result.Error);
                    error = FacebookError.FromResult(result);
                    AnalyticsManager.Health_FB_Login_Attempt(error.code.ToString());
                }

                // A cancel returns the state to Initialized, which WaitForSigninToComplete reports
                // to queued handlers as a cancel.
                if (result.Cancelled)
                {
                    Info("Facebook Login cancelled: " + result.RawResult);
                    SetCurrentState(ManagerState.Initialized);
                    handler(FacebookSigninResult.ResultWithCancelled());
                }
                else if (result.Error == null && FB.IsLoggedIn)
                {
                    // LoadUserData is started without waiting for it, so the handler usually runs
                    // before the profile is ready and IsSignedIn may still be false at that
                    // moment.
                    if (currentState != ManagerState.Ready)
                    {
                        this.StartCoroutine(LoadUserData());
                    }

                    handler(FacebookSigninResult.ResultWithSuccess());
                }
                else
                {
                    // An error also returns the state to Initialized, so queued handlers see a
                    // cancel rather than the error.
                    SetCurrentState(ManagerState.Initialized);

                    if (IsFacebookRequired())
                    {
                        LoginToFacebook(scope, handler);
                    }
                    else
                    {
                        Debug.LogError("Facebook Login Error: " + result.Error);
                        handler(FacebookSigninResult.ResultWithError(error));
                    }
                }
            });
        }
        else
        {
            // Reached when an earlier sign-in has already granted everything that was asked for.
            handler(FacebookSigninResult.ResultWithSuccess());
        }
    }

    /// <summary>
    /// Handlers queued behind another sign-in receive success when it got through, else a cancel,
    /// since that sign-in's own result is not kept.
    /// </summary>
    private IEnumerator WaitForSigninToComplete(Action<FacebookSigninResult> handler)
    {
        while (currentState == ManagerState.SigningIn)
        {
            yield return null;
        }
        Info("Signin complete");
        handler(currentState == ManagerState.Initialized ? FacebookSigninResult.ResultWithCancelled() : FacebookSigninResult.ResultWithSuccess());
    }

    #endregion


    /// <summary>
    /// Needs a current access token, because its UserId is compared with the id, and the signed-in
    /// user's id is replaced by me. For example, id 42 that is not the current user, with width and
    /// height 128, gives /42/picture?g&amp;width=128&amp;height=128&amp;redirect=false. With
    /// redirect=false, Graph returns JSON containing the image URL instead of the image itself.
    /// </summary>
    static string GetPictureURL(string facebookID, int? width = null, int? height = null, string type = null)
    {
        if (facebookID == Facebook.Unity.AccessToken.CurrentAccessToken.UserId)
        {
            facebookID = "me";
        }

        string url = string.Format("/{0}/picture", facebookID);
        string query = width != null ? "&width=" + width.ToString() : "";
        query += height != null ? "&height=" + height.ToString() : "";
        query += type != null ? "&type=" + type : "";
        query += "&redirect=false";

        if (query != string.Empty)
        {
            url += ("?g" + query);
        }
        return (url);
    }

    void dumpUserProfile(UserProfile up)
    {
        Debug.Log(JsonConvert.SerializeObject(up));
    }

    /// <summary>
    /// Works in two stages: a Graph call returns JSON with the image URL, then LoadPictureCoroutine
    /// downloads the image. Results are cached by Graph path, so a repeat request for the same user
    /// and size calls block synchronously. On a Graph error block receives a null sprite and
    /// nothing is cached.
    /// </summary>
    void LoadPicture(UserProfile user, System.Action<UserProfile, Sprite> block)
    {
        dumpUserProfile(user);
        string id = user.id;
        string url = GetPictureURL(id, 128, 128);
        if (imageCache.ContainsKey(url))
        {
            block(user, imageCache[url]);
            return;
        }

        FB.API(url, HttpMethod.GET, delegate (IGraphResult result)
        {
            if (result.Error != null)
            {
                Error(result.Error);
                block(user, null);
                return;
            }

            string pictureUrl = DeserializePictureURLString(result.RawResult);
            StartCoroutine(LoadPictureCoroutine(pictureUrl, delegate (Sprite sprite)
            {
                imageCache[url] = sprite;
                block(user, sprite);
            }));
        });

    }

    /// <summary>
    /// Yields on the WWW request, so the sprite is built only after the download completes.
    /// </summary>
    private IEnumerator LoadPictureCoroutine(string url, System.Action<Sprite> block)
    {
        WWW www = new WWW(url);
        yield return www;
        Sprite s = Sprite.Create(www.texture, new Rect(0, 0,
                                                  www.texture.width, www.texture.height),
                                                  new Vector2(0.5f, 0.5f));
        block(s);
    }

    private static UserProfile DeserializeJSONProfile(string response)
    {
        return JsonConvert.DeserializeObject<UserProfile>(response);
    }

    /// <summary>
    /// Returns the data array of a Graph response, or an empty list when the response has no data
    /// key.
    /// </summary>
    static List<object> DeserializeScores(string response)
    {
        var dict = FacebookMiniJSON.Deserialize(response) as Dictionary<string, object>;

        object scoresh;
        var scores = new List<object>();
        if (dict.TryGetValue("data", out scoresh))
        {
            scores = (List<object>)scoresh;
        }
        return scores;
    }

    /// <summary>
    /// Returns friends.data from a Graph response, or null when the friends key is absent.
    /// </summary>
    static List<object> DeserializeJSONFriends(string response)
    {
        var dict = FacebookMiniJSON.Deserialize(response) as Dictionary<string, object>;
        object friendsh;
        List<object> friends = null;
        if (dict.TryGetValue("friends", out friendsh))
        {
            var friendsDict = (Dictionary<string, object>)friendsh;
            friends = (List<object>)friendsDict["data"];
        }
        return friends;
    }

    static string DeserializePictureURLString(string response)
    {
        return DeserializePictureURLObject(FacebookMiniJSON.Deserialize(response));
    }

    /// <summary>
    /// Reads data.url from a picture response shaped like {"data":{"url":...}}, returning null when
    /// url is missing.
    /// </summary>
    static string DeserializePictureURLObject(object pictureObj)
    {
        var dict = (Dictionary<string, object>)((Dictionary<string, object>)pictureObj)["data"];
        object urlH = null;
        if (dict.TryGetValue("url", out urlH))
        {
            return (string)(urlH);
        }
        return null;
    }

    /// <summary>
    /// Null until LoadUserData has parsed /me.
    /// </summary>
    public static UserProfile CurrentUser
    {
        get
        {
            return sharedManager.loggedInUser;
        }
    }

    public static Sprite ProfileSprite
    {
        get
        {
            return sharedManager.loggedInUserProfileImage;
        }
    }

    /// <summary>
    /// Only completes an existing SDK login and never shows the login UI. It returns false when the
    /// SDK is not logged in; in that case handler is never called and ShowLoginUI is needed.
    /// </summary>
    public static bool SignIn(Action<FacebookSigninResult> handler)
    {
        return sharedManager._SignIn(handler);
    }

    private bool _SignIn(Action<FacebookSigninResult> handler)
    {
        if (FB.IsLoggedIn)
        {
            // SigningIn is set first so that other logins queue behind this one; LoadUserData then
            // moves the state to LoadingUserData and Ready.
            SetCurrentState(ManagerState.SigningIn);
            Info("Logged in, completing signin");
            this.StartCoroutine(LoadUserData((result) =>
            {
                handler(FacebookSigninResult.ResultWithError(result.error));
            }));
            return true;
        }

        return false;
    }

    /// <summary>
    /// Asks for email and user_friends; on a first login LoginToFacebook adds public_profile as
    /// well.
    /// </summary>
    public static void ShowLoginUI(Action<FacebookSigninResult> handler)
    {
        List<string> permsRequested = new List<string>() { "email", "user_friends" };
        sharedManager.StartLoginToFacebook(permsRequested, handler);
    }

    /// <summary>
    /// Acts only in Ready; the cached profile and sprite remain in their fields.
    /// </summary>
    public static void Signout()
    {
        if (IsSignedIn)
        {
            FB.LogOut();
            sharedManager.SetCurrentState(ManagerState.Initialized);
        }
    }

    /// <summary>
    /// Any exception, including one from a missing token, yields null.
    /// </summary>
    public static string AccessToken
    {
        get
        {
            try
            {
                return Facebook.Unity.AccessToken.CurrentAccessToken.TokenString;
            }
            catch (Exception)
            {
                return null;
            }
        }
    }

    public static ManagerState State
    {
        get
        {
            return sharedManager.currentState;
        }
    }

    /// <summary>
    /// True when every entry in perms is among the granted permissions read from /me, so an empty
    /// list gives true. Needs loggedInUser to be set.
    /// </summary>
    private bool HasPermissions(List<string> perms)
    {
        var hasPerms = true;
        foreach (var p in perms)
        {
            if (!loggedInUser.permissions.Contains(p))
            {
                hasPerms = false;
                break;
            }
        }
        return hasPerms;
    }

    private void RequestPermission(string permission, Action<FacebookSigninResult> handler)
    {
        var permissions = new List<string>();
        permissions.Add(permission);

        RequestPermissions(permissions, handler);
    }

    private void RequestPermissions(List<string> permissions, Action<FacebookSigninResult> handler)
    {
        // HasPermissions reads loggedInUser, so with nobody signed in the login is asked for first.
        if (!IsSignedIn || !HasPermissions(permissions))
        {
            StartLoginToFacebook(permissions, delegate (FacebookSigninResult result)
            {
                if (!IsSignedIn)
                {
                    Debug.LogWarning("Facebook is disabled");
                }
                else if (result.IsError)
                {
                    Debug.LogError("Could not get requested permissions: " + permissions + "\n" + result.ErrorMessage);
                }
                else
                {
                    // Newly granted permissions are merged into the cached profile, so later
                    // HasPermissions checks pass without reloading /me.
                    foreach (var p in permissions)
                    {
                        if (!loggedInUser.permissions.Contains(p))
                        {
                            loggedInUser.permissions.Add(p);
                        }
                    }
                }

                handler(result);
            });
        }
        else
        {
            handler(FacebookSigninResult.ResultWithSuccess());
        }
    }

    /// <summary>
    /// Asks for publish_actions first, then posts the screenshot as a JPEG, together with the
    /// message, to /me/photos. handler gets false when the permission is refused or the upload
    /// fails. The file name carries a random number from 0 to 999999.
    /// </summary>
    public static void ShareScreenShot(string message, Texture2D screenShot, System.Action<bool> handler)
    {
        sharedManager.RequestPermission("publish_actions", delegate (FacebookSigninResult result)
        {
            if (!result.IsSuccess)
            {
                handler(false);
                return;
            }

            string filename = String.Format("Cribbage{0}.jpg", UnityEngine.Random.Range(0, 1000000));
            WWWForm wwwForm = new WWWForm();
            wwwForm.AddBinaryData("image", screenShot.EncodeToJPG(), filename);
            wwwForm.AddField("message", message);

            FB.API("/me/photos", HttpMethod.POST, delegate (IGraphResult apiResult)
            {
                if (apiResult.Error != null)
                {
                    System.Text.StringBuilder result = new System.Text.StringBuilder();
                    result.Append("Photo upload failed: ");
                    result.Append(apiResult.RawResult);
                    result.Append("\n\n");
                    result.Append("Permissions: ");
                    result.Append(string.Join(",", sharedManager.loggedInUser.permissions.ToArray()));
                    Debug.LogError("Photo upload failed: " + result.ToString());
                }
                handler(apiResult.Error == null);
            }, wwwForm);
        });
    }

    public static void SendAppInvite(Action completionHandler = null)
    {
        // completionHandler runs whatever the invite result is; the result itself is only logged.
        FB.Mobile.AppInvite(new Uri("https://fb.me/YOUR_APP_LINK_ID"), null, delegate (IAppInviteResult result)
        {
            Debug.Log(result.RawResult);
            if(completionHandler != null)
            {
                completionHandler();
            }
        }
        );
    }

    public static void LogAppEvent(string eventName, float? value = null, Dictionary<string, object> parameters = null)
    {
        sharedManager.StartLogAppEventCoRoutine(eventName, value, parameters);
    }

    /// <summary>
    /// Logs the event at once when the SDK is ready; otherwise it hands off to a coroutine that
    /// polls FB.IsInitialized each frame, so events raised during startup are sent once
    /// initialization finishes.
    /// </summary>
    private void StartLogAppEventCoRoutine(string logEvent, float? valuetoSum = null,
        Dictionary<string, object> parameters = null)
    {
        if (!FB.IsInitialized)
        {
            this.StartCoroutine(LogAppEventCoRoutine(logEvent, valuetoSum, parameters));
        }
        else
        {
            FB.LogAppEvent(logEvent, valuetoSum, parameters);
        }
    }

    private IEnumerator LogAppEventCoRoutine(string logEvent, float? valuetoSum = null,
        Dictionary<string, object> parameters = null)
    {
        while (!FB.IsInitialized)
        {
            yield return null;
        }
        FB.LogAppEvent(logEvent, valuetoSum, parameters);
    }

    public static void FetchPurchaseData(CatalogItem[] items, Action<string, FacebookPurchase[]> handler)
    {
        sharedManager._FetchPurchaseData(items, handler);
    }

    private void _FetchPurchaseData(CatalogItem[] items, Action<string, FacebookPurchase[]> handler)
    {
        StartCoroutine(FetchPurchaseDataCoroutine(items, handler));
    }

    /// <summary>
    /// Waits until initialization and any sign-in have finished, then asks Graph to scrape each
    /// item's URL. For example, two items with URLs u1 and u2 give ?scrape=true&amp;ids=u1,u2. The
    /// response maps each URL to a lookup result whose og_object id feeds FetchPurchaseObjects.
    /// </summary>
    private IEnumerator FetchPurchaseDataCoroutine(CatalogItem[] items, Action<string, FacebookPurchase[]> handler)
    {
        while (currentState == ManagerState.Initializing)
        {
            yield return null;
        }

        while (currentState == ManagerState.SigningIn)
        {
            yield return null;
        }

        System.Text.StringBuilder sb = new System.Text.StringBuilder("?scrape=true&ids=");
        bool firstAdded = false;

        foreach (CatalogItem item in items)
        {
            if (firstAdded) { sb.Append(','); };
            string url = PlayFabManager.GetFacebookPurchaseItemURL(item);
            sb.Append(url);
            firstAdded = true;
        }
        Debug.Log(sb.ToString());
        FB.API(sb.ToString(), HttpMethod.GET, delegate (IGraphResult result)
        {
            if (result.Error != null)
            {
                Debug.LogError(result.Error);
                handler(result.Error, null);
            }
            else
            {
                Debug.Log("FM: Success: " + result.RawResult);
                var dict = JsonConvert.DeserializeObject<Dictionary<string, ProductLookupResult>>(result.RawResult);
                // The order follows the response dictionary, not items; purchases are matched to
                // catalog items later by itemId.
                var vals = new ProductLookupResult[dict.Keys.Count];
                dict.Values.CopyTo(vals, 0);
                FetchPurchaseObjects(items, vals, handler);
            }
        });
    }

    /// <summary>
    /// Linear search that returns null when no item has the id.
    /// </summary>
    static CatalogItem GetCatalogItemWithItemId(CatalogItem[] items, string itemId)
    {
        for (int i = 0; i < items.Length; i++)
        {
            if (items[i].ItemId == itemId)
            {
                return items[i];
            }
        }
        return null;
    }

    /// <summary>
    /// Makes a second Graph call that fetches the Open Graph objects by id. productLookup maps each
    /// object id back to the catalog item id taken from the end of the scraped URL.
    /// </summary>
    private void FetchPurchaseObjects(CatalogItem[] items, ProductLookupResult[] products, Action<string, FacebookPurchase[]> handler)
    {
        System.Text.StringBuilder sb = new System.Text.StringBuilder("?ids=");
        Dictionary<string, string> productLookup = new Dictionary<string, string>();
        bool firstAdded = false;

        foreach (ProductLookupResult product in products)
        {
            if (firstAdded) { sb.Append(','); };
            sb.Append(product.og_object.id);
            productLookup[product.og_object.id] = product.itemId;
            firstAdded = true;
        }
        Debug.Log(sb.ToString());
        FB.API(sb.ToString(), HttpMethod.GET, delegate (IGraphResult result)
        {
            if (result.Error != null)
            {
                Debug.LogError(result.Error);
                handler(result.Error, null);
            }
            else
            {
                Debug.Log(result.RawResult);
                var dict = JsonConvert.DeserializeObject<Dictionary<string, FacebookPurchase>>(result.RawResult);
                var vals = new FacebookPurchase[dict.Values.Count];
                dict.Values.CopyTo(vals, 0);
                for (int i = 0; i < vals.Length; i++)
                {
                    // Each returned purchase is linked to its catalog item through its object id
                    // and the item id recorded above.
                    vals[i].catalogItem = GetCatalogItemWithItemId(items, productLookup[vals[i].id]);
                }
                handler(null, vals);
            }
        });
    }

    /// <summary>
    /// IsSuccess and IsError are exact opposites, both decided by whether error is null.
    /// </summary>
    private class LoadUserDataResult
    {
        public FacebookError error;

        public bool IsError
        {
            get { return error != null; }
        }

        public bool IsSuccess
        {
            get { return error == null; }
        }

        public bool IsTokenInvalid
        {
            get { return error != null && error.code == 190; }
        }

        public string ErrorMessage
        {
            get { return error == null ? null : error.message; }
        }

        public static LoadUserDataResult ResultWithSuccess()
        {
            return new LoadUserDataResult();
        }

        public static LoadUserDataResult ResultWithError(FacebookError error)
        {
            return new LoadUserDataResult() { error = error };
        }
    }

    /// <summary>
    /// Mirrors the /me response; with OptIn, only fields marked JsonProperty are read.
    /// permissions.data lists each permission together with its status.
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class UserProfileResult
    {
        [JsonObject(MemberSerialization.OptIn)]
        public class FacebookPermission
        {
            [JsonProperty]
            public string permission;

            [JsonProperty]
            public string status;
        }

        [JsonObject(MemberSerialization.OptIn)]
        public class FacebookPermissions
        {
            [JsonProperty]
            public FacebookPermission[] data;
        }

        [JsonProperty]
        public string id;

        [JsonProperty]
        public string name;

        [JsonProperty]
        public string email;

        [JsonProperty]
        public string first_name;

        [JsonProperty]
        public Currency currency;

        [JsonProperty]
        public FacebookPermissions permissions;
    }

    /// <summary>
    /// Flattens UserProfileResult and keeps only permissions whose status is granted. It reads
    /// permissions.data, so the response must contain the permissions field, which LoadUserData
    /// requests.
    /// </summary>
    public class UserProfile
    {
        public string id;
        public string name;
        public string first_name;
        public string email;
        public Currency currency;
        public List<string> permissions;

        public UserProfile(UserProfileResult userProfileResult)
        {
            id = userProfileResult.id;
            name = userProfileResult.name;
            first_name = userProfileResult.first_name;
            email = userProfileResult.email;
            currency = userProfileResult.currency;
            permissions = new List<string>();

            for (int i = 0; i < userProfileResult.permissions.data.Length; i++)
            {
                UserProfileResult.FacebookPermission permission = userProfileResult.permissions.data[i];
                if (permission.status == "granted")
                {
                    permissions.Add(permission.permission);
                }
            }
        }
    }

    /// <summary>
    /// Holds the currency block of the /me response, with fields named as Graph returns them.
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class Currency
    {

        [JsonProperty]
        public int currency_offset;

        [JsonProperty]
        public float usd_exchange;

        [JsonProperty]
        public float usd_exchange_inverse;

        [JsonProperty]
        public string user_currency;
    }

    [JsonObject(MemberSerialization.OptIn)]
    private class ProductLookupResult
    {

        [JsonProperty]
        public string id;

        [JsonProperty]
        public OpenGraphObject og_object;

        /// <summary>
        /// The last path segment of id: a/b/gems100 gives gems100, and an id with no slash is
        /// returned whole.
        /// </summary>
        public string itemId
        {
            get
            {
                string[] parts = id.Split(new char[] { '/' });
                return parts[parts.Length - 1];
            }
        }
    }

    /// <summary>
    /// Holds the Open Graph object fields returned by the scrape lookup; only id is used when
    /// fetching purchases.
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    private class OpenGraphObject
    {

        [JsonProperty]
        public string id;

        [JsonProperty]
        public string description;

        [JsonProperty]
        public string title;

        [JsonProperty]
        public string type;

    }
}

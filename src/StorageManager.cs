/*
 * Keeps the app's persistent local data in PlayerPrefs: pending app events, an app-state
 * dictionary holding statistics and sessions, a settings dictionary holding flags, and a
 * compressed saved game. A single component, created on first static access, loads all four into
 * memory on Awake and again when the player changes. Each change rewrites the whole affected
 * collection as type-named JSON, but only app-state changes call PlayerPrefs.Save; the rest reach
 * disk on pause or an explicit Save. Loading checks every $type entry against an allowlist and
 * falls back to empty data on failure.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Text;

using Cribbage;

public class StorageManager : MonoBehaviour
{
    public const string INITIALIZED_NOTIFICATION = "StorageManagerInitializedNotification";
    private const string kGameStateClassName = "GameState";
    private const string kSavedGameKey = "SavedGame";
    private const string kAppSettingsKey = "AppSettings";
    private const string LOCAL_APP_STATE_KEY = "localAppState";

    private GameBoard localSavedGame;
    private List<AppEvent>  pendingEvents;
    /// <summary>
    /// Holds the statistics and sessions sub-dictionaries; it is persisted under
    /// LOCAL_APP_STATE_KEY.
    /// </summary>
    private Dictionary<string, object> appState;
    private Dictionary<string, object> localSettings;

    private static StorageManager s_sharedManager = null;
    /// <summary>
    /// Creates a GameObject with this component on first use. AddComponent runs Awake at once, so
    /// the returned instance has already loaded its data.
    /// </summary>
    private static StorageManager sharedManager {
        get {
            if(s_sharedManager == null) {
                GameObject gameObject = new GameObject("StorageManager");
                s_sharedManager = gameObject.AddComponent<StorageManager>();
            }
            return s_sharedManager;
        }
        set {
            s_sharedManager = value;
        }
    }

    public static void AddAppEvent(AppEvent appEvent){
        sharedManager._AddAppEvent (appEvent);
    }

    public static void RemoveAppEvents(Func<AppEvent, bool> filter) {
        sharedManager._RemoveAppEvents(filter);
    }

    /// <summary>
    /// Returns the stored statistics dictionary, or a fresh empty one that is not placed in
    /// appState, so edits to that copy are not kept. The cast throws if the stored value has
    /// another type.
    /// </summary>
    public static Dictionary<string, object> StatisticsObject {
        get { 
            Dictionary<string, object> result = null;
            if (sharedManager.appState.ContainsKey ("statistics")) {
                result = (Dictionary<string, object>)sharedManager.appState ["statistics"];
            } 
            if (result == null) {
                result = new Dictionary<string, object> ();
            }
            return result;
        }
    }

    /// <summary>
    /// Same rule as StatisticsObject: a missing key yields a detached empty dictionary.
    /// </summary>
    public static Dictionary<string, object> SessionsObject {
        get { 
            if (!sharedManager.appState.ContainsKey ("sessions")) {
                return new Dictionary<string, object> ();
            }

            return (Dictionary<string, object>)sharedManager.appState ["sessions"];
        }
    }

    public static void ClearStatisticsObject() {
        if (sharedManager.appState != null && sharedManager.appState.ContainsKey ("statistics")) {
            sharedManager.appState.Remove ("statistics");
            sharedManager.AppStateUpdated ();
        }
    }

    public static void ClearPendingAppEvents() {            
        if (sharedManager.pendingEvents != null && sharedManager.pendingEvents.Count > 0) {
            sharedManager.pendingEvents.Clear();
            sharedManager.AppEventsUpdated();
        }
    }

    public static void ClearSessionsObject() {
        if (sharedManager.appState != null && sharedManager.appState.ContainsKey ("sessions")) {
            sharedManager.appState.Remove ("sessions");
            sharedManager.AppStateUpdated ();
        }
    }

    /// <summary>
    /// Returns the live list. Changes made through it reach PlayerPrefs only when a later add,
    /// remove or clear calls AppEventsUpdated.
    /// </summary>
    public static List<AppEvent> PendingAppEvents{
        get { 
            if (sharedManager.pendingEvents == null) {
                Debug.LogWarning ("Have to fix up pending AppEvents");
                sharedManager.pendingEvents = new List<AppEvent> ();
            }
            return sharedManager.pendingEvents;
        }
    }

    /// <summary>
    /// Reload runs before the initialized notification so observers can read loaded data. On a
    /// player change the in-memory caches are replaced with what PlayerPrefs now holds.
    /// </summary>
    void Awake() {
        DontDestroyOnLoad(gameObject);
        Reload();
        NotificationManager.PostNotification(this, INITIALIZED_NOTIFICATION);
        NotificationManager.AddObserver("ac:playerChangedNotification", (n) => {
            Reload();
        });
    }

    private void Reload() {
        pendingEvents = LoadPendingEvents();
        appState = LoadLocalAppState ();
        localSavedGame = LoadLocalSavedGame ();
        localSettings = LoadLocalSettings ();
    }

    /// <summary>
    /// Flushes PlayerPrefs on pause, since most updates only set values without saving.
    /// </summary>
    void OnApplicationPause(bool paused) {
        if(paused) {
            Save();
        }
    }

    private void _AddAppEvent(AppEvent appEvent){
        this.pendingEvents.Add (appEvent);
        AppEventsUpdated ();
    }

    /// <summary>
    /// Iterates a snapshot so matching events can be removed from the live list mid-loop; the list
    /// is rewritten even when nothing matched.
    /// </summary>
    private void _RemoveAppEvents(Func<AppEvent, bool> filter) {
        AppEvent[] events = this.pendingEvents.ToArray ();
        foreach(AppEvent appEvent in events) {
            if(filter(appEvent)) {
                Debug.Log ("Removing app event: " + appEvent.type);
                this.pendingEvents.Remove (appEvent);
            }
        }
        AppEventsUpdated ();
    } 

    /// <summary>
    /// Missing, empty or rejected JSON all yield an empty list, so pendingEvents is non-null after
    /// Reload.
    /// </summary>
    private List<AppEvent> LoadPendingEvents() {
        List<AppEvent> result = null;
        string pendingEventsJSON = PlayerPrefs.GetString ("pendingEvents");
        if (pendingEventsJSON != null && pendingEventsJSON.Length > 0) {
            result = ObjectFromJson<List<AppEvent>>(pendingEventsJSON);
        }

        if (result == null) {
            result = new List<AppEvent>();
        }
        return result;
    }

    private Dictionary<string, object> LoadLocalSettings() {
        Dictionary<string, object> result = null;
        string settingsJSON = PlayerPrefs.GetString ("localSettings");
        if (settingsJSON != null && settingsJSON.Length > 0) {
            result = ObjectFromJson<Dictionary<string, object>> (settingsJSON);
        }

        if(result == null) {
            // Default settings seed empty sessions and statistics dictionaries in localSettings,
            // separate from the appState entries read by StatisticsObject.
            result = new Dictionary<string, object>() {
                {"sessions", new Dictionary<string, object> () },
                {"statistics", new Dictionary<string, object> () }
            };
        }

        return result;
    }

    /// <summary>
    /// An empty dictionary stores null instead of serialized JSON.
    /// </summary>
    private void LocalSettingsUpdated() {
        if(localSettings.Count == 0) {
            PlayerPrefs.SetString ("localSettings", null);
        }
        else {
            string json = ObjectToJson(localSettings);
            PlayerPrefs.SetString ("localSettings", json);
        }
    }

    private Dictionary<string, object> LoadLocalAppState() {
        Dictionary<string, object> result = null;
        string json = PlayerPrefs.GetString (LOCAL_APP_STATE_KEY);
        if (json != null && json.Length > 0) {
            result = ObjectFromJson<Dictionary<string, object>> (json);
        }
        if(result == null) {
            result = new Dictionary<string, object> ();
        }
        return result;
    }

    /// <summary>
    /// Any failure, such as invalid Base64 or a decompression error, is logged and gives null,
    /// meaning no saved game.
    /// </summary>
    private GameBoard LoadLocalSavedGame() {
        try {
            GameBoard result = null;
            string json = PlayerPrefs.GetString ("localSavedGame");
            if (json != null && json.Length > 0) {
                json = UnZip(json);
                result = BoardFromJson (json);
            }
            return result;
        }
        catch(Exception e) {
            Debug.LogException (e);
            return null;
        }
    }

    /// <summary>
    /// Text becomes UTF-8 bytes, is compressed, then Base64-encoded so it fits a PlayerPrefs
    /// string; UnZip reverses the three steps.
    /// </summary>
    public static string Zip(string text) {
        byte[] buffer = Encoding.UTF8.GetBytes(text);
        buffer = Compression.Compress(buffer);
        return Convert.ToBase64String(buffer);
    }

    public static string UnZip(string base64) {
        byte[] buffer = Convert.FromBase64String(base64);
        buffer = Compression.Decompress(buffer);
        return Encoding.UTF8.GetString(buffer);
    }

    /// <summary>
    /// BoardToJson stamps lastSavedDate on the live board before serializing, so the in-memory game
    /// carries the new time too.
    /// </summary>
    private void LocalSavedGameUpdated() {
        if(localSavedGame != null) {
            string json = BoardToJson (localSavedGame);
            json = Zip(json);
            PlayerPrefs.SetString ("localSavedGame", json);
        }
        else {
            PlayerPrefs.SetString ("localSavedGame", null);
        }
    }

    private void AppEventsUpdated() {
        if (pendingEvents.Count == 0) {
            PlayerPrefs.SetString ("pendingEvents", null);   
        } else {
            string json = ObjectToJson(pendingEvents);
            PlayerPrefs.SetString ("pendingEvents", json);
        }
    }

    private void _SetObjectNamed(string name, object o) {
        // A null value removes an existing key. A null for an absent key falls to the else branch
        // and is stored as a null entry.
        if(o == null && localSettings.ContainsKey(name)) {
            localSettings.Remove (name);
        }
        else {
            localSettings [name] = o;
        }
        LocalSettingsUpdated ();
    }

    public static void SaveGame(GameBoard game) {
        sharedManager._SaveGame (game);
    }

    public static GameBoard SavedGame {
        get { 
            return sharedManager._SavedGame;
        }
    }

    public GameBoard _SavedGame {
        get {
            return localSavedGame;
        }
    }

    /// <summary>
    /// TypeNameHandling.All writes a $type entry for objects and collections, which lets
    /// dictionaries of object come back with their original types. Simple assembly names leave out
    /// version details.
    /// </summary>
    public static string ObjectToJson(object o) {
        var settings = new JsonSerializerSettings {
            TypeNameHandling = TypeNameHandling.All,
            TypeNameAssemblyFormat = System.Runtime.Serialization.Formatters.FormatterAssemblyStyle.Simple
        };
        return JsonConvert.SerializeObject (o, Formatting.None, settings);
    }

    public static T ObjectFromJson<T>(string json) {
        try {
            // The whole token tree is checked before deserializing. A disallowed or unresolvable
            // $type, malformed JSON or a deserializer error all return default(T), which callers
            // replace with empty data.
            if (!HasOnlyKnownTypes(JToken.Parse(json))) {
                Debug.LogWarning ("ObjectFromJson: unexpected type in stored data");
                return default(T);
            }
            var settings = new JsonSerializerSettings {
                TypeNameHandling = TypeNameHandling.All,
                TypeNameAssemblyFormat = System.Runtime.Serialization.Formatters.FormatterAssemblyStyle.Simple
            };
            return JsonConvert.DeserializeObject<T>(json, settings);
        }
        catch(Exception e) {
            Debug.LogException (e);
            return default(T);
        }
    }

    /// <summary>
    /// Recursive walk: an object's $type must be a string naming a resolvable, allowed type, and
    /// then every child token, including property values and array items, is checked.
    /// </summary>
    private static bool HasOnlyKnownTypes(JToken token) {
        JObject obj = token as JObject;
        if (obj != null) {
            JToken typeToken = obj["$type"];
            // Type.GetType with throwOnError false returns null for unknown names, which
            // IsKnownType rejects.
            if (typeToken != null && (typeToken.Type != JTokenType.String || !IsKnownType(Type.GetType((string)typeToken, false)))) {
                return false;
            }
        }
        foreach (JToken child in token.Children()) {
            if (!HasOnlyKnownTypes(child)) {
                return false;
            }
        }
        return true;
    }

    /// <summary>
    /// Allowed: primitives, enums, common value types, string, object, ArrayList (whose items carry
    /// their own types), and types from this assembly or GameBoard's. Arrays and generics are
    /// allowed only when every element or argument type is allowed too.
    /// </summary>
    private static bool IsKnownType(Type type) {
        if (type == null) {
            return false;
        }
        if (type.IsArray) {
            return IsKnownType(type.GetElementType());
        }
        // Example: Dictionary<string, object> passes because its definition is in
        // System.Collections.Generic and both arguments are allowed. A generic from another
        // namespace and assembly fails before its arguments are checked.
        if (type.IsGenericType) {
            Type definition = type.GetGenericTypeDefinition();
            if (definition != typeof(Nullable<>) && definition.Namespace != "System.Collections.Generic"
                && definition.Assembly != typeof(StorageManager).Assembly && definition.Assembly != typeof(GameBoard).Assembly) {
                return false;
            }
            foreach (Type argument in type.GetGenericArguments()) {
                if (!IsKnownType(argument)) {
                    return false;
                }
            }
            return true;
        }
        return type.IsPrimitive || type.IsEnum || type == typeof(string) || type == typeof(object)
            || type == typeof(decimal) || type == typeof(DateTime) || type == typeof(DateTimeOffset)
            || type == typeof(TimeSpan) || type == typeof(Guid) || type == typeof(System.Collections.ArrayList)
            || type.Assembly == typeof(StorageManager).Assembly || type.Assembly == typeof(GameBoard).Assembly;
    }

    /// <summary>
    /// Plain Base64 of the JSON, without the compression Zip adds; ObjectFromBase64 is its inverse.
    /// </summary>
    private string ObjectToBase64(object o) {
        if (o == null) return null;

        string json = ObjectToJson(o);
        byte[] result = Encoding.UTF8.GetBytes(json);
        return Convert.ToBase64String (result);
    }

    private string BoardToJson(GameBoard board) {
        if (board == null) {
            return null;
        }
        board.lastSavedDate = DateTime.UtcNow;
        return ObjectToJson(board);
    }

    /// <summary>
    /// FromBase64String throws on bad input; BoardFromData catches that and returns null.
    /// </summary>
    private T ObjectFromBase64<T>(string base64) {
        byte[] bytes = Convert.FromBase64String (base64);
        string json = Encoding.UTF8.GetString(bytes);
        return ObjectFromJson<T>(json);
    }

    /// <summary>
    /// A board that deserializes but fails VerifyBoard is discarded, so callers see no saved game
    /// rather than an invalid one.
    /// </summary>
    private GameBoard BoardFromJson(string json) {
        GameBoard gameBoard = ObjectFromJson<GameBoard> (json);
        if (gameBoard != null && !gameBoard.VerifyBoard ()) {
            gameBoard = null;
            Debug.LogWarning ("BoardFromJson:Deserialized game board invalid");   
        }
        return gameBoard;
    }

    private GameBoard BoardFromBase64(string base64) {
        GameBoard gameBoard = this.ObjectFromBase64<GameBoard> (base64);
        if (gameBoard != null && !gameBoard.VerifyBoard ()) {
            gameBoard = null;  
            Debug.LogWarning ("BoardFromBase64:Deserialized game board invalid");   
        }
        return gameBoard;
    }

    /// <summary>
    /// Data is expected as the UTF-8 text of a Base64 string holding uncompressed JSON.
    /// </summary>
    private GameBoard BoardFromData(byte[] data) {
        GameBoard result = null;
        if (data != null) {
            try {
                string base64 = Encoding.UTF8.GetString(data);
                result = BoardFromBase64(base64);
            }
            catch(Exception e) {
                Debug.LogWarning ("BoardFromData:Failed to deserialize board: " + e.ToString ());
                result = null;
            }
        }
        return result;
    }

    /// <summary>
    /// Falls back to a new dictionary with isCloudBackup set to false when the stored string is
    /// missing or does not cast to a dictionary.
    /// </summary>
    private Dictionary<string, object> LoadLocalGameState() {
        Dictionary<string, object> gameState = null;
        string gameStateJSON = PlayerPrefs.GetString (kGameStateClassName);
        if (gameStateJSON != null && gameStateJSON != string.Empty) {
            gameState = JsonConvert.DeserializeObject (gameStateJSON) as Dictionary<string, object>;
        }
        if (gameState == null) {
            gameState = new Dictionary<string, object> ();
            gameState ["isCloudBackup"] = false;
        }
        return gameState;
    }

    private bool UseLocalStorage {
        get {
            return (Application.platform != RuntimePlatform.WebGLPlayer);
        }
    }

    /// <summary>
    /// A null or ended game clears the saved slot, so only an unfinished game is kept.
    /// </summary>
    private void _SaveGame(GameBoard gameBoard) {
        if (gameBoard == null || gameBoard.Stage == GameStage.Ended) {
            localSavedGame = null;
        } else {
            localSavedGame = gameBoard;
        }
        LocalSavedGameUpdated();
    }

    /// <summary>
    /// Unlike the other update methods, this one also calls PlayerPrefs.Save, writing to disk
    /// immediately.
    /// </summary>
    private void AppStateUpdated() {
        string json = ObjectToJson (appState);
        PlayerPrefs.SetString (LOCAL_APP_STATE_KEY, json);
        PlayerPrefs.Save ();
    }

    /// <summary>
    /// The getter creates the manager on demand, so calling this also triggers that creation.
    /// </summary>
    public static bool IsReady() {
        return sharedManager != null;
    }

    /// <summary>
    /// Removes each named setting that exists and writes the dictionary once afterward; a null
    /// array throws.
    /// </summary>
    public static void ClearLocalValues(String[] settingNames) {
        for(int i = 0; i < settingNames.Length; i++) {
            String settingName = settingNames [i];
            if (sharedManager.localSettings.ContainsKey (settingName)) {
                sharedManager.localSettings.Remove (settingName);
            }
        }
        sharedManager.LocalSettingsUpdated ();
    }

    /// <summary>
    /// True if at least one name is present; an empty list gives false.
    /// </summary>
    public static bool HasLocalValues(params string[] settingNames) {
        for(int i = 0; i < settingNames.Length; i++) {
            String settingName = settingNames [i];
            if (sharedManager.localSettings.ContainsKey (settingName)) {
                return true;
            }
        }
        return false;
    }

    public static object LocalValue(string settingName) {
        return sharedManager._LocalValue<object>(settingName);
    }

    public static T LocalValue<T>(string settingName) {
        return sharedManager._LocalValue<T>(settingName);
    }

    public static void SetLocalValue(string settingName, object value) {
        sharedManager._SetLocalValue(settingName, value);
    }

    /// <summary>
    /// A missing key gives default(T); a stored value of another type makes the cast throw.
    /// </summary>
    private T _LocalValue<T>(string settingName) {
        if(localSettings.ContainsKey(settingName)) {
            return (T)localSettings[settingName];
        }
        return default(T);
    }

    private void _SetLocalValue(string settingName, object value) {
        localSettings [settingName] = value;
        LocalSettingsUpdated ();
    }

    /// <summary>
    /// Flags live as one dictionary under the "flags" setting; a missing or non-dictionary value
    /// yields a new empty one.
    /// </summary>
    private static Dictionary<string, object> LocalFlags() {
        Dictionary<string, object> flags = LocalValue ("flags") as Dictionary<string, object>;
        if (flags == null) {
            flags = new Dictionary<string, object>();
        }
        return flags;
    }

    /// <summary>
    /// Read, change, write back: SetLocalValue stores the dictionary and reserializes all settings.
    /// </summary>
    public static void SetLocalFlag(string flagName, bool value) {
        Dictionary<string, object> flags = LocalFlags ();
        flags [flagName] = value;
        SetLocalValue ("flags", flags);
    }

    /// <summary>
    /// Unset flags read as false; the stored value must be a bool or the cast throws.
    /// </summary>
    public static bool LocalFlag(string flagName) {
        bool result = false;
        var flags = LocalFlags ();
        if (flags.ContainsKey (flagName)) {
            result = (bool)flags [flagName];
        }
        return result;
    }

    public static void Save() {
        PlayerPrefs.Save ();
    }
}

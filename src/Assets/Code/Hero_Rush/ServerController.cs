/*
 * Runs every exchange between the game client and its HTTP server. Each command builds a form
 * Message, posts it through the Request coroutine and passes the reply text to a matching handler.
 * The handler checks for errors, parses the JSON into OnlineBuffer, Storage and other controllers,
 * then raises static Action events for the UI. Startup goes Awake, Start, the "hi" handshake,
 * static and language loading, then a game service, social or simple login that ends in LoginOk. A
 * per-command flag blocks a second send of the same command until its reply, or a network error,
 * clears it, and it also drives the loading animation.
 */
using System;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Collections;
using Newtonsoft.Json;
using SimpleJSON;
using UnityEngine.Purchasing;

/// <summary>
/// Session state other scripts read without a reference lives in statics: AuthKey, UserID,
/// LocalizationKey and the Action events. Instance is set only by the first Awake, and most
/// commands reach other singletons such as OnlineBuffer.Instance, Storage.Instance and
/// Interface.Instance, so those must exist before a reply arrives.
/// </summary>
public class ServerController : MonoBehaviour {
    #region URLs

	// Base server
	// Change it before build
	public static string ServerURL = "http://203.0.113.10";

	// Social login
	private const string SOCIAL_LOGIN = "social";

	// Simple PC login
	private const string SIMPLE_LOGIN = "simple";

	// Android Game Service login
	private const string GAME_SERVICE_LOGIN = "game_service";

	// Static data path
	public static string StaticPath = "/bin/static.json";

	// Localization file path
	public static string LocalizationPath = "/bin/locale/<x>.json";

	// Opens url on android device
	public static string GooglePlayURL = "https://play.google.com/store/apps/details?id=com.GarveRex.HeroRush";
    #endregion


    #region Authentication
	// Auth Key
    private static string AuthKey 	= string.Empty;

    // User ID
    public static int UserID;
	
	// Social Identifier of player
    private string	social_id		= string.Empty;		// ID for social networks login. Handled in awake method

    // Tells Server controller to create new account and save info to local storage
    public bool 	RegisterNew;

    
    // Username
    private string UserName		= "Cynenex";		// Username. Possible to set from debug console
    #endregion


    #region Private fields
    // Current state
    private Enums.ServerStatus status = Enums.ServerStatus.Disconnected;
	
	// Security module. Need for encryption of data stored on the device
    private Security securityClass = new Security();
    #endregion


    #region Client Version Definition
    // Version of the game client
    private string ClientVersion = "18";

    // Version of the static game client
    private string StaticVersion = "1";

    // Version of locale file
    private string LocaleVersion = "1";

    // Security key.
    private string SecurityKey = "SECURITY_KEY_PLACEHOLDER";
    #endregion


	// Current Localization Key
    public static string LocalizationKey = string.Empty;

	// Flag indicates that localization is loaded
    private static bool LanguageLoaded;

	// Flag allows connecting to game services on mobile platforms
    public static bool ConnectServices  = true;

    // Singleton instance
    public static ServerController Instance;

    // Game services connection component
    public GameServiceController gameServiceController;

    private IPEndPoint remoteEP;

    /// <summary>
    /// Target of DebugOut. Every logged command and reply is appended to its text, so it must be
    /// assigned in the scene before any request or log call runs.
    /// </summary>
    public Text DebugText;

    /// <summary>
    /// Console panel shown and hidden by PressConsole and ShowConsole; only its active state
    /// changes here.
    /// </summary>
    public GameObject ConsoleWindow;

    #region Callbacks

    // Called when static data is loaded
    public static Action OnStaticLoaded;

    // Called when map is redrawn
    public static Action OnMapUpdated;

    // Called when server returned answer with data 
    public static Action OnLoginFinished;

    // Called when some event is updated
    public static Action OnEventsUpdate;
	
	// Called when science panel is being updated
    public static Action OnScienceUpdate;

    // Called when league parameters are changed
    public static Action OnLeagueUpdate;

    // Called when clan information come to the player
    public static Action OnClanUpdate;

    // Called when clan rating is being updated
    public static Action OnClanListUpdate;
	
	// Called when clan search should be updated
    public static Action OnClanSearchUpdate;

    // Called when heroes class should be updated
    public static Action OnClassUpdate;

    // Chated when hero level or rarety is being updated
    public static Action OnHeroUpgrade;

    // Called when team has been changed
    public static Action OnTeamChange;

    // Called when language version was updated
    public static Action OnLanguageChange;

    // Called when task data come to player
    public static Action OnTaskUpdate;

    // Called when server returns answer with event data
    public static Action OnEventFinish;

    // Called when city infrastracture is updated
    public static Action OnBuildingUpdate;

    // Called when UI should be updated because island ID was changed
    public static Action OnIslandChange;
    #endregion

    // Flag indicates that static was loaded from server
    public static bool StaticLoaded;

	// Random names
    public string[] RandomNames;


    #region Private fields
	// Time variable used in simulation answers from server (used for RSTAND passing without call to server)
    private float SimulateDelay = 0f;

	// Current server login state. Used to handle server response when player login
    private LoginState LoginStatus;

	// Current login methos (simple pc, social, game service)
    private string currentLoginType = GAME_SERVICE_LOGIN;

	// Version of last requested command
    private string lastLoginCommand = "login";

    // FLAGS COMMANDS
    Dictionary<string, bool> CommandFlags = new Dictionary<string, bool>();

    // For testing ping requests in debug console
    Dictionary<string, float> CommandTimers = new Dictionary<string, float>();
    
	#endregion
	
    /// <summary>
    /// Login progress. Connect and LoadLanguageOK set ConnectStart, ConnectOk sets ConnectOk,
    /// ConnectPhase2 sets LoginStart, and LoginOk moves through LoginOk to Loaded. ParseLanguage
    /// reads this value to decide whether a newly parsed language file continues the login chain or
    /// only notifies listeners of a language switch.
    /// </summary>
    public enum LoginState {
        ConnectStart,
        ConnectOk,
        LoginStart,
        LoginOk,
        Loaded
    };

    /// <summary>
    /// Only the first instance becomes the singleton; a later copy keeps running but never replaces
    /// Instance or the language choice. PlayerPrefs returns 0 for a missing LocalizationCode, so 0
    /// means no saved choice, and the device language is used instead without saving it here.
    /// </summary>
    void Awake() {
        if (Instance == null) {
            Instance = this;
			
			// Define current localization
            MainController.CurrentLanguage = PlayerPrefs.GetInt("LocalizationCode", 0);
            if (MainController.CurrentLanguage == 0) {
                MainController.CurrentLanguage = DefineSystemLanguage();
            }
        }
    }

    /// <summary>
    /// Unity calls Start after the Awake calls of scene objects, so CurrentLanguage is already
    /// fixed. ConnectOk later compares the key stored here with a fresh lookup to decide whether
    /// language data cached in PlayerPrefs can be reused. Connect then opens the handshake chain.
    /// </summary>
    void Start () {
		// Current localization key get from Storage
        LocalizationKey = Storage.Instance.GetLanguageKey(MainController.CurrentLanguage);
		
		// Handshake with server
        Connect();
    }

    /// <summary>
    /// On resume a ping goes out only while status is still Disconnected. ConnectOk sets Connected
    /// and the register handlers set Registered, so a session past the handshake does not ping from
    /// here.
    /// </summary>
    void OnApplicationPause(bool pauseStatus) {
        if (pauseStatus) {
            Debug.Log("Paused");
        }
        else {
            
            if (status == Enums.ServerStatus.Disconnected) {
                Ping();
            }
            
            Debug.Log("Resumed");
        }
    }
    
	#region Localization
    /// <summary>
    /// Switches the language: the new key replaces LocalizationKey at once and SetNewLanguage
    /// downloads the matching file. Its callback, ParseLanguage, saves
    /// MainController.CurrentLanguage as LocalizationCode, not this code, so the saved choice
    /// matches only if the caller has also set CurrentLanguage.
    /// </summary>
    public void ChangeLocalization(int code) {
        string lang_key = Storage.Instance.GetLanguageKey(code);
        LocalizationKey = lang_key;
        Debug.Log("Set new language, key:" + LocalizationKey);

        SetNewLanguage();
    }

    /// <summary>
    /// Read-only view of the static LocalizationKey. LoadLanguageFile may fill it from the device
    /// language while it is still empty.
    /// </summary>
    public string CurrentLocalization {
        get {
            return LocalizationKey;
        }   
    }
	#endregion


	#region Encryption system (stub)
    /// <summary>
    /// Encodes the text as UTF-8 bytes and then Base64; EasyDecrypt reverses it exactly. It is used
    /// for the user_id kept in PlayerPrefs and for the in-app receipt fields. For example, "42"
    /// becomes "NDI=".
    /// </summary>
    public string EasyCrypt(string s) {
        byte[] b = Encoding.UTF8.GetBytes(s);
        string v = Convert.ToBase64String(b);
        return v;
    }

    /// <summary>
    /// Inverse of EasyCrypt. Convert.FromBase64String throws FormatException on text that is not
    /// valid Base64, and an empty string decodes to an empty string.
    /// </summary>
    public string EasyDecrypt(string s) {
        byte[] b = Convert.FromBase64String(s);
        string v = Encoding.UTF8.GetString(b);
        return v;
    }

    /// <summary>
    /// Runs the text through Security.Encrypt and Base64-encodes the bytes so the result can be
    /// stored as a string. StrongDecrypt expects exactly that Base64 form back.
    /// </summary>
    public string StrongCrypt(string s) {
        byte[] b = securityClass.Encrypt(s);
        string v = Convert.ToBase64String(b);
        return v;
    }

    /// <summary>
    /// Decodes the Base64 produced by StrongCrypt and passes the bytes back through
    /// Security.Decrypt.
    /// </summary>
    public string StrongDecrypt(string s) {
        byte[] b = Convert.FromBase64String(s);
        string v = securityClass.Decrypt(b);
        return v;
    }
	#endregion


    void Update() {

    }

    /// <summary>
    /// Button handler that flips the console window between shown and hidden.
    /// </summary>
    public void PressConsole() {
        if (ConsoleWindow.activeSelf) {
            ConsoleWindow.SetActive(false);
        }
        else {
            ConsoleWindow.SetActive(true);
        }
    }

    public void ShowConsole(bool value) {
        ConsoleWindow.SetActive(value);
    }

    #region Service commands
    /// <summary>
    /// Liveness check sent with the current AuthKey and UserID. It skips IsCommandReady, so
    /// repeated calls can overlap. The flag set afterwards only starts the timer that PingOk's flag
    /// clear reads to log the round trip.
    /// </summary>
    public void Ping() {
        Message m = new Message();
        m.Add("cmd_id", "ping");
        m.Add("auth_key", AuthKey);
        m.Add("user_id", UserID);

        Action<string> callback = PingOk;
        StartCoroutine(Request(m, callback));
        DebugOut(m);

        SetCommandFlag("ping", true);
    }

    /// <summary>
    /// Clearing the flag logs the time elapsed since Ping. The reply is only written to the Unity
    /// log, with no error check or parsing.
    /// </summary>
    public void PingOk(string s) {
        SetCommandFlag("ping", false);
        Debug.Log(s);
    }
    #endregion


    #region Commands support functions
    /// <summary>
    /// Bookkeeping for commands in flight. Setting true stores the start time from
    /// realtimeSinceStartup; setting false logs the time since the last true for that command. For
    /// example, set at 12.40 s and cleared at 12.95 s logs "ping: 0.55". A command cleared before
    /// it was ever set gets a false flag but no timer, so nothing is logged for it.
    /// </summary>
    public void SetCommandFlag(string s, bool value) {
        float t = Time.realtimeSinceStartup;

        if (CommandFlags.ContainsKey(s)) {
            CommandFlags[s] = value;
            if (value == true) {
                CommandTimers[s] = t;
            }
        }
        else {
            CommandFlags.Add(s, value);
            if (value == true) {
                CommandTimers.Add(s, t);
            }
        }
        
        if (CommandTimers.ContainsKey(s)) {
            if (value == false) {
                float dt = (t - CommandTimers[s]);
                Debug.Log("Command: "+s+":"+value+"; ping: "+dt);
            }
            else {
                Debug.Log("Command: "+s+":"+value);
            }
        }

        // This piece lock and unlockes panels if any server interaction is occuring
        if (value == true) {
            Interface.Instance.ShowLoadingAnimation();
        }
        else {
            // The animation follows the latest call rather than a count of pending commands.
            // Clearing any one flag hides it, even while other commands are still waiting for
            // their replies.
            Interface.Instance.HideLoadingAnimation();
        }
    }

    /// <summary>
    /// Returns false only when the command has a flag that is still true, meaning a request was
    /// sent and neither its handler nor Request's error branch has cleared it yet. A command never
    /// seen before counts as ready. Every gated sender returns silently on false, so a double tap
    /// sends only once.
    /// </summary>
    public bool IsCommandReady(string cmd_id) {
        if (CommandFlags.ContainsKey(cmd_id)) {

            if (CommandFlags[cmd_id] == true) {
                DebugOut(0, "!!! Wait for server: "+cmd_id);
                return false;
            }
            else {
                return true;
            }
        }
        else {
            return true;
        }
    }
    #endregion


    #region Handling Debug text
    /// <summary>
    /// Appends text to the on-screen console under a header chosen by message_type: 0 plain, 1
    /// client to server, 2 server reply, 3 error, 4 warning. Any other value appends nothing but
    /// still goes to the Unity log.
    /// </summary>
    public void DebugOut(int message_type, string text) {
        // Caps the console before appending. Once the text passes 8000 characters only the last
        // 7999 are kept, so 8500 characters shrink to their last 7999, and then the new entry is
        // added. The length can therefore pass 8000 again until the next call trims it.
        if (DebugText.text.Length > 8000) {
            DebugText.text = DebugText.text.Substring(DebugText.text.Length - 7999);
        }

        if (message_type == 0) {
            DebugText.text = DebugText.text + "\n" + text;
        }
        else if (message_type == 1) {
            DebugText.text = DebugText.text + "\n>>>>>>>>>>>>>>>>>>>>>>>>>>>C->S: \n" + text;
        }
        else if (message_type == 2) {
            DebugText.text = DebugText.text + "\n<<<<<<<<<<<<<<<<<<<<<<<<<<S<-C: \n" + text;
        }
        else if (message_type == 3) {
            DebugText.text = DebugText.text + "\n!!!!!!!!!!!!!!!!!!!!!!!!!!!Error: \n" + text;
        }
        else if (message_type == 4) {
            DebugText.text = DebugText.text + "\nWarning: \n" + text;
        }

        Debug.Log(text);
    }

    /// <summary>
    /// Logs an outgoing Message as client-to-server text, using the key:value; string that
    /// Message.Add builds up, wrapped in braces.
    /// </summary>
    void DebugOut(Message m) {
        DebugOut(1, "{" + m.debug_text + "}");
    }
    #endregion


    #region Core commands. Encryption key handshake and static updates check
    /// <summary>
    /// Handshake. It sends the client, static and locale versions and the security key. The reply
    /// goes to ConnectOk, where an error code is routed through HandleError, which may download
    /// static data or a language file and then call Connect again. LoginStatus is reset even when
    /// an earlier hi is still pending and the call returns early.
    /// </summary>
    public void Connect() {
        LoginStatus = LoginState.ConnectStart;
        DebugOut(0, "Connect Start");
        if (!IsCommandReady("hi"))
            return;

        // Versions are read from PlayerPrefs on every call, replacing the field initialisers. "0"
        // is sent until a download has stored a version, and ConnectOk writes "0" back when the
        // cached static file is missing.
        StaticVersion = PlayerPrefs.GetString("StaticVersion", "0");
        LocaleVersion = PlayerPrefs.GetString("LocaleVersion", "0");
        Message m = new Message();
        m.Add("cmd_id", "hi");
        m.Add("client_version", ClientVersion);
        m.Add("static_version", StaticVersion);
        m.Add("locale_version", LocaleVersion);
        m.Add("security_key", SecurityKey);
        DebugOut(m);

        Action<string> callback = ConnectOk;
        StartCoroutine(Request(m, callback));
        SetCommandFlag("hi", true);
    }

    /// <summary>
    /// Downloads the static JSON file. Its callback, LoadStaticOK, caches the file and calls
    /// Connect again, so the repeated handshake carries the new static_version.
    /// </summary>
    public void UpdateStaticData() {
        Action<string> callback = LoadStaticOK;
        StartCoroutine(LoadStaticFile(callback));
    }

    /// <summary>
    /// Language download used for error code 104. Its callback, LoadLanguageOK, parses the file and
    /// then restarts the handshake.
    /// </summary>
    public void UpdateLanguageData() {
        Action<string> callback = LoadLanguageOK;
        StartCoroutine(LoadLanguageFile(callback));
    }

    /// <summary>
    /// Language download used for a language switch. ParseLanguage is the callback, so no new
    /// handshake follows, and login continues only if LoginStatus is still ConnectOk.
    /// </summary>
    public void SetNewLanguage() {
        Action<string> callback = ParseLanguage;
        StartCoroutine(LoadLanguageFile(callback));
    }

    /// <summary>
    /// Creates a server account tied to Social.localUser.id. RegisterGameServiceOK stores the
    /// returned user id and the service id, then logs in with them.
    /// </summary>
    public void RegisterGameService() {
        if (!IsCommandReady("register_android"))
            return;

        Message m = new Message();
        m.Add("cmd_id", "register_android");
        m.Add("android_id", Social.localUser.id);
        m.Add("security_key", SecurityKey);
        Action<string> callback = RegisterGameServiceOK;
        StartCoroutine(Request(m, callback));
        SetCommandFlag("register_android", true);
        DebugOut(m);
    }

    /// <summary>
    /// Same as RegisterGameService, but keyed by social_id, which SocialRegister sets before
    /// BeginLogin can reach this method.
    /// </summary>
    public void RegisterSocial() {
        if (!IsCommandReady("register_facebook"))
            return;

        Message m = new Message();
        m.Add("cmd_id", "register_facebook");
        m.Add("facebook_id", social_id);
        m.Add("security_key", SecurityKey);
        Action<string> callback = RegisterSocialOK;
        StartCoroutine(Request(m, callback));
        SetCommandFlag("register_facebook", true);
        DebugOut(m);
    }

    /// <summary>
    /// Registers an account with no external id. The server-assigned id is then kept only as the
    /// encoded user_id preference, which BeginLoginSimpleID reads on the next start.
    /// </summary>
    public void RegisterSimple() {
        if (!IsCommandReady("register"))
            return;

        Message m = new Message();
        m.Add("cmd_id", "register");
        m.Add("security_key", SecurityKey);
        Action<string> callback = RegisterOk;
        StartCoroutine(Request(m, callback));
        SetCommandFlag("register", true);
        DebugOut(m);
    }
    #endregion

    #region Handshake
    /// <summary>
    /// Handshake reply. The cached StaticData.json must exist before anything else goes ahead: if
    /// it is missing, the static version is reset to "0" and the handshake is repeated. Otherwise
    /// the cached static data is parsed, the language is restored from PlayerPrefs or downloaded,
    /// and login starts through TryConnectToGameService once a language is loaded.
    /// </summary>
    void ConnectOk(string result) {
        SetCommandFlag("hi", false);
        // ParseLanguage checks for this state. When the language is downloaded further down, its
        // callback then continues to TryConnectToGameService instead of only raising
        // OnLanguageChange.
        LoginStatus = LoginState.ConnectOk;
        DebugOut(0, "Connect OK");
        if (CheckError(result)) {
            return;
        }
        DebugOut(2, result);

        ConnectAnswer o = JsonConvert.DeserializeObject<ConnectAnswer>(result);
        // Server time from the handshake. LoadStaticFile appends it to the static file URL, and
        // register and login replies overwrite it later.
        OnlineBuffer.ServerTime = o.timestamp;
        status = Enums.ServerStatus.Connected;

        string recieved_data = string.Empty;
        string local_file = "StaticData.json";
        // Static data is always read from the cached file, never from this reply; only
        // LoadStaticOK writes that file, after a download.
        if (OnlineBuffer.IsFileExist(local_file)) {
            string local_data = OnlineBuffer.OpenTextFile(local_file);
            recieved_data = local_data;
        }
        else {
            DebugOut(0, "Saved file was not finded: " + local_file);
            // Storing "0" makes the next handshake report that no static data is held, and any
            // error code in that reply is acted on by HandleError.
            StaticVersion = "0";
            PlayerPrefs.SetString("StaticVersion", StaticVersion);
            // Returning here leaves the language and login steps for the repeated handshake's
            // ConnectOk.
            Connect();
            return;
        }
        if (recieved_data.Length > 0) {
            // A parse exception is reported through SendLog and swallowed, so login goes on with
            // whatever the loaders in ParseStatic stored before the throw.
            try {
                ParseStatic(recieved_data);
            }
            catch (Exception ex) {
                Debug.Log("Was exception on static data parsing");
                SendLog(2, "Exception in static data parsing:" + ex.TargetSite);
            }
            
            // StaticLoaded is set only when a listener is attached. With no subscriber the flag
            // stays false even though the data was parsed.
            if (OnStaticLoaded != null) {
                StaticLoaded = true;
                OnStaticLoaded();
            }
        }
        else {
            Debug.Log("Static file was not loaded");
            SendLog(2, "Static data length is 0");
        }


        string current_key = Storage.Instance.GetLanguageKey(MainController.CurrentLanguage);
        DebugOut(0, "Check Language Version");
        // Cached language data is reused only if the key for the current language code still
        // equals LocalizationKey and LoadLanguageData accepts what PlayerPrefs holds.
        // LoadLanguageData also returns true at once when LanguageLoaded is already set.
        if ((current_key == LocalizationKey) && LoadLanguageData()) {
            LanguageLoaded = true;
            DebugOut(0, "Language succesfuly loaded from PlayerPrefs. No need to update");
        }

        // Otherwise a download starts. StartCoroutine returns at the download's first yield, so
        // LanguageLoaded is still false below, and login resumes later from ParseLanguage rather
        // than here.
        if (LanguageLoaded == false) {
            LanguageLoaded = false;
            DebugOut(0, "Start Change Localization to" + MainController.CurrentLanguage);
            ChangeLocalization(MainController.CurrentLanguage);
        }

        if (LanguageLoaded) {
            TryConnectToGameService();
        }
        else {
            DebugOut(0, "Language Not Loaded");
        }
    }
    #endregion

    #region Login procedures
    /// <summary>
    /// Maps Application.systemLanguage to the game's integer language code, which
    /// Storage.GetLanguageKey turns into a key. English and any unlisted language give 2. Related
    /// languages share a code: Belarusian and Ukrainian give 1 like Russian, Catalan and Basque
    /// give 5 like Spanish, and all three Chinese variants give 7.
    /// </summary>
    public int DefineSystemLanguage() {
        int res = 2;
        SystemLanguage lang = Application.systemLanguage;

        if (lang == SystemLanguage.English) {
            res = 2;
        }
        else if (lang == SystemLanguage.Russian || lang == SystemLanguage.Belarusian || lang == SystemLanguage.Ukrainian) {
            res = 1;
        }
        else if (lang == SystemLanguage.Basque || lang == SystemLanguage.Spanish || lang == SystemLanguage.Catalan) {
            res = 5;
        }
        else if (lang == SystemLanguage.German) {
            res = 3;
        }
        else if (lang == SystemLanguage.French) {
            res = 4;
        }
        else if (lang == SystemLanguage.Polish) {
            res = 12;
        }
        else if (lang == SystemLanguage.Korean) {
            res = 6;
        }
        else if (lang == SystemLanguage.Japanese) {
            res = 8;
        }
        else if (lang == SystemLanguage.Chinese || lang == SystemLanguage.ChineseSimplified || lang == SystemLanguage.ChineseTraditional) {
            res = 7;
        }
        else {
            res = 2;
        }

        return res;
    }


    // First pass attempt to login to GameService account
    // PHASE 1/2
    public void TryConnectToGameService() {
        // On mobile, control passes to SocialManager or gameServiceController, and ConnectPhase2
        // is not called from here. On desktop, or when ConnectServices is false, login goes on
        // immediately through ConnectPhase2.
        DebugOut(0, "Start Connect To Game Services");

        // Check if game runs on mobile OS
        // and any of game services need to be ocnnected
        if (Application.isMobilePlatform && ConnectServices == true) {
            // If player already logged in to Facebook - try to connect to it
            if (SocialManager.GetInstance().IsLoggedInFB()) {
                DebugOut(0, "Facebook Login");
                SocialManager.GetInstance().LoginToFB();
            }

            // If player is not logged in to Facebook - try connect to gameservice
            else {
                DebugOut(0, "Google Play Login");
                gameServiceController.StartConnection();
            }
        }

        // Desktop version goes here
        else {
            DebugOut(0, "Simple PC Login");
            ConnectPhase2();
        }
    }

    // Login second phase. Call simple login or register new ID
    public void ConnectPhase2() {
        // RegisterNew forces a new simple account even when a stored user_id exists. Otherwise
        // BeginLogin picks the path from currentLoginType and the platform.
        LoginStatus = LoginState.LoginStart;
        if (RegisterNew == false) {
            BeginLogin();
        }
        else {
            RegisterSimple();
        }
    }
    #endregion


    #region Server error handling
    /// <summary>
    /// Decides whether a reply is an error and, if so, routes it to HandleError; handlers call it
    /// first and stop when it returns true. A reply counts as an error only if it contains the word
    /// error and either does not start with { after leading spaces or has status "error". A normal
    /// reply that merely mentions error in some field therefore passes. For example,
    /// {"status":"error","id":"102"} calls HandleError("102").
    /// </summary>
    public bool CheckError(string message) {
        if (message.Contains("error") && (!message.TrimStart().StartsWith("{") || (string)JSON.Parse(message)["status"] == "error")) {
            DebugOut(3, message);

            // Error replies without both a status key and an id key get the generic code "000".
            if (message.Contains("status") && message.Contains("id")) {
                JSONNode o = JSON.Parse(message);
                string s = (string)o["status"];
                string error_id = (string)o["id"];
                string error_description = (string)o["description"];
                HandleError(error_id);
            }
            else {
                HandleError("000");
            }

            return true;
        }

        return false;
    }

    /// <summary>
    /// Acts on server error codes. Only some trigger an action: 101 opens the update window, 102
    /// downloads static data, 104 downloads the language file, 105 shows the maintenance window and
    /// 201 restarts the game. The others are only logged, and a code not listed does nothing.
    /// </summary>
    public void HandleError(string code) {
        if (code == "101") {
            DebugOut(0, "Need to update client");
            Interface.Instance.ShowUpdateWindow();
        }

        else if (code == "102") {
            DebugOut(0, "Need to download static data");
            // The download's callback saves the file and calls Connect, so the handshake repeats
            // with the new static version.
            UpdateStaticData();
        }

        else if (code == "103") {
            DebugOut(0, "Wrong security key");
        }

        else if (code == "104") {
            DebugOut(0, "Need to download language file");
            UpdateLanguageData();
        }

        else if (code == "105") {
            DebugOut(0, "Server temporary not avaliable");
            Interface.Instance.ShowMaintanceWindow();
        }

        else if (code == "1") {
            DebugOut(0, "Uknown server command");
        }

        else if (code == "201") {
            DebugOut(0, "Player ID not finded");
            Interface.Instance.RestartGame();
        }

        else if (code == "202") {
            DebugOut(0, "Username already set");
        }

        else if (code == "203") {
            DebugOut(0, "Faction already set");
        }

        else if (code == "204") {
            DebugOut(0, "Not Enought Crystals");
        }

        else if (code == "205") {
            DebugOut(0, "Wrong premium buy ID");
        }

        else if (code == "206") {
            DebugOut(0, "Can't upgrade class because of low level");
        }

        else if (code == "207") {
            DebugOut(0, "Can't find hero with this ID");
        }

        else if (code == "208") {
            DebugOut(0, "Can't find hero class");
        }

        else if (code == "209") {
            DebugOut(0, "Max level reached");
        }

        else if (code == "000") {
            DebugOut(0, "Unknown server command");
        }

        else if (code == "269") {
            DebugOut(0, "Payment can't be verified");
        }

        else if (code == "270") {
            DebugOut(0, "Can't find package for in-app");
        }
    }

	// Opens external due to wrong version (goes to Play Market)
    public void PressUpdate() {
        // Opens the store page in GooglePlayURL from the update window that code 101 shows.
        Application.OpenURL(GooglePlayURL);
    }

	// Restarts application
    public void PressRestart() {
        // Only closes the restart window; nothing in this method reloads any state.
        Interface.Instance.CloseRestartWindow();
    }
    #endregion

    #region Login
    // Imitates sign in via social network
    public void SocialRegister(string user_id) {
        // Entry point once a social login has produced an id. Storing the id and switching
        // currentLoginType makes BeginLogin take the social branch on mobile.
        DebugOut(4, "SocialRegister " + user_id);
        social_id = user_id;
        currentLoginType = SOCIAL_LOGIN;
        BeginLogin();
    }

    /// <summary>
    /// Chooses the account path. On mobile it follows currentLoginType, which starts as the game
    /// service type; on desktop it always uses the stored simple id.
    /// </summary>
    public void BeginLogin() {
        if (Application.isMobilePlatform) {
            // Check if social ID found - try register or login with it
            if (currentLoginType == SOCIAL_LOGIN)
                CheckAndLoadSocialID();
            // Check if Google ID found - try register or login with it
            else if (currentLoginType == GAME_SERVICE_LOGIN)
                CheckAndLoadGameServiceID();
            // No social ID found - begin simple login
            else
                BeginLoginSimpleID();
        }

        else {
            BeginLoginSimpleID();
        }
    }

    /// <summary>
    /// A saved social id, under the key "sosial_id" that RegisterSocialOK writes, means an account
    /// exists. In that case the stored user id is decoded and a social login is sent; otherwise a
    /// new social account is registered.
    /// </summary>
    private void CheckAndLoadSocialID() {
        if (PlayerPrefs.HasKey("sosial_id")) {
            string s = PlayerPrefs.GetString("sosial_id");
            string u = PlayerPrefs.GetString("user_id");
            // The register handlers store user_id Base64-encoded through EasyCrypt, so it is
            // decoded before int.Parse.
            UserID = int.Parse(EasyDecrypt(u));
            LoginSocial(s, "facebook_id", "login_facebook");
        }
        else {
            RegisterSocial();
        }
    }

    /// <summary>
    /// Needs a signed-in service user. An empty Social.localUser.id falls back to the simple
    /// stored-id login. With an id, a saved android_id leads to a login, and its absence leads to
    /// registration. The login sends the saved android_id, not the current Social.localUser.id.
    /// </summary>
    private void CheckAndLoadGameServiceID() {
        Debug.Log("CheckAndLoadGameServiceID " + Social.localUser.id);
        if (Social.localUser.id != string.Empty) {
            if (PlayerPrefs.HasKey("android_id")) {
                string g = PlayerPrefs.GetString("android_id");
                string u = PlayerPrefs.GetString("user_id");
                DebugOut(0, "CheckAndLoadGameServiceID " + UserID + " simpleUserID " + u);
                UserID = int.Parse(EasyDecrypt(u));
                DebugOut(0, "CheckAndLoadGameServiceID " + UserID + " simpleUserID " + u);

                LoginGameService(g, "android_id", "login_android");
            }
            else {
                RegisterGameService();
            }
        }
        else {
            BeginLoginSimpleID();
        }
    }

    /// <summary>
    /// The encoded user_id preference is the only record of a simple account. With it, the id is
    /// decoded and sent in a login; without it, a new account is registered.
    /// </summary>
    private void BeginLoginSimpleID() {
        if (PlayerPrefs.HasKey("user_id")) {
            string u = PlayerPrefs.GetString("user_id");
            UserID = int.Parse(EasyDecrypt(u));
            LoginSimple(UserID);
        }
        else {
            RegisterSimple();
        }
    }
    #endregion

    #region User register
    /// <summary>
    /// Registration reply. A user_id of 0 or more is accepted, stored encoded under user_id and
    /// used at once for LoginSimple. A negative id ends the flow without any message.
    /// </summary>
    void RegisterOk(string result) {
        SetCommandFlag("register", false);
        if (CheckError(result)) {
            return;
        }
        DebugOut(2, result);

        RegisterAnswer o = JsonConvert.DeserializeObject<RegisterAnswer>(result);
        OnlineBuffer.ServerTime = o.timestamp;
        if (o.user_id >= 0) {
            UserID = o.user_id;
            status = Enums.ServerStatus.Registered;

            string enc_playerID = EasyCrypt(UserID + "");
            PlayerPrefs.SetString("user_id", enc_playerID);

            LoginSimple(UserID);
        }
    }

    /// <summary>
    /// Saves both the encoded user id and the service id, so that CheckAndLoadGameServiceID can log
    /// in directly on the next start.
    /// </summary>
    void RegisterGameServiceOK(string result) {
        SetCommandFlag("register_android", false);
        if (CheckError(result)) {
            return;
        }
        DebugOut(2, result);

        RegisterAnswer o = JsonConvert.DeserializeObject<RegisterAnswer>(result);
        OnlineBuffer.ServerTime = o.timestamp;
        if (o.user_id >= 0) {
            DebugOut(0, "RegisterGameServiceOK: " + o.user_id);

            UserID = o.user_id;
            status = Enums.ServerStatus.Registered;

            PlayerPrefs.SetString("user_id", EasyCrypt(UserID + ""));
            PlayerPrefs.SetString("android_id", Social.localUser.id);
            LoginGameService(Social.localUser.id, "android_id", "login_android");
        }
    }

    /// <summary>
    /// Saves the social id under "sosial_id", the key CheckAndLoadSocialID looks for, and then logs
    /// in with it.
    /// </summary>
    void RegisterSocialOK(string result) {
        SetCommandFlag("register_facebook", false);
        if (CheckError(result)) {
            return;
        }
        DebugOut(2, result);

        RegisterAnswer o = JsonConvert.DeserializeObject<RegisterAnswer>(result);
        OnlineBuffer.ServerTime = o.timestamp;
        if (o.user_id >= 0) {
            UserID = o.user_id;
            status = Enums.ServerStatus.Registered;
            
            PlayerPrefs.SetString("user_id", EasyCrypt(UserID + ""));
            PlayerPrefs.SetString("sosial_id", social_id);
            LoginSocial(social_id, "facebook_id", "login_facebook");
        }
    }
    #endregion

    #region Login OK
    // Login
    // Success login to the server
    void LoginOk(string result) {
        // The three login senders use different command ids but share this handler, so
        // lastLoginCommand tells it which flag to clear.
        SetCommandFlag(lastLoginCommand, false);
        LoginStatus = LoginState.LoginOk;
        if (CheckError(result)) {
            return;
        }
        DebugOut(2, result);

        JSONNode node = JSONNode.Parse(result);

        // The AuthKey from this reply is sent with every later command; before this point it is
        // empty.
        OnlineBuffer.ServerTime = node["timestamp"].AsInt;
        AuthKey = (string)node["auth_key"];
        JSONNode gamestate = node["gamestate"];

        // After the game state is parsed, sieges and quests still marked in progress are reported
        // as losses and the map is rebuilt. UI events fire next, and OnLoginFinished is raised
        // only after purchasing, economy, hero and task data have been refreshed.
        OnlineBuffer.Instance.ParseLoginData(gamestate);
        // Both send requests with result 0, using the AuthKey stored just above.
        FinishAttacks();
        FinishQuests();

        // Reset map and parse
        LoadMap();

        if (OnMapUpdated != null) {
            OnMapUpdated();
        }

        if (OnEventsUpdate != null) {
            OnEventsUpdate();
        }

        if (OnClanUpdate != null) {
            OnClanUpdate();
        }

        // Tournament state is requested only when the parsed state puts the player in a league
        // above 0.
        if (LeagueController.CurrentLeague > 0) {
            UpdateTournament();
        }

        ShopController.Instance.InitializePurchasing();

        BalanceController.Instance.UpdateAllIndicators();

        BalanceController.Instance.UpdateAllSciences();

        Player.Instance.UpdateHeroParameters();

        BalanceController.Instance.UpdateTaskList();

        if (OnTaskUpdate != null) {
            OnTaskUpdate();
        }

        if (OnTeamChange != null) {
            OnTeamChange();
        }

        if (OnLoginFinished != null) {
            OnLoginFinished();
        }

        // Loaded is set after every listener has run. UpdateChat then starts the chat and clan
        // invite requests.
        LoginStatus = LoginState.Loaded;

        UpdateChat();

        SendLog(2, "Login OK" + MainController.ClientVersion);

        Debug.Log("Last City ID=" + WorldController.Instance.GetLastIslandID());
    }
    #endregion


    // Parses map data and rebuilds the map
    public void LoadMap() {
        // Rebuilds the map view in a fixed order: Storage.ParseMap first, then hexes and map are
        // cleared, then BuildMap. LoginOk and SetIslandOk both use it.
        Storage.Instance.ParseMap();
        MapController.Instance.CleanHexes();		// Call to Staggered Map Grid component
        MapController.Instance.CleanMap();			// Call to Staggered Map Grid component
        MapController.Instance.BuildMap();			// Call to Staggered Map Grid component
    }

    // Find all incompleted quests (Quest.InProgress field set to "true")
    // and forced them to finish (brute force)
    public void FinishQuests() {
        // Each quest in UnfinishedQuests is marked as not in progress and passed to FinishQuest as
        // a loss with result 0. The list is cleared afterwards in every case.
        if (OnlineBuffer.Instance.UnfinishedQuests.Count > 0) {
            foreach (Quest q in OnlineBuffer.Instance.UnfinishedQuests) {
                q.InProgress = false;
                FinishQuest(q.DynamicID, 0);
            }
        }
        OnlineBuffer.Instance.UnfinishedQuests.Clear();
    }

    // Find all cities under siege and overtake by enemy (brute force)
    public void FinishAttacks() {
        // Walks the cities of the current island. Each one flagged UnderAttack is passed to
        // FinishCityCapture as a loss and marked locally as neither under attack nor owned,
        // without waiting for the reply.
        int islandID = WorldController.IslandID;
        Island island = Storage.Instance.GetIsland(islandID);
        foreach (KeyValuePair<int, object> entry in island.CityList) {
            City city = (City)entry.Value;
            if (city.UnderAttack == true) {
                Instance.FinishCityCapture(city.UserCityID, 0);
                city.UnderAttack = false;
                city.Owned = false;
            }
        }
    }


    #region Login commands
    // Login with an external ID
    // Args:
    // ID - external player ID
	// idType - request field name for the ID, e.g. "android_id"
	// loginCommand - server login command, e.g. "login_android"
    public void LoginAndroid(string ID, string idType, string loginCommand) {
        // Does nothing while the same login command is still waiting for a reply. lastLoginCommand
        // is set before sending so that LoginOk clears this command's flag.
        if (!IsCommandReady(loginCommand))
            return;

        lastLoginCommand = loginCommand;
        Message m = new Message();
        m.Add( "cmd_id", loginCommand );
        m.Add( idType, ID.ToString() );
        m.Add( "security_key", SecurityKey );
        DebugOut(m);
        
        Action<string> callback = LoginOk;
        StartCoroutine( Request(m, callback) );
        SetCommandFlag(loginCommand, true);
    }

	/// <summary>
	/// Builds the same request as LoginAndroid and LoginGameService; the three differ only in the
	/// arguments their callers pass.
	/// </summary>
	public void LoginSocial(string ID, string idType, string loginCommand) {
        if (!IsCommandReady(loginCommand))
            return;

        lastLoginCommand = loginCommand;
        Message m = new Message();
        m.Add( "cmd_id", loginCommand );
        m.Add( idType, ID.ToString() );
        m.Add( "security_key", SecurityKey );
        DebugOut(m);
        
        Action<string> callback = LoginOk;
        StartCoroutine( Request(m, callback) );
        SetCommandFlag(loginCommand, true);
    }


    /// <summary>
    /// Logs in with the numeric id alone under the plain login command. The reply goes to LoginOk
    /// like the external logins.
    /// </summary>
    public void LoginSimple(int ID) {
        if (!IsCommandReady("login"))
            return;

        lastLoginCommand = "login";
        Message m = new Message();
        m.Add( "cmd_id", "login" );
        m.Add( "user_id", ID.ToString() );
        m.Add( "security_key", SecurityKey );
        DebugOut(m);
        
        Action<string> callback = LoginOk;
        StartCoroutine( Request(m, callback) );
        SetCommandFlag("login", true);
    }
    #endregion


    #region Set Username and Island ID
    /// <summary>
    /// The name is stored locally before the server confirms it. SetUserNameOk then reloads the
    /// user model from the reply.
    /// </summary>
    public void SetUserName(string name) {
        if (!IsCommandReady("user_set_name"))
            return;

        UserName = name;
        Message m = new Message();
        m.Add( "cmd_id", "user_set_name" );
        m.Add( "user_id", UserID.ToString() );
        m.Add( "auth_key", AuthKey );
        m.Add( "name", UserName );
        DebugOut(m);
        
        Action<string> callback = SetUserNameOk;
        StartCoroutine( Request(m, callback) );
        SetCommandFlag("user_set_name", true);
    }

    /// <summary>
    /// Moves the player to another island. SetIslandOk reloads the user model and rebuilds the map
    /// from the reply.
    /// </summary>
    public void SetIsland(int islandID) {
        if (!IsCommandReady("user_set_island"))
            return;

        UserName = name;
        Message m = new Message();
        m.Add( "cmd_id", "user_set_island" );
        m.Add( "user_id", UserID.ToString() );
        m.Add( "auth_key", AuthKey );
        m.Add( "island_id", islandID );
        DebugOut(m);
        
        Action<string> callback = SetIslandOk;
        StartCoroutine( Request(m, callback) );
        SetCommandFlag("user_set_island", true);
    }

    /// <summary>
    /// The map is rebuilt before MapLoaded is cleared and WorldController reads the new island id.
    /// The map, events and island-change listeners fire last, in that order.
    /// </summary>
    public void SetIslandOk(string m) {
        SetCommandFlag("user_set_island", false);
        if (CheckError(m))
            return;

        DebugOut(2, m);

        JSONNode node = JSONNode.Parse(m);
        JSONNode user_model = node["user_model"];
        OnlineBuffer.Instance.ParseUserModel(user_model);
        OnlineBuffer.Instance.InvokeUpdate();

        DebugOut(0, "Start Change Map");
        LoadMap();
        DebugOut(0, "Finish Change Map");

        MapController.MapLoaded = false;
        WorldController.Instance.UpdateIslandID();

        if (OnMapUpdated != null) {
            OnMapUpdated();
        }

        if (OnEventsUpdate != null) {
            OnEventsUpdate();
        }

        if (OnIslandChange != null) {
            OnIslandChange();
        }
    }
    #endregion


    // Login via android gamedevice id
    public void LoginGameService(string ID, string idType, string loginCommand) {
        // Used by both game service paths: with a saved android_id, and right after
        // RegisterGameServiceOK.
        if (!IsCommandReady(loginCommand))
            return;

        lastLoginCommand = loginCommand;
        Message m = new Message();
        m.Add( "cmd_id", loginCommand );
        m.Add( idType, ID.ToString() );
        m.Add( "security_key", SecurityKey );
        DebugOut(m);
        
        Action<string> callback = LoginOk;
        StartCoroutine( Request(m, callback) );
        SetCommandFlag(loginCommand, true);
    }

    #region Faction commands
    /// <summary>
    /// Sent only after login, when AuthKey is not empty; before that the call is dropped without
    /// any message.
    /// </summary>
    public void SetFractionID(int id) {
        string cmd = "user_set_faction";
        if (!IsCommandReady(cmd))
            return;

        if (AuthKey.Length > 0) {
            Message m = new Message();
            m.Add( "cmd_id", cmd );
            m.Add( "user_id", UserID.ToString() );
            m.Add( "auth_key", AuthKey );
            m.Add( "faction_id", id.ToString() );
            DebugOut(m);
            Action<string> callback = SetFractionOk;
            StartCoroutine( Request(m, callback) );
            SetCommandFlag(cmd, true);
        }
    }

    /// <summary>
    /// Once the parsed user model has a faction above 0, a name is picked from RandomNames and sent
    /// at once, so choosing a faction is followed by an automatic name request.
    /// </summary>
    void SetFractionOk(string result) {
        SetCommandFlag("user_set_faction", false);
        if (CheckError(result)) {
            return;
        }
        DebugOut(2, result);
        OnlineBuffer.Instance.ParseUserModel(JSONNode.Parse(result)["user_model"]);
        OnlineBuffer.Instance.InvokeUpdate();

        if (Player.FractionID > 0) {
            // Random.Range with int bounds excludes the upper bound, so the index runs from 0 to
            // RandomNames.Length - 1; with 5 names it is 0 to 4.
            int i = UnityEngine.Random.Range(0, RandomNames.Length);
            string name = RandomNames[i];
            SetUserName(name);
        }
    }

    /// <summary>
    /// Name reply. After the error check, the user model is reloaded and OnlineBuffer listeners are
    /// told.
    /// </summary>
    void SetUserNameOk(string result) {
        SetCommandFlag("user_set_name", false);
        if (CheckError(result)) {
            return;
        }
        Debug.Log("Set Name OK");
        OnlineBuffer.Instance.ParseUserModel(JSONNode.Parse(result)["user_model"]);
        OnlineBuffer.Instance.InvokeUpdate();
    }
    #endregion


    #region Download files
    /// <summary>
    /// Posts the Message form to ServerURL and waits for the reply. On a transport error the
    /// callback is never called, so this branch clears the command's flag itself, using the cmd_id
    /// that Message captured, and shows the maintenance window. Otherwise the raw reply text goes
    /// to the callback, which does its own error check.
    /// </summary>
    public IEnumerator Request(Message m, Action<string> callback) {
        WWW request = new WWW(ServerURL, m.Form);
        yield return request;
        
        if (!string.IsNullOrEmpty(request.error)) {
            Debug.Log("Error code:" + request.error);
            SetCommandFlag(m.cmd_id, false);
            Interface.Instance.ShowMaintanceWindow();
        }
        else {
            callback(request.text);
        }
    }

    /// <summary>
    /// Fetches the static file with the current ServerTime appended as a query string, so a time of
    /// 1700 gives ServerURL + "/bin/static.json?1700" and the URL changes between handshakes. No
    /// command flag is involved, and a transport error shows the maintenance window and skips the
    /// callback.
    /// </summary>
    public IEnumerator LoadStaticFile(Action<string> callback) {
        Debug.Log(ServerURL + StaticPath + "?" + OnlineBuffer.ServerTime);
        WWW request = new WWW(ServerURL + StaticPath + "?" + OnlineBuffer.ServerTime);
        yield return request;
        
        if (!string.IsNullOrEmpty(request.error)) {
            Debug.Log("Error code:" + request.error);
            Interface.Instance.ShowMaintanceWindow();
        }
        else {
            callback(request.text);
        }
    }

    /// <summary>
    /// Falls back to the device language when no key is set yet. The key then replaces &lt;x&gt; in
    /// LocalizationPath, so a key k fetches /bin/locale/k.json. Transport errors show the
    /// maintenance window and skip the callback.
    /// </summary>
    public IEnumerator LoadLanguageFile(Action<string> callback) {
        if (LocalizationKey.Length == 0) {
            MainController.CurrentLanguage = DefineSystemLanguage();
            string lang_key = Storage.Instance.GetLanguageKey(MainController.CurrentLanguage);
            LocalizationKey = lang_key;
            // The fallback code is saved at once, so on the next start Awake finds it instead of
            // reading the device language again.
            PlayerPrefs.SetInt("LocalizationCode", MainController.CurrentLanguage);
        }

        string localization_url = LocalizationPath.Replace("<x>", LocalizationKey);
        WWW request = new WWW(ServerURL + localization_url);
        yield return request;

        if (!string.IsNullOrEmpty(request.error)) {
            Debug.Log("Error code:" + request.error);
            Interface.Instance.ShowMaintanceWindow();
        }
        else {
            callback(request.text);
        }
    }
    #endregion


    #region Language file parsing
    /// <summary>
    /// Tries the phrases cached in PlayerPrefs under LanguageData. It returns false only when a
    /// phrases node exists but is empty, and true right away when LanguageLoaded is already set.
    /// </summary>
    public bool LoadLanguageData() {
        if (!LanguageLoaded) {
            string s = PlayerPrefs.GetString("LanguageData");
            DebugOut(0, "Try get stored language data");

            JSONNode node = JSONNode.Parse(s);
            if (node["phrases"] != null) {
                JSONNode phrases = node["phrases"];
                if (phrases.Count > 0) {
                    DebugOut(0, "Try parse language file");
                    TextController.Instance.ParseLanguageFile(phrases);
                }
                else {
                    DebugOut(0, "Localization Data is Empty");
                    return false;
                }
            }
        }
        return true;
    }

    /// <summary>
    /// Callback of the download started by error code 104. Resetting LoginStatus to ConnectStart
    /// makes ParseLanguage raise OnLanguageChange instead of starting login. Connect then repeats
    /// the handshake, and its ConnectOk continues the login.
    /// </summary>
    public void LoadLanguageOK(string text) {
        LoginStatus = LoginState.ConnectStart;
        ParseLanguage(text);
        Connect();
    }

    /// <summary>
    /// A file is accepted only with more than one phrase. With one phrase or none, the cache and
    /// LocaleVersion stay as they were, yet LanguageLoaded is still set so login is not held up.
    /// Empty text does nothing at all and leaves LanguageLoaded unchanged.
    /// </summary>
    public void ParseLanguage(string text) {
        if (text.Length > 0) {
            PlayerPrefs.SetInt("LocalizationCode", MainController.CurrentLanguage);

            JSONNode node = JSONNode.Parse(text);
            JSONNode phrases = node["phrases"];

            if (phrases.Count > 1) {
                DebugOut(0, "Language Data Updated: " + LocalizationKey);

                // The raw file text is cached so LoadLanguageData can restore it on the next start
                // without a download.
                PlayerPrefs.SetString("LanguageData", text);
                UpdateLocaleVersion(text);
                TextController.Instance.ParseLanguageFile(phrases);
            }
            else {
                DebugOut(0, "Localization file is empty:" + LocalizationKey);
            }

            LanguageLoaded = true;

            // When reached from ConnectOk's language download, this continues the login chain.
            // Otherwise it was a language switch and only the listeners are told.
            if (LoginStatus == LoginState.ConnectOk) {
                TryConnectToGameService();
            }
            else {
                if (OnLanguageChange != null) {
                    OnLanguageChange();
                }
            }
        }
    }
    #endregion


    #region Parse Static command
    /// <summary>
    /// A downloaded static file is cached as StaticData.json and its version is saved before the
    /// handshake repeats. ConnectOk then parses the cached copy, not this text.
    /// </summary>
    public void LoadStaticOK(string text) {
        if (CheckError(text)) {
            return;
        }

        DebugOut(0, "Static Data Updated");
        OnlineBuffer.SaveTextFile(text, "StaticData.json");
        UpdateStaticVersion(text);
        DebugOut(0, "Static Data saved !!!! Bingo!");

        Connect();
    }

    /// <summary>
    /// Reads the version without parsing the whole file. The text is cut at the first comma and
    /// closed with a brace, which relies on static_version being the first key. For example,
    /// {"static_version":"7","islands":[...]} becomes {"static_version":"7"} and stores "7". An
    /// empty version leaves both the field and PlayerPrefs unchanged.
    /// </summary>
    void UpdateStaticVersion(string s) {
        int index = s.IndexOf(",");
        string truncate_string = s.Substring(0, index) + "}";
        Debug.Log(truncate_string);

        JSONNode node = JSON.Parse(truncate_string);
        string version = (string)node["static_version"];
        Debug.Log("version" + version);
        if (version.Length > 0) {
            StaticVersion = version;
            PlayerPrefs.SetString("StaticVersion", version);
            StaticVersion = version;
            DebugOut(0, "Static Version Updated:" + StaticVersion);
        }
    }

    /// <summary>
    /// Same first-key cut as UpdateStaticVersion, here reading locale_version from a language file.
    /// </summary>
    void UpdateLocaleVersion(string s) {
        int index = s.IndexOf(",");
        string truncate_string = s.Substring(0, index) + "}";
        Debug.Log(truncate_string);

        JSONNode node = JSON.Parse(truncate_string);
        string version = (string)node["locale_version"];
        if (version.Length > 0) {
            LocaleVersion = version;
            PlayerPrefs.SetString("LocaleVersion", version);
            Debug.Log("Language Version Updated:" + LocaleVersion);
        }
    }

    /// <summary>
    /// Feeds each section of the static JSON to its loader in Storage, TextController or
    /// BalanceController. science_fight is the only section checked for presence first. The
    /// training-pack, quest-point-pack and magic-skill setup runs last, after every section has
    /// been loaded. An exception stops the remaining loaders, and ConnectOk catches it.
    /// </summary>
    public void ParseStatic(string text) {
        // The version is saved before parsing, so it is kept even if a later loader throws.
        UpdateStaticVersion(text);

        JSONNode node = JSON.Parse(text);

        JSONNode islands = node["islands"];
        Storage.Instance.LoadIslands(islands);
        DebugOut(0, "Map Loaded OK");

        JSONNode classes = node["units"];
        Storage.Instance.LoadClassTree(classes);
        DebugOut(0, "Classes Loaded");

        JSONNode heroes_stats = node["units_stats"];
        Storage.Instance.LoadBasicStats(heroes_stats);
        JSONNode heroes_trainings = node["units_training"];
        Storage.Instance.LoadTrainings(heroes_trainings);
        DebugOut(0, "Basic Stats Loaded");

        JSONNode training_limits = node["units_training_restrictions"];
        Storage.Instance.LoadTrainingLimits(training_limits);
        DebugOut(0, "Training Limits Loaded");

        JSONNode consume_costs = node["units_consuming"];
        Storage.Instance.LoadHeroUseStats(consume_costs);
        DebugOut(0, "Heroes Use Stats Loaded");

        JSONNode hire_stats = node["unit_generation_search"];
        Storage.Instance.LoadHireStats(hire_stats);
        DebugOut(0, "Hire Stats Loaded");

        JSONNode faction_stats = node["factions"];
        Storage.Instance.LoadFactionStats(faction_stats);
        DebugOut(0, "Factions Loaded");

        JSONNode levels_stats = node["exp_level"];
        Storage.Instance.LoadLevelsStats(levels_stats);
        DebugOut(0, "Levels Loaded");

        JSONNode league_stats = node["leagues"];
        Storage.Instance.LoadLeagueStats(league_stats);
        DebugOut(0, "Leagues Loaded");

        JSONNode quests = node["quest_groups"];
        Storage.Instance.LoadQuestsGroups(quests);
        DebugOut(0, "Quests Loaded");

        JSONNode general_science = node["science"];
        Storage.Instance.LoadGeneralScience(general_science);
        DebugOut(0, "General Science Loaded");
        JSONNode stat_science = node["science_skill"];
        Storage.Instance.LoadStatsScience(stat_science);
        DebugOut(0, "Stat Science Loaded");
        JSONNode skill_science = node["science_unit"];
        Storage.Instance.LoadSkillScience(skill_science);
        DebugOut(0, "Skill Science Loaded");

        string node_name = "science_fight";
        if (node[node_name] != null) {
            JSONNode battle_science = node[node_name];
            Storage.Instance.ParseBattleScience(battle_science);
            DebugOut(0, "Battle Sciences Loaded");
        }

        JSONNode events = node["events"];
        Storage.Instance.ParseStaticEvents(events);
        DebugOut(0, "Events Data Loaded");


        JSONNode locales = node["locale_languages"];
        TextController.Instance.ParseLocales(locales);
        DebugOut(0, "Language Loaded");

        JSONNode countries = node["clan_countries"];
        Storage.Instance.ParseCountries(countries);
        DebugOut(0, " Clan Countries Loaded");

        JSONNode clan_levels = node["clan_level"];
        Storage.Instance.ParseClanLevels(clan_levels);
        DebugOut(0, "Clan Levels Loaded");

        // SERVER CONSTANTS
        JSONNode constants = node["constants"];
        BalanceController.Instance.ParseConstants(constants);
        DebugOut(0, "Constants Loaded");

        //QuestPointsLimits
        JSONNode q_limits = node["quest_points_limit"];
        BalanceController.Instance.ParseQuestPointLimits(q_limits);
        DebugOut(0, "QP Loaded");

        // ELITE CONTRACT PARAMETERS
        JSONNode unit_generation_donate = node["unit_generation_donate"];
        Storage.Instance.LoadHeroShopBalance(unit_generation_donate);
        DebugOut(0, "Shop Stats Loaded");

        JSONNode inapps = node["inapps"];
        Storage.Instance.LoadInapps(inapps);
        DebugOut(0, "inapp loaded");

        // TEAM SLOTS
        JSONNode slots = node["team_slots"];
        Storage.Instance.LoadSlots(slots);
        DebugOut(0, "slots loaded");

        // UNIT SELL BALANCE
        JSONNode unit_sell_prices = node["units_sell"];
        Storage.Instance.LoadSellBonuses(unit_sell_prices);
        DebugOut(0, "Sell prices loaded");

        // TASK BALANCE
        JSONNode tasks = node["tasks"];
        Storage.Instance.LoadTaskBalance(tasks);
        DebugOut(0, "Task balance loaded");
        JSONNode task_types = node["task_types"];
        Storage.Instance.LoadTaskTypes(task_types);
        DebugOut(0, "Task Types loaded");

        // CITY BUILDINGS
        JSONNode buildings = node["buildings"];
        Storage.Instance.LoadBuildings(buildings);
        DebugOut(0, "City Buildings Loaded");

        // CLAN WARS ZONE
        JSONNode cw_zones = node["clan_war_zone"];
        Storage.Instance.ParseClanWars(cw_zones);
        DebugOut(0, "ClanWar Static Loaded");

        // PURCHASE UNIT BALANCE
        BalanceController.Instance.LoadTrainingPacks();

        // PURCHASE QP PACKS BALANCE
        BalanceController.Instance.LoadQuestPointPacks();

        // MAGIC SKILLS
        MagicController.LoadMagicSkills();
    }
    #endregion


    #region Request other player info command
    /// <summary>
    /// Asks for another player's public profile by id; ReceiveProfileOk builds a ProfileInfo from
    /// the reply.
    /// </summary>
    public void RequestProfile(int id) {
        string cmd = "user_get_profile";
        if (!IsCommandReady(cmd))
            return;

        Message m = new Message();
        m.Add( "cmd_id", cmd );
        m.Add( "user_id", UserID);
        m.Add( "auth_key", AuthKey );
        m.Add( "profile_user_id", id );
        DebugOut(m);

        Action<string> callback = ReceiveProfileOk;
        StartCoroutine( Request(m, callback) );
        SetCommandFlag(cmd, true);
    }
    #endregion

    #region Start premium hero buy command
    /// <summary>
    /// Requests a premium hero of the given donate type. The reply goes to
    /// OnlineBuffer.ParsePremiumBuy, and then team listeners are told.
    /// </summary>
    public void StartPremiumPurchase(int type) {
        string cmd = "unit_create_donate";
        if (!IsCommandReady(cmd))
            return;

        Message m = new Message();
        m.Add("cmd_id", "unit_create_donate" );
        m.Add("user_id", UserID );
        m.Add("auth_key", AuthKey );
        m.Add("donate_id", type);
        DebugOut(1, m.debug_text);

        Action<string> callback = PremiumHeroBuyOk;
        StartCoroutine( Request(m, callback) );
        SetCommandFlag("unit_create_donate", true);
    }

    public void PremiumHeroBuyOk(string text) {
        SetCommandFlag("unit_create_donate", false);

        if (CheckError(text)) {
            return;
        }
        DebugOut(2, text);

        JSONNode node = JSONNode.Parse(text);
        OnlineBuffer.Instance.ParsePremiumBuy(node);
        if (OnTeamChange != null) {
            OnTeamChange();
        }
    }
    #endregion


    #region Buy Quest Points command
    /// <summary>
    /// Asks for the given number of quest points; the new balances come back in the reply's user
    /// model.
    /// </summary>
    public void BuyQuestPoints(int buy_points) {
        string cmd = "purchase_questpoints";
        if (!IsCommandReady(cmd))
            return;

        Message m = new Message();
        m.Add("cmd_id", "purchase_questpoints" );
        m.Add("user_id", UserID );
        m.Add("auth_key", AuthKey );
        m.Add("required_points", buy_points );
        DebugOut(m);
        
        Action<string> callback = BuyQuestPointsOk;
        StartCoroutine( Request(m, callback) );
        SetCommandFlag("purchase_questpoints", true);
    }

    public void BuyQuestPointsOk(string m) {
        SetCommandFlag("purchase_questpoints", false);
        if (CheckError(m))
            return;

        DebugOut(2, m);

        JSONNode node = JSONNode.Parse(m);
        JSONNode user_model = node["user_model"];
        OnlineBuffer.Instance.ParseUserModel(user_model);

        OnlineBuffer.Instance.InvokeUpdate();
    }
    #endregion


    #region Rarety Upgrade command
    /// <summary>
    /// Rarity upgrade for one hero by its user unit id. RarityOk applies the returned hero through
    /// ParseHeroUpgrade.
    /// </summary>
    public void RarityUp(int hero_id) {
        string cmd = "unit_upgrade_rareness";
        if (!IsCommandReady(cmd))
            return;

        Message m = new Message();
        m.Add("cmd_id", "unit_upgrade_rareness" );
        m.Add("user_id", UserID );
        m.Add("auth_key", AuthKey );
        m.Add("user_unit_id", hero_id );
        DebugOut(m);
        
        Action<string> callback = RarityOk;
        StartCoroutine( Request(m, callback) );
        SetCommandFlag("unit_upgrade_rareness", true);
    }

    public void RarityOk(string m) {
        SetCommandFlag("unit_upgrade_rareness", false);
        if (CheckError(m))
            return;

        DebugOut(2, m);

        JSONNode node = JSONNode.Parse(m);
        OnlineBuffer.Instance.ParseHeroUpgrade(node);
    }
    #endregion


    #region Training Upgrade command
    /// <summary>
    /// The form field names differ from the parameter names: training_id is sent as param_id, while
    /// intensity_id keeps its own name.
    /// </summary>
    public void TrainingUp(int hero_id, int training_id, int intensity_id) {
        string cmd = "unit_upgrade_train";
        if (!IsCommandReady(cmd))
            return;

        Message m = new Message();
        m.Add("cmd_id", "unit_upgrade_train" );
        m.Add("user_id", UserID );
        m.Add("auth_key", AuthKey );
        m.Add("user_unit_id", hero_id );
        m.Add("intensity_id", intensity_id );
        m.Add("param_id", training_id );
        DebugOut(m);
        
        Action<string> callback = TrainingOk;
        StartCoroutine( Request(m, callback) );
        SetCommandFlag("unit_upgrade_train", true);
    }

    /// <summary>
    /// OnHeroUpgrade fires even when the reply is an error, so listeners refresh either way; the
    /// same holds in LevelUpOk and ClassUpOk.
    /// </summary>
    public void TrainingOk(string m) {
        SetCommandFlag("unit_upgrade_train", false);
        if (!CheckError(m)) {
            DebugOut(2, m);

            JSONNode node = JSONNode.Parse(m);
            OnlineBuffer.Instance.ParseHeroUpgrade(node);
        }

        if (OnHeroUpgrade != null) {
            OnHeroUpgrade();
        }
    }
    #endregion


    #region Team commands. Add or remove hero
    /// <summary>
    /// The hero is marked as chosen locally before the request goes out. The tutorial's step 2 is
    /// completed at send time, not when the reply arrives.
    /// </summary>
    public void ToTeam(int hero_id) {
        string cmd = "unit_team_add";
        if (!IsCommandReady(cmd))
            return;

        Message m = new Message();
        m.Add( "cmd_id", "unit_team_add" );
        m.Add( "user_id", UserID );
        m.Add( "auth_key", AuthKey );
        m.Add( "user_unit_id", hero_id );
        DebugOut(m);

        Hero h = Player.Instance.getHero(hero_id);
        h.isChoosen = true;

        Action<string> callback = ToTeamOk;
        StartCoroutine( Request(m, callback) );
        SetCommandFlag(cmd, true);

        if (TutorialController.InProgress == true && TutorialController.Step == 2) {
            TutorialController.Instance.FinishStep(2);
        }
    }

    /// <summary>
    /// Refreshes the user model, the team list and any tasks from the reply. OnTeamChange runs even
    /// after an error reply, so the view redraws from the local flag set in ToTeam.
    /// </summary>
    public void ToTeamOk(string m) {
        SetCommandFlag("unit_team_add", false);
        if (!CheckError(m)) {
            DebugOut(2, m);

            JSONNode node = JSONNode.Parse(m);
            
            JSONNode user_model = node["user_model"];
            OnlineBuffer.Instance.ParseUserModel(user_model);

            JSONNode team = node["user_units_team"];
            OnlineBuffer.Instance.ParseHeroesUpgrade(team);
            CheckTaskUpdate(node);

            OnlineBuffer.Instance.InvokeUpdate();
        }

        if (OnTeamChange != null) {
            OnTeamChange();
        }
    }

    /// <summary>
    /// Unmarks the hero locally before the request goes out; FromTeamOk reloads the team from the
    /// reply.
    /// </summary>
    public void FromTeam(int hero_id) {
        string cmd = "unit_team_remove";
        if (!IsCommandReady(cmd))
            return;

        Message m = new Message();
        m.Add( "cmd_id", "unit_team_remove" );
        m.Add( "user_id", UserID );
        m.Add( "auth_key", AuthKey );
        m.Add( "user_unit_id", hero_id );
        DebugOut(m);

        Hero h = Player.Instance.getHero(hero_id);
        h.isChoosen = false;

        Action<string> callback = FromTeamOk;
        StartCoroutine( Request(m, callback) );
        SetCommandFlag("unit_team_remove", true);
    }

    public void FromTeamOk(string m) {
        SetCommandFlag("unit_team_remove", false);
        if (!CheckError(m)) {
            DebugOut(2, m);

            JSONNode node = JSONNode.Parse(m);
        
            JSONNode user_model = node["user_model"];
            OnlineBuffer.Instance.ParseUserModel(user_model);

            JSONNode team = node["user_units_team"];
            OnlineBuffer.Instance.ParseHeroesUpgrade(team);
            OnlineBuffer.Instance.InvokeUpdate();
        }

        if (OnTeamChange != null) {
            OnTeamChange();
        }
    }
    #endregion


    #region Use hero (nom-nom)
    /// <summary>
    /// Consumes input_hero_id to upgrade out_hero_id. The consumed id waits in
    /// OnlineBuffer.HeroToUseID so UseHeroOk knows which hero to remove. The command flag keeps a
    /// second consume from overwriting it while this one is pending.
    /// </summary>
    public void UseHero(int input_hero_id, int out_hero_id) {
        string cmd = "unit_upgrade_consume";
        if (!IsCommandReady(cmd))
            return;

        Message m = new Message();
        m.Add( "cmd_id", "unit_upgrade_consume" );
        m.Add( "user_id", UserID );
        m.Add( "auth_key", AuthKey );
        m.Add( "user_cons_unit_id", input_hero_id );
        m.Add( "user_upgr_unit_id", out_hero_id );
        DebugOut(m);
        OnlineBuffer.HeroToUseID = input_hero_id;

        Action<string> callback = UseHeroOk;
        StartCoroutine( Request(m, callback) );
        SetCommandFlag("unit_upgrade_consume", true);
    }

    /// <summary>
    /// Same pattern as UseHero: the sold id waits in OnlineBuffer.HeroToSellID until UnitSellOk
    /// removes that hero.
    /// </summary>
    public void SellHero(int heroID) {
        string cmd = "unit_sell";
        if (!IsCommandReady(cmd))
            return;

        Message m = new Message();
        m.Add( "cmd_id", "unit_sell" );
        m.Add( "user_id", UserID );
        m.Add( "auth_key", AuthKey );
        m.Add( "user_unit_id", heroID );
        OnlineBuffer.HeroToSellID = heroID;
        DebugOut(m);

        Action<string> callback = UnitSellOk;
        StartCoroutine( Request(m, callback) );
        SetCommandFlag("unit_sell", true);
    }

    /// <summary>
    /// Removes the consumed hero, skipped when the stored id is 0, then applies the upgraded one.
    /// If the team is now empty while heroes remain, the first hero is put into the team so it is
    /// not left empty.
    /// </summary>
    public void UseHeroOk(string m) {
        SetCommandFlag("unit_upgrade_consume", false);
        if (CheckError(m))
            return;

        DebugOut(2, m);

        JSONNode node = JSONNode.Parse(m);
        
        if (OnlineBuffer.HeroToUseID != 0) {
            Player.Instance.removeHero(OnlineBuffer.HeroToUseID);
        }


        OnlineBuffer.Instance.ParseHeroUpgrade(node);

        // Check need to add into team
        if (Player.Instance.getTeamCount() == 0 && Player.Instance.getHeroesCount() > 0) {
            Hero h = Player.Instance.getHeroAtIndex(0);
            Player.Instance.AddToTeam(h);
        }

        OnlineBuffer.Instance.InvokeUpdate();
        if (OnTeamChange != null) {
            OnTeamChange();
        }
    }

    /// <summary>
    /// After the user model is parsed, CleanHeroes runs on the current user data and then the sold
    /// hero is removed from Player; team listeners fire before OnlineBuffer's own update.
    /// </summary>
    public void UnitSellOk(string m) {
        SetCommandFlag("unit_sell", false);
        if (CheckError(m))
            return;

        DebugOut(2, m);

        JSONNode node = JSONNode.Parse(m);
        JSONNode user_model               = node["user_model"];
        OnlineBuffer.Instance.ParseUserModel(user_model);
        OnlineBuffer.Instance.CurrentUserData.CleanHeroes();

        if (OnlineBuffer.HeroToSellID != 0) {
            Debug.Log("Sell Hero OK" + OnlineBuffer.HeroToSellID);
            Player.Instance.removeHero(OnlineBuffer.HeroToSellID);
        }

        if (OnTeamChange != null) {
            OnTeamChange();
        }

        OnlineBuffer.Instance.InvokeUpdate();
    }
    #endregion


    #region Hire some one commands
    /// <summary>
    /// Starts a scout search with the given scout id. HireStartOk loads the candidates into
    /// OnlineBuffer and raises its hire update.
    /// </summary>
    public void HireStart(int hire_id) {
        string cmd = "unit_create_scout_search";
        if (!IsCommandReady(cmd))
            return;

        Message m = new Message();
        m.Add( "cmd_id", "unit_create_scout_search" );
        m.Add( "user_id", UserID );
        m.Add( "auth_key", AuthKey );
        m.Add( "scout_id", hire_id );
        DebugOut(m);
        
        Action<string> callback = HireStartOk;
        StartCoroutine( Request(m, callback) );
        SetCommandFlag("unit_create_scout_search", true);
    }

    public void HireStartOk(string m) {
        SetCommandFlag("unit_create_scout_search", false);
        if (CheckError(m))
            return;

        DebugOut(2, m);

        JSONNode node = JSONNode.Parse(m);
        JSONNode user_model = node["user_model"];
        OnlineBuffer.Instance.ParseUserModel(user_model);
        
        JSONNode heroes_list    = node["user_units_list"];
        OnlineBuffer.Instance.ParseHireHeroes(heroes_list);

        OnlineBuffer.Instance.OnHireUpdate();
        OnlineBuffer.Instance.InvokeUpdate();
    }

    /// <summary>
    /// Cancels the current scout search; the reply is only checked and logged.
    /// </summary>
    public void AbandonHire() {
        string cmd = "unit_create_scout_abandon";
        if (!IsCommandReady(cmd))
            return;

        Message m = new Message();
        m.Add( "cmd_id", "unit_create_scout_abandon" );
        m.Add( "user_id", UserID );
        m.Add( "auth_key", AuthKey );
        DebugOut(m);
        
        Action<string> callback = AbandonHireOk;
        StartCoroutine( Request(m, callback) );
        SetCommandFlag("unit_create_scout_abandon", true);
    }

    public void AbandonHireOk(string m) {
        SetCommandFlag("unit_create_scout_abandon", false);
        if (CheckError(m))
            return;

        DebugOut(2, m);
    }

    /// <summary>
    /// Picks one generated candidate by gen_unit_id. BuyHireOk adds the new hero to the team when a
    /// slot is free.
    /// </summary>
    public void BuyHireHero(int hero_id) {
        string cmd = "unit_create_scout_select";
        if (!IsCommandReady(cmd))
            return;

        Message m = new Message();
        m.Add( "cmd_id", "unit_create_scout_select" );
        m.Add( "user_id", UserID );
        m.Add( "auth_key", AuthKey );
        m.Add( "gen_unit_id", hero_id );
        DebugOut(m);
        
        Action<string> callback = BuyHireOk;
        StartCoroutine( Request(m, callback) );
        SetCommandFlag("unit_create_scout_select", true);
    }

    public void BuyHireOk(string m) {
        SetCommandFlag("unit_create_scout_select", false);
        if (CheckError(m))
            return;

        DebugOut(2, m);

        JSONNode node = JSONNode.Parse(m);
        
        Hero h = OnlineBuffer.Instance.ParseHeroUpgrade(node);
        if (h != null) {
            int team_amount = Player.Instance.getTeamCount();
            // The hero is added only while the team is below Player.TeamSlots: with 3 of 4 slots
            // used it joins, with 4 of 4 it stays out of the team.
            if (team_amount < Player.Instance.TeamSlots) {
                Player.Instance.AddToTeam(h);
            }
        }

        if (OnTeamChange != null) {
            OnTeamChange();
        }
    }
    #endregion


    #region Buy Training Points command buyTrainingPointsOk
    /// <summary>
    /// The reply goes through ParseUserUpgrade, not through ParseUserModel as in the quest point
    /// purchase.
    /// </summary>
    public void BuyTrainingPoints(int buy_points) {
        string cmd = "purchase_trainpoints";
        if (!IsCommandReady(cmd))
            return;

        Message m = new Message();
        m.Add( "cmd_id", "purchase_trainpoints" );
        m.Add( "user_id", UserID );
        m.Add( "auth_key", AuthKey );
        m.Add( "required_points", buy_points );
        DebugOut(m);

        Action<string> callback = BuyTrainingPointsOk;
        StartCoroutine( Request(m, callback) );
        SetCommandFlag("purchase_trainpoints", true);
    }

    public void BuyTrainingPointsOk(string m) {
        SetCommandFlag("purchase_trainpoints", false);
        if (CheckError(m))
            return;

        DebugOut(2, m);

        JSONNode node = JSONNode.Parse(m);
        OnlineBuffer.Instance.ParseUserUpgrade(node);
    }
    #endregion


    #region Level Up command
    public void LevelUp(int hero_id) {
        string cmd = "unit_upgrade_level";
        if (!IsCommandReady(cmd))
            return;

        Message m = new Message();
        m.Add( "cmd_id", "unit_upgrade_level" );
        m.Add( "user_id", UserID );
        m.Add( "auth_key", AuthKey );
        m.Add( "user_unit_id", hero_id );
        DebugOut(m);

        Action<string> callback = LevelUpOk;
        StartCoroutine( Request(m, callback) );
        SetCommandFlag("unit_upgrade_level", true);
    }

    /// <summary>
    /// A level-up reply may also carry tasks, so user_tasks is applied when present. OnHeroUpgrade
    /// fires even on an error reply.
    /// </summary>
    public void LevelUpOk(string s) {
        SetCommandFlag("unit_upgrade_level", false);
        if (!CheckError(s)) {
            DebugOut(2, s);

            JSONNode node = JSONNode.Parse(s);
            OnlineBuffer.Instance.ParseHeroUpgrade(node);
            CheckTaskUpdate(node);
        }

        if (OnHeroUpgrade != null) {
            OnHeroUpgrade();
        }
    }
    #endregion


    #region Class Up command
    /// <summary>
    /// Changes a hero's class to classID. ClassUpOk applies the reply and raises OnClassUpdate in
    /// every case.
    /// </summary>
    public void ClassUp(int hero_id, int classID) {
        string cmd = "unit_upgrade_class";
        if (!IsCommandReady(cmd))
            return;

        Message m = new Message();
        m.Add( "cmd_id", "unit_upgrade_class" );
        m.Add( "user_id", UserID );
        m.Add( "auth_key", AuthKey );
        m.Add( "user_unit_id", hero_id );
        m.Add( "class_id", classID );
        DebugOut(1, m.debug_text);

        Action<string> callback = ClassUpOk;
        StartCoroutine( Request(m, callback) );
        SetCommandFlag("unit_upgrade_class", true);
    }

    public void ClassUpOk(string m) {
        SetCommandFlag("unit_upgrade_class", false);
        if (!CheckError(m)) {
            DebugOut(2, m);

            JSONNode node = JSONNode.Parse(m);
            OnlineBuffer.Instance.ParseHeroUpgrade(node);
        }

        if (OnClassUpdate != null) {
            OnClassUpdate();
        }
    }
    #endregion


    #region City commands: =Capture= =Completed=
    /// <summary>
    /// A siege needs at least one hero in the team; otherwise a message is shown and nothing is
    /// sent.
    /// </summary>
    public void StartCityCapture(int city_id) {
        if (Player.Instance.getTeamCount() <= 0) {
            Interface.Instance.ShowNotHeroesMessage();
            return;
        }

        string cmd = "city_capture_start";
        if (!IsCommandReady(cmd))
            return;

        Message m = new Message();
        m.Add( "cmd_id", "city_capture_start" );
        m.Add( "user_id", UserID );
        m.Add( "auth_key", AuthKey );
        m.Add( "city_id", city_id );
        DebugOut(m);
        
        Action<string> callback = StartCityCaptureOk;
        StartCoroutine( Request(m, callback) );
        SetCommandFlag("city_capture_start", true);
    }

    /// <summary>
    /// The parsed city becomes the siege target, and its reward fields become the pending battle
    /// reward before the battle scene opens. If the city cannot be parsed, no battle starts.
    /// </summary>
    public void StartCityCaptureOk(string m) {
        SetCommandFlag("city_capture_start", false);
        if (CheckError(m))
            return;

        DebugOut(2, m);

        JSONNode node = JSONNode.Parse(m);
        JSONNode user_model = node["user_model"];
        OnlineBuffer.Instance.ParseUserModel(user_model);

        JSONNode city_node = node["city_model"];
        City SiegeCity = OnlineBuffer.Instance.ParseCity(city_node);

        if (SiegeCity != null) {
            OnlineBuffer.SetCityUnderSiege(SiegeCity);


            MainController.CurrentBattle = BattleType.Siege;
            MainController.SetBattleReward(new Reward() {
                Gold = SiegeCity.RewardGold, 
                Crystals = SiegeCity.RewardCrystals,
                Exp = SiegeCity.RewardXP
                }
            );
            Debug.Log("Start Capture: " + OnlineBuffer.GetCityUnderSiege ().UserCityID);
            SendLog(2, "Start capture city "+SiegeCity.ID+" .To Battle");
            Interface.Instance.ToBattle();
        }
    }

    /// <summary>
    /// Riot battles start locally with no server request. The city comes from WorldController, and
    /// its gold and crystal income plus its RewardXP, given as glory, become the battle reward. Any
    /// exception is reported through SendLog and the battle does not open.
    /// </summary>
    public void StartRiotEvent(int city_id) {
        try {
            if (Player.Instance.getTeamCount() <= 0) {
                Interface.Instance.ShowNotHeroesMessage();
                return;
            }

            City SiegeCity = WorldController.Instance.GetCity(city_id);
            if (SiegeCity != null) {
                OnlineBuffer.SetCityUnderSiege(SiegeCity);

                MainController.CurrentBattle = BattleType.Riot;
                MainController.SetBattleReward(new Reward() {
                    Gold = SiegeCity.GoldIncome,
                    Crystals = SiegeCity.CrystalIncome,
                    Glory = SiegeCity.RewardXP
                    }
                );

                Debug.Log("Start Riot Capture: " + city_id);

                Interface.Instance.ToBattle();
            }
        }
        catch (Exception){
            SendLog(1, "Exception when starting RIOT event");
        }
    }

    /// <summary>
    /// Reports a siege result. battle_result is also kept in OnlineBuffer.LastBattleResult, because
    /// the reply handler needs it to decide whether to apply the returned models.
    /// </summary>
    public void FinishCityCapture(int city_id, int battle_result) {
        string cmd = "city_capture_finish";
        if (!IsCommandReady(cmd))
            return;

        Message m = new Message();
        m.Add( "cmd_id", "city_capture_finish" );
        m.Add( "user_id", UserID );
        m.Add( "auth_key", AuthKey );
        m.Add( "user_city_id", city_id );
        m.Add( "is_win", battle_result );
        OnlineBuffer.LastBattleResult = battle_result;

        Action<string> callback = FinishCityCaptureOk;
        StartCoroutine( Request(m, callback) );

        DebugOut(m);
        SetCommandFlag("city_capture_finish", true);
    }

    /// <summary>
    /// A result of 0 skips parsing the reply models. Map listeners, FinishSiege and an event
    /// refresh run after wins and losses alike.
    /// </summary>
    public void FinishCityCaptureOk(string m) {
        SetCommandFlag("city_capture_finish", false);
        if (CheckError(m))
            return;

        DebugOut(2, m);

        if (OnlineBuffer.LastBattleResult != 0) {
            JSONNode node = JSONNode.Parse(m);
            JSONNode user_model = node["user_model"];
            OnlineBuffer.Instance.ParseUserModel(user_model);

            JSONNode city_model = node["user_city_model"];
            OnlineBuffer.Instance.ParseCity(city_model);
            CheckTaskUpdate(node);
            OnlineBuffer.Instance.InvokeUpdate();
        }
        else {
            Debug.Log("City Not Captured");
        }

        // Simple update city level
        if (OnMapUpdated != null) {
            OnMapUpdated();
        }

        OnlineBuffer.FinishSiege();
        UpdateEvent();
    }
    #endregion


    #region Collect taxes
    /// <summary>
    /// Collects city taxes; the updated balances arrive in the reply's user model.
    /// </summary>
    public void CollectTaxes() {
        string cmd = "city_tax";
        if (!IsCommandReady(cmd))
            return;

        Message m = new Message();
        m.Add( "cmd_id", "city_tax" );
        m.Add( "user_id", UserID );
        m.Add( "auth_key", AuthKey );
        
        Action<string> callback = CollectTaxesOk;
        StartCoroutine( Request(m, callback) );

        DebugOut(m);
        SetCommandFlag("city_tax", true);
    }

    public void CollectTaxesOk(string m) {
        SetCommandFlag("city_tax", false);
        if (CheckError(m))
            return;

        DebugOut(2, m);
        JSONNode node = JSONNode.Parse(m);
        JSONNode user_model = node["user_model"];
        OnlineBuffer.Instance.ParseUserModel(user_model);

        OnlineBuffer.Instance.InvokeUpdate();
    }
    #endregion


    #region Quest commands
    /// <summary>
    /// Like a siege, a quest needs a non-empty team. The battle itself starts only from
    /// StartQuestOk.
    /// </summary>
    public void StartQuest(int quest_id) {
        if (Player.Instance.getTeamCount() <= 0) {
            Interface.Instance.ShowNotHeroesMessage();
            return;
        }

        string cmd = "quest_start";
        if (!IsCommandReady(cmd))
            return;

        Message m = new Message();
        m.Add( "cmd_id", "quest_start" );
        m.Add( "user_id", UserID );
        m.Add( "auth_key", AuthKey );
        m.Add( "user_quest_id", quest_id );
        
        Action<string> callback = StartQuestOk;
        StartCoroutine( Request(m, callback) );

        DebugOut(m);
        SetCommandFlag("quest_start", true);
    }

    /// <summary>
    /// The quest model in the reply supplies the pending battle reward and becomes the active quest
    /// before the battle scene opens.
    /// </summary>
    public void StartQuestOk(string m) {
        SetCommandFlag("quest_start", false);
        if (CheckError(m))
            return;

        DebugOut(2, m);

        JSONNode node = JSONNode.Parse(m);
        JSONNode user_model = node["user_model"];
        OnlineBuffer.Instance.ParseUserModel(user_model);

        JSONNode user_quest_model = node["user_quest_model"];
        Quest model = OnlineBuffer.Instance.ParseQuest(user_quest_model);

        OnlineBuffer.Instance.InvokeUpdate();
        MainController.SetBattleReward(new Reward() {
            Gold = model.GoldReward, 
            Crystals = model.CrystalReward,
            Reputation = model.ReputationReward,
            Exp = model.ExpReward
            }
        );
        int last_index = QuestController.Instance.SelectedQuest;
        OnlineBuffer.SetActiveQuest(model);
        MainController.CurrentBattle = BattleType.Quest;
        Interface.Instance.ToBattle();
    }

    /// <summary>
    /// Reports a quest result. Login also calls it with 0 for quests still in progress.
    /// </summary>
    public void FinishQuest(int quest_id, int result) {
        string cmd = "quest_finish";
        if (!IsCommandReady(cmd))
            return;

        Message m = new Message();
        m.Add( "cmd_id", "quest_finish" );
        m.Add( "user_id", UserID );
        m.Add( "auth_key", AuthKey );
        m.Add( "user_quest_id", quest_id );
        m.Add( "is_win", result );

        Action<string> callback = FinishQuestOk;
        StartCoroutine( Request(m, callback) );

        DebugOut(m);
        SetCommandFlag("quest_finish", true);
    }

    /// <summary>
    /// BalanceController's quest data is reset first and then filled only from a non-empty quests
    /// node, so an absent or empty node leaves it reset. ResetQuestTimers also uses this method as
    /// its callback.
    /// </summary>
    public void FinishQuestOk(string m) {
        SetCommandFlag("quest_finish", false);
        if (CheckError(m))
            return;

        DebugOut(2, m);

        JSONNode node = JSONNode.Parse(m);
        if (node["user_model"] != null) {
            Debug.Log("Parse User Model Parsed");
            JSONNode user_model = node["user_model"];
            OnlineBuffer.Instance.ParseUserModel(user_model);
        }

        BalanceController.Instance.ResetQuests();
        if (node["quests"] != null && node["quests"].Count > 0) {
            JSONNode quests_model = node["quests"];
            OnlineBuffer.Instance.ParseQuests(quests_model);
        }

        if (node["quest_groups"] != null) {
            JSONNode quest_groups_model = node["quest_groups"];
            OnlineBuffer.Instance.ParseQuestGroups(quest_groups_model);
        }
        CheckTaskUpdate(node);


        OnlineBuffer.Instance.InvokeUpdate();

        BalanceController.Instance.UpdateAllIndicators();
    }
    #endregion


    #region Revolt commands
    /// <summary>
    /// Refreshes cities and events. It is sent after each siege finish and each event finish.
    /// </summary>
    public void UpdateEvent() {
        string cmd = "event_update";
        if (!IsCommandReady(cmd))
            return;

        Message m = new Message();
        m.Add( "cmd_id", "event_update" );
        m.Add( "user_id", UserID );
        m.Add( "auth_key", AuthKey );
        
        Action<string> callback = UpdateEventOk;
        StartCoroutine( Request(m, callback) );

        DebugOut(m);
        SetCommandFlag("event_update", true);
    }
    
    /// <summary>
    /// Only the parts present in the reply are parsed, and each fires its own listener: cities
    /// trigger OnMapUpdated and events trigger OnEventsUpdate.
    /// </summary>
    public void UpdateEventOk(string m) {
        SetCommandFlag("event_update", false);
        if (CheckError(m))
            return;

        DebugOut(2, m);

        JSONNode node = JSONNode.Parse(m);
        if (node["cities"] != null) {
            JSONNode city_node = node["cities"];
            OnlineBuffer.Instance.ParseCities(city_node);

            if (OnMapUpdated != null) {
                OnMapUpdated();
            }
        }

        if (node["events"] != null) {
            JSONNode events_node = node["events"];
            OnlineBuffer.Instance.ParseEvents(events_node);
            if (OnEventsUpdate != null) {
                OnEventsUpdate();
            }
        }
    }

    #region Finish event
    /// <summary>
    /// Closes a revolt event. It shares FinishEventOk with the two exchange commands and the
    /// siege-finish command.
    /// </summary>
    public void FinishRevolt(int event_id) {
        string cmd = "event_revolt_finish";
        if (!IsCommandReady(cmd))
            return;

        Message m = new Message();
        m.Add( "cmd_id", "event_revolt_finish" );
        m.Add( "user_id", UserID );
        m.Add( "auth_key", AuthKey );
        m.Add( "user_event_id", event_id );
        
        Action<string> callback = FinishEventOk;
        StartCoroutine( Request(m, callback) );

        DebugOut(m);
        SetCommandFlag("event_revolt_finish", true);
    }

    /// <summary>
    /// All four commands that use this handler have their flags cleared here, because the reply
    /// does not say which one it answers. After the event is marked as performed, UpdateEvent
    /// refreshes the event list.
    /// </summary>
    public void FinishEventOk(string m) {
        SetCommandFlag("event_revolt_finish", false);
        SetCommandFlag("event_exchange_goldtogems", false);
        SetCommandFlag("event_exchange_gemstogold", false);
        SetCommandFlag("event_siege_finish", false);
        if (CheckError(m))
            return;

        DebugOut(2, m);
        JSONNode node = JSONNode.Parse(m);

        if (node["user_model"] != null) {
            JSONNode user_model = node["user_model"];
            OnlineBuffer.Instance.ParseUserModel(user_model);
            OnlineBuffer.Instance.InvokeUpdate();
        }

        // CurrentEvent is marked as performed even when the reply carried no user model.
        if (MainController.CurrentEvent != null) {
            MainController.CurrentEvent.Performed = true;
        }

        // check event window
        if (OnEventFinish != null) {
            OnEventFinish();
        }
        UpdateEvent();
    }
    #endregion

    #region Crystals/Gold exhange
    /// <summary>
    /// Trades the given amount of gold inside an event, sent as amount_of_gold; FinishEventOk
    /// handles the reply.
    /// </summary>
    public void ExchangeGoldToCrystals(int event_id, int gold_value) {
        string cmd = "event_exchange_goldtogems";
        if (!IsCommandReady(cmd))
            return;

        Message m = new Message();
        m.Add( "cmd_id", "event_exchange_goldtogems" );
        m.Add( "user_id", UserID );
        m.Add( "auth_key", AuthKey );
        m.Add( "user_event_id", event_id );
        m.Add( "amount_of_gold", gold_value );
        
        Action<string> callback = FinishEventOk;
        StartCoroutine( Request(m, callback) );

        DebugOut(m);
        SetCommandFlag("event_exchange_goldtogems", true);
    }

    /// <summary>
    /// Reverse trade, sent as amount_of_gems; it shares FinishEventOk with the other event
    /// commands.
    /// </summary>
    public void ExchangeCrystalsToGold(int event_id, int crystal_value) {
        string cmd = "event_exchange_gemstogold";
        if (!IsCommandReady(cmd))
            return;

        Message m = new Message();
        m.Add("cmd_id", "event_exchange_gemstogold");
        m.Add("user_id", UserID);
        m.Add("auth_key", AuthKey);
        m.Add("user_event_id", event_id);
        m.Add("amount_of_gems", crystal_value);
        
        Action<string> callback = FinishEventOk;
        StartCoroutine( Request(m, callback) );

        DebugOut(m);
        SetCommandFlag("event_exchange_gemstogold", true);
    }
    #endregion
    #endregion


    #region Science upgrading commands
    /// <summary>
    /// General science upgrade for one branch. The reply's science_common node is passed to
    /// ParseGeneralScience with true.
    /// </summary>
    public void UpgradeGeneralScience(int branch_id) {
        string cmd = "science_common_upgrade";
        if (!IsCommandReady(cmd))
            return;

        Message m = new Message();
        m.Add( "cmd_id", "science_common_upgrade" );
        m.Add( "user_id", UserID );
        m.Add( "auth_key", AuthKey );
        m.Add( "branch_upgrade_id", branch_id );
        
        Action<string> callback = UpgradeGeneralScienceOk;
        StartCoroutine( Request(m, callback) );

        DebugOut(m);
        SetCommandFlag("science_common_upgrade", true);
    }

    public void UpgradeGeneralScienceOk(string m) {
        SetCommandFlag("science_common_upgrade", false);
        if (CheckError(m))
            return;

        DebugOut(2, m);
        JSONNode node = JSONNode.Parse(m);
        JSONNode user_model = node["user_model"];
        OnlineBuffer.Instance.ParseUserModel(user_model);

        JSONNode science = node["science_common"];
        OnlineBuffer.Instance.ParseGeneralScience(science, true);

        OnlineBuffer.Instance.InvokeUpdate();
        if (OnScienceUpdate != null) {
            OnScienceUpdate();
        }
    }

    /// <summary>
    /// Unit science upgrade; the reply's science_unit node is optional and is parsed only when
    /// present.
    /// </summary>
    public void UpgradeUnitScience(int branch_id) {
        string cmd = "science_unit_upgrade";
        if (!IsCommandReady(cmd))
            return;

        Message m = new Message();
        m.Add( "cmd_id", "science_unit_upgrade" );
        m.Add( "user_id", UserID );
        m.Add( "auth_key", AuthKey );
        m.Add( "unit_upgrade_id", branch_id );
        
        Action<string> callback = UpgradeUnitScienceOk;
        StartCoroutine( Request(m, callback) );

        DebugOut(m);
        SetCommandFlag("science_unit_upgrade", true);
    }

    public void UpgradeUnitScienceOk(string m) {
        SetCommandFlag("science_unit_upgrade", false);
        if (CheckError(m))
            return;

        DebugOut(2, m);
        JSONNode node = JSONNode.Parse(m);
        JSONNode user_model = node["user_model"];
        OnlineBuffer.Instance.ParseUserModel(user_model);

        if (node["science_unit"] != null) {
            JSONNode science = node["science_unit"];
            OnlineBuffer.Instance.ParseUnitScience(science, true);
        }

        OnlineBuffer.Instance.InvokeUpdate();
        if (OnScienceUpdate != null) {
            OnScienceUpdate();
        }
    }

    /// <summary>
    /// Selects a unit science skill. Its reply is read from unit_sciences, not from science_unit as
    /// in UpgradeUnitScienceOk.
    /// </summary>
    public void ChoiceUnitScience(int skill_id) {
        string cmd = "science_unit_choice";
        if (!IsCommandReady(cmd))
            return;

        Message m = new Message();
        m.Add( "cmd_id", "science_unit_choice" );
        m.Add( "user_id", UserID );
        m.Add( "auth_key", AuthKey );
        m.Add( "user_science_unit_id", skill_id );
        
        Action<string> callback = ChoiceUnitScienceOk;
        StartCoroutine( Request(m, callback) );

        DebugOut(m);
        SetCommandFlag("science_unit_choice", true);
    }

    public void ChoiceUnitScienceOk(string m) {
        SetCommandFlag("science_unit_choice", false);
        if (CheckError(m))
            return;

        DebugOut(2, m);
        JSONNode node = JSONNode.Parse(m);
        JSONNode user_model     = node["user_model"];
        OnlineBuffer.Instance.ParseUserModel(user_model);

        string node_name = "unit_sciences";
        if (node[node_name] != null) {
            JSONNode science        = node[node_name];
            OnlineBuffer.Instance.ParseUnitScience(science, true);
        }

        if (OnScienceUpdate != null) {
            OnScienceUpdate();
        }
    }
    #endregion


    #region Finish siege event
    /// <summary>
    /// Reports a siege event result. FinishEventOk handles the reply like the other event commands.
    /// </summary>
    public void FinishSiege(int event_id, int result) {
        string cmd = "event_siege_finish";
        if (!IsCommandReady(cmd))
            return;

        Message m = new Message();
        m.Add( "cmd_id", "event_siege_finish" );
        m.Add( "user_id", UserID );
        m.Add( "auth_key", AuthKey );
        m.Add( "user_event_id", event_id );
        m.Add( "is_win", result );
        
        Action<string> callback = FinishEventOk;
        StartCoroutine( Request(m, callback) );

        DebugOut(m);
        SetCommandFlag("event_siege_finish", true);
    }
    #endregion


    #region Tournament system
    // Player joins to new tournament
    public void JoinTournament() {
        // Joining needs a non-empty team. JoinTournamentOk reuses UpdateTournamentOk for the
        // reply.
        if (Player.Instance.getTeamCount() <= 0) {
            Interface.Instance.ShowNotHeroesMessage();
            return;
        }

        string cmd = "tournament_join";
        if (!IsCommandReady(cmd))
            return;

        Message m = new Message();
        m.Add( "cmd_id", "tournament_join" );
        m.Add( "user_id", UserID );
        m.Add( "auth_key", AuthKey );

        Action<string> callback = JoinTournamentOk;
        StartCoroutine( Request(m, callback) );
        DebugOut(m);
        SetCommandFlag("tournament_join", true);
    }

    // Player joined the tournament
    public void JoinTournamentOk(string m) {
        // After UpdateTournamentOk has parsed the tournament, LeagueController is told the join
        // succeeded only if the player is now in a league above 0.
        SetCommandFlag("tournament_join", false);

        if (CheckError(m)) {
            return;
        }

        DebugOut(2, m);

        UpdateTournamentOk(m);

        if (LeagueController.CurrentLeague > 0) {
            LeagueController.Instance.JoinOk();
        }
    }

    public void FinishTournament() {
        string cmd = "tournament_reward";
        if (!IsCommandReady(cmd))
            return;

        Message m = new Message();
        m.Add( "cmd_id", "tournament_reward" );
        m.Add( "user_id", UserID );
        m.Add( "auth_key", AuthKey );
        DebugOut(m);

        // Сохранить лигу до обновления
        LeagueController.LastLeagueID = LeagueController.CurrentLeague;
        LeagueController.LastLeaguePlace = LeagueController.Instance.GetPlayerPlace(UserID);

        Action<string> callback = FinishTournamentOk;
        StartCoroutine( Request(m, callback) );
        SetCommandFlag("tournament_reward", true);
    }
    
    // Player takes reward for ended tournament
    public void FinishTournamentOk(string m) {
        // LeagueController finishes the tournament before OnLeagueUpdate fires, so listeners see
        // the post-reward state next to the last league and place saved in FinishTournament.
        SetCommandFlag("tournament_reward", false);
        if (CheckError(m))
            return;

        DebugOut(2, m);
        JSONNode node = JSONNode.Parse(m);
            
        JSONNode user_model = node["user_model"];
        OnlineBuffer.Instance.ParseUserModel(user_model);

        LeagueController.Instance.FinishTournament();
        if (OnLeagueUpdate != null) {
            Debug.Log("Send League Update");
            OnLeagueUpdate();
        }
        CheckTaskUpdate(node);
        
        OnlineBuffer.Instance.InvokeUpdate();
        SendLog(2, "Tournament Finished!");
    }
    
    // Player get his current state inside current tournament
    public void UpdateTournament() {
        // Requested at login when the player is in a league. Its reply handler is shared with
        // league fight results.
        string cmd = "tournament_update";
        if (!IsCommandReady(cmd))
            return;

        Message m = new Message();
        m.Add( "cmd_id", "tournament_update" );
        m.Add( "user_id", UserID );
        m.Add( "auth_key", AuthKey );

        Action<string> callback = UpdateTournamentOk;
        StartCoroutine( Request(m, callback) );
        DebugOut(m);
        SetCommandFlag("tournament_update", true);
    }
    
    /// <summary>
    /// Clears both tournament_update and tournament_fight_finish, because FinishLeagueFight also
    /// uses this handler.
    /// </summary>
    public void UpdateTournamentOk(string m) {
        SetCommandFlag("tournament_update", false);
        SetCommandFlag("tournament_fight_finish", false);
        if (CheckError(m))
            return;

        DebugOut(2, m);
        Debug.Log("Update Tournament Ok");

        JSONNode node = JSONNode.Parse(m);

        JSONNode user_model = node["user_model"];
        OnlineBuffer.Instance.ParseUserModel(user_model);
        if (node["tournament"] != null) {
            Debug.Log("Parse Tournament" + 0);
            JSONNode tournament = node["tournament"];
            if (tournament != null) {
                OnlineBuffer.Instance.ParseTournament(tournament);
            }
        }
        
        CheckTaskUpdate(node);
        if (OnLeagueUpdate != null) {
            OnLeagueUpdate();
        }
        OnlineBuffer.Instance.InvokeUpdate();
    }

    void CheckTournamentFinish() {
    }
    #endregion


    #region Fight for League
    // Request for opponent to start battle
    public void SearchLeagueFight() {
        // Needs a non-empty team. The reply brings an opponent, and SearchLeagueFightOk sets the
        // PvP reward and opens the pre-battle window.
        if (Player.Instance.getTeamCount() <= 0) {
            Interface.Instance.ShowNotHeroesMessage();
            return;
        }

        string cmd = "tournament_fight_search";
        if (!IsCommandReady(cmd))
            return;

        Message m = new Message();
        m.Add( "cmd_id", "tournament_fight_search" );
        m.Add( "user_id", UserID );
        m.Add( "auth_key", AuthKey );
        DebugOut(m);
        
        Action<string> callback = SearchLeagueFightOk;
        StartCoroutine( Request(m, callback) );
        SetCommandFlag("tournament_fight_search", true);
    }

    /// <summary>
    /// The battle reward comes from the current league's FightWin gold and crystals plus the fixed
    /// LeaguePvpExp. Nothing opens if no opponent was parsed.
    /// </summary>
    public void SearchLeagueFightOk(string m) {
        SetCommandFlag("tournament_fight_search", false);
        if (CheckError(m))
            return;

        DebugOut(2, m);
        JSONNode node = JSONNode.Parse(m);


        JSONNode user_model = node["user_model"];
        OnlineBuffer.Instance.ParseUserModel(user_model);

        JSONNode league_enemy_model = node["opponent_model"];

        OnlineBuffer.Instance.ParseEnemyModel(league_enemy_model);

        // Rock and Roll!!!!
        if (OnlineBuffer.Instance.CurrentEnemy != null) {
            MainController.CurrentBattle = BattleType.PVPLeague;

            LeagueStat league = BalanceController.Instance.GetLeague (LeagueController.CurrentLeague);
            MainController.SetBattleReward(new Reward() {
                Gold = league.FightWin.Gold, 
                Crystals = league.FightWin.Crystal, 
                Exp = BalanceController.LeaguePvpExp
                }
            );

            Interface.Instance.CloseAllWindows();
            Interface.Instance.OpenPVPBattleStart();
        }
    }

    // Starts battle with current player in tournament
    public void StartLeagueBattle() {
        // Local check only: the battle opens when the opponent exists and has heroes. An empty
        // enemy team is logged to the server and a message is shown instead.
        if (OnlineBuffer.Instance.EnemyTeam.Count > 0) {
            if (OnlineBuffer.Instance.CurrentEnemy != null) {
                Interface.Instance.ToBattle();
            }
        }
        else {
            SendLog(2, "ENEMY HAVE NO TEAM!!! CANNOT START BATTLE");
            Interface.Instance.ShowMessageWindow(MessageType.Information, TextController.Instance.getText("msg.league.1"));
        }
    }

    /// <summary>
    /// Reports a fight against opponent enemy_id. The reply returns tournament state and goes to
    /// UpdateTournamentOk.
    /// </summary>
    public void FinishLeagueFight(int enemy_id, int result) {
        string cmd = "tournament_fight_finish";
        if (!IsCommandReady(cmd))
            return;

        Message m = new Message();
        m.Add( "cmd_id", "tournament_fight_finish" );
        m.Add( "user_id", UserID );
        m.Add( "auth_key", AuthKey );
        m.Add( "opponent_id", enemy_id );
        m.Add( "is_win", result );

        Action<string> callback = UpdateTournamentOk;
        StartCoroutine( Request(m, callback) );

        DebugOut(m);
        SetCommandFlag("tournament_fight_finish", true);
    }
    #endregion

    #region Clan create, edit, list, join, leave, search
    /// <summary>
    /// Shares EditClanOk with clan_edit and clan_join; min_glory is sent as join_min_trophies.
    /// </summary>
    public void CreateClan(string n, string description, int join_type, int min_glory, int country_id) {
        string cmd = "clan_create";
        if (!IsCommandReady(cmd))
            return;

        Message m = new Message();
        m.Add( "cmd_id", "clan_create" );
        m.Add( "user_id", UserID );
        m.Add( "auth_key", AuthKey );
        m.Add( "name", n );
        m.Add( "description", description );
        m.Add( "join_type", join_type );
        m.Add( "join_min_trophies", min_glory );
        m.Add( "country_id", country_id );
        
        Action<string> callback = EditClanOk;
        StartCoroutine( Request(m, callback) );
        DebugOut(m);
        SetCommandFlag("clan_create", true);
    }

    /// <summary>
    /// Clears the flags of every command that ends here (create, edit and join), since their
    /// replies have the same shape; ClanMemberChangeOk also calls it. The clan model is parsed only
    /// when present.
    /// </summary>
    public void EditClanOk(string m) {
        SetCommandFlag("clan_create", false);
        SetCommandFlag("clan_edit", false);
        SetCommandFlag("clan_join", false);
        if (CheckError(m))
            return;

        DebugOut(2, m);
        JSONNode node = JSONNode.Parse(m);
                    
        JSONNode user_model = node["user_model"];
        OnlineBuffer.Instance.ParseUserModel(user_model);

        if (node["clan_model"] != null) {
            OnlineBuffer.Instance.ParseMyClan(node["clan_model"]);
            Debug.Log("Clan Parsed");
        }
        CheckTaskUpdate(node);

        if (OnClanUpdate != null) {
            OnClanUpdate();
        }
        OnlineBuffer.Instance.InvokeUpdate();
    }

    public void EditClan(string n, string desc, int join_type, int min_glory, int country_id) {
        string cmd = "clan_edit";
        if (!IsCommandReady(cmd))
            return;

        Message m = new Message();
        m.Add( "cmd_id", "clan_edit" );
        m.Add( "user_id", UserID );
        m.Add( "auth_key", AuthKey );
        m.Add( "name", n );
        m.Add( "description", desc );
        m.Add( "join_type", join_type );
        m.Add( "join_min_trophies", min_glory );
        m.Add( "country_id", country_id );
        
        Action<string> callback = EditClanOk;
        StartCoroutine( Request(m, callback) );
        DebugOut(m);
        SetCommandFlag("clan_edit", true);
    }



    // Acquires list of clans
    public void ClanList() {
        // Fetches the clan list; ClanListOk stores it through ParseClanList and raises
        // OnClanListUpdate.
        string cmd = "clan_list";
        if (!IsCommandReady(cmd))
            return;

        Message m = new Message();
        m.Add( "cmd_id", "clan_list" );
        m.Add( "user_id", UserID );
        m.Add( "auth_key", AuthKey );
        
        Action<string> callback = ClanListOk;
        StartCoroutine( Request(m, callback) );
        DebugOut(m);
        SetCommandFlag("clan_list", true);
    }

    public void ClanListOk(string m) {
        SetCommandFlag("clan_list", false);
        if (CheckError(m))
            return;

        DebugOut(2, m);

        JSONNode node = JSONNode.Parse(m);
                    
        JSONNode user_model = node["user_model"];
        OnlineBuffer.Instance.ParseUserModel(user_model);

        JSONNode clans_model = node["clans_list"];
        OnlineBuffer.Instance.ParseClanList(clans_model);

        if (OnClanListUpdate != null) {
            OnClanListUpdate();
        }
    }


    /// <summary>
    /// The join reply goes to JoinClanOK, which runs EditClanOk and then switches from the search
    /// and stats windows to the player's own clan.
    /// </summary>
    public void ClanJoin(int clanID) {
        string cmd = "clan_join";
        if (!IsCommandReady(cmd))
            return;

        Message m = new Message();
        m.Add( "cmd_id", "clan_join" );
        m.Add( "user_id", UserID );
        m.Add( "auth_key", AuthKey );
        m.Add( "clan_id", clanID );
        
        Action<string> callback = JoinClanOK;
        StartCoroutine( Request(m, callback) );
        DebugOut(m);
        SetCommandFlag("clan_join", true);
    }

    /// <summary>
    /// The windows switch even when EditClanOk found an error reply.
    /// </summary>
    public void JoinClanOK(string m) {
        EditClanOk(m);
        Interface.Instance.CloseClanSearch();
        Interface.Instance.CloseClanStats();
        Interface.Instance.OpenMyClan();
    }

    public void ClanLeave() {
        string cmd = "clan_leave";
        if (!IsCommandReady(cmd))
            return;

        Message m = new Message();
        m.Add( "cmd_id", "clan_leave" );
        m.Add( "user_id", UserID );
        m.Add( "auth_key", AuthKey );
        
        Action<string> callback = ClanLeaveOk;
        StartCoroutine( Request(m, callback) );
        DebugOut(m);
        SetCommandFlag("clan_leave", true);
    }

    /// <summary>
    /// Local clan info is cleared after the user model is parsed, and then clan listeners are told.
    /// </summary>
    public void ClanLeaveOk(string m) {
        SetCommandFlag("clan_leave", false);
        if (CheckError(m))
            return;

        DebugOut(2, m);
        JSONNode node = JSONNode.Parse(m);
                    
        JSONNode user_model = node["user_model"];
        OnlineBuffer.Instance.ParseUserModel(user_model);

        OnlineBuffer.Instance.CleanClanInfo();

        if (OnClanUpdate != null) {
            OnClanUpdate();
        }
    }


    /// <summary>
    /// Each filter is sent as its own form field. ClanSearchOk stores the result through
    /// ParseClanSearch, separately from the list stored by ParseClanList.
    /// </summary>
    public void ClanSearch(string clan_name, int min_level, int max_level, int min_glory, int max_glory, 
            int min_members, int max_members, int join_type, int min_join_glory, int country_id) {
        string cmd = "clan_search";
        if (!IsCommandReady(cmd))
            return;

        Message m = new Message();
        m.Add( "cmd_id", cmd );
        m.Add( "user_id", UserID );
        m.Add( "auth_key", AuthKey );
        m.Add( "name", clan_name );
        m.Add( "min_level", min_level );
        m.Add( "max_level", max_level );
        m.Add( "min_glory", min_glory );
        m.Add( "max_glory", max_glory );
        m.Add( "min_members", min_members );
        m.Add( "max_members", max_members );
        m.Add( "join_type", join_type );
        m.Add( "join_min_trophies", min_join_glory );
        m.Add( "country_id", country_id );
        
        Action<string> callback = ClanSearchOk;
        StartCoroutine( Request(m, callback) );
        DebugOut(m);
        SetCommandFlag("clan_search", true);
    }

    public void ClanSearchOk(string m) {
        SetCommandFlag("clan_search", false);
        if (CheckError(m))
            return;

        DebugOut(2, m);

        JSONNode node = JSONNode.Parse(m);
                    
        JSONNode user_model = node["user_model"];
        OnlineBuffer.Instance.ParseUserModel(user_model);

        JSONNode clans_model = node["clans_list"];
        OnlineBuffer.Instance.ParseClanSearch(clans_model);

        if (OnClanSearchUpdate != null) {
            OnClanSearchUpdate();
        }
    }


    #region Clan member dialog
    /// <summary>
    /// Promote, demote and kick share ClanMemberChangeOk, which clears all three flags and then
    /// reuses EditClanOk.
    /// </summary>
    public void PromoteClanMember(int member_id) {
        string cmd = "clan_member_promote";
        if (!IsCommandReady(cmd))
            return;

        Message m = new Message();
        m.Add( "cmd_id", "clan_member_promote" );
        m.Add( "user_id", UserID );
        m.Add( "auth_key", AuthKey );
        m.Add( "clan_member_id", member_id );
        
        Action<string> callback = ClanMemberChangeOk;
        StartCoroutine( Request(m, callback) );
        DebugOut(m);
        SetCommandFlag("clan_member_promote", true);
    }

    public void DemoteClanMember(int member_id) {
        string cmd = "clan_member_demote";
        if (!IsCommandReady(cmd))
            return;

        Message m = new Message();
        m.Add( "cmd_id", "clan_member_demote" );
        m.Add( "user_id", UserID );
        m.Add( "auth_key", AuthKey );
        m.Add( "clan_member_id", member_id );
        
        Action<string> callback = ClanMemberChangeOk;
        StartCoroutine( Request(m, callback) );
        DebugOut(m);
        SetCommandFlag("clan_member_demote", true);
    }

    public void KickClanMember(int member_id) {
        string cmd = "clan_member_kick";
        if (!IsCommandReady(cmd))
            return;

        Message m = new Message();
        m.Add( "cmd_id", "clan_member_kick" );
        m.Add( "user_id", UserID );
        m.Add( "auth_key", AuthKey );
        m.Add( "clan_member_id", member_id );
        
        Action<string> callback = ClanMemberChangeOk;
        StartCoroutine( Request(m, callback) );
        DebugOut(m);
        SetCommandFlag("clan_member_kick", true);
    }

    public void ClanMemberChangeOk(string m) {
        SetCommandFlag("clan_member_promote", false);
        SetCommandFlag("clan_member_demote", false);
        SetCommandFlag("clan_member_kick", false);
        EditClanOk(m);
    }

    /// <summary>
    /// Loads another clan's details; GetClanMembersOK passes clans_list to ParseOtherClan when
    /// present.
    /// </summary>
    public void GetClanMembers(int clan_id) {
        string cmd = "clan_get_members";
        if (!IsCommandReady(cmd))
            return;

        Message m = new Message();
        m.Add( "cmd_id", cmd );
        m.Add( "user_id", UserID );
        m.Add( "auth_key", AuthKey );
        m.Add( "clan_id", clan_id );
        
        Action<string> callback = GetClanMembersOK;
        StartCoroutine( Request(m, callback) );
        DebugOut(m);
        SetCommandFlag(cmd, true);
    }

    public void GetClanMembersOK(string m) {
        SetCommandFlag("clan_get_members", false);
        if (CheckError(m))
            return;

        DebugOut(2, m);
        JSONNode node = JSONNode.Parse(m);
                    
        if (node["user_model"] != null) {
            JSONNode user_model = node["user_model"];
            OnlineBuffer.Instance.ParseUserModel(user_model);
        }

        Debug.Log("Parse Clan List 1");
        if (node["clans_list"] != null) {
            Debug.Log("Parse Clan List 2");
            JSONNode clans_model = node["clans_list"];
            OnlineBuffer.Instance.ParseOtherClan(clans_model, true);
        }
        if (OnClanUpdate != null) {
            OnClanUpdate();
        }
        OnlineBuffer.Instance.InvokeUpdate();
    }
    #endregion
    #endregion


    #region Research stat science
    /// <summary>
    /// Upgrades one stat science branch, sent as skill_branch_id. The reply's science_skill node
    /// goes to ParseStatScience.
    /// </summary>
    public void UpgradeStatScience(int branch_id) {
        string cmd = "science_skill_upgrade";
        if (!IsCommandReady(cmd))
            return;

        Message m = new Message();
        m.Add( "cmd_id", "science_skill_upgrade" );
        m.Add( "user_id", UserID );
        m.Add( "auth_key", AuthKey );
        m.Add( "skill_branch_id", branch_id );
        
        Action<string> callback = UpgradeStatScienceOk;
        StartCoroutine( Request(m, callback) );
        DebugOut(m);
        SetCommandFlag("science_skill_upgrade", true);
    }

    public void UpgradeStatScienceOk(string m) {
        SetCommandFlag("science_skill_upgrade", false);
        if (CheckError(m))
            return;
        
        DebugOut(2, m);
        JSONNode node = JSONNode.Parse(m);
        JSONNode user_model = node["user_model"];
        OnlineBuffer.Instance.ParseUserModel(user_model);
        
        JSONNode science = node["science_skill"];
        OnlineBuffer.Instance.ParseStatScience(science, true);

        if (OnScienceUpdate != null) {
            OnScienceUpdate();
        }
        OnlineBuffer.Instance.InvokeUpdate();
    }
    #endregion


    #region Battle Science upgrade and choice commands
    /// <summary>
    /// Battle science upgrade. The reply's fight_sciences node is parsed, and any user_tasks in it
    /// are applied too.
    /// </summary>
    public void UpgradeBattleScience(int science_id) {
        string cmd = "science_fight_upgrade";
        if (!IsCommandReady(cmd))
            return;

        Message m = new Message();
        m.Add( "cmd_id", "science_fight_upgrade" );
        m.Add( "user_id", UserID );
        m.Add( "auth_key", AuthKey );
        m.Add( "fight_upgrade_id", science_id );
        
        Action<string> callback = UpgradeBattleScienceOK;
        StartCoroutine( Request(m, callback) );
        DebugOut(m);
        SetCommandFlag("science_fight_upgrade", true);
    }

    public void UpgradeBattleScienceOK(string m) {
        SetCommandFlag("science_fight_upgrade", false);
        if (CheckError(m))
            return;
        
        DebugOut(2, m);
        JSONNode node = JSONNode.Parse(m);
        JSONNode user_model = node["user_model"];
        OnlineBuffer.Instance.ParseUserModel(user_model);
        
        JSONNode science = node["fight_sciences"];
        OnlineBuffer.Instance.ParseBattleScience(science, true);

        if (OnScienceUpdate != null) {
            OnScienceUpdate();
        }

        CheckTaskUpdate(node);
        OnlineBuffer.Instance.InvokeUpdate();
    }

    /// <summary>
    /// Sends the chosen option for a battle science entry, identified by its per-user id.
    /// </summary>
    public void ChoiceBattleScience(int dynamic_id, int choice) {
        string cmd = "science_fight_choice";
        if (!IsCommandReady(cmd))
            return;

        Message m = new Message();
        m.Add( "cmd_id", "science_fight_choice" );
        m.Add( "user_id", UserID );
        m.Add( "auth_key", AuthKey );
        m.Add( "user_science_fight_id", dynamic_id );
        m.Add( "choice", choice );
        
        Action<string> callback = ChoiceBattleScienceOk;
        StartCoroutine( Request(m, callback) );
        DebugOut(m);
        SetCommandFlag("science_fight_choice", true);
    }

    public void ChoiceBattleScienceOk(string m) {
        SetCommandFlag("science_fight_choice", false);
        if (CheckError(m))
            return;
        
        DebugOut(2, m);
        JSONNode node = JSONNode.Parse(m);
        JSONNode user_model = node["user_model"];
        OnlineBuffer.Instance.ParseUserModel(user_model);
        
        JSONNode science = node["fight_sciences"];
        OnlineBuffer.Instance.ParseBattleScience(science, true);

        if (OnScienceUpdate != null) {
            OnScienceUpdate();
        }
        OnlineBuffer.Instance.InvokeUpdate();
    }
    #endregion


    #region Buy in app product
    /// <summary>
    /// Forwards an in-app purchase to the server: the receipt and the signed data are each sent
    /// Base64-encoded through EasyCrypt. buyRespronce then completes the store transaction.
    /// </summary>
    public void buyItem(string signed_data, string receipt) {
        if (!IsCommandReady("inapp_android"))
            return;

        Message m = new Message();

        m.Add("cmd_id", "inapp_android");
        m.Add("auth_key", AuthKey);
        m.Add("user_id", UserID.ToString());
        m.Add("receipt", EasyCrypt(receipt));
        m.Add("signed_data", EasyCrypt(signed_data));
        Action<string> callback = buyRespronce;
        StartCoroutine(Request(m, callback));
    }

    /// <summary>
    /// ShopController.EndTransaction is called only when the reply carries a user model; an error
    /// reply stops before that.
    /// </summary>
    public void buyRespronce(string result) {
        SetCommandFlag("inapp_android", false);

        DebugOut(2, " InAppAnswer all" + result);

        if (CheckError(result)) {
            return;
        }

        DebugOut(2, result);

        JSONNode node = JSONNode.Parse(result);

        if (node["user_model"] != null) {
            Debug.Log("Parse User Model Parsed");
            JSONNode user_model = node["user_model"];
            OnlineBuffer.Instance.ParseUserModel(user_model);
            OnlineBuffer.Instance.InvokeUpdate();

            ShopController.Instance.EndTransaction((string)node["product_id"]);
        }
    }
    #endregion


    #region Clan invite commands
    /// <summary>
    /// Fetches invites for a player without a clan. UpdateChat calls it, and so does every clan
    /// chat reply.
    /// </summary>
    public void GetClanInvites() {
        string cmd = "clan_invite_get";
        if (!IsCommandReady(cmd))
            return;

        Message m = new Message();
        m.Add( "cmd_id", "clan_invite_get" );
        m.Add( "user_id", UserID );
        m.Add( "auth_key", AuthKey );
        
        Action<string> callback = GetClanInvitesOk;
        StartCoroutine( Request(m, callback) );
        DebugOut(m);
        SetCommandFlag("clan_invite_get", true);
    }

    public void GetClanInvitesOk(string m) {
        SetCommandFlag("clan_invite_get", false);
        if (CheckError(m))
            return;

        DebugOut(2, m);

        JSONNode node = JSONNode.Parse(m);
                    
        if (node["user_model"] != null) {
            JSONNode user_model = node["user_model"];
            OnlineBuffer.Instance.ParseUserModel(user_model);
        }

        JSONNode invites_model = node["clan_invites"];
        if (invites_model != null) {
            OnlineBuffer.Instance.ParseClanInvites(invites_model);
        }

        OnlineBuffer.Instance.InvokeUpdate();
    }
    #endregion


    #region Clan request join Friends 100%
    /// <summary>
    /// Fetches join requests sent to the player's clan; every clan chat reply requests them again.
    /// </summary>
    public void GetClanRequests() {
        string cmd = "clan_request_get";
        if (!IsCommandReady(cmd))
            return;

        Message m = new Message();
        m.Add( "cmd_id", "clan_request_get" );
        m.Add( "user_id", UserID );
        m.Add( "auth_key", AuthKey );
        
        Action<string> callback = GetClanRequestsOk;
        StartCoroutine( Request(m, callback) );
        DebugOut(m);
        SetCommandFlag("clan_request_get", true);
    }

    public void GetClanRequestsOk(string m) {
        SetCommandFlag("clan_request_get", false);
        if (CheckError(m))
            return;

        DebugOut(2, m);

        JSONNode node = JSONNode.Parse(m);
                    
        if (node["user_model"] != null) {
            JSONNode user_model = node["user_model"];
            OnlineBuffer.Instance.ParseUserModel(user_model);
        }

        JSONNode requests_model = node["clan_requests"];
        if (requests_model != null) {
            OnlineBuffer.Instance.ParseClanRequests(requests_model);
        }
        OnlineBuffer.Instance.InvokeUpdate();
    }

    /// <summary>
    /// Invites the player user_id to the clan with a message; the reply only refreshes the user
    /// model.
    /// </summary>
    public void SendClanInvite(int user_id, string message) {
        string cmd = "clan_invite_send";
        if (!IsCommandReady(cmd))
            return;

        Message m = new Message();
        m.Add( "cmd_id", "clan_invite_send" );
        m.Add( "user_id", UserID );
        m.Add( "auth_key", AuthKey );
        m.Add( "target_user_id", user_id );
        m.Add( "message", message );
        
        Action<string> callback = ClanInviteSendOk;
        StartCoroutine( Request(m, callback) );
        DebugOut(m);
        SetCommandFlag("clan_invite_send", true);
    }

    public void ClanInviteSendOk(string m) {
        SetCommandFlag("clan_invite_send", false);
        if (CheckError(m))
            return;

        DebugOut(2, m);

        JSONNode node = JSONNode.Parse(m);
                    
        if (node["user_model"] != null) {
            JSONNode user_model = node["user_model"];
            OnlineBuffer.Instance.ParseUserModel(user_model);
        }

        OnlineBuffer.Instance.InvokeUpdate();
    }

    public void ClanInviteDecline(int invite_id) {
        string cmd = "clan_invite_decline";
        if (!IsCommandReady(cmd))
            return;

        Message m = new Message();
        m.Add( "cmd_id", "clan_invite_decline" );
        m.Add( "user_id", UserID );
        m.Add( "auth_key", AuthKey );
        m.Add( "clan_invite_id", invite_id );
        
        Action<string> callback = ClanInviteDeclineOk;
        StartCoroutine( Request(m, callback) );
        DebugOut(m);
        SetCommandFlag("clan_invite_decline", true);
    }

    public void ClanInviteDeclineOk(string m) {
        SetCommandFlag("clan_invite_decline", false);
        if (CheckError(m))
            return;

        DebugOut(2, m);

        JSONNode node = JSONNode.Parse(m);
                    
        if (node["user_model"] != null) {
            JSONNode user_model = node["user_model"];
            OnlineBuffer.Instance.ParseUserModel(user_model);
        }

        JSONNode invites_model = node["clan_invites"];
        if (invites_model != null) {
            OnlineBuffer.Instance.ParseClanInvites(invites_model);
        }
        OnlineBuffer.Instance.InvokeUpdate();
    }

    public void ClanInviteAccept(int invite_id) {
        string cmd = "clan_invite_accept";
        if (!IsCommandReady(cmd))
            return;

        Message m = new Message();
        m.Add( "cmd_id", "clan_invite_accept" );
        m.Add( "user_id", UserID );
        m.Add( "auth_key", AuthKey );
        m.Add( "clan_invite_id", invite_id );
        
        Action<string> callback = ClanInviteAcceptOk;
        StartCoroutine( Request(m, callback) );
        DebugOut(m);
        SetCommandFlag("clan_invite_accept", true);
    }

    public void ClanInviteAcceptOk(string m) {
        SetCommandFlag("clan_invite_accept", false);
        if (CheckError(m))
            return;

        DebugOut(2, m);

        JSONNode node = JSONNode.Parse(m);
                    
        if (node["user_model"] != null) {
            JSONNode user_model = node["user_model"];
            OnlineBuffer.Instance.ParseUserModel(user_model);
        }

        if (node["clan_model"] != null) {
            OnlineBuffer.Instance.ParseMyClan(node["clan_model"]);
            Debug.Log("Clan Parsed");
        }

        JSONNode invites_model = node["clan_invites"];
        if (invites_model != null) {
            OnlineBuffer.Instance.ParseClanInvites(invites_model);
        }
        CheckTaskUpdate(node);
        if (OnClanUpdate != null) {
            OnClanUpdate();
        }
        OnlineBuffer.Instance.InvokeUpdate();
    }

    /// <summary>
    /// Asks to join the target clan; the message field is always "hello".
    /// </summary>
    public void ClanSendRequest(int clan_id) {
        Debug.Log("temp send request");
        string cmd = "clan_request_send";
        if (!IsCommandReady(cmd))
            return;

        Message m = new Message();
        m.Add( "cmd_id", "clan_request_send" );
        m.Add( "user_id", UserID );
        m.Add( "auth_key", AuthKey );
        m.Add( "target_clan_id", clan_id );
        m.Add( "message", "hello" );
        
        Action<string> callback = ClanSendRequestOk;
        StartCoroutine( Request(m, callback) );
        DebugOut(m);
        SetCommandFlag("clan_request_send", true);
    }

    public void ClanSendRequestOk(string m) {
        SetCommandFlag("clan_request_send", false);
        if (CheckError(m))
            return;

        DebugOut(2, m);

        JSONNode node = JSONNode.Parse(m);
                    
        if (node["user_model"] != null) {
            JSONNode user_model = node["user_model"];
            OnlineBuffer.Instance.ParseUserModel(user_model);
        }
        OnlineBuffer.Instance.InvokeUpdate();
    }

    public void ClanAcceptRequest(int request_id) {
        Debug.Log("Accept Request");
        string cmd = "clan_request_accept";
        if (!IsCommandReady(cmd))
            return;

        Message m = new Message();
        m.Add( "cmd_id", "clan_request_accept" );
        m.Add( "user_id", UserID );
        m.Add( "auth_key", AuthKey );
        m.Add( "clan_request_id", request_id );
        
        Action<string> callback = ClanAcceptRequestOk;
        StartCoroutine( Request(m, callback) );
        DebugOut(m);
        SetCommandFlag("clan_request_accept", true);
    }

    public void ClanAcceptRequestOk(string m) {
        SetCommandFlag("clan_request_accept", false);
        if (CheckError(m))
            return;

        DebugOut(2, m);

        JSONNode node = JSONNode.Parse(m);
                    
        if (node["user_model"] != null) {
            JSONNode user_model = node["user_model"];
            OnlineBuffer.Instance.ParseUserModel(user_model);
        }

        if (node["clan_model"] != null) {
            OnlineBuffer.Instance.ParseMyClan(node["clan_model"]);
            Debug.Log("Clan Parsed");
        }

        JSONNode requests_model = node["clan_requests"];
        if (requests_model != null) {
            OnlineBuffer.Instance.ParseClanRequests(requests_model);
        }
        if (OnClanUpdate != null) {
            OnClanUpdate();
        }
        OnlineBuffer.Instance.InvokeUpdate();
    }

    public void ClanDeclineRequest(int request_id) {
        Debug.Log("TODO ClanDeclineRequest");
        string cmd = "clan_request_decline";
        if (!IsCommandReady(cmd))
            return;

        Message m = new Message();
        m.Add( "cmd_id", "clan_request_decline" );
        m.Add( "user_id", UserID );
        m.Add( "auth_key", AuthKey );
        m.Add( "clan_request_id", request_id );
        
        Action<string> callback = ClanDeclineRequestOk;
        StartCoroutine( Request(m, callback) );
        DebugOut(m);
        SetCommandFlag("clan_request_decline", true);
    }

    public void ClanDeclineRequestOk(string m) {
        SetCommandFlag("clan_request_decline", false);
        if (CheckError(m))
            return;

        DebugOut(2, m);

        JSONNode node = JSONNode.Parse(m);
                    
        if (node["user_model"] != null) {
            JSONNode user_model = node["user_model"];
            OnlineBuffer.Instance.ParseUserModel(user_model);
        }

        JSONNode requests_model = node["clan_requests"];
        if (requests_model != null) {
            OnlineBuffer.Instance.ParseClanRequests(requests_model);
        }
        if (OnClanUpdate != null) {
            OnClanUpdate();
        }
        OnlineBuffer.Instance.InvokeUpdate();
    }
    #endregion


    #region Buy one more slot
    /// <summary>
    /// Buys one more team slot; the new limit comes back in the user model.
    /// </summary>
    public void BuyTeamSlot() {
        string cmd = "purchase_teamlimit";
        if (!IsCommandReady(cmd))
            return;

        Message m = new Message();
        m.Add( "cmd_id", "purchase_teamlimit" );
        m.Add( "user_id", UserID );
        m.Add( "auth_key", AuthKey );

        Action<string> callback = BuyTeamSlotOk;
        StartCoroutine( Request(m, callback) );
        DebugOut(m);
        SetCommandFlag("purchase_teamlimit", true);
    }

    public void BuyTeamSlotOk(string m) {
        SetCommandFlag("purchase_teamlimit", false);
        if (CheckError(m))
            return;

        DebugOut(2, m);

        JSONNode node = JSONNode.Parse(m);
                    
        if (node["user_model"] != null) {
            JSONNode user_model = node["user_model"];
            OnlineBuffer.Instance.ParseUserModel(user_model);
        }

        OnlineBuffer.Instance.InvokeUpdate();
    }
    #endregion


    #region Chat Commands
    /// <summary>
    /// Global chat is always fetched. Clan chat is fetched only when the current clan id is above
    /// 0; otherwise pending invites are fetched instead.
    /// </summary>
    public void UpdateChat() {
        GlobalChatGet();
        if (ClanController.Instance.CurrentClan.ClanID > 0) {
            ClanChatGet();
        }
        else {
            GetClanInvites();
        }
    }


    #region Global Chat
    public void GlobalChatSend(string message) {
        string cmd = "chat_global_send";
        if (!IsCommandReady(cmd))
            return;

        Message m = new Message();
        m.Add( "cmd_id", cmd );
        m.Add( "user_id", UserID );
        m.Add( "auth_key", AuthKey );
        m.Add( "message", message );
        
        Action<string> callback = GlobalChatSendOK;
        StartCoroutine( Request(m, callback) );
        DebugOut(m);
        SetCommandFlag(cmd, true);
    }

    /// <summary>
    /// Send and get replies both carry the message list, so each clears its own flag and then
    /// shares GlobalChatOK.
    /// </summary>
    void GlobalChatSendOK(string m) {
        SetCommandFlag("chat_global_send", false);
        GlobalChatOK(m);
    }

    public void GlobalChatGet() {
        string cmd = "chat_global_get";
        if (!IsCommandReady(cmd))
            return;

        Message m = new Message();
        m.Add( "cmd_id", cmd );
        m.Add( "user_id", UserID );
        m.Add( "auth_key", AuthKey );
        
        Action<string> callback = GlobalChatGetOK;
        StartCoroutine( Request(m, callback) );
        DebugOut(m);
        SetCommandFlag(cmd, true);
    }
    
    void GlobalChatGetOK(string m) {
        SetCommandFlag("chat_global_get", false);
        GlobalChatOK(m);
    }

    void GlobalChatOK(string m) {
        if (CheckError(m))
            return;

        JSONNode node = JSONNode.Parse(m);
        if (node["messages"] != null) {
            ChatController.GetInstance().UpdateGlobalMessage(node["messages"]);
        }
        OnlineBuffer.Instance.InvokeUpdateChat();
    }
    #endregion

    #region Clan Chat
    public void ClanChatSend(string message) {
        string cmd = "chat_clan_send";
        if (!IsCommandReady(cmd))
            return;

        Message m = new Message();
        m.Add( "cmd_id", cmd );
        m.Add( "user_id", UserID );
        m.Add( "auth_key", AuthKey );
        m.Add( "message", message );
        
        Action<string> callback = ClanChatSendOK;
        StartCoroutine( Request(m, callback) );
        DebugOut(m);
        SetCommandFlag(cmd, true);
    }

    void ClanChatSendOK(string m) {
        SetCommandFlag("chat_clan_send", false);
        ClanChatOK(m);
    }

    public void ClanChatGet() {
        string cmd = "chat_clan_get";
        if (!IsCommandReady(cmd))
            return;

        Message m = new Message();
        m.Add( "cmd_id", cmd );
        m.Add( "user_id", UserID );
        m.Add( "auth_key", AuthKey );
        
        Action<string> callback = ClanChatGetOK;
        StartCoroutine( Request(m, callback) );
        DebugOut(m);
        SetCommandFlag(cmd, true);
    }
    
    void ClanChatGetOK(string m) {
        SetCommandFlag("chat_clan_get", false);
        ClanChatOK(m);
    }

    /// <summary>
    /// Invites and join requests are requested after every clan chat reply, including error
    /// replies.
    /// </summary>
    void ClanChatOK(string m) {
        if (!CheckError(m)) {
            DebugOut(2, "ClanChatOK");

            JSONNode node = JSONNode.Parse(m);
            if (node["messages"] != null) {
                ChatController.GetInstance().UpdateClanMessage(node["messages"]);
            }
            OnlineBuffer.Instance.InvokeUpdateChat();
        }
        //INVITES
        GetClanInvites();
        GetClanRequests();
    }
    #endregion
    #endregion


    #region Update quests
    /// <summary>
    /// Refreshes quests and quest groups. The reply is applied as in FinishQuestOk, but without
    /// task updates.
    /// </summary>
    public void UpdateQuests() {
        string cmd = "quest_update";
        if (!IsCommandReady(cmd))
            return;

        Message m = new Message();
        m.Add( "cmd_id", cmd );
        m.Add( "user_id", UserID );
        m.Add( "auth_key", AuthKey );
        
        Action<string> callback = UpdateQuestOk;
        StartCoroutine( Request(m, callback) );
        SetCommandFlag(cmd, true);
    }

    public void UpdateQuestOk(string m) {
        SetCommandFlag("quest_update", false);
        if (CheckError(m))
            return;

        DebugOut(2, m);

        JSONNode node = JSONNode.Parse(m);
        if (node["user_model"] != null) {
            Debug.Log("Parse User Model Parsed");
            JSONNode user_model = node["user_model"];
            OnlineBuffer.Instance.ParseUserModel(user_model);
        }

        BalanceController.Instance.ResetQuests();
        if (node["quests"] != null && node["quests"].Count > 0) {
            JSONNode quests_model = node["quests"];
            OnlineBuffer.Instance.ParseQuests(quests_model);
        }

        if (node["quest_groups"] != null) {
            JSONNode quest_groups_model = node["quest_groups"];
            OnlineBuffer.Instance.ParseQuestGroups(quest_groups_model);
        }

        OnlineBuffer.Instance.InvokeUpdate();

        BalanceController.Instance.UpdateAllIndicators();
    }
    #endregion


    #region Task commands
    public void CollectTaskReward(int user_task_id) {
        string cmd = "task_reward";
        if (!IsCommandReady(cmd))
            return;

        Message m = new Message();
        m.Add( "cmd_id"       , cmd );
        m.Add( "user_id", UserID );
        m.Add( "auth_key", AuthKey );
        m.Add( "user_task_id", user_task_id );
        
        Action<string> callback = CollectTaskRewardOk;
        StartCoroutine( Request(m, callback) );
        SetCommandFlag(cmd, true);
        DebugOut(m);
    }

    public void CollectTaskRewardOk(string m) {
        SetCommandFlag("task_reward", false);
        if (CheckError(m))
            return;

        DebugOut(2, m);
        JSONNode node = JSONNode.Parse(m);
        JSONNode user_model = node["user_model"];
        OnlineBuffer.Instance.ParseUserModel(user_model);

        CheckTaskUpdate(node);
        OnlineBuffer.Instance.InvokeUpdate();
    }

    /// <summary>
    /// Shared by the handlers whose replies may carry user_tasks. When present, the tasks are
    /// parsed, the task list is rebuilt and OnTaskUpdate fires; when absent, nothing happens.
    /// </summary>
    public void CheckTaskUpdate(JSONNode root_node) {
        if (root_node["user_tasks"] != null) {
            JSONNode task_node  = root_node["user_tasks"];
            OnlineBuffer.Instance.ParseUserTasks(task_node);
            BalanceController.Instance.UpdateTaskList();

            if (OnTaskUpdate != null) {
                OnTaskUpdate();
            }
        }
    }
    #endregion


    #region Create building command
    /// <summary>
    /// Builds building_type_id in the player's city with dynamic id city_dynamic_id. Both reply
    /// models are optional and are parsed only when present.
    /// </summary>
    public void CreateBuilding(int city_dynamic_id, int building_type_id) {
        string cmd = "building_create";
        if (!IsCommandReady(cmd))
            return;

        Message m = new Message();
        m.Add( "cmd_id", cmd );
        m.Add( "user_id", UserID );
        m.Add( "auth_key", AuthKey );
        m.Add( "user_city_id", city_dynamic_id );
        m.Add( "building_id", building_type_id );
        
        Action<string> callback = CreateBuildingOk;
        StartCoroutine( Request(m, callback) );
        SetCommandFlag(cmd, true);
        DebugOut(m);
    }

    public void CreateBuildingOk(string m) {
        SetCommandFlag("building_create", false);
        if (CheckError(m))
            return;

        DebugOut(2, m);

        JSONNode node = JSONNode.Parse(m);

        JSONNode user_model = node["user_model"];
        if (user_model != null) {
            OnlineBuffer.Instance.ParseUserModel(user_model);
        }
        JSONNode buildings_model = node["user_buildings"];
        if (buildings_model != null) {
            OnlineBuffer.Instance.ParseBuildings(buildings_model);
        }
        CheckTaskUpdate(node);

        OnlineBuffer.Instance.InvokeUpdate();
        if (OnBuildingUpdate != null) {
            OnBuildingUpdate();
        }
    }
    #endregion


    #region Log report error
    /// <summary>
    /// Remote log line. It sets no command flag and skips IsCommandReady, so log requests never
    /// wait on each other or show the loading animation. The reply only goes through CheckError.
    /// </summary>
    public void SendLog(int code, string message) {
        Message m = new Message();
        m.Add( "cmd_id", "user_log_console");
        m.Add( "user_id", UserID);
        m.Add( "auth_key", AuthKey );
        m.Add( "type", code);
        m.Add( "message", message );
        
        Action<string> callback = SendLogOk;
        StartCoroutine( Request(m, callback) );
    }

    public void SendLogOk(string m) {
        CheckError(m);
    }
    #endregion


    #region Another debug commands
    private void CompressStatic() {
    }

    /// <summary>
    /// Debug command that sets level and balances directly; crystals are sent as gems.
    /// </summary>
    public void SetResources(int level, int gold, int crystals, int magic_dust, int quest_points, int training_points) {
        string cmd = "user_set_cheat";
        if (!IsCommandReady(cmd))
            return;

        Message m = new Message();
        m.Add( "cmd_id", "user_set_cheat" );
        m.Add( "user_id", UserID );
        m.Add( "auth_key", AuthKey );
        m.Add( "level", level );
        m.Add( "gold", gold );
        m.Add( "gems", crystals );
        m.Add( "magic_dust", magic_dust );
        m.Add( "training_points", training_points);
        m.Add( "quest_points", quest_points);
        
        Action<string> callback = SetParametersOk;
        StartCoroutine( Request(m, callback) );
        DebugOut(m);
        SetCommandFlag("user_set_cheat", true);
    }

    /// <summary>
    /// Not gated and not flagged. Its reply is handled by FinishQuestOk, which reloads quests and
    /// quest groups.
    /// </summary>
    public void ResetQuestTimers() {
        Message m = new Message();
        m.Add( "cmd_id", "user_set_cheatquestreset" );
        m.Add( "user_id", UserID );
        m.Add( "auth_key", AuthKey );
        
        Action<string> callback = FinishQuestOk;
        StartCoroutine( Request(m, callback) );
        DebugOut(m);
    }

    public void SetParametersOk(string m) {
        SetCommandFlag("user_set_cheat", false);
        if (CheckError(m))
            return;

        DebugOut(2, m);
            
        JSONNode node = JSONNode.Parse(m);
        JSONNode user_model = node["user_model"];
        OnlineBuffer.Instance.ParseUserModel(user_model);

        OnlineBuffer.Instance.InvokeUpdate();
    }
    #endregion


    #region Receive Profile info request
    /// <summary>
    /// Builds a ProfileInfo from another player's user model. Public stats go into PublicData, with
    /// TotalBattles always 0 here, and team units are parsed one by one when present. With a clan,
    /// the member's role becomes the rank and the clan goes through ParseOtherClan; without one,
    /// the preview clan is cleared.
    /// </summary>
    public void ReceiveProfileOk(string m) {
        SetCommandFlag("user_get_profile", false);
        if (CheckError(m))
            return;

        DebugOut(2, m);
            
        JSONNode node = JSONNode.Parse(m);
        JSONNode user_model = node["user_model"];
        OnlineBuffer.ProfileInfo p = new OnlineBuffer.ProfileInfo();
        p.level = user_model["level"].AsInt;
        p.league_id = user_model["league_id"].AsInt;
        p.exp = user_model["exp"].AsInt;
        Player.PublicData pubD = new Player.PublicData();
        pubD.Name = (string)user_model["name"];
        pubD.Rating = user_model["trophies"].AsInt;
        pubD.IconID = user_model["faction_id"].AsInt;
        pubD.Sieges = user_model["sieges_won"].AsInt;
        pubD.Wins = user_model["battles_won"].AsInt;
        pubD.HeroesHired = user_model["heroes_hired"].AsInt;
        pubD.HeroesUsed = user_model["heroes_consumed"].AsInt;
        pubD.TotalBattles = 0;
        p.data = pubD;

        if (node["units_team"] != null) {
            JSONArray team_units_array = node["units_team"].AsArray;
            JSONNode temp_node;
            int team_size = team_units_array.Count;
            List<Hero> t_team = new List<Hero>();
            for (int i = 0; i < team_size; i++) {
                temp_node = team_units_array[i];
                Hero h = OnlineBuffer.Instance.ParseHero(temp_node);
                t_team.Add(h);
            }
            p.HeroesList = t_team;
        }
        if (node["clan_model"] != null) {
            JSONNode clan_model     = node["clan_model"];
            JSONNode member_model   = node["clan_member_model"];

            p.rank = member_model["role"].AsInt;

            OnlineBuffer.Instance.ParseOtherClan(clan_model, true);
        }
        else {
            ClanController.Instance.SetPreviewClan(null);
        }
        OnlineBuffer.Instance.SetOnlineProfile(p);
    }
    #endregion

    /// <summary>
    /// Request builder. Every Add writes a field into the WWWForm that Request posts and appends
    /// key:value; to debug_text. The cmd_id field is also remembered so Request can clear the right
    /// flag on a transport error. For example, Add("cmd_id","ping") then Add("user_id",5) gives
    /// cmd_id:ping;user_id:5;.
    /// </summary>
    public class Message {
        public string debug_text = string.Empty;
        public string cmd_id = string.Empty;
        public WWWForm Form;

        public Message() {
            Form = new WWWForm();
        }

        /// <summary>
        /// Integers are sent as their decimal text, so both overloads end in the same form-field
        /// path.
        /// </summary>
        public void Add(string key, int value) {
            Add(key, value.ToString());
        }

        public void Add(string key, string value) {
            Form.AddField(key, value);
            debug_text += key + ":" + value + ";";
            if (key == "cmd_id")
                cmd_id = value;
        }
    }

    /// <summary>
    /// Shape that Newtonsoft.Json reads from the handshake reply; ConnectOk uses only timestamp.
    /// </summary>
    struct ConnectAnswer {
        public int timestamp;
        public string status;
    }

    struct InAppAnswer {
        public string product_id;
        public string user_model;
    }

    /// <summary>
    /// Registration reply. The register handlers accept user_id values of 0 or more and ignore
    /// negative ones.
    /// </summary>
    struct RegisterAnswer {
        public int timestamp;
        public int user_id;
    }

    struct TimeStamp {
        public int timestamp;
    }
}

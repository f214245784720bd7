/*
 * Collects game analytics from static calls across the game and sends each event to Unity
 * Analytics and Firebase Analytics, or only to the debug log when Configuration.isAdmin() is true.
 * One persistent instance, kept by Awake, tracks the current screen and popup, a session counter
 * stored in PlayerPrefs, and foreground time measured across pause and resume. Most event helpers
 * build a parameter dictionary through GetDefaultParam, which can add the current location, and
 * then pass it to LogEvent. LogEvent and SetUserProperty hold Firebase calls in static queues
 * until FirebaseSDK reports READY. Several helpers also forward ad, song and session milestones to
 * AppsFlyerInit.
 */
using UnityEngine;
using Firebase.Analytics;
using System.Collections.Generic;
using Tayx.Graphy;
using System;



/// <summary>
/// POPUP_CLOSE also serves as the "no popup open" value of current_popup, and SetCurrentLocation
/// never sends it as a screen event.
/// </summary>
public enum LOCATION_NAME{
	POPUP_CLOSE, MAIN_MENU,GACHA_POPUP, RANK_POPUP, SHOP_POPUP, MISSION_POPUP, CHALENGE_POPUP, CONTINUE_GAME, DAILY_GIFT, EXIT_POPUP, SELECT_LOCALSONG, RESULT_GAME, PREPARE_GAME, PLAY_GAME

}

/// <summary>
/// Events are logged under each member's ToString() text, so renaming a member changes the event
/// name that is recorded.
/// </summary>
public enum FIRE_EVENT{
    iap_view, // 뷰
    iap_buy, // 구매 완료
    mission_select, //미션 선택
    mission_preview, //미션 미리보기
    mission_start_select, //미션 게임 시작 선택
    mission_start_game, // 미션게임 시작
    mission_end, // 미션 게임 끝
    Facebook_Login,
    Change_Ball,
    Change_Theme,
    PreviewSong,
    Rank_View,
    Notifications_Click,
    LocalSong_Add,
    EVENT_SONG_CONTINUE, Button_Replay, Button_Menu, Button_Share,
}

public class AnalyticHelper : MonoBehaviour
{
	/// <summary>
	/// Set by the first Awake. The static helpers that read the location or sessionID dereference
	/// it, so they need that object to exist.
	/// </summary>
	public static AnalyticHelper instance;
	/// <summary>
	/// The last full screen. current_popup overrides it in GetCurrentLocation while it is anything
	/// other than POPUP_CLOSE. Both fields start at POPUP_CLOSE, the enum's first member.
	/// </summary>
	LOCATION_NAME current_location;
	LOCATION_NAME current_popup;
    [HideInInspector]
    public float sessionDuration;//초
    [HideInInspector]
    public float playDuration;//초
    /// <summary>
    /// Set on each resume, and subtracted from the pause time to get the foreground interval.
    /// </summary>
    public DateTime startActiveTime;
    public DateTime lastActiveTime;
    /// <summary>
    /// A background gap longer than this many minutes starts a new session on resume.
    /// </summary>
    public float sessionTimeMinutes=30f;//단위 분
    public int sessionID { get; private set; }

    /// <summary>
    /// Keeps a single instance across scene loads. Seeding lastActiveTime here gives the first
    /// resume a reference time.
    /// </summary>
    void Awake()
	{
		if(instance == null)
		{
			instance = this;
            lastActiveTime = DateTime.Now;
			DontDestroyOnLoad(this.gameObject);
		}
		else if(instance != null)
		{
			Destroy(this.gameObject);
		}
        
	}

    /// <summary>
    /// Reads the stored counter and increments it through IncreaseSession. For example, a stored 3
    /// becomes session 4, which Start_Session reports as new_session_4. The appsflyer_id user
    /// property is queued even if Firebase is not ready yet.
    /// </summary>
    public void GameLoaded(bool isFirstGame=false)
    {
        sessionID = PlayerPrefs.GetInt("Session_ID", 0);
        IncreaseSession();

        if (isFirstGame)
        {
            AppsFlyerInit.TrackEvent(AppsFlyerInit.KEY.new_firstopen);
        }
        SetUserProperty("appsflyer_id", AppsFlyer.getAppsFlyerId());
    }
    /// <summary>
    /// Only IDs above 1 call Start_Session, so the very first session is never reported from here.
    /// The new ID is saved at once, so a crash does not reuse it.
    /// </summary>
    private void IncreaseSession()
    {
        sessionDuration = 0f;
        playDuration = 0f;
        sessionID++;
        PlayerPrefs.SetInt("Session_ID", sessionID);
        if (sessionID > 1)
        {
            Start_Session();
        }
    }
    /// <summary>
    /// An open popup takes precedence over the screen beneath it. The result is sent as the
    /// "location" parameter.
    /// </summary>
    public string GetCurrentLocation()
    {
        if (current_popup == LOCATION_NAME.POPUP_CLOSE)
        {
            return current_location.ToString();
        }
        else
        {
            return current_popup.ToString();
        }
    }
    public LOCATION_NAME GetCurrentLocationEnum()
    {
        if (current_popup == LOCATION_NAME.POPUP_CLOSE)
        {
            return current_location;
        }
        else
        {
            return current_popup;
        }
    }

    /// <summary>
    /// When isPopup is true, only current_popup changes, so the underlying screen is kept. Opening
    /// a screen clears any popup. Passing POPUP_CLOSE with isPopup true closes the popup without
    /// logging a screen event. Every call asks AdsManager to show the banner.
    /// </summary>
    public void SetCurrentLocation(LOCATION_NAME location, bool isPopup = false)
	{
        if (location != LOCATION_NAME.POPUP_CLOSE)
        {
            AnalyticHelper.Screen(location);
        }
        
		if (isPopup) {
			current_popup = location;
		} else {
			current_location = location;
			current_popup = LOCATION_NAME.POPUP_CLOSE;
		}
		AdsManager.instance.ShowBanner ();
    }

    /// <summary>
    /// On pause, records the time and adds the seconds since the last resume. On resume, measures
    /// minutes spent in the background. For example, a 45-minute gap exceeds the 30-minute default
    /// and starts a new session, while 10 minutes continues the same one.
    /// </summary>
    private void OnApplicationPause(bool pauseStatus)
    {
        if (pauseStatus)
        {
            lastActiveTime = DateTime.Now;
            sessionDuration += (float)(DateTime.Now - startActiveTime).TotalSeconds;
            PlayerPrefs.SetFloat("Session_Duration", sessionDuration);
            PlayerPrefs.SetFloat("Session_Play", playDuration);
        }
        else
        {
            float lastActiveFromCurrentTime = (float)(DateTime.Now - lastActiveTime).TotalMinutes;
            if(lastActiveFromCurrentTime> sessionTimeMinutes)
            {
                IncreaseSession();
                lastActiveTime = DateTime.Now;
            }
            // Reset on every resume, whether or not a new session began, so the next pause counts
            // only this foreground stretch.
            startActiveTime = DateTime.Now;
        }
    }

    #region Analytic
    #region Unity

    #endregion

    #region Firebase


    /// <summary>
    /// Events waiting for Firebase, each a name with its parameters already turned into strings.
    /// They are flushed oldest first once the status is READY.
    /// </summary>
    public static List<KeyValuePair<string, Parameter[]>> queueData = new List<KeyValuePair<string, Parameter[]>>();
    /// <summary>
    /// User properties waiting for Firebase, each name paired with its value.
    /// </summary>
    public static List<KeyValuePair<string, string>> queueUserData = new List<KeyValuePair<string, string>>();

    /// <summary>
    /// Goes through LogEvent, so it reaches both Unity Analytics and Firebase, unlike FireEvent.
    /// </summary>
    public static void ButtonClick(FIRE_EVENT type, Dictionary<string, object> param = null)
    {
        LogEvent(type.ToString(), param);
    }
    /// <summary>
    /// Sent only to Unity Analytics; Firebase does not receive it.
    /// </summary>
    public static void PreviewSong_Click(string songName)
    {
        UnityEngine.Analytics.Analytics.CustomEvent(FIRE_EVENT.PreviewSong.ToString(), new Dictionary<string, object>() {
            {"SongName", Util.SongToBoardId(songName) },
        });
    }
    public static void ChangeBall(int ballid)
    {
        UnityEngine.Analytics.Analytics.CustomEvent(FIRE_EVENT.Change_Ball.ToString(), new Dictionary<string, object>() {
            {"BallID", ballid },
        });
    }
    public static void ChangeTheme(int themeid)
    {
        UnityEngine.Analytics.Analytics.CustomEvent(FIRE_EVENT.Change_Theme.ToString(), new Dictionary<string, object>() {
            {"ThemeID", themeid },
        });
    }

    /// <summary>
    /// Location is left out, so the event carries only the URL, error text and retry count.
    /// </summary>
    public static void DownloadFailed(string downloadUrl, string error, int count)
    {
        Dictionary<string, object> param = GetDefaultParam(false);
        param.Add("url", downloadUrl);
        param.Add("error", error);
        param.Add("retry_times", count);

        LogEvent("download_failed_new", param);
    }

    public static void NeedMore(string type)
    {
        Dictionary<string, object> param = GetDefaultParam(false);

        param.Add("name", type);

        LogEvent("needmore", param);
    }

    public static void ScreenResult(string type)
    {
        Dictionary<string, object> param = GetDefaultParam(false);

        param.Add("name", type);

        LogEvent("screen_result", param);
    }

    /// <summary>
    /// AppsFlyerInit uses this to mirror its event names into Firebase with no parameters.
    /// </summary>
    public static void FireString(string data)
    {
        LogEvent(data , null);
    }

    /// <summary>
    /// Unity Analytics only, and it skips the admin check that LogEvent applies.
    /// </summary>
    public static void FireEvent(FIRE_EVENT type, Dictionary<string, object> data = null)
    {
        if(data == null)
        {
            UnityEngine.Analytics.Analytics.CustomEvent(type.ToString());
        }
        else
        {
            UnityEngine.Analytics.Analytics.CustomEvent(type.ToString(), data);
        }
        
    }
    public static void FireNotifications(string id)
    {
        UnityEngine.Analytics.Analytics.CustomEvent(FIRE_EVENT.Notifications_Click.ToString(), new Dictionary<string, object>() {
            {"ID", id },
        });
    }
    public static void FacebookLogin(LOGIN_TYPE type)
    {
        UnityEngine.Analytics.Analytics.CustomEvent(FIRE_EVENT.Facebook_Login.ToString(), new Dictionary<string, object>() {
            {"Type", type.ToString() },
        });
    }

    public static void Rank_View(FIRE_EVENT type, string boardID)
    {
        UnityEngine.Analytics.Analytics.CustomEvent(type.ToString(), new Dictionary<string, object>() {
            {"SongName", Util.SongToBoardId(boardID) },
        });
    }

    /// <summary>
    /// 2 maps to Video and 3 to Diamond; any other value, including 1, is logged as Free.
    /// </summary>
    public static void LocalSongAdd(int type)
    {
        string typeString = "Free";
        switch (type)
        {
            case 2:
                typeString = "Video";
                break;
            case 3:
                typeString = "Diamond";
                break;
        }

        UnityEngine.Analytics.Analytics.CustomEvent(FIRE_EVENT.LocalSong_Add.ToString(), new Dictionary<string, object>() {
            {"Type", typeString },
        });
    }

    /// <summary>
    /// Logs "rad_" plus the Click_Impression name, with the current location. Impressions and
    /// clicks are also counted in AppsFlyer; any other value goes to Firebase only. For UNLOCKSONG,
    /// the song list is scanned, and if no video song is opened yet, video_ads_1_song is also
    /// logged.
    /// </summary>
    public static void Rad(Click_Impression ci, VIDEOREWARD type, string itemName)
    {
        Dictionary<string, object> param = GetDefaultParam(true);

        param.Add("reward", type.ToString());
        if(!string.IsNullOrEmpty(itemName))
        { 
            param.Add("item_name", itemName);
        }
        LogEvent("rad_" + ci.ToString(), param);
        if (ci == Click_Impression.impression)
        {
            AppsFlyerInit.TrackAd(AppsFlyerInit.KEY.video_ads);
        }
        else if (ci == Click_Impression.click)
        {
            AppsFlyerInit.TrackAd(AppsFlyerInit.KEY.video_ads_click);
        }

        if (type == VIDEOREWARD.UNLOCKSONG)
        {
            bool hasOpenedVideoSong = false;
            foreach (var item in RemoteFilesData.instance.songList.Values)
            {
                if (CoreData.isVideoSongOpened(item))
                {
                    hasOpenedVideoSong = true;
                    break;
                }
            }

            if (!hasOpenedVideoSong)
            {// 첫비디오곡시청
                AnalyticHelper.LogEvent("video_ads_1_song", null);
            }
        }
    }

    /// <summary>
    /// Reads the current song's name from CoreData, so a current song must exist. Impressions and
    /// clicks are counted in AppsFlyer under the interstitial keys.
    /// </summary>
    public static void Fad(Click_Impression ci)
    {
        Dictionary<string, object> param = GetDefaultParam(true);
        param.Add("item_name", CoreData.instance.GetCurrentSong().name);
        LogEvent("fad_" + ci.ToString(), param);
        if (ci == Click_Impression.impression)
        {
            AppsFlyerInit.TrackAd(AppsFlyerInit.KEY.interstitial_ads);
        }
        else if (ci == Click_Impression.click)
        {
            AppsFlyerInit.TrackAd(AppsFlyerInit.KEY.interstitial_ads_click);
        }
    }

    /// <summary>
    /// Only clicks are forwarded to AppsFlyer. They use the banner counter, whose suffix goes 1, 5,
    /// then N.
    /// </summary>
    public static void Bad(Click_Impression ci)
    {
        Dictionary<string, object> param = GetDefaultParam(true);
        LogEvent("bad_" + ci.ToString(), param);
        if (ci == Click_Impression.click)
        {
            AppsFlyerInit.TrackAdBanner(AppsFlyerInit.KEY.banner_ad_click);
        }
        
    }

    public static void IAP_Impression()
    {
        Dictionary<string, object> param = GetDefaultParam(false);
        LogEvent("iap_" + Click_Impression.impression.ToString(), param);
    }

    public static void IAP_Click(string pack_id, string pack_name, string price)
    {
        Dictionary<string, object> param = GetDefaultParam(false);
        param.Add("item_id", pack_id);
        param.Add("item_name", pack_name);
        param.Add("item_price", price);

        LogEvent("iap_" + Click_Impression.click.ToString(), param);
    }

    /// <summary>
    /// Local songs are logged only as "local_song", with no name or unlock type. song_time is added
    /// only when it is positive. Retry and revival events add their count and cost as strings. The
    /// event name is the SONG_STATUS member name, and AppsFlyer is always notified.
    /// </summary>
    public static void Song(SONG_STATUS st, Item song, float song_time = 0f, int count = 0, SONG_PLAY_COST cost = SONG_PLAY_COST.None)
    {
        Dictionary<string, object> param = GetDefaultParam(false);
        if (!RemoteFilesData.instance.IsLocalSong(song.path))
        {
            param.Add("song_id", song.path);
            param.Add("item_name", song.name);
            param.Add("song_unlock", song.type);
        }
        else
        {
            param.Add("song_id", "local_song");
        }


        if (song_time > 0f)
        {
            param.Add("song_time", song_time);
        }

        if (st == SONG_STATUS.song_retry)
        {
            param.Add("retry_times", count.ToString());
            param.Add("retry_cost", cost.ToString());
        }

        if (st == SONG_STATUS.song_revival)
        {
            param.Add("revival_times", count.ToString());
            param.Add("revival_cost", cost.ToString());
        }

        LogEvent(st.ToString(), param);

        AppsFlyerInit.TrackSong(song);
    }

    public static void Currency_Income(Income_Type income_type, float income_value)
    {
        Dictionary<string, object> param = GetDefaultParam(false);
        param.Add("item_source", income_type.ToString());
        param.Add("item_value", income_value.ToString());

        LogEvent("currency_income", param);
    }

    public static void Item_Buy(Buy_Type item_type, string item_name, float item_value, string item_id = null)
    {
        Dictionary<string, object> param = GetDefaultParam(false);
        param.Add("item_type", item_type.ToString());
        param.Add("item_name", item_name);
        // Negated so that spending reads as a negative amount; for example, 100 is logged as
        // "-100".
        param.Add("item_value", (item_value * -1f).ToString());
        if (!string.IsNullOrEmpty(item_id))
        {
            param.Add("item_id", item_id);
        }

        LogEvent("item_buy", param);
    }

    public static void Item_Usage(Buy_Type item_type, string item_name)
    {
        Dictionary<string, object> param = GetDefaultParam(true);
        // The enum itself is stored; LogEvent turns it into its name through ToString before
        // sending it to Firebase.
        param.Add("item_type", item_type);
        param.Add("item_name", item_name);

        LogEvent("item_usage", param);
    }

    /// <summary>
    /// Only the name "tutorial_finish" carries stats. Every other tutorial step is logged with an
    /// empty parameter set and no location.
    /// </summary>
    public static void Tutorial(string name, float total_time = 0f, int score = 0, int stars = 0, int revival_times = 0, int retry_times = 0)
    {
        Dictionary<string, object> param = new Dictionary<string, object>();

        if (name == "tutorial_finish")
        {
            param.Add("total_time", total_time);
            param.Add("score", score);
            param.Add("stars", stars);
            param.Add("revival_times", revival_times);
            param.Add("retry_times", retry_times);
        }

        LogEvent(name, param);
    }

    /// <summary>
    /// Called by SetCurrentLocation for every location except POPUP_CLOSE. The enum value becomes
    /// its name in Firebase.
    /// </summary>
    public static void Screen(LOCATION_NAME name)
    {
        Dictionary<string, object> param = new Dictionary<string, object>();

        param.Add("item_name", name);

        LogEvent("screen", param);
    }

    public static void Lucky_Spin(int count)
    {
        Dictionary<string, object> param = new Dictionary<string, object>();
        param.Add("count", count);

        LogEvent("lucky_spin", param);
    }

    public static void Share(Item song)
    {
        Dictionary<string, object> param = GetDefaultParam(true);

        param.Add("song_id", song.path);
        param.Add("item_name", song.name);
        param.Add("song_unlock", song.type);

        LogEvent("share", param);
    }

    /// <summary>
    /// Reads the singleton's sessionID, so the instance must exist.
    /// </summary>
    public static void Start_Session()
    {
        AppsFlyerInit.TrackSession(instance.sessionID);
    }
    /// <summary>
    /// Only checks whether a duration has ever been saved.
    /// </summary>
    public static void End_Session()
    {
        if (PlayerPrefs.HasKey("Session_Duration"))
        {
        }
    }

    /// <summary>
    /// Returns a new dictionary each call. Callers add keys with Add, so adding a key that is
    /// already present throws before LogEvent is reached.
    /// </summary>
    public static Dictionary<string, object> GetDefaultParam(bool includeScreen = true)
    {
        Dictionary<string, object> param = new Dictionary<string, object>();

        if (includeScreen)
        {
            param.Add("location", AnalyticHelper.instance.GetCurrentLocation());
        }

        return param;
    }
#endregion

#region Common
    /// <summary>
    /// In admin mode, only formats a debug line, and nothing is sent or queued. Otherwise it sends
    /// to Unity Analytics and queues a Firebase copy. Any exception is logged and swallowed, so a
    /// failed event never stops the caller.
    /// </summary>
    private static void LogEvent(string name, Dictionary<string, object> param = null)
    {
        try{

            if (Configuration.isAdmin())
            {
                string paramString = "FirebaseEvent: " + name;

                if (param != null && param.Count > 0)
                {
                    paramString +="{ ";
                    foreach (var item in param)
                    {
                        paramString += " "+item.Key + " : \"" + item.Value + "\";";
                    }
                    paramString += " }";
                }
                Debug.Log(paramString);
            }
            else
            {
                UnityEngine.Analytics.Analytics.CustomEvent(name, param);
                // The array is sized for every entry, entries with null values are skipped, and it
                // is then trimmed. For example, three entries with one null value become two
                // parameters.
                Parameter[] parameters = new Parameter[param == null ? 0 : param.Count];
                if (param != null && param.Count > 0)
                {
                    int i = 0;
                    foreach (var item in param)
                    {
                        if (item.Value != null)
                        {
                            parameters[i] = new Parameter(item.Key, item.Value.ToString());
                            i++;
                        }
                    }
                    Array.Resize(ref parameters, i);
                }
                // Each event is queued before the status check, so older events leave first and
                // order is kept. Until the status is READY, the queue keeps growing.
                queueData.Add(new KeyValuePair<string, Parameter[]>(name, parameters));
                if (FirebaseSDK.firebaseStatus == FirebaseSDK.FirebaseStatus.READY)
                {
                    while (queueData.Count > 0)
                    {
                        var data = queueData[0];
                        queueData.RemoveAt(0);
                        FirebaseAnalytics.LogEvent(data.Key, data.Value);
                    }
                }
            }
        }
        catch (System.Exception ex)
        {
            Debug.Log(ex.ToString());
        }
    }
    /// <summary>
    /// Queues the pair and, once Firebase is READY, sends every pending property in order, then
    /// clears the list. Admin mode adds logging here but does not stop sending.
    /// </summary>
    public static void SetUserProperty(string name,string value)
    {
        queueUserData.Add(new KeyValuePair<string, string>(name, value));
        if (FirebaseSDK.firebaseStatus == FirebaseSDK.FirebaseStatus.READY)
        {
            for (int i = 0; i < queueUserData.Count; i++)
            {
                FirebaseAnalytics.SetUserProperty(queueUserData[i].Key, queueUserData[i].Value);
                if (Configuration.isAdmin())
                {
                    Debug.Log("SetUserProperty: "+ queueUserData[i].Key + ":"+ queueUserData[i].Value);
                }
            }
            queueUserData.Clear();
        }
    }
       
#endregion

#endregion
}

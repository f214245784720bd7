/*
 * Wraps the AppsFlyer SDK. A persistent singleton configures and starts it in Start, and static
 * Track methods turn game milestones into event names, some with a count suffix kept in
 * PlayerPrefs. Every event passes through LogEvent. In admin mode LogEvent only writes to the
 * debug log; otherwise it mirrors the name into Firebase via AnalyticHelper.FireString and then
 * sends it to AppsFlyer.
 */
using UnityEngine;
using System.Collections.Generic;

public class AppsFlyerInit : MonoBehaviour
{

    /// <summary>
    /// Shared parameter set for every AppsFlyer event; this class never adds entries to it.
    /// </summary>
    private static Dictionary<string, string> param = new Dictionary<string, string>();
    public string iosAppId;
    public string appsFlyerKey;
    public static AppsFlyerInit instance;
    void Awake()
    {
        if (instance == null)
        {
            instance = this;
            DontDestroyOnLoad(this.gameObject);
        }
        else if (instance != null)
        {
            Destroy(this.gameObject);
        }
    }

    void Start()
    {
        AppsFlyer.setAppsFlyerKey(appsFlyerKey);
        AppsFlyer.setAppID(Application.identifier);
        AppsFlyer.init(appsFlyerKey);
    }

    public enum KEY
    {
        new_lvup,
        video_ads,
        interstitial_ads,
        video_ads_click,
        interstitial_ads_click,
        banner_ad_click,

        new_firstopen,
        new_session,
        lv_video,
    }

    /// <summary>
    /// A first open also reports the current level milestone.
    /// </summary>
    public static void TrackEvent(KEY k)
    {
        LogEvent(k.ToString());
        if (k == KEY.new_firstopen)
        {
            TrackLvl();
        }
    }

    /// <summary>
    /// The level is the unlocked song count minus one. Levels up to 10 get their own suffix, for
    /// example 3 unlocked songs give new_lvup_2. Above 10, only a level equal to the song count
    /// minus 2, or equal to the song count, is reported.
    /// </summary>
    public static void TrackLvl()
    {
        int lv = CoreData.SongUnlockCount() - 1;
        if (lv <= 10)
        {
            LogEvent(KEY.new_lvup.ToString() + "_" + lv.ToString());
        }
        else if (lv == RemoteFilesData.instance.songList.Count - 2)
        {
            LogEvent(KEY.new_lvup.ToString() + "_maxminus2");
        }
        else if (lv == RemoteFilesData.instance.songList.Count)
        {
            LogEvent(KEY.new_lvup.ToString() + "_max");
        }
    }

    public static void TrackSong(Item song)
    {
        if (CoreData.isVideoSongOpened(song))
        {
            LogEvent(KEY.lv_video.ToString());
        }
    }

    /// <summary>
    /// Sends the plain key, then a copy with a bucketed count. For example, the 7th video ad also
    /// logs video_ads_10.
    /// </summary>
    public static void TrackAd(KEY k)
    {
        LogEvent(k.ToString());
        LogEvent(k.ToString() + "_"+ GetCountNumber(k.ToString()));
    }
    public static void TrackAdBanner(KEY k)
    {
        LogEvent(k.ToString());
        LogEvent(k.ToString() + "_" + GetCountNumber(k.ToString(),5,5));
    }
    
    /// <summary>
    /// Sessions 1 to 10 get their own suffix, and every later session shares "_N".
    /// </summary>
    public static void TrackSession(int session)
    {
        if (session <= 10)
        {
            LogEvent(KEY.new_session.ToString() + "_" + session.ToString());
        }
        else
        {
            LogEvent(KEY.new_session.ToString() + "_N");
        }
    }
    /// <summary>
    /// Increments a per-key counter stored in PlayerPrefs. The first call returns "1", and later
    /// calls round up to the next multiple of N. With the defaults, counts 2–5 give "5", 6–10 give
    /// "10", 11–15 give "15", and anything above max gives "N". For new_session, the raw count is
    /// returned until it passes max.
    /// </summary>
    private static string GetCountNumber(string k,int N = 5, int max = 15)
    {
        int session = PlayerPrefs.GetInt("COUNT_" + k, 0);
        session++;
        PlayerPrefs.SetInt("COUNT_" + k, session);
        if (session > 1)
        {
            if (k == KEY.new_session.ToString())
            {
                if (session > max)
                {
                    return "N";
                }
            }
            else
            {
                if (session > max)
                {
                    return "N";
                }
                else
                {
                    session = ((session - 1) / N) * N + N;
                }
            }
        }
        
        return session.ToString();
    }
    private static void LogEvent(string eventName)
    {
        if (Configuration.isAdmin())
        {
            Debug.Log("AppflyerEvent: " + eventName);
        }
        else
        {
            AnalyticHelper.FireString(eventName);
            AppsFlyer.trackRichEvent(eventName, param);
        }
    }
}

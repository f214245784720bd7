using System;
using UnityEngine;
using UnityEngine.UI;

public class Configuration : MonoBehaviour {

    public bool isContentTool;                                 
    public bool clearDataOnLoad;                              

    [HideInInspector]
    public bool isNoAds;
    [HideInInspector]
    public bool gameloaded;

    [HideInInspector]
    public FreeGifts showFreeGifts;
    public enum FreeGifts
    {
        WAIT,
        SHOW,
        CLOSE
    }
    [HideInInspector]
    public bool isTutorial = false;
    [HideInInspector]
    public int diamondsVideoBonus;

    public static Configuration instance;
    public AnimationCurve defaultCurve;


    [HideInInspector]
    public bool isDebug;
    [HideInInspector]
    public bool isAutoPlay;


    public int forceTheme = -1;     
    public int totalThemes = 8;


    private bool musicIsOn = true;
    private bool soundIsOn = true;

    [HideInInspector]
    public bool showFacebookLogin = true;
    [HideInInspector]
    public bool showInterstitialAd = true;
    [HideInInspector]
    public bool isSuperpowered = true;

    void Awake()
    {
        if (instance == null)
        {
            instance = this;

            
            if (clearDataOnLoad)
                PlayerPrefs.DeleteAll();

            
            isContentTool = PlayerPrefs.GetInt("IsContentTool", (isContentTool ? 1 : 0)) == 1;
            
            DontDestroyOnLoad(this.gameObject);
        }
        else if (instance != null)
        {
            Destroy(gameObject);
        }
    }

    public void InitSettings()
    {
        isDebug = (PlayerPrefs.GetInt("IsDebug", 0) == 1 || isContentTool);
        isAutoPlay = (PlayerPrefs.GetInt("isAutoPlay", 0) == 1 || isContentTool);
        isNoAds = !isAdAvai();

        musicIsOn = (PlayerPrefs.GetInt("music", 1) == 1 ? true : false);
        soundIsOn = (PlayerPrefs.GetInt("sound", 1) == 1 ? true : false);

        forceTheme = PlayerPrefs.GetInt("ForceTheme", forceTheme);

        diamondsVideoBonus = RemoteCfg.GetInt(RemoteCfg.Key.Diamond_Video_1st);

        int superpoweredDefault = RemoteCfg.GetInt(RemoteCfg.Key.Enable_Superpowered);
        isSuperpowered = (PlayerPrefs.GetInt("IsSuperpowered", superpoweredDefault) == 1 ? true : false);
#if UNITY_ANDROID || UNITY_IOS
        Application.targetFrameRate = 60;
#endif
    }

    void Start()
    {

        UTNotifications.Manager.Instance.OnNotificationClicked += (notification) =>
        {

            AnalyticHelper.FireNotifications(notification.id.ToString());

            
            if (notification.id == 5)
            {
                if (SongList.instance != null)
                {
                    SongList.instance.BuidListNew();
                }
            }
        };

        UTNotifications.Manager.Instance.Initialize(false, 0, false);

    }

    public void GameLoaded(bool isFirstGame = false)
    {
        gameloaded = true;
        InitSettings();
        AdsManager.instance.SetNextAdsTime(isFirstGame ? 0 : 1);
        AdsManager.instance.LoadBanner();

        if (isFirstGame)
        {
            SetIntroOff();
            ScheduleNotification();
            CoreData.instance.SetDiamonds(RemoteCfg.GetInt(RemoteCfg.Key.Diamond_Init));
            CoreData.SetOpenBall(RemoteCfg.GetInt(RemoteCfg.Key.Default_BallID), -1);
        }

        AnalyticHelper.instance.GameLoaded(isFirstGame);



    }

    public static bool isAdmin()
    {
        return (PlayerPrefs.GetInt("IsAdmin", 0) == 1 || instance.isContentTool);
    }

    public static void ScheduleNotification()
    {

        string appName = Application.productName;

        if (PlayerPrefs.GetInt("SetupNotification", 0) == 0)
        {

            string notification_text_1 = LocalizationManager.instance.GetLocalizedValue("PUSH_1");
            string notification_text_2 = LocalizationManager.instance.GetLocalizedValue("PUSH_2");
            string notification_text_3 = LocalizationManager.instance.GetLocalizedValue("PUSH_3");

            UTNotifications.Manager.Instance.CancelAllNotifications();
            UTNotifications.Manager.Instance.ScheduleNotification(UTNotifications.TimeUtils.DaysToSeconds(1), appName, notification_text_1, 1);
            UTNotifications.Manager.Instance.ScheduleNotificationRepeating(UTNotifications.TimeUtils.DaysToSeconds(3), UTNotifications.TimeUtils.DaysToSeconds(9), appName, notification_text_2, 2);
            UTNotifications.Manager.Instance.ScheduleNotificationRepeating(UTNotifications.TimeUtils.DaysToSeconds(6), UTNotifications.TimeUtils.DaysToSeconds(9), appName, notification_text_3, 3);
            UTNotifications.Manager.Instance.ScheduleNotificationRepeating(UTNotifications.TimeUtils.DaysToSeconds(9), UTNotifications.TimeUtils.DaysToSeconds(9), appName, notification_text_1, 4);

            PlayerPrefs.SetInt("SetupNotification", 1);

        }
    }


    void Update()
    {
        if (Input.GetKeyUp(KeyCode.Escape))
        {
            Time.timeScale = 1;

            if (SceneFader.instance.isAnimated)
            {
                if (SceneFader.instance.loadingBar.activeSelf)
                    SceneFader.instance.AbortDownload();
                return;
            }

            if (ExitPopUp.instance != null)
            {
                ExitPopUp.instance.Close();
                return;
            }
            if (NeedDiamonds.instance != null)
            {
                NeedDiamonds.instance.Close();
                return;
            }
            if (MessagePopup.instance != null)
            {
                MessagePopup.instance.Close();
                return;
            }
            if (Shop.instance != null)
            {
                Shop.instance.Close();
                return;
            }
            if (FreeVideo.instance != null)
            {
                FreeVideo.instance.Close();
                return;
            }
            if (AdsPurchase.instance != null)
            {
                AdsPurchase.instance.Close();
                return;
            }
            if (LanguageSelection.instance != null)
            {
                LanguageSelection.instance.Close();
                return;
            }
            if (Tips.instance != null)
            {
                Tips.instance.Close();
                return;
            }
            if (BoardManager.instance != null)
            {
                BoardManager.instance.Close();
                return;
            }
            if (DailyGift.instance != null)
            {
                DailyGift.instance.Close();
                return;
            }
            if (Challenge.instance != null)
            {
                Challenge.instance.Close();
                return;
            }
            if (Credit.instance != null)
            {
                Credit.instance.Close();
                return;
            }
            if (PermissionNeeded.instance != null)
            {
                PermissionNeeded.instance.Close();
                return;
            }
            if (SongDetails.instance != null)
            {
                SongDetails.instance.Close();
                return;
            }
            if (UnlockPushSong.instance != null)
            {
                UnlockPushSong.instance.Close();
                return;
            }
            if (DevInfo.instance != null)
            {
                DevInfo.instance.Close();
                return;
            }

            if (HomeManager.instance != null)
            {
                if (FileSelector.instance != null)
                {
                    FileSelector.instance.Close();
                    return;
                }

                if (SettingList.instance != null && SettingList.instance.gameObject.activeSelf)
                {
                    SettingList.instance.Close();
                    return;
                }
                if (BallList.instance != null && BallList.instance.gameObject.activeSelf)
                {
                    BallList.instance.Close();
                    return;
                }


                if (Achievements.instance != null && Achievements.instance.gameObject.activeSelf)
                {
                    Achievements.instance.Close();
                    return;
                }

                if (needGameExitPopup())
                {
                    Util.ShowPopUp("ExitPopUp");
                    return;
                }

                
                try
                {
                    AndroidJavaObject jo = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
                    AndroidJavaObject activity = jo.GetStatic<AndroidJavaObject>("currentActivity");
                    activity.Call("exitGame");
                }
                catch (Exception)
                {
                    Debug.Log("exitGame error");
                }
            }
            else if (GameController.controller != null)
            {
                if (GameController.controller.game != GameStatus.DIE ||
                    UIController.ui.gameui.activeSelf || UIController.ui.gameover.activeSelf)
                {
                    Util.GoToHome();
                    return;
                }

                if (UIController.ui.continueui.activeSelf)
                {
                    UIController.ui.continueui.GetComponent<ContinueUI>().Cancel();
                }
            }
        }
    }


    public static string GetLanguageID()
    {
        return PlayerPrefs.GetString("language_id", null);
    }

    public static void SetLanguageID(string id)
    {
        PlayerPrefs.SetString("language_id", id);
    }

     
    public void AddNoAds()
    {

        PlayerPrefs.SetInt("noads", 1);

        if (HomeManager.instance != null)
        {
            HomeManager.instance.UpdateUINoAds();
        }
        if (SongList.instance != null)
        {
            SongList.instance.ReloadSongs();
        }

    }

    public void SetMusic(bool ON)
    {
        if (ON) SetMusicOn(); else SetMusicOff();
    }
    public void SetMusicOn()
    {
        PlayerPrefs.SetInt("music", 1);
        musicIsOn = true;
    }
    public void SetMusicOff()
    {
        PlayerPrefs.SetInt("music", 0);
        musicIsOn = false;
    }
    public bool MusicIsOn()
    {
        return musicIsOn;
    }

    public void SetSound(bool ON)
    {
        if (ON) SetSoundOn(); else SetSoundOff();
    }
    public void SetSoundOn()
    {
        PlayerPrefs.SetInt("sound", 1);
        soundIsOn = true;
    }
    public void SetSoundOff()
    {
        PlayerPrefs.SetInt("sound", 0);
        soundIsOn = false;
    }
    public bool SoundIsOn()
    {
        return soundIsOn;
    }

    public static bool IntroIsOn()
    {
        return PlayerPrefs.GetInt("intro", 1) == 1 && !instance.isContentTool;
    }

    public static void SetIntroOff()
    {
        PlayerPrefs.SetInt("intro", 0);
    }

    
    public static string GetDailyGiftDate()
    {
        string date = PlayerPrefs.GetString("dailygift_date");
        if (string.IsNullOrEmpty(date))
        {
            DateTime timestamp = DateTime.Now;
            timestamp = timestamp.AddDays(-1);
            return timestamp.ToString(System.Globalization.CultureInfo.InvariantCulture);
        }
        return date;
    }

    public static string GetGiftTime(string key)
    {
        string date = PlayerPrefs.GetString(key);
        if (string.IsNullOrEmpty(date))
        {
            DateTime timestamp = DateTime.Now;
            timestamp = timestamp.AddDays(-1);
            return timestamp.ToString();
        }
        return date;
    }

    public static void SetGiftTime(string key, string date)
    {
        PlayerPrefs.SetString(key, date);
    }

    public static int GetDailyGiftNumber()
    {
        return PlayerPrefs.GetInt("dailygift_number", -1);
    }
    public static void SetDailyGift(int number, string date)
    {
        PlayerPrefs.SetInt("dailygift_number", number);
        PlayerPrefs.SetString("dailygift_date", date);
    }
    public static void SetWrongPlay(string type)
    {
        PlayerPrefs.SetString("WrongPlay", type);
    }
    public static string GetWrongPlay()
    {
        return PlayerPrefs.GetString("WrongPlay", string.Empty);
    }

    public static string GetDataVersion()
    {
        return PlayerPrefs.GetString("data_version", RemoteCfg.DataVersion_Local);
    }
    public static void SetDataVersion(string version)
    {
        PlayerPrefs.SetString("data_version", version);
    }

    public static string GetLanguageVersion()
    {
        return PlayerPrefs.GetString("language_version", RemoteCfg.LanguageVersion_Local);
    }
    public static void SetLanguageVersion(string version)
    {
        PlayerPrefs.SetString("language_version", version);
    }

    public static bool FreeAddSongIsOn()
    {
        return PlayerPrefs.GetInt("FreeAddSong", 1) == 1;
    }
    public static void SetFreeAddSongOff()
    {
        PlayerPrefs.SetInt("FreeAddSong", 0);
    }

    public static bool isAdAvailable()
    {
        return (RemoteCfg.GetBool(RemoteCfg.Key.Ad_Enable_TutorialAd) ||
               CoreData.SongUnlockCount() > 2 ||
               isTutorialAdOn() ||
               (GameController.controller != null && GameController.controller.stars >= RemoteCfg.GetInt(RemoteCfg.Key.Tutorial_AdsStar)));
    }
    public static void SetTutorialAdOn()
    {
        PlayerPrefs.SetInt("TutorialAd", 1);
    }
    public static bool isTutorialAdOn()
    {
        return PlayerPrefs.GetInt("TutorialAd", 0) == 1;
    }

    public void OnShowAdSuccess(string adId)
    {
        Debug.Log("OnShowAdSuccess------------" + adId);
        if (adId.Equals("1"))
        {
            AdsManager.instance.RewardedVideoAdRewardedEvent();
        }
    }
    public void OnShowAdFail(string adId)
    {
        Debug.Log("OnShowAdFail------------" + adId);
    }

    public static void loadAd(int adId)
    {

        Debug.Log("ggad:loadAd-"+ adId + isAdAvai().ToString());

        if (!isAdAvai())
        {
            if (adId > 0) {
                try
                {
                    AndroidJavaObject jo = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
                    AndroidJavaObject activity = jo.GetStatic<AndroidJavaObject>("currentActivity");
                    activity.Call("toast","暂无广告");
                }
                catch (Exception)
                {
                    Debug.Log("toast ERROR");
                }
            }
            return;
        }

        try
        {
            if (adId == -1)
            {
                if (!PlayerPrefs.HasKey("noads"))
                {
                    AndroidJavaObject jo = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
                    AndroidJavaObject activity = jo.GetStatic<AndroidJavaObject>("currentActivity");
                    activity.Call("loadBannerAd", adId);
                }   
            }
            else if (adId == 0)
            {
                if (!PlayerPrefs.HasKey("noads"))
                {
                    AndroidJavaObject jo = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
                    AndroidJavaObject activity = jo.GetStatic<AndroidJavaObject>("currentActivity");
                    activity.Call("loadInterstitialAd", adId);
                }   
            }
            else
            {
                AndroidJavaObject jo = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
                AndroidJavaObject activity = jo.GetStatic<AndroidJavaObject>("currentActivity");
                activity.Call("loadRewardVideoAd", adId);
            }
        }
        catch (Exception)
        {
            Debug.Log("loadad ERROR");
        }


    }

    public void OnPaySuccess(string payId)
    {
        Debug.Log("OnPaySuccess="+payId);
        int pid = Int32.Parse(payId);
        if (pid < 4) {
            Shop.CompletedPurchase(pid+2);
        }
        else if(pid == 4)
        {
            SongList.ShopPayPackageCompleted();
        }
        else if (pid == 5)
        {
            SongList.ShopPaySingleCompleted();
        }
    }
    public void OnPayFail(string payId)
    {
        Debug.Log("OnPayFail="+payId);
    }
    public void OnPayCancel(string payId)
    {
        Debug.Log("OnPayCancel=" + payId);
    }

    
    public static void pay(int payId)
    {

        AndroidJavaObject jo = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        AndroidJavaObject activity = jo.GetStatic<AndroidJavaObject>("currentActivity");
        activity.Call("pay", payId);

    }


    public static bool isAdAvai()
    {
        return true;
    }


    public static bool needGameExitPopup()
    {
        return false;
    }

    //Log
    public static void mLog(String s)
    {
        Debug.Log("ggad:" + s);
    }

    public static void GetSucPayIds()
    {
        try
        {
            String idstr = new AndroidJavaClass("com.unity3d.player.UnityPlayer").GetStatic<AndroidJavaObject>("currentActivity").Call<String>("getSucPayIds");
            AddExMoney(idstr);
        }
        catch (Exception e)
        {
            Debug.LogException(e);
        }
    }
    public static void AddExMoney(string payIds)
    {
        if (String.IsNullOrEmpty(payIds))
            return;
        mLog("AddExMoney payIds:" + payIds);
        string[] ids = payIds.Split(',');
        foreach (string id in ids)
        {
            mLog("AddExMoney:" + id);
            if (!String.IsNullOrEmpty(id))
            {
                int pay = Int32.Parse(id);
                int money = 0;
                if (pay == 0)
                {
                    money = 3 * 40;
                }
                if (pay == 1)
                {
                    money = 5 * 50;
                }
                if (pay == 2)
                {
                    money = 10 * 40;
                }
                if (pay == 3)
                {
                    money = 20 * 40;
                }
                CoreData.instance.IncreaseDiamonds(money);
            }
        }
    }
    
    
    
}

/*
 * Decides when to ask the native side for ads through Configuration.loadAd and applies rewards.
 * Init reads the excluded banner screens from RemoteCfg; LoadBanner and ShowBanner call for the
 * banner only when it goes from hidden to shown. RequestInterstitialVideo counts games and shows
 * an interstitial once enough time or games have passed and the last reward is far enough back.
 * ShowRewardAds remembers the pending reward so RewardedVideoAdRewardedEvent applies it once.
 */
using System;
using UnityEngine;

public class AdsManager : MonoBehaviour
{
    public static AdsManager instance;
    public AdIronSource adn;
    [HideInInspector]
    public bool allowBanner;

    const int REWARD_VIDEO = 1; // Configuration.loadAd: -1 banner, 0 interstitial, 1 reward video (OnShowAdSuccess("1"))

    bool hasReward;
    VIDEOREWARD reward;

    float nextAdsTime;
    /// <summary>
    /// Negative infinity keeps the reward delay from holding back interstitials before any reward.
    /// </summary>
    float rewardTime = float.NegativeInfinity;
    int gamesWithoutAd;

    string[] excludeScreens = new string[0];
    bool bannerLoaded;
    bool bannerShown;

    void Awake()
    {
        // The first instance stays across scenes; later copies destroy their own object.
        if (instance == null)
        {
            instance = this;
            DontDestroyOnLoad(gameObject);
        }
        else if (instance != null)
        {
            Destroy(gameObject);
        }
    }

    public void Init()
    {
        // A comma-separated list: "Home,Shop" gives two screens.
        excludeScreens = RemoteCfg.GetString(RemoteCfg.Key.BannerAd_ExcludeScreen).Split(',');
    }

    public void SetNextAdsTime(int t)
    {
        // 0 uses the delay before the first interstitial, any other value the delay between them.
        nextAdsTime = Time.unscaledTime + RemoteCfg.GetInt(t == 0 ? RemoteCfg.Key.Ad_DelayBeforeFirstFS : RemoteCfg.Key.Ad_DelayBetweenFS);
    }

    public void LoadBanner()
    {
        bannerLoaded = allowBanner && !PlayerPrefs.HasKey("noads");
        ShowBanner();
    }

    public void ShowBanner()
    {
        bool show = bannerLoaded && Array.IndexOf(excludeScreens, AnalyticHelper.instance.GetCurrentLocation()) < 0;
        // loadAd(-1) is called only on the change from hidden to shown.
        if (show && !bannerShown)
            Configuration.loadAd(-1);
        bannerShown = show;
    }

    public bool IsBannerAvaliable()
    {
        return bannerShown;
    }

    public void RequestInterstitialVideo()
    {
        gamesWithoutAd++;
        // Either the timer has run out or the game count reached the maximum; with a maximum of 3,
        // the third call since the last ad passes.
        if (Configuration.isAdAvailable() && !Configuration.instance.isNoAds &&
            (Time.unscaledTime >= nextAdsTime || gamesWithoutAd >= RemoteCfg.GetInt(RemoteCfg.Key.Ad_MaxGamesBetweenFS)) &&
            Time.unscaledTime >= rewardTime + RemoteCfg.GetInt(RemoteCfg.Key.Ad_DelayBetweenRVAndFS))
        {
            Configuration.loadAd(0);
            AnalyticHelper.Fad(Click_Impression.impression);
            gamesWithoutAd = 0;
            SetNextAdsTime(1);
        }
    }

    // placement: the IronSource placement (null: the default one); isClick: a button asked for it
    public void ShowRewardAds(VIDEOREWARD reward, string itemName, string placement, bool isClick)
    {
        hasReward = true;
        this.reward = reward;
        if (isClick)
            AnalyticHelper.Rad(Click_Impression.click, reward, itemName);
        AnalyticHelper.Rad(Click_Impression.impression, reward, itemName);
        Configuration.loadAd(REWARD_VIDEO);
    }

    public void RewardedVideoAdRewardedEvent()
    {
        // The flag makes a repeated callback do nothing.
        if (!hasReward)
            return;
        hasReward = false;
        rewardTime = Time.unscaledTime;
        switch (reward)
        {
            case VIDEOREWARD.CONTINUE:
                GameController.controller.GameContinue(SONG_PLAY_COST.Free);
                UIController.ui.continueui.SetActive(false);
                break;
            case VIDEOREWARD.X2DIAMOND:
                UIController.ui.gameover.GetComponent<GameCompletedUI>().X2DiamondFinish();
                break;
            case VIDEOREWARD.UNLOCKBALL:
                // Without a gameplay UI the ball is unlocked through the Home ball list.
                if (UIController.ui != null)
                    UIController.ui.gameover.GetComponent<GameCompletedUI>().NextBall_VideoCompleted();
                else
                    BallList.instance.UnlockBall();
                break;
            case VIDEOREWARD.UNLOCKSONG:
                UIController.ui.gameover.GetComponent<GameCompletedUI>().NextSong_VideoCompleted();
                break;
        }
    }
}

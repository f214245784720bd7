/*
 * Runs the home screen. Start shows the no-ads button only while PlayerPrefs has no "noads" key,
 * and opens the DailyGift popup when DailyGift.GetActiveDay returns 0 or more. The ball list and
 * DevInfo buttons play a click and hide the home panel. ShowHome brings the panel back and tells
 * analytics the location is the main menu.
 */
using UnityEngine;

public class HomeManager : MonoBehaviour
{
    public static HomeManager instance;

    public GameObject home;
    public GameObject noAdsButton;
    public BallList ballList;
    public GroundMusic groundMusic;
    public SettingList settingList;
    public Achievements achievements;

    void Awake()
    {
        instance = this;
    }

    void Start()
    {
        UpdateUINoAds();
        if (DailyGift.GetActiveDay() >= 0)
        {
            Util.ShowPopUp("DailyGift");
        }
    }

    public void ShowHome()
    {
        home.SetActive(true);
        AnalyticHelper.instance.SetCurrentLocation(LOCATION_NAME.MAIN_MENU);
    }

    public void UpdateUINoAds()
    {
        noAdsButton.SetActive(!PlayerPrefs.HasKey("noads"));
    }

    public void ShowBallList()
    {
        SoundManager.instance.PlayGameButton();
        home.SetActive(false);
        ballList.gameObject.SetActive(true);
    }

    public void ShowDevInfo()
    {
        SoundManager.instance.PlayGameButton();
        home.SetActive(false);
        Util.ShowPopUp("DevInfo");
    }
}

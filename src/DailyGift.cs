/*
 * Runs a five-day login reward popup. Start reads each day's reward code from remote config ("B"
 * for a ball, "S" for a song, any other value a diamond count), shows the matching icon, then
 * Prepare asks GetActiveDay which day can be claimed today and marks earlier days as received.
 * Claim grants the reward and saves the day index with the current time. While activedDay is -1,
 * Update shows a countdown to midnight, and a later Claim press opens gameplay with any ball or
 * song just unlocked.
 */
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;
using UnityEngine.UI;

public class DailyGift : PopupUI
{
    public static DailyGift instance;

    public Image[] days;
    public Sprite receivedSprite;
    public GameObject diamonEffect;
    public GameObject claimBtn;
    public GameObject ballPreview;
    public GameObject songPreview;
    public Text countDownText;

    /// <summary>
    /// Index 0–4 of the day that can be claimed now, or -1 when none; Claim sets it back to -1
    /// after granting, which moves Claim to its play branches and starts the countdown.
    /// </summary>
    private int activedDay = -1;
    /// <summary>
    /// Ball or song unlocked by the last claim; Claim uses them to pick what to open in gameplay,
    /// and Close scrolls the song list to songActive.
    /// </summary>
    private int ballActiveID = -1;
    private Item songActive;

    void Awake()
    {
        instance = this;
        AnalyticHelper.instance.SetCurrentLocation(LOCATION_NAME.DAILY_GIFT);
    }

    // Use this for initialization
    void Start()
    {
        for (int i = 0; i < 5; i++)
        {
            string rewards = GetGift(i);
            if (rewards == "B")
            {
                days[i].transform.Find("Item/Ball").gameObject.SetActive(true);
                days[i].transform.Find("Item/Song").gameObject.SetActive(false);
                days[i].transform.Find("Item/Diamond").gameObject.SetActive(false);
            }
            else if (rewards == "S")
            {
                days[i].transform.Find("Item/Ball").gameObject.SetActive(false);
                days[i].transform.Find("Item/Song").gameObject.SetActive(true);
                days[i].transform.Find("Item/Diamond").gameObject.SetActive(false);
            }
            else
            {
                days[i].transform.Find("Item/Ball").gameObject.SetActive(false);
                days[i].transform.Find("Item/Song").gameObject.SetActive(false);
                days[i].transform.Find("Item/Diamond").gameObject.SetActive(true);
                days[i].transform.Find("Item/Diamond/Text").GetComponent<Text>().text = rewards;
            }
        }
        Prepare();
    }

    public string GetGift(int day)
    {
        // Day indexes are zero-based but keys are one-based: day 0 reads DailyGift_Day1.
        // Enum.Parse throws if no such key exists.
        return RemoteCfg.GetString((RemoteCfg.Key)System.Enum.Parse(typeof(RemoteCfg.Key), "DailyGift_Day" + (day + 1)));
    }

    void Update()
    {
        if (activedDay == -1)
        {
            // Time left until local midnight, e.g. at 22:15:30 it shows 01 : 44 : 29.
            countDownText.text = string.Format("{0:00}", 23 - System.DateTime.Now.Hour) + " : "
                               + string.Format("{0:00}", 59 - System.DateTime.Now.Minute) + " : "
                               + string.Format("{0:00}", 59 - System.DateTime.Now.Second);
        }
    }

    private void Prepare()
    {
        activedDay = GetActiveDay();
        int lastReward = Configuration.GetDailyGiftNumber();
        // Day 0 starts a fresh cycle, so no earlier day is marked as received whatever number is
        // stored.
        if (activedDay == 0)
        {
            lastReward = -1;
        }

        if (activedDay == -1)
        {
            claimBtn.SetActive(false);
        }
        else
        {
            ActivatedDay(activedDay);
            claimBtn.SetActive(true);
        }

        // Marks days 0..lastReward as received; a stored -2 or -1 marks none.
        for (int i = 0; i <= lastReward; i++)
        {
            ReceivedDay(i);
        }
    }

    /// <summary>
    /// Return -1 if there is no active day
    /// </summary>
    public static int GetActiveDay()
    {
        int activedDay = -1;
        // saved in the invariant format; a date saved before in the device's format still reads
        string date = Configuration.GetDailyGiftDate();
        System.DateTime lastTime;
        // Falls back to the device culture; DateTime.Parse throws if that fails too.
        if (!System.DateTime.TryParse(date, CultureInfo.InvariantCulture, DateTimeStyles.None, out lastTime))
            lastTime = System.DateTime.Parse(date);
        // Whole days from midnight of the last claim day to now, e.g. claimed yesterday 23:00 and
        // now 08:00 gives 1 day 8 hours, so 1.
        int passDay = (System.DateTime.Now - lastTime.Date).Days;
        // A saved time in the future counts as claimed today, so nothing is offered.
        if (lastTime > System.DateTime.Now) // Time cheat - roll back time
        {
            lastTime = System.DateTime.Now;
            passDay = 0;
        }

        // A missed day restarts the cycle: -2 is stored with yesterday's date, so a later call on
        // the same day sees passDay 1 and candidate -1, clamped to day 0.
        if (passDay > 1)
        {
            // time long enough to have another active day
            Configuration.SetDailyGift(-2, System.DateTime.Now.AddDays(-1).ToString(CultureInfo.InvariantCulture));
            activedDay = 0;
        }
        else
        {
            if (passDay == 1)
            {
                // Day after the last claimed one; a stored -2 or -1 both give day 0.
                int candidateDay = Configuration.GetDailyGiftNumber() + 1;
                if (candidateDay < 0)
                    candidateDay = 0;
                if (candidateDay < 5)
                {
                    activedDay = candidateDay;
                }
                else
                {
                    // All five days were claimed, so the cycle restarts at day 0 as after a missed
                    // day.
                    Configuration.SetDailyGift(-2, System.DateTime.Now.AddDays(-1).ToString(CultureInfo.InvariantCulture));
                    activedDay = 0;
                }
            }
        }

        return activedDay;
    }

    public void Claim()
    {
        if (activedDay >= 0)
        {
            string rewards = GetGift(activedDay);
            days[activedDay].sprite = receivedSprite;

            int rewardDiamon = 0;
            if (rewards == "B")
            {
                List<int> ballIDs = new List<int>();
                // Index 0 is skipped, so it is never offered; only locked balls are candidates.
                for (int i = 1; i < CoreData.instance.ballGradient.Length; i++)
                {
                    if (!CoreData.IsOpenBall(i))
                        ballIDs.Add(i);
                }

                // With every ball already open, the Price_Ball value is paid as diamonds instead.
                if (ballIDs.Count == 0)
                {
                    rewardDiamon = RemoteCfg.GetInt(RemoteCfg.Key.Price_Ball);
                    TopBar.instance.UpdateDiamond(rewardDiamon, Income_Type.DAILY_GIFT);
                }
                else
                {
                    ballActiveID = ballIDs[Random.Range(0, ballIDs.Count)];

                    // The ball list's child at ballActiveID supplies the sprite, so its children
                    // must be ordered by ball ID.
                    GameObject ballSprite = HomeManager.instance.ballList.ballContainer.transform.GetChild(ballActiveID).transform.GetChild(0).gameObject;
                    GameObject effect = Instantiate(ballPreview);
                    effect.transform.SetParent(days[activedDay].transform, false);

                    CoreData.SetOpenBall(ballActiveID, -1, true);

                    effect.GetComponent<Image>().sprite = ballSprite.GetComponent<Image>().sprite;
                    effect.transform.GetChild(0).GetComponent<ParticleSystem>().Play();
                    days[activedDay].transform.Find("Item/Ball").gameObject.SetActive(false);

                    diamonEffect.SetActive(true);
                }
            }
            else if (rewards == "S")
            {
                songActive = CoreData.instance.GetRandomSong();
                if (songActive != null)
                {
                    GameObject effect = Instantiate(songPreview);
                    effect.transform.SetParent(days[activedDay].transform, false);
                    CoreData.instance.SetOpenSong(songActive.path, -1, true);

                    effect.transform.Find("Text").GetComponent<Text>().text = songActive.name;
                    effect.transform.GetChild(0).GetComponent<ParticleSystem>().Play();
                    days[activedDay].transform.Find("Item/Song").gameObject.SetActive(false);

                    diamonEffect.SetActive(true);
                }
                else
                {
                    rewardDiamon = RemoteCfg.GetInt(RemoteCfg.Key.Price_Upload_Song);
                    TopBar.instance.UpdateDiamond(rewardDiamon, Income_Type.DAILY_GIFT);
                }
            }
            else
            {
                // Any code other than "B" or "S" must be an integer; int.Parse throws otherwise.
                rewardDiamon = int.Parse(rewards);
                TopBar.instance.UpdateDiamond(rewardDiamon, Income_Type.DAILY_GIFT);
            }

            ReceivedDay(activedDay, true);
            Configuration.SetDailyGift(activedDay, System.DateTime.Now.ToString(CultureInfo.InvariantCulture));
            SoundManager.instance.PlayGameButton();

            claimBtn.SetActive(false);
            claimBtn.transform.parent.Find("Close").gameObject.SetActive(true);

            // From here a further Claim press opens gameplay if a ball or song was unlocked; after
            // a diamond reward it does nothing.
            activedDay = -1;
        }
        else if (ballActiveID >= 0)
        {
            diamonEffect.SetActive(false);
            Util.GoToGamePlay();
        }
        else if (songActive != null)
        {
            diamonEffect.SetActive(false);
            Util.GoToGamePlay(songActive.path);
        }
    }

    public void ActivatedDay(int day)
    {
        diamonEffect.transform.SetParent(days[day].transform, false);
        diamonEffect.SetActive(true);
    }

    public void ReceivedDay(int day,bool isClaim = false)
    {
        days[day].sprite = receivedSprite;
    }

    public override void Close()
    {
        if (songActive != null && SongList.instance != null)
        {
            SongList.instance.ScrollToSong(songActive.path);
        }
        base.Close();
    }
}

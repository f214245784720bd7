/*
 * Runs the end-of-song result screen, reading the finished run from GameController and updating
 * the stored best score and stars. Each time it is enabled while effect is true, it logs
 * analytics, picks either the lucky spin or the double-diamond offer, and fills one unlock panel
 * with a ball or song offer. Update counts the score and diamond labels up, while the
 * MakeStarEffect coroutine shows the earned stars and adds star bonus diamonds to
 * GameController.controller.diamond. The button handlers and the public *_VideoCompleted and
 * X2DiamondFinish methods act on the offer kept in selectedBallID and nextSong.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class GameCompletedUI : MonoBehaviour {
    public Button menuButton;
    public Text scoreText, bestScoreText;
    public Text diamondText, rankText;
    public Button replayButton, shareButton;

    // Diamond
    public GameObject x2Diamond, diamondIcon;

    // Unlock frame
    public GameObject unlockSong, unlockBall;
    public GameObject unlockSongPlay,unlockVideo,unlockPurchase;
    public Text unlockSongName, unlockSongPrice, unlockSongDesc;

    // Effect
    public GameObject star1;
    public GameObject star2;
    public GameObject star3;
    public GameObject starExplo;

    /// <summary>
    /// Share clears this; after that, enabling the object again skips the whole result setup, and
    /// disabling it leaves the stars shown.
    /// </summary>
    bool effect = true;
    /// <summary>
    /// Set in OnEnable before ShowNextBall or ShowNextSong runs, because both hide a video-only
    /// offer while this is true.
    /// </summary>
    bool x2DiamondAvailable;

    // UNLOCK SONG OR BALL INFO
    Item nextSong;
    /// <summary>
    /// Stays -1 until ShowNextBall picks a ball, and NextBall_VideoCompleted does nothing while it
    /// is negative.
    /// </summary>
    int selectedBallID = -1;
    int score, highestScore;
    /// <summary>
    /// The shown values that Update counts up toward score and the diamond total; Share only
    /// proceeds once scoreUpdate has reached score.
    /// </summary>
    float scoreUpdate;
    float diamondUpdate;
    /// <summary>
    /// retry counts Replay calls on this component and is sent with song_start and tutorial
    /// analytics.
    /// </summary>
    int retry, stars;
    /// <summary>
    /// The best stars stored before this run; MakeStarEffect pays a star bonus only for star levels
    /// above it.
    /// </summary>
    int oldStars;

    Item current;
    private void OnEnable() {
        // Both ads are loaded on every enable, even when effect is false and the rest is skipped.
        Configuration.loadAd(VideoReward.VIDEOAD.INTERSTITIAL_GAMEM);
        Configuration.loadAd(VideoReward.VIDEOAD.INTERSTITIAL_VID);
        if (effect) {
            GameController.controller.ToggleOverlay(false);
            AnalyticHelper.instance.SetCurrentLocation(LOCATION_NAME.RESULT_GAME);
            RectTransform rect = transform.Find("BottomMenu").GetComponent<RectTransform>();
            if (AdsManager.instance.IsBannerAvaliable()) {
                rect.anchoredPosition = new Vector2(0, 140);
            } else {
                rect.anchoredPosition = new Vector2(0, 130);
            }
            UIController.ui.songName.gameObject.SetActive(true);
            TopBar.instance.ToggleScore(false);

            SoundManager.instance.PlayGameCompleted();

            // INITIALIZE SONG INFO
            current = CoreData.instance.GetCurrentSong();

            // INITIALIZE VALUES
            score = GameController.controller.score;
            // This must be read before SetBestStars below, or a new record would hide which stars
            // are new and no star bonus would be paid.
            oldStars = CoreData.GetBestStars(current.path);
            // This passes the diamonds collected during the run to the top bar; later bonuses pass
            // only their own amounts.
            if (GameController.controller.diamond > 0) {
                TopBar.instance.UpdateDiamond(GameController.controller.diamond, Income_Type.COLLECT_DIAMOND);
            }

            highestScore = CoreData.GetBestScore(current.path); // Get highest score of a song
            // This is also the best before the run, and the lucky spin rule below uses it.
            int starInfo = CoreData.GetBestStars(current.path);


            scoreUpdate = 0; diamondUpdate = 0;


            // RESULT
            stars = GameController.controller.stars;
            // Stars are stored only when the score beats the old best, so a run with more stars
            // but an equal or lower score leaves the stored stars unchanged.
            if (highestScore < score) {
                CoreUser.instance.ReportScore(score, current.path);
                CoreData.SetBestStars(stars, current.path);
                highestScore = score;
            }

            // Send 100% complete here
            AnalyticHelper.Song(SONG_STATUS.song_result, current, 0, 0, SONG_PLAY_COST.None);
            // With endlessMode above 0 the run counts as song_end; otherwise song_fail is sent
            // with the music time saved by the spawner.
            if (Ball.b.endlessMode > 0) {
                AnalyticHelper.Song(SONG_STATUS.song_end, current, 0, 0, SONG_PLAY_COST.None);
            } else {
                AnalyticHelper.Song(SONG_STATUS.song_fail, current, Spawner.s.savedMusicTime, 0, SONG_PLAY_COST.None);
            }

            //  NEW SCRIPT FOR DISPLAY RANK
            StartCoroutine(MakeStarEffect());

            // The rank is fetched only when a user exists and friends are loaded; a rank of 0 or
            // below shows "--".
            long displayrank = 0;
            if (CoreUser.instance.user != null && CoreUser.instance.loadedFriend) {
                displayrank = CoreUser.instance.user.GetMyRank(Util.SongToBoardId(current.path));
            }

            rankText.text = displayrank <= 0 ? "--" : displayrank.ToString();


            // Check the final combo here => analytic
            if (GameController.controller.replayCount > 0) {
                PlayerPrefs.SetInt("revive", PlayerPrefs.GetInt("revive", 0) + GameController.controller.replayCount);
            } else if (retry > 0) {
                PlayerPrefs.SetInt("retry", PlayerPrefs.GetInt("retry", 0) + 1);
            }
            GameController.controller.replayCount = 0;
            // perfect_count keeps the highest perfect streak seen across runs.
            if (PlayerPrefs.GetInt("perfect_count", 0) < GameController.controller.perfectCountMax) {
                PlayerPrefs.SetInt("perfect_count", GameController.controller.perfectCountMax);
            }


            bestScoreText.text = highestScore.ToString();
            x2Diamond.SetActive(false);
            // The icon goes back to x 15 and moves to -50 only when the inline double button is
            // shown below.
            diamondIcon.transform.localPosition = Util.SetPositionX(diamondIcon.transform.localPosition, 15);

            if (GameController.controller.diamond == 0) {
                diamondIcon.transform.parent.gameObject.SetActive(false);
            } else {
                diamondIcon.transform.parent.gameObject.SetActive(true);
            }
            // Example: a player who is not ad-free, with best 2 stars, who gets 3 stars now with
            // LuckySpin_Enable on, qualifies. A best of 3 qualifies only when
            // LuckySpin_Alway3Stars is on.
            bool luckyAvailable =
                !Configuration.instance.isNoAds &&
                stars == 3 && (
                    RemoteCfg.GetBool(RemoteCfg.Key.LuckySpin_Alway3Stars) ||
                    starInfo < 3) && RemoteCfg.GetBool(RemoteCfg.Key.LuckySpin_Enable);
            // The double offer needs a player who is not ad-free and at least X2Diamond_Condition
            // diamonds collected this run.
            x2DiamondAvailable =
                !Configuration.instance.isNoAds &&
                GameController.controller.diamond >= RemoteCfg.GetInt(RemoteCfg.Key.X2Diamond_Condition);
            // Random.Range(0, 2) returns 0 or 1, so when both offers qualify each is kept half the
            // time; 0 keeps the double offer.
            if (luckyAvailable && x2DiamondAvailable) {
                if (Random.Range(0, 2) == 0) {
                    luckyAvailable = false;
                } else { x2DiamondAvailable = false; }
            }

            if (luckyAvailable) {
                Util.ShowPopUp("LuckySpin");
            }
            if (x2DiamondAvailable) {
                // The double offer is either a popup or the inline x2Diamond button.
                if (RemoteCfg.GetBool(RemoteCfg.Key.X2Diamond_Popup)) {
                    Util.ShowPopUp("X2Diamond");
                } else {
                    x2Diamond.SetActive(true);
                    diamondIcon.transform.localPosition = Util.SetPositionX(diamondIcon.transform.localPosition, -50);
                }
            }

            // Random.Range(0, 10) gives 0 to 9, so 7, 8 or 9 (30%) go straight to the song offer
            // without calling ShowNextBall. Otherwise the ball is tried first and the song offer
            // is shown only when no ball fits.
            if (Random.Range(0, 10) > 6 || !ShowNextBall()) {
                ShowNextSong();
            }
            // Show AD 
            StartCoroutine(ShowAd());
        }
    }
    /// <summary>
    /// The interstitial request is delayed by one frame after enable.
    /// </summary>
    public IEnumerator ShowAd() {
        yield return null;
        AdsManager.instance.RequestInterstitialVideo();
    }
    /// <summary>
    /// This runs from MakeStarEffect, by which time OnEnable has already updated the revive, retry
    /// and perfect_count prefs.
    /// </summary>
    public void CheckAchievements() {
        AchievementObj.CheckTypes(new AchievementType[] { AchievementType.SCORE_100, AchievementType.SCORE_250, AchievementType.SCORE_500, AchievementType.SCORE_1000 });
        AchievementObj.CheckTypes(new AchievementType[] { AchievementType.STARS_1, AchievementType.STARS_10, AchievementType.STARS_ALL });
        AchievementObj.CheckTypes(new AchievementType[] { AchievementType.RETRY_50, AchievementType.RETRY_100 });
        AchievementObj.CheckTypes(new AchievementType[] { AchievementType.REVIVE_20, AchievementType.REVIVE_50 });
        AchievementObj.CheckTypes(new AchievementType[] { AchievementType.PERFECT_10 });
    }
    /// <summary>
    /// Returns true when a ball offer is set up. With diamonds at or above Price_Ball, the
    /// candidates are every unopened ball that is not a video item, offered for purchase. Otherwise
    /// they are the unopened video balls, offered by video. Example: price 100 and 60 diamonds
    /// gives the video list.
    /// </summary>
    public bool ShowNextBall() {
        // Theme 10 returns false before either panel is touched.
        if (Spawner.s.themeId == 10) { return false; }
        unlockBall.SetActive(true);
        unlockSong.SetActive(false);

        // Remove Balls that has been bought
        // Remove Balls that is VideoReward
        // get Diamonds
        int diamond = CoreData.instance.GetDiamonds();

        bool purchase = false;
        List<int> avaiballs = new List<int>();
        if (diamond >= RemoteCfg.GetInt(RemoteCfg.Key.Price_Ball)) {
            for (int i = 0; i < CoreData.instance.ballGradient.Length; i++) {
                if (!CoreData.IsOpenBall(i) && !BallList.videoItems.Contains(i)) {
                    avaiballs.Add(i);
                }
            }
        } else {
            foreach (int i in BallList.videoItems) {
                if (!CoreData.IsOpenBall(i)) {
                    avaiballs.Add(i);
                    // Here purchase marks the video path: the Video button is shown and Purchase
                    // is hidden.
                    purchase = true;
                }
            }
        }

        if (avaiballs.Count > 0) {

            // Buttons Play - Buy - Video
            //  Hide Play button.
            unlockBall.transform.Find("Btn/Play").gameObject.SetActive(false);
            //  Show Purchase if diamonds >= ball price
            if (!purchase) {
                (unlockBall.transform.Find("Btn/Purchase/Text").GetComponent<Text>()).text = RemoteCfg.GetInt(RemoteCfg.Key.Price_Ball).ToString();
                unlockBall.transform.Find("Btn/Purchase").gameObject.SetActive(true);
                unlockBall.transform.Find("Btn/Video").gameObject.SetActive(false);
            }
            //  Show Video.
            else {
                unlockBall.transform.Find("Btn/Purchase").gameObject.SetActive(false);
                unlockBall.transform.Find("Btn/Video").gameObject.SetActive(true);

                // While the double offer is active, a video ball offer is hidden, yet the method
                // still returns true, so no song offer replaces it.
                if (x2DiamondAvailable) {
                    unlockBall.SetActive(false);
                }
            }

            // One candidate is chosen at random, and its material is shown on the preview ball.
            selectedBallID = avaiballs[Random.Range(0, avaiballs.Count)];
            unlockBall.transform.Find("Container/Ball").GetComponent<MeshRenderer>().sharedMaterial = Util.GetBallMaterial(selectedBallID);
            return true;
        } else {
            return false;
        }
    }
    /// <summary>
    /// The first pass takes the first song in songList's enumeration order that is a video song, or
    /// locked and affordable with current diamonds. If none is found, it takes the song other than
    /// the current one with the lowest best stars.
    /// </summary>
    public void ShowNextSong() {
        unlockBall.SetActive(false);
        unlockSong.SetActive(true);

        unlockSongDesc.text = LocalizationManager.instance.GetLocalizedValue("NEW_SONG_CAN_UNLOCK");
        // Load Next Song (Not Unlocked)
        nextSong = null;
        int diamond = CoreData.instance.GetDiamonds();
        foreach (Item item in RemoteFilesData.instance.songList.Values) {
            SONGTYPE st = CoreData.GetSongType(item.path, item.type);
            if ((st == SONGTYPE.LOCK && item.diamonds <= diamond) || st == SONGTYPE.VIDEO) {
                nextSong = item;
                break;
            }
        }

        // If no new song, try to find a song that need improvement
        if (nextSong == null) {
            // star starts at 4, so any song with 0 to 3 stars can be picked; the strict < keeps
            // the first song on ties. Example: bests 3, 1, 1 pick the first 1.
            string path = null; int star = 4;
            foreach (string key in RemoteFilesData.instance.songList.Keys) {
                if (key != current.path) {
                    if (CoreData.GetBestStars(key) < star) {
                        star = CoreData.GetBestStars(key);
                        path = key;
                    }
                }
            }
            if (path != null) {
                nextSong = RemoteFilesData.instance.songList[path];
            }
        }

        if (nextSong != null) {
            unlockSong.SetActive(true);
            unlockSongName.text = nextSong.name;
            // If this is a video song, turn button off.
            SONGTYPE songType = CoreData.GetSongType(nextSong.path, nextSong.type);
            // A video song hides the play button and price and shows the video button; with the
            // double offer active, the whole panel is hidden.
            if (songType == SONGTYPE.VIDEO) {
                unlockSongPlay.SetActive(false);
                unlockSongPrice.transform.parent.gameObject.SetActive(false);
                unlockVideo.SetActive(true);
                unlockPurchase.SetActive(false);

                if (x2DiamondAvailable) {
                    unlockSong.SetActive(false);
                }
            }
            // If this is not video song, check unlocked or not
            else {
                // A locked song shows its diamond price. Any other type comes from the fallback,
                // gets a play button and the "improve" text instead.
                if (songType == SONGTYPE.LOCK) {
                    unlockSongPrice.text = nextSong.diamonds.ToString();
                    unlockSongPlay.SetActive(false);
                    unlockSongPrice.transform.parent.gameObject.SetActive(true);
                    unlockVideo.SetActive(false);
                } else {
                    unlockSongPlay.SetActive(true);
                    unlockSongPrice.transform.parent.gameObject.SetActive(false);
                    unlockVideo.SetActive(false);
                    unlockSongDesc.text = LocalizationManager.instance.GetLocalizedValue("SONG_NEED_IMPROVE");
                }
            }
        } else {
            unlockSong.SetActive(false);
        }
    }
    /// <summary>
    /// The stars are hidden only while effect is true; after Share they stay visible.
    /// </summary>
    private void OnDisable() {
        // Turn off all effect now
        if (effect) {
            star1.SetActive(false);
            star2.SetActive(false);
            star3.SetActive(false);
        }
    }
    public void X2Diamond_Click() {
        // Clicks do nothing unless the inline double button is visible.
        if (x2Diamond.activeSelf) {
            SoundManager.instance.PlayGameButton();
            AdsManager.instance.ShowRewardAds(VIDEOREWARD.X2DIAMOND, current.name, null, true);
        }
    }
    /// <summary>
    /// With diamonds above 0, the top bar gets the current amount and the total doubles (12 becomes
    /// 24, top bar +12). With 0, a flat Diamond_Video_1st amount is added instead.
    /// </summary>
    public void X2DiamondFinish() {
        diamondIcon.transform.localPosition = Util.SetPositionX(diamondIcon.transform.localPosition, 15);
        x2Diamond.SetActive(false);
        if (GameController.controller.diamond > 0) {
            TopBar.instance.UpdateDiamond(GameController.controller.diamond, Income_Type.VIDEO_X2);
            GameController.controller.diamond *= 2;
        } else {
            TopBar.instance.UpdateDiamond(RemoteCfg.GetInt(RemoteCfg.Key.Diamond_Video_1st), Income_Type.VIDEO_X2);
            GameController.controller.diamond += RemoteCfg.GetInt(RemoteCfg.Key.Diamond_Video_1st);
        }
    }
    /// <summary>
    /// Local songs open no leaderboard, and no second board opens while a BoardManager instance
    /// already exists.
    /// </summary>
    public void Rank_Click() {
        string path = CoreData.instance.GetCurrentSong().path;
        if (!RemoteFilesData.instance.IsLocalSong(path)) {
            SoundManager.instance.PlayGameButton();
            if (BoardManager.instance == null) {
                BoardManager bm = Util.ShowPopUp("LeaderBoard").GetComponent<BoardManager>();
                string boardId = Util.SongToBoardId(path);
                bm.SetupBoard(boardId, CoreData.GetBestScore(path));
            }
        }
    }
    /// <summary>
    /// Each label rises by its final value per second, so it reaches that value in about one second
    /// whatever its size. Example: score 200 at 60 fps adds about 3.3 per frame. After that the
    /// exact value is shown, and the diamond count resumes if bonuses raise the total.
    /// </summary>
    private void Update() {
        if (scoreUpdate < score) {
            scoreUpdate += Time.deltaTime * score;
            scoreText.text = Mathf.Round(scoreUpdate).ToString();

        } else {
            scoreText.text = score.ToString();
        }
        if (diamondUpdate < GameController.controller.diamond) {
            diamondUpdate += Time.deltaTime * GameController.controller.diamond;
            diamondText.text = "+" + Mathf.Round(diamondUpdate).ToString();
        } else {
            diamondText.text = "+" + GameController.controller.diamond.ToString();
        }
    }
    /// <summary>
    /// The coroutine waits 0.5 s and then handles each earned star in turn. t falls from 1 to 0 at
    /// 3 per second (about 0.33 s), and the scale is defaultCurve(t) times 13 on x and y. The star
    /// then settles at scale 1, shakes the screen and plays a sound. A star level above oldStars
    /// also pays a bonus; example: oldStars 1 and stars 3 pay it twice.
    /// </summary>
    private IEnumerator MakeStarEffect() {
        yield return new WaitForSeconds(0.5f);
        Vector3 scale = new Vector3(1, 1, 0);
        float t;
        if (stars >= 1) {
            star1.SetActive(true);
            t = 1;
            while (t > 0) {
                star1.transform.localScale = Configuration.instance.defaultCurve.Evaluate(t) * 13 * scale;
                t -= Time.deltaTime * 3;
                yield return null;
            }
            star1.transform.localScale = scale;
            MakeCameraEffect();
            SoundManager.instance.PlayStar();
            if (oldStars < 1) {
                UpdateDiamondStarBonus();
            }
        }
        if (stars >= 2) {
            star2.SetActive(true);
            t = 1;
            while (t > 0) {
                star2.transform.localScale = Configuration.instance.defaultCurve.Evaluate(t) * 13 * scale;
                t -= Time.deltaTime * 3;
                yield return null;
            }
            star2.transform.localScale = scale;
            MakeCameraEffect();
            SoundManager.instance.PlayStar();
            if (oldStars < 2) {
                UpdateDiamondStarBonus();
            }
        }
        if (stars >= 3) {
            star3.SetActive(true);
            t = 1;
            while (t > 0) {
                star3.transform.localScale = Configuration.instance.defaultCurve.Evaluate(t) * 13 * scale;
                t -= Time.deltaTime * 3;
                yield return null;
            }
            star3.transform.localScale = scale;
            MakeCameraEffect();
            SoundManager.instance.PlayStar();
            if (oldStars < 3) {
                UpdateDiamondStarBonus();
            }
        }
        // Ad-free players get the total doubled after the star bonuses. Example: 10 collected plus
        // two bonuses of 5 makes 20, which becomes 40.
        if (Configuration.instance.isNoAds) {
            TopBar.instance.UpdateDiamond(GameController.controller.diamond, Income_Type.NONE);
            GameController.controller.diamond += GameController.controller.diamond;
            diamondText.text = "+" + GameController.controller.diamond.ToString();
        }
        yield return new WaitForSeconds(0.5f);
        CheckAchievements();
    }
    /// <summary>
    /// The Diamond_StarBonus value is added to the run total and reported to the top bar as star
    /// income.
    /// </summary>
    private void UpdateDiamondStarBonus() {
        int Diamond_StarBonus = RemoteCfg.GetInt(RemoteCfg.Key.Diamond_StarBonus);
        TopBar.instance.UpdateDiamond(Diamond_StarBonus, Income_Type.COLLECT_STARS);
        GameController.controller.diamond += Diamond_StarBonus;
        diamondText.text = "+" + GameController.controller.diamond.ToString();
    }
    void MakeCameraEffect() {
        Vector3 shakeAmt = new Vector3(0.1f, 0.1f, 0);
        // The whole result UI is shaken by 0.1 on x and y for 0.1 s.
        iTween.ShakePosition(gameObject, shakeAmt, 0.1f);
    }
    //  next song or play again if possible
    public void NextSong_Click() {
        // The visible play button decides between playing an already open song and unlocking it.
        if (unlockSongPlay.activeSelf) {
            NextSongPlay();
        } else {
            NextSongUnlock();
        }
    }

    /// <summary>
    /// Three states come from which button is visible: Play selects the ball and replays, Purchase
    /// buys it, and any other state requests a reward video.
    /// </summary>
    public void NextBall_Click() {
        SoundManager.instance.PlayGameButton();
        if (unlockBall.transform.Find("Btn/Play").gameObject.activeSelf == true) {
            CoreData.SetSelectedBall(selectedBallID);
            Ball.b.mr.sharedMaterial = Util.GetBallMaterial(CoreData.GetSelectedBall());
            Replay();
        } else if (unlockBall.transform.Find("Btn/Purchase").gameObject.activeSelf == true) {
            // Check if diamond is enough
            if (CoreData.instance.GetDiamonds() >= RemoteCfg.GetInt(RemoteCfg.Key.Price_Ball)) {
                // The price is passed as a negative amount to report the spend.
                TopBar.instance.UpdateDiamond(-RemoteCfg.GetInt(RemoteCfg.Key.Price_Ball), Income_Type.NONE);
                CoreData.SetOpenBall(selectedBallID, 0, true);
                unlockBall.transform.Find("Btn/Play").gameObject.SetActive(true);
                unlockBall.transform.Find("Btn/Purchase").gameObject.SetActive(false);
                AnalyticHelper.ScreenResult("BallUnlock_Diamond");
                Util.GoToGamePlay(null);
            } else {
                Util.ShowNeedMore(RemoteCfg.GetInt(RemoteCfg.Key.Price_Ball), VIDEOREWARD.UNLOCKBALL);
            }
        } else {
            AdsManager.instance.ShowRewardAds(VIDEOREWARD.UNLOCKBALL, null, null, true);
            AnalyticHelper.ScreenResult("BallUnlock_Video");
        }
    }

    //  next song but locked
    public void NextSongUnlock() {
        if (nextSong != null) {
            SONGTYPE st = CoreData.GetSongType(nextSong.path, nextSong.type);
            if (st == SONGTYPE.VIDEO) {
                SoundManager.instance.PlayGameButton();
                AdsManager.instance.ShowRewardAds(VIDEOREWARD.UNLOCKSONG, current.name, null, true);

                AnalyticHelper.ScreenResult("SongUnlock_Video");
            } else {
                // The price is checked against the live balance; if it is too low, a prompt for
                // the missing amount is shown instead.
                if (CoreData.instance.GetDiamonds() >= nextSong.diamonds) {
                    CoreData.instance.SetOpenSong(nextSong.path, nextSong.diamonds, true);
                    unlockSongPlay.SetActive(true);
                    unlockSongPrice.transform.parent.gameObject.SetActive(false);
                    unlockSongDesc.text = LocalizationManager.instance.GetLocalizedValue("SONG_UNLOCKED");
                    AnalyticHelper.ScreenResult("SongUnlock_Diamond");
                    Util.GoToGamePlay(nextSong.path);
                } else {
                    Util.ShowNeedMore(nextSong.diamonds, VIDEOREWARD.UNLOCKSONG);
                }
            }
        }
    }
    public void NextBall_VideoCompleted() {
        // The guard keeps a video completion from opening a ball when no offer was set up.
        if (selectedBallID >= 0) {
            CoreData.SetOpenBall(selectedBallID, 0, true);
            unlockBall.transform.Find("Btn/Play").gameObject.SetActive(true);
            unlockBall.transform.Find("Btn/Video").gameObject.SetActive(false);
            Util.GoToGamePlay(null);
        }
    }
    public void NextSong_VideoCompleted() {
        if (nextSong != null) {
            string path = nextSong.path;
            // A video-unlocked song is opened with a cost of 0.
            CoreData.instance.SetOpenSong(path, 0, true);
            unlockVideo.SetActive(false);
            unlockSongPlay.SetActive(true);
            unlockSongDesc.text = LocalizationManager.instance.GetLocalizedValue("SONG_UNLOCKED");
            Util.GoToGamePlay(path);
        }
    }
    public void NextSongPlay() {
        SoundManager.instance.PlayGameButton();
        // This relies on ShowNextSong having set nextSong.
        Util.GoToGamePlay(nextSong.path);
    }
    public void Replay() {
        // retry is raised before the analytics call, so the first replay reports 1.
        retry += 1;
        SoundManager.instance.PlayGameButton();
        GameController.controller.GamePrepare();

        AnalyticHelper.Song(SONG_STATUS.song_start, Spawner.s.song, 0, retry, SONG_PLAY_COST.Free);
        // Disabling the object triggers OnDisable, which hides the stars while effect is true.
        gameObject.SetActive(false);
        AnalyticHelper.ButtonClick(FIRE_EVENT.Button_Replay);
    }
    public void Back() {
        // Tutorial finish analytics are sent only during the tutorial, and the flag is cleared on
        // every Back.
        if (Configuration.instance.isTutorial) {
            string path = CoreData.instance.GetCurrentSong().path;
            AnalyticHelper.Tutorial("tutorial_finish", AnalyticHelper.instance.playDuration, CoreData.GetBestScore(path), CoreData.GetBestStars(path), PlayerPrefs.GetInt("revive", 0), retry);
        }
        Configuration.instance.isTutorial = false;
        SoundManager.instance.PlayGameButton();

        //  back to menu
        AnalyticHelper.ButtonClick(FIRE_EVENT.Button_Menu);

        Util.GoToHome();
    }

    //  share facebook twitter
    public void Share() {
        // Sharing works only once the score count-up has finished.
        if (scoreUpdate >= score) {
            AnalyticHelper.ButtonClick(FIRE_EVENT.Button_Share);
            // Clearing effect means a later enable or disable of this object skips the setup and
            // star hiding.
            effect = false;
            SoundManager.instance.PlayGameButton();

            StartCoroutine(TakeSSAndShare());
            AnalyticHelper.Share(CoreData.instance.GetCurrentSong());
        }
    }
    private IEnumerator TakeSSAndShare() {
        // The capture waits for the end of the frame so ReadPixels captures the fully drawn
        // screen.
        yield return new WaitForEndOfFrame();

        string fileName = "screenshot.png";

        try {
            Texture2D ss = new Texture2D(Screen.width, Screen.height, TextureFormat.RGB24, false);
            ss.ReadPixels(new Rect(0, 0, Screen.width, Screen.height), 0, 0);
            ss.Apply();

            // The PNG is written to the temporary cache under one fixed name, so each share
            // overwrites the last file.
            string filePath = System.IO.Path.Combine(Application.temporaryCachePath, fileName);
            System.IO.File.WriteAllBytes(filePath, ss.EncodeToPNG());

            // To avoid memory leaks
            Destroy(ss);

            // The hashtag is the product name with its spaces removed.
            string shareMessage = "What an awesome trending music game! \nVery funny, exicting, and challenge!\nCheck it Out! 👉" + Application.productName + "👈 \n#" + Application.productName.Replace(" ", string.Empty);
            shareMessage = shareMessage + " \n" + Util.GetAppUrl();

            new NativeShare().AddFile(filePath).SetSubject(Application.productName).SetText(shareMessage).Share();
        } catch (System.Exception e) {
            // Any failure in capture, file writing or sharing is shown to the player as a message.
            Util.ShowMessage("Error: " + e.ToString());
        }
    }
    void Start() {
        // The share button is hidden at start.
        shareButton.gameObject.SetActive(false);
    }

}

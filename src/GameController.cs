/*
 * Holds the run state: a static controller reference, a LIVE/DIE status that Update uses to choose
 * OnGame or OffGame, and a list of GameSubscriber objects that get lifecycle callbacks through
 * callEvent. While DIE, subscribers get offGame, and a click below the top tenth of the screen
 * calls GameStart. While LIVE, subscribers get onGame at normal time scale, and GameInput steers
 * the ball by drag distance. GameStop opens either the continue screen or game over. GameContinue
 * counts revivals. Pause freezes time and audio, and Resume goes through the pause UI.
 */
using System.Collections;
using System;
using UnityEngine;
using UnityEngine.UI;
public enum GameStatus
{
    LIVE,
    DIE
}

public class GameController : MonoBehaviour
{
    [HideInInspector] public GameStatus game;
    [HideInInspector] public int score;
    [HideInInspector] public int diamond;
    [HideInInspector] public int perfectCountMax;
    [HideInInspector] public int replayCount;
    [HideInInspector] public int stars;
    [HideInInspector] public float pauseTime;
    float destination;
    public static GameController controller;
    public ParticleSystem streakPs;
    public ArrayList gameSubcribers;
    DateTime playTime;

    void Awake()
    {
        gameSubcribers = new ArrayList();
        controller = this;
        Input.multiTouchEnabled = false;
    }
    /// <summary>
    /// Subscribers are called in the order they were added. Adding one during a callback changes
    /// the ArrayList while it is being enumerated, which throws.
    /// </summary>
    public delegate void EventCall(GameSubscriber s);
    public void callEvent(EventCall call)
    {
        foreach (GameSubscriber s in gameSubcribers)
        {
            call(s);
        }
    }
    public void addSubcriber(GameSubscriber s)
    {
        gameSubcribers.Add(s);
    }

    void Start()
    {
        controller = this;
        // Preparation only runs if the audio SDK is ready; otherwise a localized error is shown.
        // In both cases the song_start event is still logged.
        if(SuperpoweredSDK.instance.IsReady())
        {
            GamePrepare();
        }
        else
        {
           Util.ShowMessage(LocalizationManager.instance.GetLocalizedValue("CANT_LOAD_SONG"));
        }
        // analytic
        AnalyticHelper.Song(SONG_STATUS.song_start, Spawner.s.song, 0, 0, SONG_PLAY_COST.None);
        if(Configuration.instance.isTutorial)
        {
            AnalyticHelper.Tutorial("tutorial");
            AnalyticHelper.Tutorial("tutorial_start");
        }
    }

    void Update()
    {
        if (game == GameStatus.LIVE)
        {
            OnGame();
        }
        else
        {
            OffGame();
        }
    }

    /// <summary>
    /// Resets per-run counters and sets DIE, so Update waits in OffGame for the first tap.
    /// </summary>
    public void GamePrepare()
    {
        score = 0;
        diamond = 0;
        stars = 0;
        game = GameStatus.DIE;
        ToggleOverlay(true);
        UIController.ui.gameui.SetActive(true);
        if(TopBar.instance != null) TopBar.instance.GamePrepare();
        Spawner.s.gamePrepare();
        UIController.ui.gamePrepare();
        if (streakPs != null)
        {
            streakPs.Clear();
            streakPs.Stop();
            // A particle system named Snow keeps playing before the run starts; any other one
            // waits for GameStart.
            if (streakPs.name == "Snow")
            {
                streakPs.Play();
            }
        }

        // load ad for restart game
        Configuration.loadAd(0);

    }

    /// <summary>
    /// Each of the three pieces is toggled only if it exists.
    /// </summary>
    public void ToggleOverlay(bool enable)
    {
        if (Spawner.s.followCamera.GetComponent<Follow>().overlay != null)
        {
            Spawner.s.followCamera.GetComponent<Follow>().overlay.SetActive(enable);
        }

        if(Spawner.s.roadOverlay != null)
        {
            Spawner.s.roadOverlay.gameObject.SetActive(enable);
        }

        if (Spawner.s.groundParts.Count > 0)
        {
            Spawner.s.groundParts[0].transform.parent.gameObject.SetActive(enable);
        }
    }
    public void GameStart()
    {
        // This timestamp is what GameStop measures play duration from.
        playTime = DateTime.Now;

        game = GameStatus.LIVE;
        callEvent(delegate (GameSubscriber s)
        {
            s.gameStart();
        });
        Ball.b.RunBall();
        Spawner.s.blockList[0].Hit(0);
        if (streakPs != null)
        {
            streakPs.Play();
        }
        // PlayCount only rises while replayCount is zero.
        if (replayCount == 0)
        {

            PlayerPrefs.SetInt("PlayCount", PlayerPrefs.GetInt("PlayCount", 0) + 1);
        }
    }

    public void GameContinue(SONG_PLAY_COST cost)
    {
        // replayCount is raised before logging, so the revival event carries the new count.
        replayCount++;

        AnalyticHelper.Song(SONG_STATUS.song_revival, Spawner.s.song, Spawner.s.savedMusicTime, replayCount, cost);

        UIController.ui.gameui.SetActive(true);
        // Subscribers get gameContinue only while the game is in DIE.
        if (game == GameStatus.DIE)
        {
            callEvent(delegate (GameSubscriber s) {
                s.gameContinue();
            });
        }
    }

    public void GameStop()
    {
        game = GameStatus.DIE;

        // The continue screen needs all three: revivals left, the minimum score reached, and
        // either ads on or enough diamonds for the price. E.g. with MaxReborn 1, the first death
        // has replayCount 0 and qualifies, but after one revival it does not.
        if (replayCount < RemoteCfg.GetInt(RemoteCfg.Key.Reborn_MaxReborn) && score >= RemoteCfg.GetInt(RemoteCfg.Key.Reborn_MinScore)  &&
            (!Configuration.instance.isNoAds || CoreData.instance.GetDiamonds() >= UIController.ui.continueui.GetComponent<ContinueUI>().GetContinuePrice()))
            UIController.ui.continueui.SetActive(true);
        else
        {
            if(Configuration.isAdAvailable())
            {
                Configuration.SetTutorialAdOn();
            }
            UIController.ui.gameover.SetActive(true);
        }
        callEvent(delegate (GameSubscriber s)
        {
            s.gameOver();
        });
        // Adds the seconds since the last start or stop to the total, then resets the mark so no
        // time is counted twice.
        AnalyticHelper.instance.playDuration += (float)(DateTime.Now - playTime).TotalSeconds;
        playTime = DateTime.Now;
    }
    void OnGame()
    {
        // Skipped while paused at timeScale 0.
        if (Mathf.Approximately(Time.timeScale, 1))
            callEvent(delegate (GameSubscriber s)
            {
                s.onGame();
            });

        GameInput();
    }
    Vector2 pos;
    float centerX;
    void OffGame()
    {
        // Tracks the pointer while waiting, so no stale anchor is left from the last run.
        pos = Input.mousePosition;
        centerX = 0;
        callEvent(delegate (GameSubscriber s)
        {
            s.offGame();
        });
        if (Input.GetMouseButtonDown(0) && UIController.ui.gameui.activeSelf && SongDetails.instance == null)
        {
            // Mouse y counts from the bottom, so on a 1920-pixel screen a click must be below
            // 1728.
            if (Input.mousePosition.y < Screen.height * 0.9f)
            {
                GameStart();
            }
        }
    }
    void GameInput()
    {
        // A press anchors the drag on the pointer and the ball's x, and closes an open pause menu.
        // In tutorial mode, letting go pauses.
        if (Input.GetMouseButtonDown(0))
        {
            pos = Input.mousePosition;
            centerX = Ball.b.transCache.position.x;
            Resume();
        }
        else if (Configuration.instance.isTutorial && Input.GetMouseButtonUp(0))
        {
            Pause();
        }

        if (Mathf.Approximately(Time.timeScale, 1))
        {
            if (Input.GetMouseButton(0))
            {
                // The target is the anchor plus the drag as a fraction of screen width times
                // FingerSpeed. E.g. a 540 px drag on a 1080 px screen with FingerSpeed 4 aims 2
                // units right.
                destination = centerX + (Input.mousePosition.x - pos.x) * RemoteCfg.GetFloat(RemoteCfg.Key.FingerSpeed) / Screen.width;
            }
            // The ball covers part of the remaining gap each frame, divided by FingerSensitivity
            // and scaled by its timeScale and bmp / 100, so it eases toward the target.
            float delta = Ball.b.timeScale * (destination - Ball.b.transCache.position.x) / RemoteCfg.GetFloat(RemoteCfg.Key.FingerSensitivity);
            delta *= Spawner.s.bmp / 100;
            Ball.b.transCache.position += Vector3.right * delta;
            // Rolls the ball forward in step with jump progress and yaws it by the sideways step.
            Ball.b.transCache.Rotate(Vector3.right * Ball.b.forwardSpeed * (Spawner.s.GetCurrentJumpTime(false) / Spawner.s.jumpTime) + Vector3.up * delta * 2);
        }
    }
    public void Resume()
    {
        if (UIController.ui.pauseui.gameObject.activeSelf)
        {
            UIController.ui.pauseui.Resume();
        }
    }
    public void Pause()
    {
        if (Mathf.Approximately(Time.timeScale, 1))
        {
            // Only pauses while the ball is above block height. It stores the audio position in
            // pauseTime before freezing time.
            if (Ball.b.transCache.position.y > Spawner.s.blockPosition.y)
            {
                SuperpoweredSDK.instance.SmoothPause(0.5f, true);
                pauseTime = SuperpoweredSDK.instance.GetPosition();
                Time.timeScale = 0;
                UIController.ui.pauseui.gameObject.SetActive(true);
                // The pause title stays visible only in tutorial mode.
                if (!Configuration.instance.isTutorial) UIController.ui.pauseui.pauseTitle.SetActive(false);
            }
        }
    }

	private void OnApplicationPause(bool pauseStatus)
	{
		// Moving the app to the background during a live run goes through the same Pause checks.
		if (pauseStatus == true && game == GameStatus.LIVE)
		{
			Pause ();
		}
	}
}

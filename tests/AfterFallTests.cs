/*
 * Drives whole rounds through host commands and checks what follows a fall: continuing with
 * diamonds or a video, the results screen with best score and star bonus, reward videos, unlocking
 * the next song, achievement rewards and the NeedDiamonds popup. Round prepares or reuses a data
 * directory, relaunches into GamePlay and sets a known diamond balance. Fall then steers the ball
 * off the tiles and forces the score, stars and diamonds, so the expected totals can be computed.
 * The engine state is static and shared, so each test begins with Round, and Fall must follow it
 * because it needs a LIVE game.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

// After a fall: continue, results, ads and achievements.
public class AfterFallTests
{
    // A later launch (the intro done) in the round of Trap Hip Hop with `diamonds`.
    static string Round(int diamonds, string dir = null)
    {
        // A null dir means a first launch: a new directory is started once so PlayerPrefs can be
        // seeded before the relaunch. A given dir keeps its saved progress, such as best scores
        // and claimed achievements.
        if (dir == null)
        {
            dir = Launch.NewDir();
            Host.Start(dir);
            PlayerPrefs.SetInt("intro", 0);
            // Each ball id from 1 to InitScene.balls is wrapped in commas and joined; with 3 balls
            // the string is ",1,,2,,3,".
            PlayerPrefs.SetString("balls", string.Concat(Enumerable.Range(1, InitScene.balls).Select(i => "," + i + ",")));
        }
        // The relaunch makes the game read the seeded prefs the way a later launch would.
        Launch.Again(dir);
        Util.GoToGamePlay("TrapHipHop.mp3");
        // Three seconds lets the scene load before its name is checked.
        Host.Command("seconds 3");
        Assert.Equal("GamePlay", Engine.sceneName);
        // The balance is set once the round is up, so every expected total below starts from this
        // value.
        CoreData.instance.SetDiamonds(diamonds);
        return dir;
    }

    // The ball hops (the finger held still) up to `score` (set if it takes over 10 s), `stars` and `diamond`
    // picked up (set), no perfect streak kept; then the finger drags it off the tiles.
    static void Fall(int score, int stars = 0, int diamond = 0)
    {
        // The press at x=540 starts the round and keeps a still finger under the ball.
        Host.Command("press 540 900");
        // Steps one frame at a time and stops at whichever comes first: 600 frames (the 10 s cap),
        // the target score, or the game leaving LIVE.
        for (int i = 0; i < 600 && GameController.controller.score < score && GameController.controller.game == GameStatus.LIVE; i++)
            Host.Command("frames 1");
        // These are set whatever was reached, so a slow run still ends with the exact score, stars
        // and diamonds. A zero perfectCountMax keeps any streak out of the results.
        GameController.controller.score = score;
        GameController.controller.stars = stars;
        GameController.controller.diamond = diamond;
        GameController.controller.perfectCountMax = 0;
        // Dragging to x=1080 takes the ball off the tiles; frames then run until the game leaves
        // LIVE, again capped at 600.
        Host.Command("move 1080 900");
        for (int i = 0; i < 600 && GameController.controller.game == GameStatus.LIVE; i++)
            Host.Command("frames 1");
        // The release comes last so no touch is still held on the screens that follow.
        Host.Command("release");
    }

    [Fact]
    public void ContinueSpendsTheRebornPriceAndPlaysOnFromTheSavedMusic()
    {
        Round(60);
        Fall(12);
        Assert.True(UIController.ui.continueui.activeSelf);
        Assert.Contains("Diamond/Price: -50", Host.Command("show"));
        Host.Command("click ContinueUI.ButtonDiamond_Click");
        // 60 diamonds minus the 50 price shown leaves 10.
        Assert.Equal(10, CoreData.instance.GetDiamonds());
        Assert.False(UIController.ui.continueui.activeSelf);
        Assert.True(UIController.ui.gameui.activeSelf);
        // A continue counts as replay 1; the reborn price is chosen by this count.
        Assert.Equal(1, GameController.controller.replayCount);

        // Read before play resumes. The music must restart within 0.1 s after this saved time, not
        // from the song's start.
        float saved = Spawner.s.savedMusicTime;
        Host.Command("seconds 2");      // the tiles fly in
        Host.Command("press 540 900");
        Assert.Equal(GameStatus.LIVE, GameController.controller.game);
        Assert.InRange(SuperpoweredSDK.instance.GetPosition(), saved, saved + 0.1f);
        Host.Command("seconds 2");
        // The fall came at 12, so two more seconds of hops must raise the score, up to at most 20.
        Assert.InRange(GameController.controller.score, 13, 20);      // the round goes on
    }

    [Fact]
    public void ResultsCountTheScoreKeepTheBestAndGiveTheStarBonus()
    {
        // The directory is kept so the second half relaunches with this round's best score and
        // stars.
        string dir = Round(100);
        // Score 16, two stars and 12 diamonds picked up.
        Fall(16, 2, 12);
        Host.Command("seconds 5");      // the countdown runs out
        string show = Host.Command("show");
        Assert.Contains("GameCompleted/Score: 16", show);
        Assert.Contains("GameCompleted/BestScore: 16", show);
        Assert.Contains("GameCompleted/Rank: --", show);
        Assert.Contains("GameCompleted/Diamonds/Text: +14", show);      // 12 picked up, a star bonus for each new star
        Assert.True(UIController.ui.gameover.GetComponent<GameCompletedUI>().star2.activeSelf);
        Assert.Equal(100 + 14 + 10, CoreData.instance.GetDiamonds());   // and STARS_1 reached

        Host.Command("click GameCompletedUI.Rank_Click");
        Assert.Contains("LeaderBoard(Clone)/BestScore: 16", Host.Command("show"));
        Host.Command("key Escape");
        // Escape must destroy the leaderboard, leaving its instance null.
        Assert.True(BoardManager.instance == null);

        Host.Command("click GameCompletedUI.Replay");
        Assert.False(UIController.ui.gameover.activeSelf);
        // Replay hides the results and resets the score to 0 at once.
        Assert.Equal(0, GameController.controller.score);

        Round(0, dir);              // a new launch: a lower score keeps the best, no new star, no bonus
        Fall(12, 2);
        Host.Command("seconds 5");
        show = Host.Command("show");
        Assert.Contains("GameCompleted/Score: 12", show);
        Assert.Contains("GameCompleted/BestScore: 16", show);
        Assert.Equal(16, CoreData.GetBestScore("TrapHipHop.mp3"));
        // It started at 0 and nothing was added. The two stars were already held, so there is no
        // bonus, and the 12 keeps the best at 16.
        Assert.Equal(0, CoreData.instance.GetDiamonds());

        Host.Command("click GameCompletedUI.Share");
        Host.Command("frames 2");
        string png = Path.Combine(Application.temporaryCachePath, "screenshot.png");
        // The first four bytes must be the PNG signature, showing that a real image was written
        // two frames after Share.
        Assert.Equal(new byte[] { 0x89, (byte)'P', (byte)'N', (byte)'G' }, File.ReadAllBytes(png)[..4]);
        Assert.Contains(png, NativeShare.lastShared.files);

        // Set just before Back, to check that leaving the results ends the tutorial and logs
        // tutorial_finish.
        Configuration.instance.isTutorial = true;
        Host.Command("click GameCompletedUI.Back");
        Host.Command("seconds 3");
        Assert.Equal("Home", Engine.sceneName);
        Assert.False(Configuration.instance.isTutorial);
        Assert.Contains(Engine.log, l => l.Contains("tutorial_finish"));
    }

    [Fact]
    public void RewardVideosGrantWhatWasAskedForOnce()
    {
        Round(30);
        // With Ad_MaxGamesBetweenFS at 1, an interstitial is allowed after every game; the final
        // check shows that a recent reward video still holds it back.
        RemoteCfg.instance.RemoteDict[RemoteCfg.Key.Ad_MaxGamesBetweenFS] = 1;
        Fall(12, 0, 12);
        Host.Command("click ContinueUI.ButtonVideo_Click");
        Assert.False(UIController.ui.continueui.activeSelf);
        Assert.Equal(1, GameController.controller.replayCount);
        // Continuing by video costs nothing: the balance stays at 30.
        Assert.Equal(30, CoreData.instance.GetDiamonds());

        Configuration.instance.OnShowAdSuccess("1");    // no request pending: nothing more
        Assert.Equal(1, GameController.controller.replayCount);

        Host.Command("seconds 2");
        Fall(14, 0, 12);
        Host.Command("seconds 5");
        // 30 plus the 12 diamonds of the round gives 42 once the results show.
        Assert.Equal(42, CoreData.instance.GetDiamonds());
        Host.Command("click GameCompletedUI.X2Diamond_Click");
        // Doubling adds the round's 12 again (54) and raises the round's diamond count to 24.
        Assert.Equal(54, CoreData.instance.GetDiamonds());
        Assert.Equal(24, GameController.controller.diamond);

        Assert.Contains(Engine.log, l => l.Contains("rad_click"));
        Assert.DoesNotContain(Engine.log, l => l.Contains("fad_impression"));     // too soon after a reward video
    }

    [Fact]
    public void NextSongUnlocksByDiamondsAndByVideo()
    {
        // 150 buys Unity, the next song, and leaves 50, so it costs 100 here.
        Round(150);
        RemoteCfg.instance.RemoteDict[RemoteCfg.Key.Ad_MaxGamesBetweenFS] = 1;
        Fall(12);
        Host.Command("seconds 5");
        Assert.Contains(Engine.log, l => l.Contains("fad_impression"));       // an interstitial each game
        Assert.Contains("UnlockSong/Name: Unity", Host.Command("show"));
        Host.Command("click GameCompletedUI.NextSong_Click");
        Assert.Equal(50, CoreData.instance.GetDiamonds());
        Host.Command("seconds 5");
        Assert.Equal("GamePlay", Engine.sceneName);
        Assert.Equal("Unity", Spawner.s.song.name);

        Fall(12);       // now Nightfall, a video song, is offered
        Host.Command("seconds 5");
        Assert.Contains("UnlockSong/Name: Nightfall", Host.Command("show"));
        Host.Command("click GameCompletedUI.NextSong_Click");
        // Nightfall, a video song, is opened and made the current song, and the balance stays at
        // 50.
        Assert.Equal(SONGTYPE.OPEN, CoreData.GetSongType("Nightfall.mp3", "VIDEO"));
        Assert.Equal("Nightfall.mp3", PlayerPrefs.GetString("current_song"));
        Assert.Equal(50, CoreData.instance.GetDiamonds());
    }

    [Fact]
    public void AchievementsGiveTheirRewardOnceAndOpenTheNewChallenge()
    {
        string dir = Round(0);
        // Score 100 on a zero balance, so all 20 diamonds after the results come from the
        // SCORE_100 reward.
        Fall(100);
        Host.Command("seconds 5");
        Assert.Equal(20, CoreData.instance.GetDiamonds());      // SCORE_100
        AchievementObj score100 = CoreData.instance.achievementList.Find(a => a.type == AchievementType.SCORE_100);
        Assert.Equal(AchievementStatus.RECEIVED, score100.status);
        Assert.Equal(AchievementStatus.LOCK, CoreData.instance.achievementList.Find(a => a.type == AchievementType.SCORE_250).status);

        // A relaunch on the same progress scores 100 again. SCORE_100 is already RECEIVED, so
        // nothing is paid twice.
        Round(0, dir);
        Fall(100);
        Host.Command("seconds 5");
        Assert.Equal(0, CoreData.instance.GetDiamonds());

        Assert.False(CoreData.CheckNewChallenge());
        // With Unlock_NewChallenge at 2 and Unity opened, CheckNewChallenge turns true.
        RemoteCfg.instance.RemoteDict[RemoteCfg.Key.Unlock_NewChallenge] = 2;
        CoreData.instance.SetOpenSong("Unity.mp3", 0);
        Assert.True(CoreData.CheckNewChallenge());
    }

    [Fact]
    public void RebornPriceFollowsTheReplayCountThenKeepsItsLastValue()
    {
        Round(0);
        // The remote price list by replay count: 0 gives 10, 1 gives 20, 2 gives 30, and every
        // count past the list repeats the last price, 30.
        RemoteCfg.instance.RemoteDict[RemoteCfg.Key.Reborn_Price] = "10,20,30";
        ContinueUI c = UIController.ui.continueui.GetComponent<ContinueUI>();
        int[] prices = new int[5];
        for (int i = 0; i < 5; i++)
        {
            // replayCount is set directly instead of playing rounds.
            GameController.controller.replayCount = i;
            prices[i] = c.GetContinuePrice();
        }
        Assert.Equal(new[] { 10, 20, 30, 30, 30 }, prices);
    }

    [Fact]
    public void NeedMoreHandsBackToTheContinueScreen()
    {
        Round(0);
        Fall(12);
        // With 0 diamonds, the diamond button opens NeedDiamonds asking for the 50 price instead
        // of continuing.
        Host.Command("click ContinueUI.ButtonDiamond_Click");
        Assert.Contains("NeedDiamonds(Clone)/Price: 50", Host.Command("show"));
        Host.Command("seconds 5");      // the countdown waits
        Assert.True(NeedDiamonds.instance != null);
        Host.Command("key Escape");
        Assert.True(NeedDiamonds.instance == null);
        // Escape closes the popup, and the gameover panel is active again.
        Assert.True(UIController.ui.gameover.activeSelf);

        Round(0);       // diamonds bought meanwhile: closing continues the round
        Fall(12);
        Host.Command("click ContinueUI.ButtonDiamond_Click");
        // Diamonds arrive while the popup is open. Closing takes 50 of the 70, leaving 20, and the
        // round continues as replay 1.
        CoreData.instance.SetDiamonds(70);
        Host.Command("click NeedDiamonds.Close");
        Assert.Equal(20, CoreData.instance.GetDiamonds());
        Assert.Equal(1, GameController.controller.replayCount);
        Assert.False(UIController.ui.gameover.activeSelf);
    }
}

/*
 * Drives the game screen through the test host: each test starts a fresh first launch, which opens
 * the tutorial song, changes prefs or remote config values, then sends touches and lets seconds
 * pass before reading the game's singletons. Game must run first, since Tile, SetX and Music read
 * the launched scene's spawner and audio.
 */
using UnityEngine;
using Xunit;

// Play a song (the ball, the tiles, the round's screens) and pause and resume.
public class PlayTests
{
    // The first launch: the tutorial song's game screen, ready for the first touch.
    static void Game(bool autoPlay = false, bool superpowered = true)
    {
        // A new data folder makes this a first launch, which the assert below expects to open
        // GamePlay.
        Host.Start(Launch.NewDir());
        PlayerPrefs.SetInt("isAutoPlay", autoPlay ? 1 : 0);
        PlayerPrefs.SetInt("IsSuperpowered", superpowered ? 1 : 0);
        Host.Command("seconds 5");
        Assert.Equal("GamePlay", Engine.sceneName);
    }

    static Platform Tile(int i)
    {
        return Spawner.s.blockList[i];
    }

    /// <summary>
    /// Only x changes, so the tile keeps its z, its place along the track, and only its sideways
    /// offset moves.
    /// </summary>
    static void SetX(int i, float x)
    {
        Tile(i).transform.position = Tile(i).transform.position.SetPositionX(x);
    }

    static float Music()
    {
        return SuperpoweredSDK.instance.GetPosition();
    }

    [Fact]
    public void AutoPlayRoundPlaysThroughTheSongIntoEndlessMode()
    {
        Game(true);
        Host.Command("press 540 900");
        Host.Command("seconds 10");
        int score = GameController.controller.score;
        // Ten seconds in, the score has passed 10; thirty more leave the round live with three
        // stars and more tiles spawned than the song has notes.
        Assert.True(score > 10);
        Host.Command("seconds 30");
        Assert.Equal(GameStatus.LIVE, GameController.controller.game);
        Assert.True(GameController.controller.score > score);
        Assert.Equal(3, GameController.controller.stars);
        Assert.True(Ball.b.endlessMode >= 1);
        Assert.True(Spawner.s.spawnCount > RemoteFilesData.instance.noteDatas.Count);
        // every landing on the centre: perfects, and the tiles grew with the streak
        Assert.Equal(GameController.controller.score, GameController.controller.perfectCountMax);
        Assert.True(Tile(0).sq.transform.localScale.x > RemoteCfg.GetFloat(RemoteCfg.Key.Tile_Size));
        // sped up at UpSpeedScore, the music with it
        Assert.Equal(RemoteCfg.GetFloat(RemoteCfg.Key.UpSpeedMax), Ball.b.timeScale);
        float music = Music();
        Host.Command("seconds 1");
        // At UpSpeedMax the music runs faster than real time, so one host second moves it 1.25 to
        // 1.35 seconds.
        Assert.InRange(Music() - music, 1.25f, 1.35f);
        string show = Host.Command("show");
        Assert.Contains("endless", show);
        Assert.Contains("tile ", show);
    }

    [Fact]
    public void TutorialReleasePausesAndATouchResumesFromThere()
    {
        Game();
        Host.Command("press 540 900");
        Host.Command("seconds 1.2");
        // Letting go during the tutorial pauses: time scale 0, the pause panel shown and pauseTime
        // within a few hundredths of the music.
        Host.Command("release");
        Assert.Equal(0, Time.timeScale);
        Assert.True(UIController.ui.pauseui.gameObject.activeSelf);
        float paused = GameController.controller.pauseTime;
        Assert.InRange(Music() - paused, -0.01f, 0.05f);
        float z = Ball.b.transCache.position.z;
        Host.Command("seconds 2");
        Assert.Equal(z, Ball.b.transCache.position.z);

        // A touch resumes from the same place: a second later the music is about one second past
        // pauseTime, and the ball has moved its speed times that time, within half a unit.
        Host.Command("press 540 900");
        Assert.Equal(1, Time.timeScale);
        Assert.False(UIController.ui.pauseui.gameObject.activeSelf);
        Host.Command("seconds 1");
        Assert.InRange(Music() - paused, 0.95f, 1.1f);
        Assert.Equal(z + Ball.b.GetBalLSpeed() * (Music() - paused), Ball.b.transCache.position.z, 0.5f);

        Host.Command("pause");
        Assert.Equal(0, Time.timeScale);
        Assert.Contains("paused", Host.Command("show"));
    }

    [Fact]
    public void WithoutSuperpoweredAPauseKeepsTheMusicStill()
    {
        // With IsSuperpowered 0 the other audio path plays, and a release must still stop it
        // within a second.
        Game(false, false);
        Host.Command("press 540 900");
        Host.Command("seconds 1.2");
        Assert.True(SuperpoweredSDK.instance.IsPlaying());
        Host.Command("release");
        Host.Command("seconds 1");
        Assert.False(SuperpoweredSDK.instance.IsPlaying());
    }

    [Theory]
    [InlineData(true)]
    [InlineData(false)]
    public void AStartBeforeTheSongHoldsTheMusicBackThatLong(bool superpowered)
    {
        Game(false, superpowered);
        // The latency is set half a second beyond the first note's appear time, so the music must
        // still be silent at 0.3 s and playing by 0.7 s, on both audio paths.
        RemoteCfg.instance.RemoteDict[RemoteCfg.Key.FixLatency] = -RemoteFilesData.instance.noteDatas[0].timeAppear - 0.5f;
        Host.Command("press 540 900");
        Host.Command("seconds 0.3");
        Assert.False(SuperpoweredSDK.instance.IsPlaying());
        Host.Command("seconds 0.4");
        Assert.True(SuperpoweredSDK.instance.IsPlaying());
    }

    [Fact]
    public void LandingsInsideTheHalfWidthScoreThePerfectWindowCountsAndOutsideIsAFall()
    {
        Game();
        // The second off-centre landing now shrinks the tiles.
        RemoteCfg.instance.RemoteDict[RemoteCfg.Key.Tile_BadTrigger] = 2;
        SetX(1, 1.5f);      // inside, not perfect
        SetX(2, -1.5f);     // inside, the second bad landing: the tiles shrink
        SetX(3, 0.3f);      // perfect
        SetX(4, 2.1f);      // inside the first width, outside the shrunk one
        Host.Command("press 540 900");
        Host.Command("seconds 5");
        Assert.Equal(3, GameController.controller.score);
        Assert.Equal(1, GameController.controller.perfectCountMax);
        // Shrunk to 4 to 4.2 wide, the tile's half-width is at most 2.1, so tile 4 at x 2.1 is a
        // fall after three scoring landings, one of them perfect.
        Assert.InRange(Tile(0).sq.transform.localScale.x, 4f, 4.2f);
        Assert.Equal(GameStatus.DIE, GameController.controller.game);
        Assert.False(Ball.b.gameObject.activeSelf);
        Assert.True(Spawner.s.savedMusicTime > 0);
        Assert.True(UIController.ui.gameover.activeSelf);   // score below Reborn_MinScore: no continue
    }

    [Fact]
    public void AFakeTileIsAFall()
    {
        Game();
        // Retagging the square turns the first landing into a fall with no score.
        Tile(1).sq.tag = "BlockClone";
        Host.Command("press 540 900");
        Host.Command("seconds 2");
        Assert.Equal(GameStatus.DIE, GameController.controller.game);
        Assert.Equal(0, GameController.controller.score);
    }

    [Fact]
    public void ASongWithoutNotesHopsOnItsBeats()
    {
        Game(true);
        // With no notes, reloading GamePlay makes the spawner lay tiles on the beats, one
        // Tile_Span apart.
        RemoteFilesData.instance.noteDatas.Clear();
        Engine.LoadScene("GamePlay");
        Host.Command("seconds 2");
        Assert.Equal(RemoteCfg.GetFloat(RemoteCfg.Key.Tile_Span), Tile(1).transform.position.z - Tile(0).transform.position.z, 3);
        Host.Command("press 540 900");
        Host.Command("seconds 5");
        Assert.Equal(GameStatus.LIVE, GameController.controller.game);
        Assert.InRange(GameController.controller.score, (int)(5 / Spawner.s.jumpTime) - 1, (int)(5 / Spawner.s.jumpTime));
    }
}

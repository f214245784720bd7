/*
 * Exercises the systems around play through host commands and the engine log: pay results sent as
 * platform messages, the music and sound switches, the sound pool channels, scheduled
 * notifications, analytics and attribution events, session counting, and the content tool that
 * fetches songs from a local server. Most checks read Engine.log lines, so tests either clear the
 * log or match by line prefix. Ends turns the matching lines into a short string for comparison.
 * Round plays a whole game up to the results, for tests that need the events of a finished round.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

// Purchases, music and sound settings, sound effects, analytics and notifications, the content tool.
public class ExtrasTests
{
    // A round of Trap Hip Hop: the finger held still, then dragged off the tiles, on to the results.
    static void Round()
    {
        Util.GoToGamePlay("TrapHipHop.mp3");
        Host.Command("seconds 3");
        Host.Command("press 540 900");
        Host.Command("seconds 3");
        Host.Command("move 1080 900");
        Host.Command("seconds 3");
        Host.Command("release");
        // Eight seconds covers the fall and the results countdown before gameover is checked.
        Host.Command("seconds 8");
        Assert.True(UIController.ui.gameover.activeSelf);
    }

    // The endings of the log lines that start with prefix, space separated.
    static string Ends(string prefix)
    {
        // Keeps log order. For example, lines "X_1" and "X_5" with prefix "X_" give "1 5", and no
        // matching line gives "".
        return string.Join(" ", Engine.log.Where(l => l.StartsWith(prefix)).Select(l => l.Substring(prefix.Length)));
    }

    // The Android side answering a pay request paid.
    static void Paid(string payId)
    {
        // Sent by name, the way the platform side calls into the game; one frame then lets the
        // message be handled.
        Engine.UnitySendMessage("Configuration", "OnPaySuccess", payId);
        Host.Command("frames 1");
    }

    static SONGTYPE Type(string path)
    {
        // Passes the song list's type for this path to CoreData.GetSongType.
        return CoreData.GetSongType(path, RemoteFilesData.instance.songList[path].type);
    }

    [Fact]
    public void PayRequestsAreAnsweredUnpaidAndGrantNothing()
    {
        Launch.Home(() => PlayerPrefs.SetInt("diamonds", 30));
        Host.Command("click InAppPurchaser.BuyProduct 2");
        Host.Command("click SongList.Play Unity.mp3");
        // With no payment answer, both requests fail: pack 0 from the shop, and pay id 5 from
        // playing the locked Unity song. Diamonds, the lock and the ads flag stay unchanged.
        Assert.Contains("Activity: pay 0 not paid", Engine.log);
        Assert.Contains("OnPayFail=0", Engine.log);
        Assert.Contains("OnPayFail=5", Engine.log);
        Assert.Contains("diamonds: 30", Host.Command("show"));
        Assert.Equal(SONGTYPE.LOCK, Type("Unity.mp3"));
        Assert.Equal(0, PlayerPrefs.GetInt("noads"));
    }

    [Fact]
    public void EachPaidIdGrantsItsPurchaseAndPaysMadeWhileClosedGiveDiamonds()
    {
        Launch.Home(() => PlayerPrefs.SetInt("diamonds", 30));
        // Pay ids 0 to 3 add these packs in order.
        int[] packs = { 120, 250, 400, 800 };
        for (int i = 0; i < 4; i++)
        {
            int before = CoreData.instance.GetDiamonds();
            Paid(i.ToString());
            Assert.Equal(before + packs[i], CoreData.instance.GetDiamonds());
        }
        // The comma-separated ids 0 and 3 add 120 + 800 = 920, and the empty entry adds nothing.
        // The four packs before gave 30 + 1570.
        Configuration.AddExMoney("0,,3");
        Assert.Equal(30 + 1570 + 920, CoreData.instance.GetDiamonds());

        // Playing locked Unity first makes pay id 5 open exactly that song. Id 4 then opens
        // Sunrise, while Nightfall stays a video song.
        Host.Command("click SongList.Play Unity.mp3");
        Paid("5");
        Assert.Equal(SONGTYPE.OPEN, Type("Unity.mp3"));
        Assert.Equal(SONGTYPE.LOCK, Type("Sunrise.mp3"));
        Assert.False(SongList.instance.items["Unity.mp3"].transform.Find("Lock").gameObject.activeSelf);
        Paid("4");
        Assert.Equal(SONGTYPE.OPEN, Type("Sunrise.mp3"));
        Assert.Equal(SONGTYPE.VIDEO, Type("Nightfall.mp3"));
        Paid("-1");
        Assert.Equal(1, PlayerPrefs.GetInt("noads"));
    }

    [Fact]
    public void MusicAndSoundSettingsHoldAcrossRunsAndRuleTheRound()
    {
        string dir = Launch.Home();
        // Cleared so the channel sequence counts only this test's plays.
        Engine.log.Clear();
        for (int i = 0; i < 5; i++)
            Host.Command("click SoundManager.PlayStar");
        Assert.Equal("0 1 2 3 0", string.Join(" ", Engine.log.Where(l => l.StartsWith("SoundPool: play star.mp3")).Select(l => l.Split(' ')[5])));      // four channels in turn
        Host.Command("click Configuration.SetMusic false");
        Host.Command("click Configuration.SetSound false");

        // The relaunch shows that both switches were saved: the music plays at volume 0 and no
        // sound effect plays.
        Launch.Again(dir);
        Round();
        Assert.Contains(Engine.log, l => l.StartsWith("MusicPlay: play at ") && l.EndsWith(", volume 0"));
        Assert.DoesNotContain(Engine.log, l => l.StartsWith("SoundPool: play"));

        Host.Command("click Configuration.SetMusic true");
        Host.Command("click Configuration.SetSound true");
        Engine.log.Clear();
        Round();
        Assert.Contains(Engine.log, l => l.StartsWith("MusicPlay: play at ") && l.EndsWith(", volume 1"));
        Assert.Contains(Engine.log, l => l.StartsWith("SoundPool: play die.mp3"));
    }

    [Fact]
    public void EventsNotificationsAndAdminLog()
    {
        string dir = Launch.NewDir();
        Host.Start(dir);
        Host.Command("seconds 5");
        var n = UTNotifications.Manager.Instance.scheduled;
        // Four notifications, ids 1 to 4. They first fire after 1, 3, 6 and 9 days (86400 s each);
        // the first does not repeat and the rest repeat every 9 days.
        Assert.Equal("1 2 3 4", string.Join(" ", n.Select(x => x.id)));
        Assert.Equal("1 3 6 9", string.Join(" ", n.Select(x => x.triggerInSeconds / 86400)));
        Assert.Equal("0 9 9 9", string.Join(" ", n.Select(x => x.intervalSeconds / 86400)));
        Assert.Contains(Engine.log, l => l.StartsWith("Analytics: song_start song_id=TrapHipHop.mp3"));
        Assert.Contains(AnalyticHelper.queueData, e => e.Key == "song_start");      // Firebase is off: kept for later

        // In admin mode, events are logged as FirebaseEvent lines in place of Analytics song_
        // lines.
        PlayerPrefs.SetInt("IsAdmin", 1);
        Launch.Again(dir);
        Assert.DoesNotContain(Engine.log, l => l.StartsWith("UTNotifications: notification"));      // once only
        Round();
        foreach (string e in new[] { "song_start", "song_result", "screen" })
            Assert.Contains(Engine.log, l => l.StartsWith("FirebaseEvent: " + e + "{"));
        Assert.DoesNotContain(Engine.log, l => l.StartsWith("Analytics: song_"));

        Util.GoToHome();
        Host.Command("seconds 2");
        GameObject item = SongList.instance.items["Unity.mp3"];
        // Clicking notification 5 rebuilds the song list: the old Unity item is destroyed, and the
        // new list has one item per song.
        UTNotifications.Manager.Instance.NotificationClicked(5);
        Host.Command("frames 1");
        Assert.True(item == null);
        Assert.Equal(RemoteFilesData.instance.songList.Count, SongList.instance.items.Count);
        Assert.Contains("Analytics: Notifications_Click ID=5", Engine.log);
    }

    [Fact]
    public void AppsFlyerCountsAdsInBuckets()
    {
        Host.Start(Launch.NewDir());
        PlayerPrefs.SetInt("IsAdmin", 1);
        for (int i = 0; i < 17; i++)
            AppsFlyerInit.TrackAd(AppsFlyerInit.KEY.video_ads);
        for (int i = 0; i < 7; i++)
            AppsFlyerInit.TrackAdBanner(AppsFlyerInit.KEY.banner_ad_click);
        // Each count logs the smallest mark not below it: 1 for the first, 5 for the 2nd to 5th,
        // 10 up to the 10th and 15 up to the 15th, then N. Banner clicks stop at 5, then log N.
        Assert.Equal("1 5 5 5 5 10 10 10 10 10 15 15 15 15 15 N N", Ends("AppflyerEvent: video_ads_"));
        Assert.Equal("1 5 5 5 5 N N", Ends("AppflyerEvent: banner_ad_click_"));
        Assert.Equal(17, PlayerPrefs.GetInt("COUNT_video_ads"));
    }

    [Fact]
    public void EachLaunchAndEachReturnAfterHalfAnHourIsASession()
    {
        string dir = Launch.NewDir();
        Host.Start(dir);
        PlayerPrefs.SetInt("IsAdmin", 1);
        Host.Command("seconds 5");
        // The first launch opens session 1 without a new_session event.
        Assert.Equal(1, PlayerPrefs.GetInt("Session_ID"));
        Assert.Equal("", Ends("AppflyerEvent: new_session_"));
        Launch.Again(dir);
        Host.Command("pause");
        AnalyticHelper.instance.lastActiveTime = DateTime.Now.AddMinutes(-31);
        Host.Command("resume");
        Host.Command("pause");
        Host.Command("resume");
        // The relaunch logs session 2. Only the resume after 31 idle minutes adds session 3; the
        // quick pause and resume add nothing.
        Assert.Equal("2 3", Ends("AppflyerEvent: new_session_"));
        PlayerPrefs.SetInt("Session_ID", 10);
        Launch.Again(dir);
        // From Session_ID 10, the relaunch moves to 11 but logs N instead of the number.
        Assert.Equal("N", Ends("AppflyerEvent: new_session_"));
        Assert.Equal(11, PlayerPrefs.GetInt("Session_ID"));
    }

    [Fact]
    public void ContentToolListsTheServersSongsAndPlaysThemFromThere()
    {
        string dir = Launch.Home();
        string list = Path.Combine(dir, "content.json");
        // The content list path comes from this variable. It is cleared in finally so later tests
        // run without the content tool.
        Environment.SetEnvironmentVariable("PROGRAM_CONTENT_LIST", list);
        using (Server server = new Server())
        {
            server.files["Unity.mp3"] = Launch.Asset("Unity.mp3");
            server.files["Unity.mid"] = Launch.Asset("Unity.mid");
            // A single entry whose urlSong points at the local server; urlContent is empty.
            File.WriteAllText(list, "[{\"songName\":\"Hop Along\",\"singer\":\"Band\",\"urlSong\":\"" + server.url + "Unity.mp3\",\"urlContent\":\"\",\"lastUpdated\":\"2020-01-01\"}]");
            try
            {
                Host.Command("click HomeManager.ShowDevInfo");
                Host.Command("click DevInfo.ContentTool_Click");
                Host.Command("click DevInfo.Close");
                Assert.Contains("SongList/Container/1. Hop Along/Name: 1. Hop Along", Host.Command("show"));
                // Fetched songs are named by their position, so the first becomes 1.mp3.
                Assert.Equal("1.mp3", SongList.instance.items.Keys.Single());
                Host.Command("click SongList.Play 1.mp3");
                Host.Command("seconds 3");
                Assert.Equal("GamePlay", Engine.sceneName);
                Assert.Equal("1.mp3", CoreData.instance.GetCurrentSong().path);
                // The .mid served beside the mp3 is fetched as well, saved as 1.mid, and its notes
                // are loaded.
                Assert.Equal(server.files["Unity.mid"], File.ReadAllBytes(Path.Combine(dir, "1.mid")));
                Assert.True(RemoteFilesData.instance.noteDatas.Count > 0);

                Launch.Again(dir);      // content-tool mode holds: the list comes from the server again
                Assert.Equal("1.mp3", RemoteFilesData.instance.songList.Keys.Single());
                Assert.Contains("song: 1. Hop Along", Host.Command("show"));
            }
            finally
            {
                Environment.SetEnvironmentVariable("PROGRAM_CONTENT_LIST", null);
            }
        }
    }

    [Theory]
    [InlineData(null, "Content Tool Failed: 01 times\n Error: no content list at ")]
    [InlineData("[]", "Content Tool Load Empty Song")]
    public void ContentToolFailureShowsWhy(string content, string message)
    {
        string dir = Launch.Home();
        string list = Path.Combine(dir, "content.json");
        // A null content writes no file, giving the "no content list" failure; "[]" loads but
        // holds no songs. Either way the song list ends up empty.
        if (content != null)
            File.WriteAllText(list, content);
        Environment.SetEnvironmentVariable("PROGRAM_CONTENT_LIST", list);
        try
        {
            RemoteFilesData.instance.LoadSongWithContentTool();
        }
        finally
        {
            Environment.SetEnvironmentVariable("PROGRAM_CONTENT_LIST", null);
        }
        Assert.StartsWith(message, MessagePopup.instance.text.text);
        Assert.Empty(RemoteFilesData.instance.songList);
    }
}

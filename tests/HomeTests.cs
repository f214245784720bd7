/*
 * Covers the home screen through host commands: the daily gift day rules and its saved date, theme
 * order, the ball shop, importing mp3 files from a fake device storage, the developer panel and
 * its reset, and the back key going from popup to panel to quitting. Storage builds a storage root
 * of copied bundled mp3s and points Engine.storageRoots at it. Import walks the file selector by
 * clicks. Tests seed PlayerPrefs in the callback passed to Launch.Home.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

// The home screen: daily gift, ball shop, local songs, developer panel, back key.
public class HomeTests
{
    // A device storage root holding the given mp3 files (paths relative to it).
    static string Storage(params string[] files)
    {
        string root = Launch.NewDir();
        foreach (string file in files)
        {
            // Parent folders are made first so nested paths such as Music/Old/Two.mp3 can be
            // written.
            Directory.CreateDirectory(Path.GetDirectoryName(Path.Combine(root, file)));
            File.WriteAllBytes(Path.Combine(root, file), Launch.Asset("TrapHipHop.mp3"));
        }
        Engine.storageRoots = root;
        return root;
    }

    static void Import(string folder, string title)
    {
        Host.Command("click SongList.AddSong_Click");
        Host.Command("click FileSelectorItem.Item_Click " + folder);
        Host.Command("click FileSelectorItem.Item_Click " + title);
        Host.Command("click FileSelector.Confirm_Yes");
    }

    [Fact]
    public void DailyGiftGivesDayOneOnceADay()
    {
        Launch.Home(() => PlayerPrefs.SetInt("diamonds", 5));
        Assert.Contains("popups: DailyGift", Host.Command("show"));
        Assert.True(DailyGift.instance.claimBtn.activeSelf);
        Host.Command("click DailyGift.Claim");
        Host.Command("click DailyGift.Claim");
        // 5 at the start plus 20 for day one; the second claim adds nothing.
        Assert.Equal(25, CoreData.instance.GetDiamonds());
        Assert.False(DailyGift.instance.claimBtn.activeSelf);
        Assert.Equal(-1, DailyGift.GetActiveDay());
    }

    [Theory]
    [InlineData(1, -1, 2)]  // the next day: the next gift
    [InlineData(1, 0, -1)]  // the same day: nothing
    [InlineData(1, 1, -1)]  // a clock set back: nothing
    [InlineData(1, -3, 0)]  // a missed day: day 1 again
    [InlineData(4, -1, 0)]  // after day five: day 1 again
    public void DailyGiftActiveDay(int lastDay, int daysAgo, int day)
    {
        Host.Start(Launch.NewDir());
        // The last claimed day index and its date, daysAgo days from now, form the state
        // GetActiveDay reads. For example, (1, -1) means index 1 was claimed yesterday, so today
        // is index 2.
        Configuration.SetDailyGift(lastDay, DateTime.Now.AddDays(daysAgo).ToString());
        Assert.Equal(day, DailyGift.GetActiveDay());
    }

    [Fact]
    public void DailyGiftDateReadsTheSameAfterTheDeviceLocaleChanges()
    {
        CultureInfo culture = CultureInfo.CurrentCulture;
        try
        {
            Host.Start(Launch.NewDir());
            // Saved in the invariant format, then read under Thai culture, whose calendar and date
            // format differ, and again under en-US; both must give the same day.
            Configuration.SetDailyGift(1, DateTime.Now.AddDays(-3).ToString(CultureInfo.InvariantCulture));
            CultureInfo.CurrentCulture = new CultureInfo("th-TH");
            Assert.Equal(0, DailyGift.GetActiveDay());      // a missed day: day 1 again, saved as a day back
            CultureInfo.CurrentCulture = new CultureInfo("en-US");
            Assert.Equal(0, DailyGift.GetActiveDay());
        }
        finally
        {
            CultureInfo.CurrentCulture = culture;
        }
    }

    [Fact]
    public void ThemesKeepTheirShuffledOrderAndOneCanBeChosen()
    {
        Launch.Home(() => PlayerPrefs.SetInt("rc_Enable_NoelEvent", 0));
        int[] themes = CoreData.instance.GetThemeArray();
        Assert.Equal(Configuration.instance.totalThemes, themes.Length);
        // A second call returns the same array, not a new shuffle, and the order is saved as a
        // comma-joined string.
        Assert.Same(themes, CoreData.instance.GetThemeArray());
        Assert.Equal(string.Join(",", themes), PlayerPrefs.GetString("ThemeArray"));
        Assert.Equal("", Host.Command("click CoreData.SetSelectedTheme 3"));
        Assert.Equal(3, PlayerPrefs.GetInt("selected_theme"));
    }

    [Fact]
    public void DayFiveWinsASongToPlay()
    {
        Launch.Home(() =>
        {
            // Day index 3 claimed yesterday makes today day five. Five locked songs are added so
            // one of them can be won.
            Configuration.SetDailyGift(3, DateTime.Now.AddDays(-1).ToString());
            string song = "{\"type\":\"LOCK\",\"fullPath\":\"file://" + Application.dataPath + "/StreamingAssets/TrapHipHop.mp3\"}";
            PlayerPrefs.SetString("rc_Songs_MIDI", "{\"TrapHipHop.mp3\":{}," + string.Join(",", Enumerable.Range(1, 5).Select(i => "\"S" + i + ".mp3\":" + song)) + "}");
        });
        Host.Command("click DailyGift.Claim");
        // Exactly one of the added songs must now be saved as OPEN; the second claim then plays
        // it.
        string won = RemoteFilesData.instance.songList.Keys.Single(s => s != "TrapHipHop.mp3" && PlayerPrefs.GetString(s) == "OPEN");
        Host.Command("click DailyGift.Claim");
        Host.Command("seconds 3");
        Assert.Equal("GamePlay", Engine.sceneName);
        Assert.Equal(won, CoreData.instance.GetCurrentSong().path);
    }

    [Fact]
    public void BallShopBuysWithDiamondsOrVideo()
    {
        Launch.Home(() => PlayerPrefs.SetInt("diamonds", 30));
        Host.Command("click HomeManager.ShowBallList");
        Host.Command("click BallList.Click 3");
        Assert.True(BallList.instance.purchaseBtn.activeSelf);
        Host.Command("click BallList.PayDiamonds");
        Assert.True(NeedDiamonds.instance != null);
        Assert.False(CoreData.IsOpenBall(3));
        Host.Command("key Escape");
        CoreData.instance.SetDiamonds(80);
        // 80 minus the price leaves 30, so ball 3 costs 50. At 30 the same click opened
        // NeedDiamonds instead.
        Host.Command("click BallList.PayDiamonds");
        Assert.True(CoreData.IsOpenBall(3));
        Assert.Equal(30, CoreData.instance.GetDiamonds());
        Host.Command("click BallList.Click 6");
        Assert.True(BallList.instance.videoBtn.activeSelf);
        // Ball 6 is sold by video; watching it opens the ball and starts GamePlay.
        Host.Command("click BallList.PlayVideo");
        Host.Command("seconds 3");
        Assert.True(CoreData.IsOpenBall(6));
        Assert.Equal("GamePlay", Engine.sceneName);
    }

    [Fact]
    public void ImportsAnMp3AndPlaysIt()
    {
        string dir = Launch.Home(() => PlayerPrefs.SetInt("diamonds", 60));
        string storage = Storage("Music/One.mp3", "Music/Two.mp3");
        Import("Music", "One");
        Host.Command("seconds 3");
        string one = Path.Combine(storage, "Music", "One.mp3");
        Assert.Contains(Util.Base64Encode(one), File.ReadAllText(Path.Combine(dir, "songlocal.csv")));
        Assert.Equal("GamePlay", Engine.sceneName);
        Assert.Equal(one, CoreData.instance.GetCurrentSong().path);
        Assert.Equal(120, CoreData.instance.GetCurrentSong().bmp);
        Assert.Equal(60, CoreData.instance.GetDiamonds());      // the first one is free
        Assert.False(Configuration.FreeAddSongIsOn());

        Host.Command("key Escape");
        Host.Command("seconds 2");
        Host.Command("click SongList.AddSong_Click");
        string show = Host.Command("show");
        // The imported file drops out of the selector while Two stays listed. Up then goes back to
        // the parent folder.
        Assert.DoesNotContain("/Title: One\n", show);
        Assert.Contains("/Title: Two\n", show);
        Assert.True(SongList.instance.items.ContainsKey(one));
        Host.Command("click FileSelector.Up_Click");
        Assert.Contains("/Title: Music\n", Host.Command("show"));
    }

    [Theory]
    [InlineData(60, 3, 10)]     // then for diamonds
    [InlineData(40, 2, 40)]     // too few: by video
    public void ImportPriceByButtonType(int diamonds, int buttonType, int left)
    {
        Launch.Home(() =>
        {
            PlayerPrefs.SetInt("FreeAddSong", 0);
            PlayerPrefs.SetInt("diamonds", diamonds);
        });
        Storage("Music/One.mp3");
        Import("Music", "One");
        // With the free import used up, 60 diamonds lead to button type 3 and a payment of 50.
        // With 40, too few, type 2 plays a video and the 40 stays.
        Assert.Equal(buttonType, SongList.instance.buttonType);
        Assert.Equal(left, CoreData.instance.GetDiamonds());
    }

    [Fact]
    public void DebugFolderAddTakesEveryMp3()
    {
        Launch.Home(() => PlayerPrefs.SetInt("IsDebug", 1));
        string storage = Storage("Music/One.mp3", "Music/Old/Two.mp3");
        Host.Command("click SongList.AddSong_Click");
        // In debug mode, Folder_Add takes every mp3 under the folder, subfolders included, and
        // closes the selector.
        Host.Command("click FileSelectorItem.Folder_Add Music");
        Assert.True(FileSelector.instance == null);
        Assert.True(SongList.instance.items.ContainsKey(Path.Combine(storage, "Music", "One.mp3")));
        Assert.True(SongList.instance.items.ContainsKey(Path.Combine(storage, "Music", "Old", "Two.mp3")));
    }

    [Fact]
    public void DeveloperPanelSwitchesListsAndResets()
    {
        Launch.Home();
        Host.Command("click HomeManager.ShowDevInfo");
        Transform menu = DevInfo.instance.transform.Find("Window/Menu");
        // Each pair is a button name and its pref. A click flips the pref between 0 and 1 and
        // shows the Disable item once it is on, the Enable item once it is off.
        foreach (string[] s in new[] { new[] { "DebugMode", "IsDebug" }, new[] { "Superpowered", "IsSuperpowered" }, new[] { "AutoPlay", "isAutoPlay" }, new[] { "ContentTool", "IsContentTool" } })
        {
            int was = PlayerPrefs.GetInt(s[1]);
            Host.Command("click DevInfo." + s[0] + "_Click");
            Assert.Equal(1 - was, PlayerPrefs.GetInt(s[1]));
            Assert.Equal(was == 0, menu.Find(s[0] + "/Disable").gameObject.activeSelf);
            Assert.Equal(was == 1, menu.Find(s[0] + "/Enable").gameObject.activeSelf);
        }
        // After the toggles the balance reads 1000; ResetGame later brings it back to 15 and turns
        // debug off.
        Assert.Equal(1000, CoreData.instance.GetDiamonds());
        Host.Command("click DevInfo.ShowSetting_Click");
        string details = DevInfo.instance.transform.Find("Details/Scroll View/Viewport/Content/Text").GetComponent<UnityEngine.UI.Text>().text;
        // Every remote config key must appear in the settings text, followed by ": ".
        foreach (RemoteCfg.Key key in RemoteCfg.instance.RemoteDict.Keys)
            Assert.Contains(key + ": ", details);
        Host.Command("click DevInfo.ResetGame");
        Host.Command("seconds 3");
        Assert.Equal(15, CoreData.instance.GetDiamonds());
        Assert.Equal(0, PlayerPrefs.GetInt("IsDebug"));
    }

    [Fact]
    public void BackKeyClosesTopPopupThenPanelThenLeavesGame()
    {
        Launch.Home();
        Assert.Contains("Container/Unity/Lock: LOCK", Host.Command("show"));
        Host.Command("click HomeManager.ShowBallList");
        Util.ShowPopUp("Shop");
        // The first Escape closes the top popup, Shop, and leaves DailyGift. The next closes
        // DailyGift with BallList still open, and the third goes back to Home.
        Host.Command("key Escape");
        Assert.Contains("popups: DailyGift\n", Host.Command("show"));
        Host.Command("key Escape");
        Assert.Contains("panels: HomeManager, BallList, TopBar\n", Host.Command("show"));
        Host.Command("key Escape");
        Assert.Contains("panels: HomeManager, Home, TopBar\n", Host.Command("show"));
        Host.Command("click SongList.Play TrapHipHop.mp3");
        Host.Command("seconds 3");
        Assert.Equal("GamePlay", Engine.sceneName);
        Host.Command("key Escape");
        Host.Command("seconds 2");
        Assert.Equal("Home", Engine.sceneName);
    }

    [Fact]
    public void BackKeyOnHomeEndsTheProgram()
    {
        // Today's date as the last gift claim keeps the DailyGift popup closed, so the Escape is
        // not spent on it.
        string dir = Launch.Home(() => PlayerPrefs.SetString("dailygift_date", DateTime.Now.ToString()));
        StringWriter output = new StringWriter();
        TextWriter console = Console.Out;
        TextReader input = Console.In;
        Console.SetOut(output);
        // The console is redirected so the program's output can be searched, with one show line
        // waiting on input. Both are restored in finally.
        Console.SetIn(new StringReader("show\n"));
        try
        {
            Assert.Equal(0, Program.Main(new[] { "--data", dir, "seconds 1", "key Escape", "seconds 1", "show" }));
        }
        finally
        {
            Console.SetOut(console);
            Console.SetIn(input);
        }
        Assert.Single(Engine.log, "Application.Quit");
        Assert.DoesNotContain("scene:", output.ToString());
    }
}

/*
 * Checks how a launch reaches a playable song: the first launch's tutorial, the home screen
 * afterwards, and songs fetched from three mirror folders on a local Server or written into the
 * data folder. Home stores the mirror JSON as a pref before Launch.Home relaunches; Songs puts the
 * bundled files on the server under the name Sunrise. Tests start loads with click commands, then
 * compare the server's request log, the files in the data folder and the stored versions.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

// Start the game and get a song ready: the Init scene, the loader, the bundled songs, downloads.
public class StartTests
{
    /// <summary>
    /// Keys 1 to 3 order the mirrors the downloader tries; each value is a base URL the file name
    /// is appended to.
    /// </summary>
    static string Mirrors(string a, string b, string c)
    {
        return "{\"1\":\"" + a + "\",\"2\":\"" + b + "\",\"3\":\"" + c + "\"}";
    }

    // A later launch (the intro done) on the home screen, the song mirrors pointed where the test says.
    static string Home(string mirrors = null)
    {
        return Launch.Home(() => { if (mirrors != null) PlayerPrefs.SetString("rc_Songs_MIDI_Path", mirrors); });
    }

    // A song server holding the server-only song under the folder given.
    static Server Songs(string folder)
    {
        Server server = new Server();
        // Bundled bytes under another name and folder, so only this server has Sunrise; any other
        // path gets 404.
        server.files[folder + "Sunrise.mp3"] = Launch.Asset("TrapHipHop.mp3");
        server.files[folder + "Sunrise.mid"] = Launch.Asset("TrapHipHop.mid");
        return server;
    }

    [Fact]
    public void FirstLaunchPlaysTheTutorialSongAndTheNextOneOpensHome()
    {
        string dir = Launch.NewDir();
        Host.Start(dir);
        Host.Command("seconds 10");
        string show = Host.Command("show");

        Assert.Equal("GamePlay", Engine.sceneName);
        Assert.Contains("Trap Hip Hop", show);
        Assert.True(Configuration.instance.isTutorial);
        Assert.Equal(GameStatus.DIE, GameController.controller.game);
        Assert.True(SuperpoweredSDK.instance.musicLength > 30);
        Assert.NotEmpty(RemoteFilesData.instance.noteDatas);
        // The first launch grants 15 diamonds, unlocks ball 2 and schedules four notifications.
        Assert.Equal(15, CoreData.instance.GetDiamonds());
        Assert.True(CoreData.IsOpenBall(2));
        Assert.Equal(4, UTNotifications.Manager.Instance.scheduled.Count);
        // the bundled song was copied from the app's assets, with its version
        Assert.True(File.Exists(Path.Combine(dir, "TrapHipHop.mp3")) && File.Exists(Path.Combine(dir, "TrapHipHop.mid")));
        Assert.Equal(1, CoreData.GetSongVersion("TrapHipHop.mp3"));

        // Relaunching the same folder opens Home with the tutorial off and the diamonds unchanged.
        Host.Command("quit");
        Host.Start(dir);
        Host.Command("seconds 3");
        Assert.Equal("Home", Engine.sceneName);
        Assert.False(Configuration.instance.isTutorial);
        Assert.Equal(15, CoreData.instance.GetDiamonds());
    }

    [Fact]
    public void ASongOnlyOnTheServerIsDownloadedFromTheMirrorsInTurnThenPlayed()
    {
        using (Server server = Songs("c/"))
        {
            string dir = Home(Mirrors(server.url + "a/", server.url + "b/", server.url + "c/"));
            Host.Command("click Util.GoToGamePlay Sunrise.mp3");
            Host.Command("seconds 3");

            Assert.Equal("GamePlay", Engine.sceneName);
            // Mirrors a and b answer 404 and are each tried twice; c then serves the mp3, and the
            // mid comes from c alone.
            Assert.Equal(new[] { "a/Sunrise.mp3", "a/Sunrise.mp3", "b/Sunrise.mp3", "b/Sunrise.mp3", "c/Sunrise.mp3", "c/Sunrise.mid" },
                server.requests);
            Assert.True(File.Exists(Path.Combine(dir, "Sunrise.mp3")) && File.Exists(Path.Combine(dir, "Sunrise.mid")));
            Assert.Contains("song: Sunrise", Host.Command("show"));
            Assert.NotEmpty(RemoteFilesData.instance.noteDatas);
        }
    }

    [Fact]
    public void AFailingDownloadShowsTheErrorAfterTheRetriesAndStays()
    {
        // Free when picked but with nothing listening, so every mirror fails to connect.
        string nowhere = Launch.FreeUrl();
        Home(Mirrors(nowhere, nowhere, nowhere));
        Host.Command("click Util.GoToGamePlay Sunrise.mp3");
        Host.Command("seconds 3");

        string show = Host.Command("show");
        // After the retries the error popup shows, the scene stays Home, the loader is idle and no
        // mp3 is left behind.
        Assert.Equal("Home", Engine.sceneName);
        Assert.NotNull(MessagePopup.instance);
        Assert.Contains("Can't download the song:", MessagePopup.instance.text.text);
        Assert.Contains("loading: idle", show);
        Assert.False(File.Exists(Path.Combine(Application.persistentDataPath, "Sunrise.mp3")));
    }

    [Fact]
    public void AnotherSongStopsTheRetriesOfAFailingDownload()
    {
        using (Server server = Songs("s/"))
        {
            Home(Mirrors(server.url + "s/", server.url + "s/", server.url + "s/"));
            // Nightfall gets two 404 requests; the Sunrise request stops its retries and its two
            // files are READY within a second.
            Host.Command("click RemoteFilesData.PrepareRemoteData Nightfall.mp3");     // not on the server
            Host.Command("click RemoteFilesData.PrepareRemoteData Sunrise.mp3");
            Host.Command("seconds 1");
            Assert.Equal(FILE_DATA_STATUS.READY, RemoteFilesData.instance.currentFileStatus);
            Assert.Equal(new[] { "s/Nightfall.mp3", "s/Nightfall.mp3", "s/Sunrise.mp3", "s/Sunrise.mid" }, server.requests);
        }
    }

    [Fact]
    public void ASongIsDownloadedAgainOnlyWhenItsVersionRises()
    {
        using (Server server = Songs("s/"))
        {
            Home(Mirrors(server.url + "s/", server.url + "s/", server.url + "s/"));
            Host.Command("click Util.GoToGamePlay Sunrise.mp3");
            Host.Command("seconds 3");
            Host.Command("click Util.GoToHome");
            Host.Command("seconds 2");
            Host.Command("click Util.GoToGamePlay Sunrise.mp3");
            Host.Command("seconds 3");
            // The second visit at the same stored version fetches nothing: the log holds only the
            // first visit's mp3 and mid.
            Assert.Equal(2, server.requests.Count);

            Host.Command("click Util.GoToHome");
            Host.Command("seconds 2");
            // A version above the stored 1 makes the next visit fetch both files again and store
            // 2.
            RemoteFilesData.instance.songList["Sunrise.mp3"].version = 2;
            Host.Command("click Util.GoToGamePlay Sunrise.mp3");
            Host.Command("seconds 3");
            Assert.Equal(4, server.requests.Count);
            Assert.Equal(2, CoreData.GetSongVersion("Sunrise.mp3"));
            Assert.Equal("GamePlay", Engine.sceneName);
        }
    }

    // A MIDI file, 120 BPM, one note at each beat given.
    static byte[] Midi(params double[] beats)
    {
        List<byte> track = new List<byte> { 0, 0xFF, 0x51, 3, 0x07, 0xA1, 0x20 };
        int last = 0;
        for (int i = 0; i < beats.Length; i++)
        {
            // t is the note's tick at 480 a beat, d its gap from the previous note: beats 4, 4, 5
            // give d 1920, 0, 480.
            int t = (int)(beats[i] * 480), d = t - last;
            byte note = (byte)(60 + i);
            // d goes out as two 7-bit bytes, the high one flagged with the top bit, so gaps must
            // stay below 16384 ticks; 1920 becomes 0x8F 0x00. Each note gets its own pitch from 60
            // up, so chord notes differ.
            track.AddRange(new byte[] { (byte)(0x80 | d >> 7), (byte)(d & 0x7F), 0x90, note, 100, 0, 0x80, note, 0 });
            last = t;
        }
        track.AddRange(new byte[] { 0, 0xFF, 0x2F, 0 });
        byte[] head = { (byte)'M', (byte)'T', (byte)'h', (byte)'d', 0, 0, 0, 6, 0, 0, 0, 1, 1, 0xE0, (byte)'M', (byte)'T', (byte)'r', (byte)'k', 0, 0, 0, 0 };
        // Only the lowest byte of the track length is set, so the track must stay under 256 bytes:
        // 7, plus 9 a note, plus 4, which is 65 here.
        head[21] = (byte)track.Count;
        return head.Concat(track).ToArray();
    }

    [Fact]
    public void NotesCloserThanAJumpAreMergedAndTheRoundGetsAStartAndAnEnd()
    {
        string dir = Home();
        // Written straight into the data folder with version 1 stored, so the loader finds the
        // song in place.
        File.WriteAllBytes(Path.Combine(dir, "Sunrise.mp3"), Launch.Asset("TrapHipHop.mp3"));
        // a chord at beat 4 and a note a quarter beat after beat 5
        File.WriteAllBytes(Path.Combine(dir, "Sunrise.mid"), Midi(4, 4, 5, 5.25, 6, 7));
        CoreData.SetSongVersion("Sunrise.mp3", 1);
        Host.Command("click Util.GoToGamePlay Sunrise.mp3");
        Host.Command("seconds 2");

        Assert.Equal("GamePlay", Engine.sceneName);
        float[] times = RemoteFilesData.instance.noteDatas.Select(n => n.timeAppear).ToArray();
        // The chord at beat 4 keeps one note and 5.25 merges into 5, leaving four notes half a
        // second apart, one beat at 120 BPM; a start and an end entry, both nodeID -1, make six
        // times.
        Assert.Equal(new[] { 1.47f, 1.97f, 2.47f, 2.97f, 3.47f, 3.97f }, times.Select(t => (float)Math.Round(t, 2)));
        Assert.Equal(-1, RemoteFilesData.instance.noteDatas[0].nodeID);
        Assert.Equal(-1, RemoteFilesData.instance.noteDatas[5].nodeID);
    }
}

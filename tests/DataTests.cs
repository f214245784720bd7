/*
 * Checks the three ways song records become Item dictionaries keyed by song path.
 * CSVReader.GetConfig reads a CSV text with a header row, ItemContainer.JsonDecode reads an object
 * of songs, and songlocal.csv is written by AddSongLocal and read back on relaunch. Fields that
 * are absent keep defaults, such as theme -1, and input of the wrong shape or no input gives an
 * empty dictionary.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;

// The song data: the song config CSV, the Remote Config song JSON and the local-song list (songlocal.csv).
public class DataTests
{
    [Fact]
    public void CsvGivesSongsKeyedByPath()
    {
        // Each row after the header becomes one Item keyed by its Path column. There is no theme
        // column, so theme stays -1.
        Dictionary<string, Item> songs = CSVReader.GetConfig(
            "Path,Name,BMP,StartTime,Diamonds,Type,MP3 version\r\n" +
            "TrapHipHop.mp3,Trap Hip Hop,128.5,0.25,0,OPEN,2\r\n" +
            "Unity.mp3,Unity,100,0,150,LOCK,1\r\n");

        Assert.Equal(new[] { "TrapHipHop.mp3", "Unity.mp3" }, songs.Keys);
        Item song = songs["TrapHipHop.mp3"];
        Assert.Equal("Trap Hip Hop", song.name);
        Assert.Equal(128.5f, song.bmp);
        Assert.Equal(0.25f, song.startTime);
        Assert.Equal(2, song.version);
        Assert.Equal(-1, song.theme);
        Assert.Equal(150, songs["Unity.mp3"].diamonds);
        Assert.Equal("LOCK", songs["Unity.mp3"].type);
        Assert.Empty(CSVReader.GetConfig(string.Empty));        // no file
    }

    [Fact]
    public void JsonGivesSongsKeyedByPath()
    {
        // Each key also fills the Item's path. Unity has no theme field, so it gets -1, and no bmp
        // or version is given for it.
        Dictionary<string, Item> songs = ItemContainer.JsonDecode(
            "{\"TrapHipHop.mp3\": {\"name\": \"Trap Hip Hop\", \"bmp\": 128.5, \"startTime\": 1, \"diamonds\": 0, \"type\": \"OPEN\", \"version\": 3, \"theme\": 2}," +
            " \"Unity.mp3\": {\"name\": \"Unity\", \"diamonds\": 150, \"type\": \"VIDEO\", \"fullPath\": \"http://content.example/Unity.mp3\"}}");

        Assert.Equal(2, songs.Count);
        Item song = songs["TrapHipHop.mp3"];
        Assert.Equal("TrapHipHop.mp3", song.path);
        Assert.Equal(128.5f, song.bmp);
        Assert.Equal(1f, song.startTime);
        Assert.Equal(3, song.version);
        Assert.Equal(2, song.theme);
        Item unity = songs["Unity.mp3"];
        Assert.Equal(150, unity.diamonds);
        Assert.Equal("VIDEO", unity.type);
        Assert.Equal(-1, unity.theme);
        Assert.Equal("http://content.example/Unity.mp3", unity.fullPath);
        Assert.Empty(ItemContainer.JsonDecode("[1, 2]"));      // not an object of songs
    }

    [Fact]
    public void LocalSongsSurviveARestart()
    {
        string dir = Launch.Home();
        // The path and name hold a comma and a non-ASCII letter, so each is Base64-encoded in its
        // CSV field and the commas cannot split the line.
        string path = Path.Combine(dir, "Über, live.mp3");
        RemoteFilesData.instance.AddSongLocal(new Item(path, "Über, live", 40, 0.5f, 0, SONGTYPE.OPEN.ToString(), 0));
        Assert.Contains("\n" + Util.Base64Encode(path) + "," + Util.Base64Encode("Über, live") + ",40,0.5,0,OPEN,0",
            File.ReadAllText(Path.Combine(dir, "songlocal.csv")));

        Launch.Again(dir);
        Item song = RemoteFilesData.instance.localSongList[path];
        Assert.Equal("Über, live", song.name);
        Assert.Equal(100f, song.bmp);       // a BPM below 50 is taken as 100
        Assert.Equal(0.5f, song.startTime);
        // The relaunch must also put the local song into the song list UI.
        Assert.True(SongList.instance.items.ContainsKey(path));
    }
}

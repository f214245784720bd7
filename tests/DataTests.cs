using System;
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
    }

    [Fact]
    public void CsvOfNoFileIsEmpty()
    {
        Assert.Empty(CSVReader.GetConfig(string.Empty));
    }

    [Fact]
    public void CsvRowsOfLocalSongsCarryBase64()
    {
        string path = "/sdcard/Music/Über, live.mp3";
        Dictionary<string, Item> songs = CSVReader.GetConfig("Path,Name,BMP,StartTime,Diamonds,Type,MP3 version\n" +
            Util.Base64Encode(path) + "," + Util.Base64Encode("Über, live") + ",120,0,0,OPEN,0");

        Item song = Assert.Single(songs.Values);
        Assert.Equal(path, Util.Base64Decode(song.path));
    }

    [Fact]
    public void JsonGivesSongsKeyedByPath()
    {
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
    }

    [Theory]
    [InlineData("")]
    [InlineData("{\"Unity.mp3\": ")]
    [InlineData("[1, 2]")]
    [InlineData("\"songs\"")]
    public void JsonWithoutSongsIsEmpty(string json)
    {
        Assert.Empty(ItemContainer.JsonDecode(json));
    }

    [Fact]
    public void LocalSongsSurviveARestart()
    {
        string dir = Path.Combine(Path.GetTempPath(), "datatests-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(dir);
        try
        {
            Engine.Reset();
            Application.persistentDataPath = dir;
            RemoteFilesData data = new GameObject("RemoteFilesData").AddComponent<RemoteFilesData>();
            string path = Path.Combine(dir, "Über, live.mp3");
            data.AddSongLocal(new Item(path, "Über, live", 40, 0.5f, 0, SONGTYPE.OPEN.ToString(), 0));
            data.AddSongLocal(new Item(Path.Combine(dir, "b.mp3"), "b", 128, 0, 0, SONGTYPE.OPEN.ToString(), 0));

            string csv = File.ReadAllText(Path.Combine(dir, "songlocal.csv"));
            Assert.StartsWith("Path,Name,BMP,StartTime,Diamonds,Type,MP3 version\n", csv);
            Assert.Contains("\n" + Util.Base64Encode(path) + "," + Util.Base64Encode("Über, live") + ",40,0.5,0,OPEN,0", csv);

            data.localSongList = new Dictionary<string, Item>();
            data.LoadSongLocal();

            Assert.Equal(2, data.localSongList.Count);
            Item song = data.localSongList[path];
            Assert.Equal("Über, live", song.name);
            Assert.Equal(100f, song.bmp);
            Assert.Equal(0.5f, song.startTime);
            Assert.True(data.IsLocalSong(path));
        }
        finally
        {
            Engine.Reset();
            Directory.Delete(dir, true);
        }
    }
}

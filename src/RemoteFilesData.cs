/*
 * Keeps the song catalogs and moves song files into persistent storage, either downloading them
 * from URLs in remote config or copying them from bundled assets, and fetches a newer localization
 * CSV when one is published. IsReady is polled; once RemoteCfg has loaded, it runs CheckVersions a
 * single time, and that also loads the user's local songs. A caller then asks IsNewData whether a
 * song needs fetching and, if so, calls PrepareRemoteData, which runs DownloadMp3Data with retries
 * across mirror paths chosen in RemotePath. The download coroutines, GetProgress and GetError
 * share the www, retry_times and currentFileStatus fields. User-added songs are kept in
 * songlocal.csv with Base64-encoded path and name columns.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System.IO;
using System.Linq;
using Evvezo.Data;
using Evvezo.ContentTool;
using Firebase.Analytics;
using System.Runtime.CompilerServices;

/// <summary>
/// Persistent singleton: the first instance survives scene loads, and Awake destroys later copies,
/// so static methods can reach the catalog through instance.
/// </summary>
public class RemoteFilesData : MonoBehaviour
{
    
    /// <summary>
    /// Serves as the remote file name, the local file name and, with ".csv" stripped, the Resources
    /// asset name. RemotePath also recognises it to build the URL from the root path.
    /// </summary>
    public const string languageFileName = "localization.csv";
    public static RemoteFilesData instance;

    /// <summary>
    /// Written by IsNewData, the download coroutines and the streaming copy; the most recent writer
    /// decides the value callers see.
    /// </summary>
    [HideInInspector] public FILE_DATA_STATUS currentFileStatus;

    /// <summary>
    /// Both maps are keyed by song path. songList is the downloadable catalog; localSongList holds
    /// user-added songs mirrored in songlocal.csv.
    /// </summary>
    public Dictionary<string, Item> songList, localSongList;

    [HideInInspector] public List<NoteData> noteDatas;
    
    /// <summary>
    /// Handle to the running download, so that PrepareRemoteData can stop it before starting
    /// another. Each retry replaces it with the new coroutine.
    /// </summary>
    private Coroutine downloadCoroutine;
    
    /// <summary>
    /// Makes CheckVersions run only once, however often IsReady is polled.
    /// </summary>
    [HideInInspector]
    public bool isCheckedVersions;
    
    public delegate void SongListLoadedHandler( );

    /// <summary>
    /// Raised only through TriggerEvent.
    /// </summary>
    public event SongListLoadedHandler onSongListLoaded;


    // 每次加载的文件列表,这个列表中的文件会从本地直接拷贝过去而不是从remote server
    string[] alreadySongs = { "TrapHipHop.mp3",
        "Unity.mp3"
    };
    
    #region Remote Data
    /// <summary>
    /// LoadSongConfig turns this into Resources names such as "Sound/songconfig" or
    /// "Sound/songconfig_midi".
    /// </summary>
    public static string configFileName = "songconfig.csv";
    public static string httpString = "http";
    

    /// <summary>
    /// The dictionaries are created only on the surviving instance; a duplicate is destroyed before
    /// it allocates anything.
    /// </summary>
    private void Awake()
    {
        if (instance == null)
        {
            instance = this;
            DontDestroyOnLoad(gameObject);
            songList = new Dictionary<string, Item>();
            localSongList = new Dictionary<string, Item>();
        }
        else if (instance != null)
        {
            Destroy(gameObject);
        }
    }
    
    /// <summary>
    /// Firebase common event when initializated success
    /// </summary>
    public void CheckVersions()
    {
        // The flag is set before any work, so a later IsReady call cannot start a second language
        // download or load the local songs twice.
        if (!isCheckedVersions)
        {
            isCheckedVersions = true;

            Version old_version = new Version(Configuration.GetDataVersion());
            Version new_version = new Version(RemoteCfg.GetString(RemoteCfg.Key.DataVersion));
            
            // System.Version compares numeric parts, so "1.9" < "1.10" is true. A malformed
            // version string makes the constructor throw.
            old_version = new Version(Configuration.GetLanguageVersion());
            new_version = new Version(RemoteCfg.GetString(RemoteCfg.Key.LanguageVersion));
            // The stored language version changes only after DownloadCSVData has parsed and saved
            // the new file, so a failed download is tried again next session.
            if (old_version < new_version)
            {
                // Sync new Language
                StartCoroutine(DownloadCSVData(languageFileName));
            }
            
            // Needs the once-only guard above: LoadSongLocal uses Add, which throws on a path that
            // is already present.
            LoadSongLocal();
        }
    }

    /// <summary>
    /// Fills noteDatas from the current song's MIDI file, but only when MIDI is enabled. A
    /// user-added song's MIDI sits next to its own path; a catalog song's sits in persistent data.
    /// </summary>
    public void LoadCurrentNoteData()
    {
        if (RemoteCfg.GetBool(RemoteCfg.Key.Enable_MIDI))
        {
            // Reset before loading, so a missing or failed MIDI leaves an empty list rather than
            // the previous song's notes.
            noteDatas = new List<NoteData>();

            Item currentSong = CoreData.instance.GetCurrentSong();
                
                string midiPath;
                if(IsLocalSong(currentSong.path))
                {
                    midiPath = currentSong.path;
                }
                else
                {
                    midiPath = RemoteFilesData.LocalPath(currentSong.path);
                }
                
                midiPath = Util.SongToMidi(midiPath);

                // LoadFileBinary returns null for a missing file, and files of ten bytes or fewer
                // are skipped, so noteDatas stays empty in both cases.
                byte[] byteMidi = LoadFileBinary(midiPath);
                if (byteMidi != null && byteMidi.Length > 10)
                {
                    try
                    {
                        // The success callback replaces noteDatas; errors reported by the callback
                        // or thrown are only logged.
                        NoteGeneration.LoadFileContent(byteMidi,
                            Difficulty.Medium, resSucess => noteDatas = resSucess, resError => { Debug.LogError("Error:" + resError);});
                    }
                    catch (Exception ex)
                    {
                        Debug.Log(ex);
                    }
                }
        }
    }

    /// <summary>
    /// Copy File mp3 from sdcard to local for test, compatible for android
    /// </summary>
    /// <param name="fileName"></param>
    public void CopyMp3FileStreaming(string fileName)
    {
        StartCoroutine(IECopyMp3FileStreaming(fileName));
    }

    /// <summary>
    /// Polled readiness check. It is true only when remote config has loaded and the catalog holds
    /// at least one song.
    /// </summary>
    public bool IsReady()
    {
        if (RemoteCfg.loaded)
        {
            CheckVersions();
        }
        return songList.Count > 0 && RemoteCfg.loaded;
    }

    /// <summary>
    /// Returns true when the song must be downloaded, and sets currentFileStatus on the paths where
    /// a file exists. The song must be a key of songList when its file exists, because the indexer
    /// throws otherwise.
    /// </summary>
    public bool IsNewData(string song)
    {
        if (Configuration.instance.isContentTool)
        {
            DeleteLocalFile(song);
            // In content-tool mode, the audio and MIDI files are removed first, so every request
            // downloads again.
            return true; // always download new local file
        }
        
        currentFileStatus = FILE_DATA_STATUS.NONE;

        string fileName = LocalPath(song);

        // With MIDI enabled, the song counts as present only if its MIDI file exists.
        if (RemoteCfg.GetBool(RemoteCfg.Key.Enable_MIDI))
        {
            fileName = Util.SongToMidi(fileName);
        }
        else if (File.Exists(Util.SongToMidi(fileName)))
        {
            // A leftover MIDI file with MIDI disabled causes both files to be deleted, so the
            // existence check below fails and the song is fetched again.
            DeleteLocalFile(song);
        }
        
        if (File.Exists(fileName) )
        {
            // Example: catalog version 3 and stored version 2 give NEED_UPDATE and true; a stored
            // version of 3 gives READY and false.
            if(songList[song].version > CoreData.GetSongVersion(song))
            {
                currentFileStatus = FILE_DATA_STATUS.NEED_UPDATE;
                return true;
            }
            else
            {
                currentFileStatus = FILE_DATA_STATUS.READY;
                return false;
            }
        }
        else
        {
            // A missing file is copied from streaming assets instead of downloaded when the song
            // is in alreadySongs, or for every song if that list is empty. The method then returns
            // false while the copy runs.
            if (alreadySongs.Length > 0)
            {
                for (int i = 0; i < alreadySongs.Length; i++)
                {
                    if(song == alreadySongs[i])
                    {
                        StartCoroutine(IECopyMp3FileStreaming(song));
                        return false;
                    }
                }
            }
            else
            {
                StartCoroutine(IECopyMp3FileStreaming(song));
                return false;
            }
            return true;
        }
    }
    
    /// <summary>
    /// Resetting retry_times makes the first attempt use the first mirror. Stopping the earlier
    /// download keeps two coroutines from writing www and currentFileStatus at once.
    /// </summary>
    public void PrepareRemoteData(string song)
    {
        retry_times = 0;
        if(downloadCoroutine != null) { StopCoroutine(downloadCoroutine); }
        downloadCoroutine = StartCoroutine(DownloadMp3Data(song));
    }

    #endregion

    #region DOWNLOAD DATA
    
    /// <summary>
    /// Also picks the mirror in RemotePath and gates GetError.
    /// </summary>
    private int retry_times;
    /// <summary>
    /// Downloads the audio and saves it. When MIDI is enabled, it then downloads the MIDI from the
    /// URL converted by Util.SongToMidi. Only a failed audio download is retried; a failed MIDI
    /// download sets ERROR at once.
    /// </summary>
    IEnumerator DownloadMp3Data(string song)
    {
        string url = RemotePath(song);
        www = new WWW(url);
        yield return www;
        if (www.error == null)
        {
            // SaveFileBinary also records the catalog version, which IsNewData compares later.
            currentFileStatus = SaveFileBinary(www.bytes, song);
            // auto convert BPM to MIDI
            if (currentFileStatus == FILE_DATA_STATUS.READY && RemoteCfg.GetBool(RemoteCfg.Key.Enable_MIDI))
            {
                url = Util.SongToMidi(url);
                www = new WWW(url);
                yield return www;

                if (www.error == null)
                {
                    currentFileStatus = SaveFileBinary(www.bytes, Util.SongToMidi(song));
                }
                else
                {
                    currentFileStatus = FILE_DATA_STATUS.ERROR;
                    AnalyticHelper.DownloadFailed(www.url, www.error, retry_times);
                }
            }
        }
        else
        {
            AnalyticHelper.DownloadFailed(www.url, www.error, retry_times);
            // Retries restart from RemotePath, so the mirror changes with the count: 0–1 use
            // paths[0], 2–3 use paths[1], 4–5 use paths[2]. The sixth failed attempt sets ERROR.
            if (retry_times < 5)
            {
                retry_times++;
                downloadCoroutine = StartCoroutine(DownloadMp3Data(song));
                // Exits without reaching the line below, which would otherwise clear the handle
                // that now points to the retry.
                yield break;
            }
            else
            {
                currentFileStatus = FILE_DATA_STATUS.ERROR;
            }
        }
        
        downloadCoroutine = null;
    }

    /// <summary>
    /// Only the language file is processed. Its text must parse in LocalizationManager before it is
    /// saved and the version is stored, so an unparseable download changes nothing.
    /// </summary>
    IEnumerator DownloadCSVData(string fileName)
    {
        WWW www = new WWW(RemotePath(fileName));
        yield return www;
        if (fileName == languageFileName && www.error == null && www.isDone)
        {
            if (LocalizationManager.instance.GetDictionary(www.text))
            {
                SaveFile(www.text, fileName);
                Configuration.SetLanguageVersion(RemoteCfg.GetString(RemoteCfg.Key.LanguageVersion));
            }
        }
    }

    public void TriggerEvent()
    {
        if (onSongListLoaded!=null)
        {
            onSongListLoaded();
        }

    }
    
    /// <summary>
    /// Shared by remote downloads and streaming copies, so GetProgress reports whichever request
    /// was started last.
    /// </summary>
    private WWW www;
    public float GetProgress()
    {
        if (www != null)
        {
            return www.progress;
        }
        else
        {
            return 0;
        }
    }

    public string GetError()
    {
        // Stays null until retry_times has reached five, so errors from earlier, retried attempts
        // are not reported.
        if (retry_times >= 5 && www != null)
        {
            return www.error;
        }
        else
        {
            return null;
        }
    }

    public static string GetFileName(int level)
    {
        return level.ToString();
    }
    #endregion

    #region LOCAL DATA

    /// <summary>
    /// Writes text to persistent data and replaces any existing file. Exceptions are shown as a
    /// message, not thrown.
    /// </summary>
    public void SaveFile(string data, string fileName)
    {
        try
        {
            FileInfo sourceFile = new FileInfo(LocalPath(fileName));
            StreamWriter w;
            if (!sourceFile.Exists)
            {
                w = sourceFile.CreateText(); }
            else
            {
                //File exists. Obtain information on the sourceFile using FileInfo class and then delete the file.
                sourceFile.Delete(); w = sourceFile.CreateText(); }
            w.Write(data);
            w.Close();
        }
        catch (Exception ex)
        {
            Util.ShowMessage(ex.Message.ToString());
        }
    }

    /// <summary>
    /// FileInfo.Create overwrites an existing file. The song version is recorded only when fileName
    /// is a key of songList. On an exception, the error is passed to SceneFader and ERROR is
    /// returned.
    /// </summary>
    private FILE_DATA_STATUS SaveFileBinary(byte[] data, string fileName)
    {
        try
        {
            FileInfo sourceFile = new FileInfo(LocalPath(fileName));
            BinaryWriter w = new BinaryWriter(sourceFile.Create());
            w.Write(data);
            w.Close();
            if (songList.ContainsKey(fileName))
            {
                CoreData.SetSongVersion(fileName, songList[fileName].version);
            }
            return FILE_DATA_STATUS.READY;
        }
        catch (Exception ex)
        {
            SceneFader.instance.SetError(ex.Message.ToString());
            return FILE_DATA_STATUS.ERROR;
        }
    }

    /// <summary>
    /// Takes a bare file name under persistent data and returns an empty string when the file does
    /// not exist.
    /// </summary>
    public static string LoadFile(string fileName)
    {
        string json = string.Empty;
        string file = LocalPath(fileName);
        if (File.Exists(file))
        {
            StreamReader r = File.OpenText(file);
            json = r.ReadToEnd();
            r.Close();
        }
        return json;
    }

    /// <summary>
    /// Unlike LoadFile, this takes a full path. It returns null when nothing is there.
    /// </summary>
    public static byte[] LoadFileBinary(string path)
    {
        byte[] bytes = null;
        if (File.Exists(path))
        {
            using (var stream = File.OpenRead(path))
            {
                using (var br = new BinaryReader(stream))
                    bytes = br.ReadBytes((int)stream.Length);
            }
        }
        return bytes;
    }

    /// <summary>
    /// Reads the bundled catalog from Resources, using the MIDI variant when MIDI is enabled. An
    /// empty parse keeps the current songList.
    /// </summary>
    public void LoadSongConfig()
    {
        string data = null;
        string remote_music = string.Empty;
        if (RemoteCfg.GetBool(RemoteCfg.Key.Enable_MIDI))
        {
            remote_music = "Sound/" + configFileName.Replace(".csv", "_midi");
        }
        else
        {
            remote_music = "Sound/" + configFileName.Replace(".csv", "");
        }
        TextAsset config = Resources.Load(remote_music) as TextAsset;
        data = config.text;

        var itemConfig = CSVReader.GetConfig(data);
        if (itemConfig.Count > 0)
        {
            songList = itemConfig;
        }
    }

    /// <summary>
    /// Rows whose stored path contains ".mp3" are skipped. Others are Base64-decoded, and a failed
    /// decode keeps the raw text. Type is forced to OPEN, and a bmp under 50, for example 30,
    /// becomes 100.
    /// </summary>
    public void LoadSongLocal()
    {
        Dictionary<string, Item> itemSongLocal = CSVReader.GetConfig(RemoteFilesData.LoadFile("songlocal.csv"));
        foreach (var song in itemSongLocal.Values)
        {
            if (!song.path.Contains(".mp3"))
            {
                try
                {
                    song.path = Util.Base64Decode(song.path);
                    song.name = Util.Base64Decode(song.name);
                }
                catch (Exception e){}
                song.type = SONGTYPE.OPEN.ToString();
                if (song.bmp < 50)
                {
                    song.bmp = 100;
                }
                localSongList.Add(song.path, song);
            }
        }
    }
    /// <summary>
    /// Rebuilds the map with the new song added before the existing ones, then rewrites the file.
    /// Add throws if the path is already present.
    /// </summary>
    public void AddSongLocal(Item song)
    {
        Dictionary<string, Item> itemSongsLocal = new Dictionary<string, Item>();
        itemSongsLocal.Add(song.path, song);
        foreach (var item in localSongList.Values)
        {
            itemSongsLocal.Add(item.path, item);
        }
        localSongList = itemSongsLocal;
        SaveFileLocalSong();
    }
    void SaveFileLocalSong()
    {
        // The header row is followed by one row per song, with no newline after the last one; two
        // songs give three lines. Path and name are Base64-encoded, so commas in them cannot split
        // columns.
        string song_local_dataString = "Path,Name,BMP,StartTime,Diamonds,Type,MP3 version\n";
        var index = 0;
        foreach (var item in localSongList.Values)
        {
            index++;
            song_local_dataString += Util.Base64Encode(item.path) + ",";
            song_local_dataString += Util.Base64Encode(item.name) + ",";
            song_local_dataString += item.bmp + ",";
            song_local_dataString += item.startTime + ",";
            song_local_dataString += item.diamonds + ",";
            song_local_dataString += item.type + ",";
            song_local_dataString += item.version;
            if(index < localSongList.Count)
            {
                song_local_dataString += "\n";
            }
        }
        SaveFile(song_local_dataString, "songlocal.csv");
    }
    /// <summary>
    /// Also removes the track from SuperpoweredSDK. Dictionary.Remove does nothing for an absent
    /// key, and the file is rewritten either way.
    /// </summary>
    public void RemoveSongLocal(string key)
    {
        SuperpoweredSDK.instance.RemoveMusic(key);
        localSongList.Remove(key);
        SaveFileLocalSong();
    }
    public bool IsLocalSong(string songpath)
    {
        // The null check matters because Dictionary.ContainsKey throws on a null key.
        return songpath != null && localSongList.ContainsKey(songpath);
    }

    #endregion

    #region REMOTE CONFIG + STREAMING_ASSETS
    
    /// <summary>
    /// The downloaded file is read only when the stored language version differs from the bundled
    /// one. If it is not read or comes back empty, the bundled "localization" resource is used.
    /// </summary>
    public static string GetLanguageData()
    {
        string data = null;
        if (Configuration.GetLanguageVersion() != RemoteCfg.LanguageVersion_Local)
        {
            data = LoadFile(languageFileName);
        }
        if (string.IsNullOrEmpty(data))
        {
            TextAsset dataCSV = Resources.Load(languageFileName.Replace(".csv", "")) as TextAsset;
            data = dataCSV.text;
        }
        return data;
    }

    /// <summary>
    /// URL choice in order: a catalog entry's fullPath; the root path for the language file and
    /// "Preview/" paths; otherwise a mirror chosen by the retry count.
    /// </summary>
    public static string RemotePath(string fileName)
    {
        if(instance.songList.ContainsKey(fileName) && !string.IsNullOrEmpty(instance.songList[fileName].fullPath))
        {
            return instance.songList[fileName].fullPath;
        }
        else
        {
            if (fileName == languageFileName || fileName.Contains("Preview/"))
                return RemoteCfg.GetString(RemoteCfg.Key.RootPath) + fileName;
            else
            {
                string url = null;
                string[] paths = null;
                if (RemoteCfg.GetBool(RemoteCfg.Key.Enable_MIDI))
                {
                    paths = RemoteCfg.GetStringArray(RemoteCfg.Key.Songs_MIDI_Path);
                }
                else
                {
                    paths = RemoteCfg.GetStringArray(RemoteCfg.Key.Songs_BPM_Path);
                }
                // Example: retry_times 3 selects paths[1]. Once the count passes 3, the configured
                // array must hold at least three entries.
                if (instance.retry_times <= 1)
                {
                    url = paths[0];
                }
                else if (instance.retry_times >= 2 && instance.retry_times <= 3)
                {
                    url = paths[1];
                }
                else
                {
                    url = paths[2];
                }
                return  url + fileName;
            }
        }
    }
    
    /// <summary>
    /// Removes the audio file and its MIDI counterpart; either may be absent.
    /// </summary>
    public static void DeleteLocalFile(string fileName)
    {
        string fullPath = RemoteFilesData.LocalPath(fileName);
        if (File.Exists(fullPath))
        {
            File.Delete(fullPath);
        }
        fullPath = Util.SongToMidi(fullPath);
        if (File.Exists(fullPath))
        {
            File.Delete(fullPath);
        }
    }
    
    public static string LocalPath(string fileName)
    {
        return  Application.persistentDataPath + "/" + fileName;
    }

    /// <summary>
    /// The returned value is the jar:file URL of the application package's assets folder.
    /// </summary>
    public static string StreamingURL()
    {
        string url = "file://" + Application.streamingAssetsPath + "/";
        url = "jar:file://" + Application.dataPath + "!/assets/";
        return url;
    }

    /// <summary>
    /// Copy file on Streaming Assets to Persistance Data
    /// </summary>
    /// <param name="fileName"></param>
    /// <returns></returns>
    IEnumerator IECopyMp3FileStreaming(string fileName)
    {
        // Same flow as DownloadMp3Data but reading from streaming assets. There are no retries, so
        // any failed read sets ERROR.
        string url = RemoteFilesData.StreamingURL();
        www = new WWW(url + fileName);
        yield return www;
        if (www.error == null)
        {
            currentFileStatus = SaveFileBinary(www.bytes, fileName);
            // auto convert BPM to MIDI
            if (currentFileStatus == FILE_DATA_STATUS.READY && RemoteCfg.GetBool(RemoteCfg.Key.Enable_MIDI))
            {
                fileName = Util.SongToMidi(fileName);
                www = new WWW(url + fileName);
                yield return www;

                if (www.error == null)
                {
                    currentFileStatus = SaveFileBinary(www.bytes, fileName);
                }
                else
                {
                    currentFileStatus = FILE_DATA_STATUS.ERROR;
                }
            }
        }
        else
        {
            currentFileStatus = FILE_DATA_STATUS.ERROR;
        }
    }

    /// <summary>
    /// Deletes the local audio and MIDI files of every catalog song.
    /// </summary>
    public void ClearSongData()
    {
        foreach (var item in songList.Values)
        {
            DeleteLocalFile(item.path);
        }
    }

    #endregion

    #region ContentTool
    
    /// <summary>
    /// Counts failed content-tool loads; it is only used in the message shown to the user.
    /// </summary>
    private int retry_timesContentTool;
    /// <summary>
    /// Clears the catalog and refills it asynchronously from the content tool. Each entry gets a
    /// numbered name and the path "N.mp3", and spaces in its URL become %20 so RemotePath can
    /// return fullPath directly. On success, the SongList screen is rebuilt.
    /// </summary>
    public void LoadSongWithContentTool()
    {
        songList.Clear();
        AmaContentTool.InitKey("YOUR_CONTENT_TOOL_KEY");
        AmaContentTool.InitSortingType(AmaContentSortingType.GPLAY);
        AmaContentTool.LoadDataWithContentFiles(res =>
        {
            if (res.resultCode == AmaContentResultCode.SUCCESS)
            {
                if (res.linkData.Count > 0)
                {
                    for (int i = 0; i < res.linkData.Count; i++)
                    {
                        var item = res.linkData[i];
                        Item song = new Item
                        {
                            type = SONGTYPE.OPEN.ToString(),
                            bmp = 120, name = (i + 1) + ". " + item.songName, path = (i + 1) + ".mp3",
                            fullPath = item.urlSong.Replace(" ", "%20")
                        };
                        songList.Add(song.path, song);
                        Debug.LogWarning("Content Song " + (i + 1) + ":" + item.songName + "," + item.singer + "," + item.urlSong + "," + item.urlContent + "," + item.lastUpdated);
                    }
                    if (SongList.instance != null)
                    {
                        foreach (var songItemTest in SongList.instance.items.Values)
                        {
                            Destroy(songItemTest);
                        }
                        SongList.instance.BuidListNew();
                    }
                }
                else
                {
                    Util.ShowMessage("Content Tool Load Empty Song");
                }
            }
            else
            {
                retry_timesContentTool++;
                Util.ShowMessage("Content Tool Failed: 0" + retry_timesContentTool + " times\n Error: " + res.info);

            }
        });
    }
    
    #endregion
}

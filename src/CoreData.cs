/*
 * Keeps the player's saved progress in PlayerPrefs: diamonds, unlocked balls, themes and songs,
 * best scores, current selections and a shuffled theme order. One persistent instance is kept
 * across scenes, and most methods are static wrappers that read or write fixed PlayerPrefs keys.
 * Unlock lists are stored as single strings of comma-wrapped ids. Many methods read
 * RemoteFilesData.instance and Configuration.instance, so those must exist before they are called.
 * Theme choice for every song goes through GetThemeArray, which is cached in memory and saved
 * under "ThemeArray".
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class CoreData : MonoBehaviour
{
    /// <summary>
    /// Set by the first CoreData to run Awake; later copies destroy themselves.
    /// </summary>
    public static CoreData instance;
    [SerializeField]
    public Gradient[] ballGradient;
    /// <summary>
    /// In-memory copy of the "diamonds" pref; it reads 0 until Start loads it.
    /// </summary>
    private int diamonds = 0;
    public List<AchievementObj> achievementList;
    /// <summary>
    /// Cached theme order; null forces GetThemeArray to load or rebuild it.
    /// </summary>
    private int[] themeArray;

    void Awake()
    {
        if (instance == null) { instance = this; DontDestroyOnLoad(gameObject);
            themeArray = null;
        }
        else if (instance != null)
            Destroy(gameObject);
    }

    void Start ()
    {
        this.diamonds = PlayerPrefs.GetInt("diamonds", 0);
        Configuration.GetSucPayIds();
        // Achievements are refreshed every time the song list finishes loading.
        RemoteFilesData.instance.onSongListLoaded += UpdateAchievement;
        
    }

    
    public void UpdateAchievement()
    {
        for (int i = 0; i < instance.achievementList.Count; ++i)
        {
            instance.achievementList[i].UpdateStatus(true);
        }
    }

    public Item GetCurrentSong()
    {
        // Lookup order: a saved id in the local list, then a saved id in the remote list. For an
        // unknown id it falls back to the first remote song whose raw type is OPEN, then to the
        // first local song. If both lists are empty, it ends at the final indexer.
        string id = PlayerPrefs.GetString("current_song", null);
        if (RemoteFilesData.instance.localSongList.ContainsKey(id))
            return RemoteFilesData.instance.localSongList[id];
        if (!RemoteFilesData.instance.songList.ContainsKey(id))
        {
            foreach (Item item in RemoteFilesData.instance.songList.Values)
            {
                if (item.type == SONGTYPE.OPEN.ToString()) {
                    return item;
                }
            }
            foreach (Item item in RemoteFilesData.instance.localSongList.Values)
            {
                return item;
            }
        }
        return RemoteFilesData.instance.songList[id];
    }

    public Item GetRandomSong()
    {
        int countLock = 0;
        // The integer Random.Range excludes its maximum, so rand is 2 to 5. The method returns the
        // rand-th locked song in dictionary order, or null if there are fewer locked songs than
        // that.
        int rand = Random.Range(2, 6);
        
        foreach (Item item in RemoteFilesData.instance.songList.Values)
        {
            if (GetSongType(item.path, item.type) == SONGTYPE.LOCK)
            {
                ++countLock;
                if (countLock == rand)
                {
                    return item;
                }
            }
        }
        return null;
    }

    public static void SetCurrentSong(string id)
    {
        PlayerPrefs.SetString("current_song", id);
    }

    public static int GetBestScore(string id)
    {
        return PlayerPrefs.GetInt("bestscore" + id, 0);
    }

    public static int GetSongVersion(string id)
    {
        return PlayerPrefs.GetInt("v" + id, 0);
    }

    public static void SetSongVersion(string id, int version)
    {
        PlayerPrefs.SetInt("v" + id, version);
    }

    public static void SetBestStars(int stars, string id)
    {
        PlayerPrefs.SetInt("beststars"+ id, stars);
    }
    public static int GetBestStars(string id)
    {
        return PlayerPrefs.GetInt("beststars" + id, 0);
    }

    public static void SetBestScore(int score, string songid)
    {
        // An equal score still goes through; only a strictly higher stored best stops the update.
        if (GetBestScore(songid) > score)
            return;

        if (!RemoteFilesData.instance.IsLocalSong(songid))
        {
            // The running total over remote songs sits under "bestscoreTotal". A zero total is
            // rebuilt by summing every remote best, which includes this song's old best, so adding
            // the difference keeps it right. Example: total 500, old best 120, new 200 gives 580.
            int best = GetBestScore("Total");

            if(best == 0)
            {
                foreach (string key in RemoteFilesData.instance.songList.Keys)
                {
                    best += GetBestScore(key);
                }
            }
            best += score - GetBestScore(songid);
            PlayerPrefs.SetInt("bestscoreTotal", best);
        }
        PlayerPrefs.SetInt("bestscore" + songid, score);
    }

    public int GetDiamonds()
    {
        return diamonds;
    }

    public void IncreaseDiamonds(int change)
    {
        diamonds += change;
        PlayerPrefs.SetInt("diamonds", diamonds);
    }

    public void SetDiamonds(int amount)
    {
        diamonds = amount;
        PlayerPrefs.SetInt("diamonds", amount);
    }

    public static bool IsOpenBall(int id)
    {
        // With no ads, balls that are normally earned by video count as open.
        if (Configuration.instance.isNoAds && BallList.videoItems.Contains(id))
        {
            return true;
        }
        // Ids are wrapped in commas so that ",1," cannot match inside ",11,". After two unlocks
        // the string reads like ",3,,7,". Ball 0 is always open.
        return id == 0 || PlayerPrefs.GetString("balls",string.Empty).Contains(","+ id.ToString() +",");
    }

    public static void SetOpenBall(int id, int price, bool achievement = true)
    {
        if (!IsOpenBall(id))
        {
            // A positive price deducts diamonds; the amount taken comes from the remote Price_Ball
            // value. A negative price unlocks without any charge or purchase event.
            if (price > 0)
                TopBar.instance.UpdateDiamond(-RemoteCfg.GetInt(RemoteCfg.Key.Price_Ball), Income_Type.NONE);
            if (price >= 0)
                AnalyticHelper.Item_Buy(Buy_Type.BALL, id.ToString(), price, id.ToString());
            PlayerPrefs.SetString("balls", PlayerPrefs.GetString("balls", string.Empty) + "," + id.ToString()+ ",");
            if (achievement)
            {
                AchievementObj.CheckTypes(AchievementType.UNLOCK_BALL_5, AchievementType.UNLOCK_BALL_10, AchievementType.UNLOCK_BALL_ALL);
            }
            // Unlocking a ball also selects it.
            SetSelectedBall(id);
        }  
        
    }

    public static int GetSelectedBall()
    {
        return PlayerPrefs.GetInt("selected_ball", 0);
    }

    public static void SetSelectedBall(int id)
    {
        // The usage event and the write happen only when the selection actually changes.
        if (GetSelectedBall() != id)
        {
            AnalyticHelper.Item_Usage(Buy_Type.BALL, id.ToString());
            PlayerPrefs.SetInt("selected_ball", id);
        }
    }


    public static bool IsOpenTheme(int id)
    {
        return id == 0 || PlayerPrefs.GetString("themes", string.Empty).Contains("," + id.ToString() + ",");
    }

    public static void SetOpenTheme(int id, bool achievement = true)
    {
        if (!IsOpenTheme(id))
        {
            PlayerPrefs.SetString("themes", PlayerPrefs.GetString("themes", string.Empty) + "," + id.ToString() + ",");
            if (achievement)
            {
                AchievementObj.CheckTypes(AchievementType.UNLOCK_THEME_2, AchievementType.UNLOCK_THEME_ALL);
            }
        }
    }

    public static int GetSelectedTheme(string songID)
    {
        // Priority: a forced theme from configuration, then the remote song's own theme, then the
        // per-song stored theme if it is still in the theme array. The last fallback is the first
        // entry of the array.
        if (Configuration.instance.forceTheme >= 0)
            return Configuration.instance.forceTheme;
        if (songID != null && !RemoteFilesData.instance.IsLocalSong(songID) && RemoteFilesData.instance.songList[songID].theme >= 0)
            return RemoteFilesData.instance.songList[songID].theme;
        // A null songID builds the key "selected_theme", the same key SetSelectedTheme writes.
        int theme = instance.GetLocalSelectedThemeBySong(songID);

        if (instance.GetThemeArray().Contains(theme))
            return theme;
        return instance.GetThemeArray()[0];
    }

    public int GetLocalSelectedThemeBySong(string songID)
    {
        // The first request for a song assigns a theme and saves it, so later calls return the
        // same one.
        if (!PlayerPrefs.HasKey(songID + "selected_theme"))
        {
            int countId = 0;
            int amountTheme = 0;           
            bool isLocal = RemoteFilesData.instance.IsLocalSong(songID);

            foreach (Item item in RemoteFilesData.instance.songList.Values)
            {
                if (PlayerPrefs.HasKey(item.path + "selected_theme"))
                    ++amountTheme;
            }
            // The index is the count of remote songs already assigned, wrapped by the array
            // length. Example: 6 assigned songs with 4 themes gives index 2. Local songs pick at
            // random from 0 to countId; the +1 is needed because the maximum is exclusive.
            countId = amountTheme % GetThemeArray().Length;
            if (isLocal && amountTheme <= GetThemeArray().Length)
                countId = Random.Range(0, countId + 1);
            PlayerPrefs.SetInt(songID + "selected_theme", GetThemeArray()[countId]);
            return GetThemeArray()[countId];
        }
        return PlayerPrefs.GetInt(songID + "selected_theme", 0);
    }

    public void SetSelectedTheme(int id)
    {
        // The analytics event receives id + 1.
        if (GetSelectedTheme(null) != id)
            AnalyticHelper.ChangeTheme(id + 1);
        PlayerPrefs.SetInt("selected_theme", id);
    }
    public void SetOpenSong(string id, int price, bool achievement = true)
    {
        // A song's unlock state is stored under the song id itself, the same key GetSongType
        // reads.
        if (PlayerPrefs.GetString(id) != SONGTYPE.OPEN.ToString())
        {
            Item song = RemoteFilesData.instance.songList[id];
            if (price > 0)
                TopBar.instance.UpdateDiamond(-price, Income_Type.NONE);
            if (price >= 0)
                AnalyticHelper.Item_Buy(Buy_Type.SONG, song.name, price, id);
            // SongUnlockCount may first rebuild the count from the song types before the
            // increment.
            PlayerPrefs.SetInt("SongUnlockCount", SongUnlockCount() + 1);
            PlayerPrefs.SetString(id, SONGTYPE.OPEN.ToString());
            if (achievement)
            {
                AchievementObj.CheckTypes(AchievementType.UNLOCK_SONG_5, AchievementType.UNLOCK_SONG_10, AchievementType.UNLOCK_SONG_ALL);
            }
            AppsFlyerInit.TrackLvl();
        }

    }

    public static bool CheckNewChallenge()
    {
        // Returns as soon as it finds the first achievement flagged as a new challenge; later ones
        // are not checked. Returns false if none is flagged.
        for (int i = 0; i < instance.achievementList.Count; ++i)
        {
            if (instance.achievementList[i].isNewChallenge())
                return instance.achievementList[i].status == AchievementStatus.RECEIVED 
                    || instance.achievementList[i].status == AchievementStatus.UNLOCK;

        }
        return false;
    }

    public static SONGTYPE GetSongType(string id, string def)
    {
        // With no ads, every type except PAY and LOCK counts as open without reading prefs.
        if (Configuration.instance.isNoAds)
        {
            if (def != SONGTYPE.PAY.ToString() && def != SONGTYPE.LOCK.ToString())
                return SONGTYPE.OPEN;
        }
        string type = PlayerPrefs.GetString(id, def);
        // An empty stored value falls back to the default. Enum.Parse throws on a name that is not
        // in SONGTYPE.
        if (type == string.Empty)
            type = def;
        return (SONGTYPE)System.Enum.Parse(typeof(SONGTYPE), type);
    }

    public void ClearThemeArray()
    {
        themeArray = null;
    }

    public int[] GetThemeArray()
    {
        // The cache is reloaded when it is null or its length differs from totalThemes, minus one
        // when the Noel event is on.
        if (themeArray == null || themeArray.Length != Configuration.instance.totalThemes - (RemoteCfg.GetBool(RemoteCfg.Key.Enable_NoelEvent) ? 1 : 0))
        {
            string array = PlayerPrefs.GetString("ThemeArray");
            // A loaded but wrong-sized cache discards the saved string, so a fresh order is built
            // instead of reloading the stale one.
            if (themeArray != null)
                array = null;

            if (string.IsNullOrEmpty(array))
            {
                themeArray = new int[Configuration.instance.totalThemes];
                for (int i = 0; i < Configuration.instance.totalThemes; ++i)
                    themeArray[i] = i;

                if (RemoteCfg.GetBool(RemoteCfg.Key.Enable_NoelEvent))
                    themeArray = themeArray.Except(new int[] { 4 }).ToArray();
                for (int i = 0; i < themeArray.Length; ++i)
                {
                    int tmp = themeArray[i];
                    // Fisher–Yates shuffle: newPos ranges from i to Length-1 because the maximum
                    // is exclusive.
                    int newPos = Random.Range(i, themeArray.Length);
                    themeArray[i] = themeArray[newPos];
                    themeArray[newPos] = tmp;
                }
                // Saved as comma-separated ids such as "2,0,3,1", the format the else branch
                // parses back.
                string final = string.Empty;
                for (int i = 0; i < themeArray.Length; ++i)
                {
                    final += themeArray[i].ToString();
                    if (i != themeArray.Length - 1)
                        final += ",";
                }
                PlayerPrefs.SetString("ThemeArray", final);
            }
            else
            {
                string[] split = array.Split(',');
                themeArray = new int[split.Length];
                for (int i = 0; i < split.Length; ++i)
                    themeArray[i] = int.Parse(split[i]);
            }
        }
        return themeArray;
    }

    public static int SongUnlockCount()
    {
        int count = PlayerPrefs.GetInt("SongUnlockCount", 0);
        // A stored zero triggers a recount of open remote songs, so a real zero is recomputed on
        // every call.
        if (count == 0)
        {
            foreach (Item item in RemoteFilesData.instance.songList.Values)
            {
                if (GetSongType(item.path, item.type) == SONGTYPE.OPEN)
                    count++;
            }
            PlayerPrefs.SetInt("SongUnlockCount", count);
        }
        return count;
    }

    public static bool isVideoSongOpened(Item song)
    {
        // True only when the declared type is VIDEO, PUSH or HIDE and the song's current state
        // resolves to OPEN.
        return (song.type == SONGTYPE.VIDEO.ToString() || song.type == SONGTYPE.PUSH.ToString() || song.type == SONGTYPE.HIDE.ToString()) && GetSongType(song.path, song.type) == SONGTYPE.OPEN;
    }
}

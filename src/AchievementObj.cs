/*
 * Works out one achievement's status from stored prefs and current game data. UpdateStatus first
 * honours the stored received flag; otherwise it compares GetProgress with GetGoal, both chosen by
 * the part of the type's name before its last underscore. When a reached achievement is updated
 * outside loading and RemoteCfg has a matching Diamond_<type> key, the flag is stored and that
 * many diamonds go through TopBar. CheckTypes updates, not as a load, every entry whose type is
 * among those given.
 */
using System;
using UnityEngine;

// One entry of CoreData.achievementList. Its goal is in its type's name (SCORE_100: a best score of 100;
// _ALL: every song, star, ball or theme); the new-challenge entry counts the same as its type up to
// RemoteCfg Unlock_NewChallenge and gives no reward.
[Serializable]
public class AchievementObj
{
    public AchievementType type;
    public bool newChallenge;
    [HideInInspector]
    public AchievementStatus status;

    /// <summary>
    /// The new-challenge entry has type UNLOCK_SONG_5, so it is updated whenever that type is
    /// passed.
    /// </summary>
    public static void CheckTypes(params AchievementType[] types)
    {
        foreach (AchievementObj a in CoreData.instance.achievementList)
        {
            if (Array.IndexOf(types, a.type) >= 0)
                a.UpdateStatus(false);
        }
    }

    public bool isNewChallenge()
    {
        return newChallenge;
    }

    // onLoad: only work the status out; else a reached achievement gives its reward, once.
    public void UpdateStatus(bool onLoad)
    {
        // The received flag is stored per type, e.g. "achievement_SCORE_100"; the new-challenge
        // entry ignores it.
        if (!newChallenge && PlayerPrefs.GetInt("achievement_" + type, 0) == 1)
        {
            status = AchievementStatus.RECEIVED;
            return;
        }
        status = GetProgress() >= GetGoal() ? AchievementStatus.UNLOCK : AchievementStatus.LOCK;

        RemoteCfg.Key reward;
        // TryParse fails when RemoteCfg.Key has no Diamond_ member for the type, and the status
        // then stays UNLOCK.
        if (status == AchievementStatus.UNLOCK && !onLoad && !newChallenge && Enum.TryParse("Diamond_" + type, out reward))
        {
            PlayerPrefs.SetInt("achievement_" + type, 1);
            status = AchievementStatus.RECEIVED;
            TopBar.instance.UpdateDiamond(RemoteCfg.GetInt(reward));
        }
    }

    string Kind()
    {
        string name = type.ToString();
        // "UNLOCK_SONG_5" gives "UNLOCK_SONG".
        return name.Substring(0, name.LastIndexOf('_'));
    }

    int GetGoal()
    {
        if (newChallenge)
            return RemoteCfg.GetInt(RemoteCfg.Key.Unlock_NewChallenge);
        string name = type.ToString();
        // "SCORE_100" gives a goal of 100; "ALL" is resolved by kind.
        string goal = name.Substring(name.LastIndexOf('_') + 1);
        if (goal != "ALL")
            return int.Parse(goal);
        switch (Kind())
        {
            // Three stars per song: 10 songs give a goal of 30.
            case "STARS": return 3 * RemoteFilesData.instance.songList.Count;
            case "UNLOCK_SONG": return RemoteFilesData.instance.songList.Count;
            case "UNLOCK_BALL": return CoreData.instance.ballGradient.Length;
            // Any other kind with ALL takes the theme count.
            default: return Configuration.instance.totalThemes;
        }
    }

    int GetProgress()
    {
        int count = 0;
        switch (Kind())
        {
            case "SCORE":
                // The highest best score over remote and local songs.
                foreach (string song in RemoteFilesData.instance.songList.Keys)
                    count = Math.Max(count, CoreData.GetBestScore(song));
                foreach (string song in RemoteFilesData.instance.localSongList.Keys)
                    count = Math.Max(count, CoreData.GetBestScore(song));
                return count;
            case "STARS":
                foreach (string song in RemoteFilesData.instance.songList.Keys)
                    count += CoreData.GetBestStars(song);
                return count;
            case "UNLOCK_SONG":
                return CoreData.SongUnlockCount();
            case "UNLOCK_BALL":
                for (int i = 0; i < CoreData.instance.ballGradient.Length; i++)
                    if (CoreData.IsOpenBall(i)) count++;
                return count;
            case "UNLOCK_THEME":
                for (int i = 0; i < Configuration.instance.totalThemes; i++)
                    if (CoreData.IsOpenTheme(i)) count++;
                return count;
            case "RETRY":
                return PlayerPrefs.GetInt("retry", 0);
            case "REVIVE":
                return PlayerPrefs.GetInt("revive", 0);
            default:
                // Any other kind counts perfect_count.
                return PlayerPrefs.GetInt("perfect_count", 0);
        }
    }
}

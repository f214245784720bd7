/*
 * Static helpers: Vector3 setters that return a changed copy, Base64 over UTF-8, song path
 * helpers, and shortcuts to popups and scene changes. GoToGamePlay and GoToHome go through
 * SceneFader, which ignores them while a change runs. ShowPopUp loads prefabs from
 * Resources/Popups under the object named Canvas.
 */
using System.IO;
using System.Text;
using UnityEngine;

public static class Util
{
    /// <summary>
    /// Vector3 is a struct, so v is a copy and callers must assign the result, as Ball does.
    /// </summary>
    public static Vector3 SetPositionX(this Vector3 v, float x)
    {
        v.x = x;
        return v;
    }

    public static Vector3 SetPositionY(this Vector3 v, float y)
    {
        v.y = y;
        return v;
    }

    public static Vector3 SetPositionZ(this Vector3 v, float z)
    {
        v.z = z;
        return v;
    }

    public static Vector3 SetPositionXZ(this Vector3 v, float x, float z)
    {
        v.x = x;
        v.z = z;
        return v;
    }

    public static string Base64Encode(string s)
    {
        return System.Convert.ToBase64String(Encoding.UTF8.GetBytes(s));
    }

    public static string Base64Decode(string s)
    {
        // Input that isn't valid Base64 throws a FormatException.
        return Encoding.UTF8.GetString(System.Convert.FromBase64String(s));
    }

    // The MIDI chart lies beside the mp3 (file, URL or asset name): same path, ".mid" instead of ".mp3".
    public static string SongToMidi(string song)
    {
        return Path.ChangeExtension(song, ".mid");
    }

    public static string SongToBoardId(string song)
    {
        // The board id is the file name without extension: "songs/Trap.mp3" gives "Trap".
        return Path.GetFileNameWithoutExtension(song);
    }

    public static string FileNameToTitle(string name)
    {
        return Path.GetFileNameWithoutExtension(name);
    }

    public static string GetParentFolder(string path)
    {
        DirectoryInfo parent = new DirectoryInfo(path).Parent;
        // A root path has no parent, so this returns null.
        return parent == null ? null : parent.FullName;
    }

    public static bool CanReadDirectory(string path)
    {
        try
        {
            // Any exception, such as a missing folder or denied access, counts as unreadable.
            Directory.GetFileSystemEntries(path);
            return true;
        }
        catch (System.Exception)
        {
            return false;
        }
    }

    public static string GetAndroidExternalStoragePath()
    {
        return SuperpoweredSDK.instance.AndroidSdCardPath();
    }

    public static string GetAppUrl()
    {
        // A Play Store market link for this app's identifier.
        return "market://details?id=" + Application.identifier;
    }

    public static Material GetBallMaterial(int id)
    {
        // Each call makes a new Standard material coloured from the ball gradient at 0.
        Material material = new Material(Shader.Find("Standard"));
        material.color = CoreData.instance.ballGradient[id].Evaluate(0);
        return material;
    }

    // A popup sits above the bottom banner while one shows.
    public static void UpdateBannerContent(Transform t)
    {
        if (AdsManager.instance.IsBannerAvaliable())
        {
            // The popup moves up 40 local units; calling this twice moves it 80.
            t.localPosition = t.localPosition.SetPositionY(t.localPosition.y + 40);
        }
    }

    public static void GoToGamePlay(string songPath = null)
    {
        // With no path the current song stays selected.
        if (songPath != null)
            CoreData.SetCurrentSong(songPath);
        SceneFader.instance.FadeToGamePlay();
    }

    public static void GoToHome()
    {
        SceneFader.instance.FadeToHome();
    }

    public static GameObject ShowPopUp(string name)
    {
        return Object.Instantiate(Resources.Load<GameObject>("Popups/" + name), GameObject.Find("Canvas").transform);
    }

    public static void ShowMessage(string msg)
    {
        ShowPopUp("MessagePopup").GetComponent<MessagePopup>().text.text = msg;
    }

    public static void ShowNeedMore(int price, VIDEOREWARD reward, string itemName = null)
    {
        AnalyticHelper.NeedMore(reward.ToString());
        // NeedDiamonds.Start runs after this method has set price, so the popup shows the right
        // price.
        NeedDiamonds popup = ShowPopUp("NeedDiamonds").GetComponent<NeedDiamonds>();
        popup.price = price;
        popup.reward = reward;
    }
}

/*
 * Builds the scrolling song list from RemoteFilesData's remote and local songs. Rows are stacked
 * downward itemHeight apart, and items holds each row under its song path. A row's Play button
 * plays an open song or starts a payment for any other. The purchase callbacks open songs through
 * CoreData and refresh the lock labels.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class SongList : MonoBehaviour
{
    public static SongList instance;
    /// <summary>
    /// Row spacing; three rows make the container 450 tall.
    /// </summary>
    public static float itemHeight = 150;

    public GameObject songItem;
    public RectTransform container;
    public Dictionary<string, GameObject> items = new Dictionary<string, GameObject>();

    [HideInInspector]
    public int buttonType;

    /// <summary>
    /// Static, so ShopPaySingleCompleted knows which song to open even if the list was rebuilt.
    /// </summary>
    static string buyingSong;

    void Awake()
    {
        instance = this;
    }

    void Start()
    {
        BuidListNew();
    }

    public void BuidListNew()
    {
        ClearAllItems();
        foreach (Item song in RemoteFilesData.instance.songList.Values)
        {
            AddItem(song);
        }
        // Local songs come after the remote ones.
        foreach (Item song in RemoteFilesData.instance.localSongList.Values)
        {
            AddItem(song);
        }
        container.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, items.Count * itemHeight);
    }

    void AddItem(Item song)
    {
        string path = song.path;
        GameObject item = Instantiate(songItem);
        item.name = song.name;
        item.SetActive(true);
        item.transform.SetParent(container, false);
        // Uses the count before this row is added: the first row sits at 0, the second at -150.
        item.GetComponent<RectTransform>().anchoredPosition = Vector2.down * (items.Count * itemHeight);
        item.transform.Find("Name").GetComponent<Text>().text = song.name;
        // The lambda captures this call's own path, so each button plays its own song.
        item.transform.Find("Play").GetComponent<Button>().onClick.AddListener(() => Play(path));
        items.Add(path, item);
        UpdateItem(item, song);
    }

    void UpdateItem(GameObject item, Item song)
    {
        SONGTYPE type = CoreData.GetSongType(song.path, song.type);
        // The label shows the type name of any song that isn't OPEN.
        item.transform.Find("Lock").gameObject.SetActive(type != SONGTYPE.OPEN);
        item.transform.Find("Lock").GetComponent<Text>().text = type.ToString();
    }

    Item GetSong(string path)
    {
        // A path found among the local songs is taken from there first.
        if (RemoteFilesData.instance.IsLocalSong(path))
            return RemoteFilesData.instance.localSongList[path];
        return RemoteFilesData.instance.songList[path];
    }

    public void ReloadSongs()
    {
        foreach (KeyValuePair<string, GameObject> item in items)
        {
            UpdateItem(item.Value, GetSong(item.Key));
        }
    }

    public void ClearAllItems()
    {
        foreach (GameObject item in items.Values)
        {
            Destroy(item);
        }
        items.Clear();
    }

    public void ScrollToSong(string path)
    {
        ReloadSongs();
        // Negating the row's position puts it at the top, e.g. a row at y -300 moves the container
        // to y 300.
        container.anchoredPosition = -items[path].GetComponent<RectTransform>().anchoredPosition;
    }

    public void Play(string path)
    {
        SoundManager.instance.PlayGameButton();
        Item song = GetSong(path);
        if (CoreData.GetSongType(song.path, song.type) == SONGTYPE.OPEN)
        {
            Util.GoToGamePlay(path);
        }
        else
        {
            buyingSong = path;
            // ShopPaySingleCompleted later opens the song saved in buyingSong.
            Configuration.pay(5);
        }
    }

    public void AddSong_Click()
    {
        SoundManager.instance.PlayGameButton();
        // 1 when adding is free, 3 when diamonds cover Price_Upload_Song (e.g. 60 against 50), and
        // 2 otherwise.
        if (Configuration.FreeAddSongIsOn())
            buttonType = 1;
        else if (CoreData.instance.GetDiamonds() >= RemoteCfg.GetInt(RemoteCfg.Key.Price_Upload_Song))
            buttonType = 3;
        else
            buttonType = 2;
        Util.ShowPopUp("FileSelector");
    }

    public static void ShopPayPackageCompleted()
    {
        // Only remote songs of type LOCK are opened; other types stay as they were.
        foreach (Item song in RemoteFilesData.instance.songList.Values)
        {
            if (CoreData.GetSongType(song.path, song.type) == SONGTYPE.LOCK)
                CoreData.instance.SetOpenSong(song.path, 0);
        }
        // The callbacks are static, so they check that a list exists before refreshing it.
        if (instance != null)
            instance.ReloadSongs();
    }

    public static void ShopPaySingleCompleted()
    {
        CoreData.instance.SetOpenSong(buyingSong, 0);
        if (instance != null)
            instance.ReloadSongs();
    }
}

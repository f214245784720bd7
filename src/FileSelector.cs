/*
 * Browses device storage for mp3 files and imports a chosen one as a local song. Start restores
 * the last folder from PlayerPrefs and the storage roots, then BuildList rebuilds the rows for the
 * current folder, or lists the roots when none is set. A file row calls ImportConfirm; Confirm_Yes
 * takes the cost and starts Importing, which measures BPM, adds the song, closes the popup and
 * opens gameplay with it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System.IO;

public class FileSelector : PopupUI
{
    public GameObject itemFile;
    public GameObject itemFolder;
    public GameObject upButton;
    public GameObject confirmObj;

    List<GameObject> buttonList;
    public static FileSelector instance;
    public string currentFolder;
    /// <summary>
    /// Storage roots from the platform path string split on '|'; empty until Start finds any.
    /// </summary>
    string[] mainFolder = new string[0];
    /// <summary>
    /// Running offset of the next row below startY; grows by SongList.itemHeight per row.
    /// </summary>
    float positionY;
    public RectTransform container;
    float startY;
    public Item song;

    void Awake()
    {
        instance = this;
        AnalyticHelper.instance.SetCurrentLocation(LOCATION_NAME.SELECT_LOCALSONG);
        // Top row position; rows are placed downward from the up button's y.
        startY = upButton.GetComponent<RectTransform>().anchoredPosition.y;
    }
    // Use this for initialization
    void Start()
    {
        Util.UpdateBannerContent(transform);
        currentFolder = GetCurrentFolder();
        buttonList = new List<GameObject>();
        string result = Util.GetAndroidExternalStoragePath();
        if (!string.IsNullOrEmpty(result))
        {
            mainFolder = result.Split('|');
        }

        // A saved folder that no longer exists is dropped, so the root list is built instead.
        if (!string.IsNullOrEmpty(currentFolder) && !Directory.Exists(currentFolder))
        {
            SetCurrentFolder(null);
            BuildList();
        }
        else if (!string.IsNullOrEmpty(result))
        {
            BuildList();
        }
    }

    public void BuildList()
    {
        if (container != null)
        {
            container.anchoredPosition = Vector2.zero;
            positionY = 0;

            if (!string.IsNullOrEmpty(currentFolder))
            {
                upButton.SetActive(true);
                // The up button takes the first row inside a folder, so entries start one item
                // height lower.
                positionY += SongList.itemHeight;
            }
            else
            {
                upButton.SetActive(false);
            }


            foreach (GameObject btn in buttonList)
            {
                Destroy(btn);
            }

            buttonList = new List<GameObject>();

            // With a single storage root the root list is skipped and that root is opened
            // directly.
            if (string.IsNullOrEmpty(currentFolder) && mainFolder.Length == 1)
            {
                SetCurrentFolder(mainFolder[0]);
            }

            if (string.IsNullOrEmpty(currentFolder))
            {
                for (int i = 0; i < mainFolder.Length; i++)
                {
                    // Root rows are labelled Storage 0, Storage 1 and so on by index; unreadable
                    // roots are left out but still counted.
                    if (Util.CanReadDirectory(mainFolder[i]))
                        AddButton("Storage " + i, mainFolder[i], FileSelectorItem.ITEM_TYPE.FOLDER);
                }
            }
            else
            {
                if (!Directory.Exists(currentFolder))
                {
                    Util.ShowMessage(LocalizationManager.instance.GetLocalizedValue("FAILED_LOAD_FOLDER") + currentFolder);
                    return;
                }

                try
                {
                    DirectoryInfo directoryInfo = new DirectoryInfo(currentFolder);

                    DirectoryInfo[] folders = directoryInfo.GetDirectories();
                    for (int i = 0; i < folders.Length; i++)
                    {
                        if (Util.CanReadDirectory(folders[i].FullName))
                            AddButton(folders[i].Name, folders[i].FullName, FileSelectorItem.ITEM_TYPE.FOLDER);
                    }

                    FileInfo[] files = directoryInfo.GetFiles();
                    for (int i = 0; i < files.Length; i++)
                    {
                        // Files already in the local song list, keyed by full path, are not shown
                        // again.
                        if (RemoteFilesData.instance.localSongList.ContainsKey(files[i].FullName))
                            continue;

                        // The extension is the text after the last dot, compared in lower case:
                        // Song.Live.MP3 gives MP3 and is listed.
                        string[] split = files[i].Name.Split('.');
                        string extention = split[split.Length - 1];
                        if (extention.ToLower() == "mp3")
                            AddButton(files[i].Name, files[i].FullName, FileSelectorItem.ITEM_TYPE.FILE);
                    }

                    // Sets the scroll content height to all rows plus 300 units of padding.
                    container.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, positionY + 300);
                }
                catch (System.Exception e)
                {
                    Util.ShowMessage(e.ToString());
                }
            }
        }
    }

    void AddButton(string name, string path, FileSelectorItem.ITEM_TYPE type)
    {
        name = Util.FileNameToTitle(name);

        GameObject button = null;
        if (type == FileSelectorItem.ITEM_TYPE.FILE)
        {
            button = Instantiate(itemFile);
        }
        else
        {
            button = Instantiate(itemFolder);
        }

        button.SetActive(true);
        button.GetComponent<FileSelectorItem>().SetValues(name, path, type);
        button.transform.SetParent(itemFile.transform.parent, false);
        // Rows share the template's parent and sit at startY minus the running offset, e.g. the
        // first row inside a folder lands one item height below startY.
        DelayUpdate(button, positionY);

        buttonList.Add(button);

        positionY += SongList.itemHeight;
    }

    void DelayUpdate(GameObject item, float y)
    {
        if (item != null)
        {
            RectTransform trans = item.GetComponent<RectTransform>();
            trans.anchoredPosition = Vector2.up * (startY - y);
        }
    }

    public void Up_Click()
    {
        SoundManager.instance.PlayGameButton();
        if (!string.IsNullOrEmpty(currentFolder))
        {
            for (int i = 0; i < mainFolder.Length; i++)
            {
                // Leaving a root returns to the root list.
                if (currentFolder == mainFolder[i])
                {
                    SetCurrentFolder(null);
                    BuildList();
                    return;
                }
            }
            string newFolder = Util.GetParentFolder(currentFolder);
            if (newFolder != null && Util.CanReadDirectory(newFolder))
            {
                SetCurrentFolder(newFolder);

                // If the parent is itself a root, the root list is shown rather than that folder's
                // contents.
                for (int i = 0; i < mainFolder.Length; i++)
                {
                    if (currentFolder == mainFolder[i])
                    {
                        SetCurrentFolder(null);
                        break;
                    }
                }

                BuildList();
            }
            else
            {
                // With no readable parent the view falls back to the root list.
                SetCurrentFolder(null);
                BuildList();
            }
        }
    }

    public void SetCurrentFolder(string folder)
    {
        // Persisted so the next Start reopens in this folder.
        PlayerPrefs.SetString("CurrentFolder", folder);
        currentFolder = folder;
    }

    public string GetCurrentFolder()
    {
        return PlayerPrefs.GetString("CurrentFolder", null);
    }

    public void ImportConfirm(Item song)
    {
        SoundManager.instance.PlayGameButton();
        this.song = song;
        confirmObj.SetActive(true);
        confirmObj.transform.Find("Text").GetComponent<Text>().text = LocalizationManager.instance.GetLocalizedValue("ASK_IMPORT")
            + "\n<color='#00E031'>" + song.name + "</color>";
        confirmObj.transform.Find("Buttons").gameObject.SetActive(true);
    }

    public void Confirm_Yes()
    {
        SoundManager.instance.PlayGameButton();
        // buttonType 1 uses up the free import and 3 charges Price_Upload_Song diamonds as a
        // negative change; other values cost nothing here.
        if (SongList.instance.buttonType == 1)
        {
            Configuration.SetFreeAddSongOff();
        }
        else if (SongList.instance.buttonType == 3)
        {
            TopBar.instance.UpdateDiamond(-RemoteCfg.GetInt(RemoteCfg.Key.Price_Upload_Song));
        }
        AnalyticHelper.LocalSongAdd(SongList.instance.buttonType);
        // Hiding the buttons keeps the import from being started twice while it runs.
        confirmObj.transform.Find("Buttons").gameObject.SetActive(false);
        confirmObj.transform.Find("Text").GetComponent<Text>().text = LocalizationManager.instance.GetLocalizedValue("IMPORTING");
        StartCoroutine(Importing(song));
    }

    public void Confirm_No()
    {
        SoundManager.instance.PlayGameButton();
        confirmObj.SetActive(false);
    }



    IEnumerator Importing(Item song)
    {
        // Waits one frame so the IMPORTING text is drawn before the BPM analysis runs.
        yield return null;

        float[] bpms = SuperpoweredSDK.instance.GetBPM(song.path);
        song.UpdateBPM(bpms[0], bpms[1]);
        RemoteFilesData.instance.AddSongLocal(song);

        confirmObj.transform.Find("Text").GetComponent<Text>().text = LocalizationManager.instance.GetLocalizedValue("SUCCESSFULLY");
        confirmObj.transform.Find("Text").localPosition = Vector3.up * 20;
        // Leaves the success message up for half a second before closing and opening gameplay with
        // the imported path.
        yield return new WaitForSeconds(0.5f);

        Close();
        Util.GoToGamePlay(song.path);
    }
}

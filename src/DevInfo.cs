/*
 * Developer popup that shows SDK identifiers, toggles debug, audio-engine, auto-play and
 * content-tool flags, forces a theme and can wipe all saved data. Start fills each Window child
 * whose name matches a known service and wires its copy button. Each toggle flips a Configuration
 * flag, then its Update method swaps the Enable/Disable visuals and writes the flag to
 * PlayerPrefs. ResetGame clears PlayerPrefs and in-memory state and reloads the Init scene.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using UnityEngine;
using Facebook.Unity;
using Firebase.InstanceId;
using UnityEngine.UI;
using UnityEngine.SceneManagement;


public class DevInfo : PopupUI
{

    Transform container;
    public static DevInfo instance;

    public Dropdown themeSelection;

    void Start()
    {
        instance = this;
        container = transform.Find("Window");
        UpdateDebugState();
        UpdateSuperpoweredState();
        UpdateAutoPlayState();
        UpdateContentTool();
        for (int i = 0; i < container.childCount; i++)
        {
            GameObject child = container.GetChild(i).gameObject;
            // Value text of the row, or null when the row has none; the rows handled in the switch
            // below write into it.
            Text value = child.transform.Find("Value") != null ? child.transform.Find("Value").GetComponent<Text>() : null;

            if (child.transform.Find("Button") != null)
                CopyButton(child.transform.Find("Button").GetComponent<Button>(), value);

            switch (child.name)
            {
                case "Firebase":
                    // The continuation runs on the captured synchronization context, so the Text
                    // is set on Unity's main thread; cancelled or failed requests leave the text
                    // unchanged.
                    FirebaseInstanceId.DefaultInstance.GetTokenAsync().ContinueWith(task =>
                    {
                        if (!(task.IsCanceled || task.IsFaulted) && task.IsCompleted)
                            value.text = task.Result;
                    }, TaskScheduler.FromCurrentSynchronizationContext());
                    break;
                case "Facebook":
                    value.text = Facebook.Unity.Settings.FacebookSettings.AppId;
                    break;
                case "Ironsource":
                    value.text = (AdsManager.instance.adn as AdIronSource).androidAppKey;
                    break;
                case "Appsflyer":
                    value.text = AdsManager.instance.GetComponent<AppsFlyerInit>().appsFlyerKey;
                    break;
            }
		}

        List<string> themeOptions = new List<string>();
        themeOptions = new List<string>()
        {
            "--- Auto --",
            "Theme0 - Empty",
            "Theme1 - Mountain",
            "Theme2 - Forest",
            "Theme3 - Sea",
            "Theme4 - Noel",
            "Theme5 - Easter",
            "Theme6 - Neon 1 ",
            "Theme7 - Neon 2",
            "Theme8 - Xmas new",
            "Theme9 - Son Tung",
            "Theme10 - Carnaval"
        };

        themeSelection.ClearOptions();
        themeSelection.AddOptions(themeOptions);
        // Option 0 is Auto, so the dropdown index is forceTheme + 1: forceTheme -1 selects Auto
        // and theme 3 selects index 4.
        themeSelection.value = Configuration.instance.forceTheme + 1;


    }

    public void ThemeSelection_Change(int index)
    {
        // Reverses the +1 offset used in Start and persists the choice under ForceTheme.
        Configuration.instance.forceTheme = index - 1;
        PlayerPrefs.SetInt("ForceTheme", Configuration.instance.forceTheme);
    }

    public void ShowThemeSelection()
    {
        themeSelection.Show();
    }

    private void CopyButton(Button button, Text value)
    {
        button.onClick.AddListener(() =>
        {
            SoundManager.instance.PlayGameButton();
            // Copies whatever the Value text shows at click time, so a Firebase token that arrives
            // later is copied too.
            GUIUtility.systemCopyBuffer = value.text;
        });
    }

    public void ResetGame()
    {
        SoundManager.instance.PlayGameButton();
        // Deletes every saved key, including the developer flags written by the Update methods.
        PlayerPrefs.DeleteAll();
        PlayerPrefs.Save();

        // LoadScene completes on the next frame, so the remaining resets still run in this frame.
        SceneManager.LoadScene("Init");

        Configuration.instance.gameloaded = false;
        RemoteCfg.loaded = false;

        RemoteFilesData.DeleteLocalFile("songlocal.csv");
        RemoteFilesData.instance.localSongList = new Dictionary<string, Item>();
        CoreData.instance.UpdateAchievement();
        Configuration.instance.InitSettings();
        // Restores the starting balance of 15 diamonds after the wipe.
        CoreData.instance.SetDiamonds(15);
        if (FB.IsLoggedIn)
        {
            FirebaseSDK.instance.auth = null;
            CoreUser.instance.user = null;
        }

        CoreData.instance.ClearThemeArray();
    }

    public void DebugMode_Click()
    {
        Configuration.instance.isDebug = !Configuration.instance.isDebug;
        SoundManager.instance.PlayGameButton();
        UpdateDebugState();

        if (Configuration.instance.isDebug)
        {
            // UpdateDiamond takes a change, so adding 1000 minus the balance sets it to 1000, e.g.
            // 240 gains 760.
            TopBar.instance.UpdateDiamond(1000 - CoreData.instance.GetDiamonds());
        }
    }

    public void Superpowered_Click()
    {
        // Stops playback on both players before the audio engine flag is switched.
        HomeManager.instance.groundMusic.StopMusic();
        SuperpoweredSDK.instance.PauseMusic();
        Configuration.instance.isSuperpowered = !Configuration.instance.isSuperpowered;
        SoundManager.instance.PlayGameButton();
        UpdateSuperpoweredState();
    }

    public void AutoPlay_Click()
    {
        Configuration.instance.isAutoPlay = !Configuration.instance.isAutoPlay;
        SoundManager.instance.PlayGameButton();
        UpdateAutoPlayState();
    }

    public void ContentTool_Click()
    {
        Configuration.instance.isContentTool = !Configuration.instance.isContentTool;
        SoundManager.instance.PlayGameButton();
        UpdateContentTool();
        if (Configuration.instance.isContentTool)
        {
            RemoteFilesData.instance.LoadSongWithContentTool();
        }
        else
        {
            // Turning the tool off wipes all data; the two keys are written afterwards because
            // DeleteAll removed them, leaving IsContentTool at 0 and IsAdmin at 1.
            ResetGame();
            PlayerPrefs.SetInt("IsContentTool", Configuration.instance.isContentTool ? 1 : 0);
            PlayerPrefs.SetInt("IsAdmin", 1);
        }
    }

    void UpdateDebugState()
    {
        // Disable shows while the flag is on and Enable while it is off, so the row offers the
        // opposite action; the other three Update methods follow the same pattern, each persisting
        // its flag.
        container.Find("Menu/DebugMode/Disable").gameObject.SetActive(Configuration.instance.isDebug);
        container.Find("Menu/DebugMode/Enable").gameObject.SetActive(!Configuration.instance.isDebug);
        PlayerPrefs.SetInt("IsDebug", Configuration.instance.isDebug ? 1 : 0);
    }

    void UpdateContentTool()
    {
        container.Find("Menu/ContentTool/Disable").gameObject.SetActive(Configuration.instance.isContentTool);
        container.Find("Menu/ContentTool/Enable").gameObject.SetActive(!Configuration.instance.isContentTool);
        PlayerPrefs.SetInt("IsContentTool", Configuration.instance.isContentTool ? 1 : 0);
    }

    void UpdateSuperpoweredState()
    {
        container.Find("Menu/Superpowered/Disable").gameObject.SetActive(Configuration.instance.isSuperpowered);
        container.Find("Menu/Superpowered/Enable").gameObject.SetActive(!Configuration.instance.isSuperpowered);
        PlayerPrefs.SetInt("IsSuperpowered", Configuration.instance.isSuperpowered ? 1 : 0);
    }

    void UpdateAutoPlayState()
    {
        container.Find("Menu/AutoPlay/Disable").gameObject.SetActive(Configuration.instance.isAutoPlay);
        container.Find("Menu/AutoPlay/Enable").gameObject.SetActive(!Configuration.instance.isAutoPlay);
        PlayerPrefs.SetInt("isAutoPlay", Configuration.instance.isAutoPlay ? 1 : 0);
    }

    public void ShowSetting_Click()
    {
        SoundManager.instance.PlayGameButton();
        transform.Find("Details").gameObject.SetActive(true);
        string details = string.Empty;
        RemoteCfg.Key[] keys = (RemoteCfg.Key[])Enum.GetValues(typeof(RemoteCfg.Key));
        foreach (RemoteCfg.Key key in keys)
        {
            // Only keys present in RemoteDict are listed, in enum order.
            if (RemoteCfg.instance.RemoteDict.ContainsKey(key))
            {
                string val = RemoteCfg.instance.RemoteDict[key].ToString();


                // Values longer than 300 characters are cut to 300 and end with an ellipsis; each
                // line shows the key and its value in red rich text.
                if (val.Length > 300)
                {
                    details += key.ToString() + ": <color='#FF0000'>" + val.Substring(0, 300) + "...</color>\n";
                }
                else
                {
                    details += key.ToString() + ": <color='#FF0000'>" + val + "</color>\n";
                }
            }
        }
        transform.Find("Details/Scroll View/Viewport/Content/Text").GetComponent<Text>().text = details;
    }

    public void CloseDetails()
    {
        SoundManager.instance.PlayGameButton();
        transform.Find("Details").gameObject.SetActive(false);
    }

    public override void Close()
    {
        HomeManager.instance.ShowHome();
        base.Close();
    }
}

/*
 * Registers the popup prefabs with the engine under "Popups/<name>". Each gets a Background image,
 * a Title text showing its name and the popup component of the given type, and some builders add
 * the child objects and fields their components use. DailyGift also registers two separate prefabs
 * for its ball and song previews; FileSelector builds hidden file and folder rows and a hidden
 * confirm box; DevInfo builds copy rows, a menu of enable and disable buttons, a theme dropdown
 * and a hidden details view.
 */
using UnityEngine;
using UnityEngine.UI;

// The popup prefabs Util.ShowPopUp opens by name ("Popups/<name>"), blank art.
public static class Popups
{
    public static void Register()
    {
        MessagePopup message = Popup<MessagePopup>("MessagePopup");
        // The component's text field points at a child Text; the OK button carries its own label.
        message.text = Make.Text("Text", message.transform);
        Make.Text("Text", Make.Button("OK", message.transform).transform, "OK");
        NeedDiamonds need = Popup<NeedDiamonds>("NeedDiamonds");
        need.priceText = Make.Text("Price", need.transform);
        BoardManager board = Popup<BoardManager>("LeaderBoard");
        board.bestScoreText = Make.Text("BestScore", board.transform);
        // X2Diamond and LuckySpin get only the base PopupUI component.
        Popup<PopupUI>("X2Diamond");
        Popup<PopupUI>("LuckySpin");
        DailyGift();
        FileSelector();
        DevInfo();
        Popup<ExitPopUp>("ExitPopUp");
        Popup<Shop>("Shop");
        Popup<FreeVideo>("FreeVideo");
        Popup<AdsPurchase>("AdsPurchase");
        Popup<LanguageSelection>("LanguageSelection");
        Popup<Tips>("Tips");
        Popup<Challenge>("Challenge");
        Popup<Credit>("Credit");
        Popup<PermissionNeeded>("PermissionNeeded");
        Popup<SongDetails>("SongDetails");
        Popup<UnlockPushSong>("UnlockPushSong");
    }

    static T Popup<T>(string name) where T : PopupUI
    {
        GameObject popup = Engine.NewPrefab("Popups/" + name);
        Make.Image("Background", popup.transform);
        Make.Text("Title", popup.transform, name);
        // The component is added after Background and Title, so both children already exist on the
        // prefab when it is attached.
        return popup.AddComponent<T>();
    }

    static void DailyGift()
    {
        DailyGift gift = Popup<DailyGift>("DailyGift");
        gift.receivedSprite = new Sprite { name = "received" };
        // Five days, Day1 to Day5, each holding an Item with Ball, Song and a Diamond image
        // carrying a Text.
        gift.days = new Image[5];
        for (int i = 0; i < 5; i++)
        {
            gift.days[i] = Make.Image("Day" + (i + 1), gift.transform);
            Transform item = Make.Obj("Item", gift.days[i].transform).transform;
            Make.Image("Ball", item);
            Make.Image("Song", item);
            Make.Text("Text", Make.Image("Diamond", item).transform);
        }
        // The diamond effect starts hidden.
        gift.diamonEffect = Make.Image("Effect", gift.transform).gameObject;
        gift.diamonEffect.SetActive(false);
        gift.countDownText = Make.Text("CountDown", gift.transform);
        Transform buttons = Make.Obj("Buttons", gift.transform).transform;
        gift.claimBtn = Make.Button("Claim", buttons).gameObject;
        Make.Text("Text", gift.claimBtn.transform, "Claim");
        // The Text's parent is the Close button, so the button itself is hidden while Claim stays
        // visible.
        Make.Text("Text", Make.Button("Close", buttons).transform, "Close").transform.parent.gameObject.SetActive(false);

        // The previews are separate prefabs registered under DailyGift/, not children of the
        // popup.
        gift.ballPreview = Engine.NewPrefab("DailyGift/BallPreview");
        gift.ballPreview.AddComponent<Image>();
        Make.Add<ParticleSystem>("Particles", gift.ballPreview.transform);
        gift.songPreview = Engine.NewPrefab("DailyGift/SongPreview");
        Make.Add<ParticleSystem>("Particles", gift.songPreview.transform);
        Make.Text("Text", gift.songPreview.transform);
    }

    static void FileSelector()
    {
        FileSelector selector = Popup<FileSelector>("FileSelector");
        selector.container = Make.Obj("Container", selector.transform).AddComponent<RectTransform>();
        selector.upButton = Make.Button("Up", selector.container).gameObject;
        Make.Text("Text", selector.upButton.transform, "..");
        // File and folder rows are both built inactive by Row inside the same container as the Up
        // button.
        selector.itemFile = Row("File", selector.container);
        selector.itemFolder = Row("Folder", selector.container);
        selector.confirmObj = Make.Obj("Confirm", selector.transform);
        Make.Text("Text", selector.confirmObj.transform);
        Transform buttons = Make.Obj("Buttons", selector.confirmObj.transform).transform;
        Make.Text("Text", Make.Button("Yes", buttons).transform, "Yes");
        Make.Text("Text", Make.Button("No", buttons).transform, "No");
        // The confirm box with its Yes and No buttons starts hidden.
        selector.confirmObj.SetActive(false);
    }

    static GameObject Row(string name, Transform parent)
    {
        FileSelectorItem row = Make.Obj(name, parent).AddComponent<FileSelectorItem>();
        // The row object also gets a RectTransform.
        row.gameObject.AddComponent<RectTransform>();
        row.title = Make.Text("Title", row.transform);
        // The Add button is hidden through its label's parent, and the whole row is then hidden
        // too.
        Make.Text("Text", Make.Button("Add", row.transform).transform, "Add").transform.parent.gameObject.SetActive(false);
        row.gameObject.SetActive(false);
        return row.gameObject;
    }

    static void DevInfo()
    {
        DevInfo info = Popup<DevInfo>("DevInfo");
        Transform window = Make.Obj("Window", info.transform).transform;
        // One row per name: a Name label, an empty Value text and a Copy button.
        foreach (string sdk in new[] { "Firebase", "Facebook", "Ironsource", "Appsflyer" })
        {
            Transform row = Make.Obj(sdk, window).transform;
            Make.Text("Name", row, sdk);
            Make.Text("Value", row);
            Make.Text("Text", Make.Button("Button", row).transform, "Copy");
        }
        Transform menu = Make.Obj("Menu", window).transform;
        foreach (string option in new[] { "DebugMode", "ContentTool", "Superpowered", "AutoPlay" })
        {
            // Each menu button holds both an Enable and a Disable text.
            Transform button = Make.Button(option, menu).transform;
            Make.Text("Enable", button, "Enable " + option);
            Make.Text("Disable", button, "Disable " + option);
        }
        info.themeSelection = Make.Obj("Theme", window).AddComponent<Dropdown>();
        GameObject details = Make.Obj("Details", info.transform);
        // A chain Details, Scroll View, Viewport, Content ends in one Text; Details starts hidden.
        Make.Text("Text", Make.Obj("Content", Make.Obj("Viewport", Make.Obj("Scroll View", details.transform).transform).transform).transform);
        details.SetActive(false);
    }
}

/*
 * Builds the Home scene's objects under a Canvas and fills the fields of HomeManager, SongList,
 * TopBar, BallList and the settings and achievements components with the created objects. The
 * Canvas stays inactive while everything is added and is switched on once at the end, so each
 * component's Awake sees its references already set. The song row, the score text, the ball panel
 * and its video and purchase buttons, and the settings and achievements panels are left inactive.
 * BallPanel builds the ball shop with one entry per ball id, counted by InitScene.balls.
 */
using UnityEngine;
using UnityEngine.UI;

// The Home scene: the song list, the ball shop, the top bar and the settings and achievements panels.
public static class HomeScene
{
    public static void Build()
    {
        // Activating the Canvas only at the end of Build defers Awake of every component below
        // until all fields are assigned.
        GameObject canvas = Make.Obj("Canvas");
        canvas.SetActive(false);

        HomeManager manager = Make.Add<HomeManager>("HomeManager", canvas.transform);
        // GroundMusic and the AudioSource it is given sit on the manager's own object.
        manager.groundMusic = manager.gameObject.AddComponent<GroundMusic>();
        manager.groundMusic.source = manager.gameObject.AddComponent<AudioSource>();

        manager.home = Make.Obj("Home", canvas.transform);
        manager.noAdsButton = Make.Button("NoAds", manager.home.transform).gameObject;
        SongList songList = Make.Add<SongList>("SongList", manager.home.transform);
        Make.Text("Text", Make.Button("AddSong", songList.transform).transform, "+ Add song");
        songList.container = Make.Obj("Container", songList.transform).AddComponent<RectTransform>();
        // The song row is a child of Container, holds Name, Lock and a Play button, and is hidden
        // below.
        songList.songItem = Make.Obj("Song", songList.container);
        songList.songItem.AddComponent<RectTransform>();
        Make.Text("Name", songList.songItem.transform);
        Make.Text("Lock", songList.songItem.transform);
        Make.Text("Text", Make.Button("Play", songList.songItem.transform).transform, "Play");
        songList.songItem.SetActive(false);

        // BallPanel returns its BallList on a panel that is still inactive.
        manager.ballList = BallPanel(canvas.transform);

        TopBar topBar = Make.Add<TopBar>("TopBar", canvas.transform);
        topBar.diamondText = Make.Text("Diamonds", topBar.transform);
        topBar.scoreText = Make.Text("Score", topBar.transform);
        topBar.scoreText.gameObject.SetActive(false);

        manager.settingList = Make.Add<SettingList>("SettingList", canvas.transform);
        Make.Text("Title", manager.settingList.transform, "Settings");
        manager.settingList.gameObject.SetActive(false);

        manager.achievements = Make.Add<Achievements>("Achievements", canvas.transform);
        Make.Text("Title", manager.achievements.transform, "Achievements");
        manager.achievements.gameObject.SetActive(false);

        canvas.SetActive(true);
    }

    // One child per ball: its Image, the ball's picture (child 0), "Lock" and "ID".
    static BallList BallPanel(Transform parent)
    {
        GameObject panel = Make.Obj("BallList", parent);
        panel.SetActive(false);
        BallList ballList = panel.AddComponent<BallList>();
        // Four separately named sprites: each entry's Image starts with normal and each Lock with
        // lockNormal.
        ballList.selected = new Sprite { name = "selected" };
        ballList.normal = new Sprite { name = "normal" };
        ballList.lockVideo = new Sprite { name = "lockVideo" };
        ballList.lockNormal = new Sprite { name = "lockNormal" };
        ballList.ballContainer = Make.Obj("Balls", panel.transform);
        // InitScene.balls is 21, so entries Ball0 to Ball20 are built, one per entry of
        // CoreData.ballGradient.
        for (int i = 0; i < InitScene.balls; i++)
        {
            Image ball = Make.Image("Ball" + i, ballList.ballContainer.transform);
            ball.sprite = ballList.normal;
            // Child order matters: the ball picture is added first so it is child 0, then Lock,
            // then the hidden ID text.
            Make.Image("Ball", ball.transform).sprite = new Sprite { name = "ball" + i };
            Make.Image("Lock", ball.transform).sprite = ballList.lockNormal;
            Make.Text("ID", ball.transform).gameObject.SetActive(false);
        }
        ballList.selectedBtn = Make.Button("Selected", panel.transform).gameObject;
        ballList.videoBtn = Make.Button("Video", panel.transform).gameObject;
        Make.Text("Text", ballList.videoBtn.transform, "Watch a video");
        // Only the Selected button is visible at first; Video and Purchase start hidden.
        ballList.videoBtn.SetActive(false);
        ballList.purchaseBtn = Make.Button("Purchase", panel.transform).gameObject;
        ballList.priceText = Make.Text("Price", ballList.purchaseBtn.transform);
        ballList.purchaseBtn.SetActive(false);
        return ballList;
    }
}

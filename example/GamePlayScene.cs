/*
 * Builds the GamePlay scene in code, registers the tile prefab and prints a text view of a running
 * round. Build creates each top-level object through Make.Root, which leaves it inactive, and
 * wires the components to one another: the Spawner gets the camera, road parts and skins,
 * GameItems its effects, and UIController its screens. Only the final loop switches the roots on,
 * so every component already has its fields set when it wakes. RegisterPrefabs fills the Platform
 * tile that the round places. Show needs a built, running round, because it reads the controller,
 * ball, item and music singletons and the live Platform objects.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

// The GamePlay scene: the round (GameController, Spawner, Ball, camera, ground, items) and its screens, blank art.
public static class GamePlayScene
{
    /// <summary>
    /// Order matters: everything is created and wired while the roots are inactive, and only the
    /// loop at the end activates them.
    /// </summary>
    public static void Build()
    {
        // Every root is collected here so that the last loop can switch all of them on together.
        List<GameObject> roots = new List<GameObject>();

        // Roots wake in the order they are added to the list, so GameController wakes before the
        // camera, Spawner, Ball and the rest.
        Make.Root("GameController", roots).AddComponent<GameController>();

        Camera camera = Make.Root("Main Camera", roots).AddComponent<Camera>();
        // The MainCamera tag is what makes this camera Camera.main.
        camera.tag = "MainCamera";
        // Starts 8 units up and 7 units behind the origin, looking onto the road from above and
        // behind.
        camera.transform.position = new Vector3(0, 8, -7);
        camera.gameObject.AddComponent<Follow>();

        GameObject ground = Make.Root("Ground", roots);
        Spawner spawner = Make.Root("Spawner", roots).AddComponent<Spawner>();
        // The Spawner holds the camera object itself, not the Camera component.
        spawner.followCamera = camera.gameObject;
        // Three road parts under Ground. Each one gets its own new Standard material, so changing
        // one part's material leaves the other two as they are.
        for (int i = 0; i < 3; i++)
        {
            MeshRenderer part = Make.Add<MeshRenderer>("Road" + i, ground.transform);
            part.sharedMaterial = new Material(Shader.Find("Standard"));
            spawner.groundParts.Add(part);
        }
        // The overlay is a separate root, not a child of Ground, so it does not move with the road
        // parts.
        spawner.roadOverlay = Make.Root("RoadOverlay", roots).AddComponent<SpriteRenderer>();

        GameObject ballObj = Make.Root("Ball", roots);
        // The "Ball" tag is set on the same object that carries the SphereCollider.
        ballObj.tag = "Ball";
        ballObj.AddComponent<SphereCollider>();
        Ball ball = ballObj.AddComponent<Ball>();
        // The Ball's renderer is on its own object, not on a child.
        ball.mr = ballObj.AddComponent<MeshRenderer>();

        GameItems items = Make.Root("GameItems", roots).AddComponent<GameItems>();
        items.starManager = Make.Add<StarManager>("Star", items.transform);
        items.trailParticleSystem = Make.Add<ParticleSystem>("Trail", items.transform);
        items.brokenEffect = Make.Add<ParticleSystem>("Broken", items.transform);
        items.brustEffect = Make.Add<ParticleSystem>("Brust", items.transform);
        items.burnedEffect = Make.Add<ParticleSystem>("Burned", items.transform);
        // The effects, the star and the shadow ball all sit under GameItems at the start.
        items.shadowBall = Make.Obj("ShadowBall", items.transform);
        // Show reports a diamond on a tile only while this holder's parent is that tile's
        // Container. Here it starts under GameItems.
        items.diamond = Make.Obj("DiamondHolder", items.transform);
        // The diamond floats one unit above whatever the holder is parented to.
        items.diamond.transform.localPosition = new Vector3(0, 1, 0);
        Diamond diamond = Make.Add<Diamond>("Diamond", items.diamond.transform);
        diamond.mesh = diamond.gameObject.AddComponent<MeshRenderer>();
        // The trigger box is 1.5 wide, 2 high and 1.5 deep, larger than the bare mesh.
        diamond.gameObject.AddComponent<BoxCollider>().size = new Vector3(1.5f, 2, 1.5f);
        diamond.effect = Make.Add<ParticleSystem>("Effect", diamond.transform);

        GameObject canvas = Make.Root("Canvas", roots);
        GameObject background = Make.Obj("Background", canvas.transform);
        // There are two skins. The loop runs to skinSet.Length, so colorSub must hold at least
        // that many colors, or indexing fails.
        spawner.skinSet = new SkinSet[2];
        spawner.colorSub = new[] { new Color(0.2f, 0.4f, 0.8f), new Color(0.8f, 0.3f, 0.5f) };
        // Worked through: skin 0 gets Bg0 and block color (0.2, 0.4, 0.8); skin 1 gets Bg1 and
        // (0.8, 0.3, 0.5). Both skins use a white road.
        for (int i = 0; i < spawner.skinSet.Length; i++)
        {
            spawner.skinSet[i] = new SkinSet();
            // Each skin has its own background Image under Canvas/Background.
            spawner.skinSet[i].bg = Make.Image("Bg" + i, background.transform);
            spawner.skinSet[i].blockColor = spawner.colorSub[i];
            spawner.skinSet[i].roadColor = Color.white;
        }

        // The score and diamond counters live in the top bar, separate from the screens that
        // UIController switches.
        TopBar topBar = Make.Add<TopBar>("TopBar", canvas.transform);
        topBar.diamondText = Make.Text("Diamonds", topBar.transform);
        topBar.scoreText = Make.Text("Score", topBar.transform);

        // UIController is a root of its own, while the screens it drives sit under Canvas. It
        // reaches them only through the fields set below.
        UIController ui = Make.Root("UIController", roots).AddComponent<UIController>();
        ui.songName = Make.Text("SongName", canvas.transform);

        GameUI gameUI = Make.Add<GameUI>("GameUI", canvas.transform);
        Make.Image("bar", gameUI.transform);
        // The label and bar are not stored anywhere, so nothing refers to them after Build.
        Make.Text("Text", gameUI.transform, "Hold and drag to play");
        gameUI.handEffect = Make.Add<HandEffect>("Hand", gameUI.transform);
        gameUI.handEffect.left = Make.Add<ParticleSystem>("Left", gameUI.handEffect.transform);
        gameUI.handEffect.right = Make.Add<ParticleSystem>("Right", gameUI.handEffect.transform);
        // UIController holds the GameObject of the in-game screen, not its GameUI component.
        ui.gameui = gameUI.gameObject;

        // Both screens come back already inactive, so they stay hidden after the roots are
        // switched on.
        ui.continueui = Continue(canvas.transform);
        ui.gameover = Completed(canvas.transform);

        // The pause screen is turned off after its title is built, so it starts hidden.
        ui.pauseui = Make.Add<PauseUI>("Pause", canvas.transform);
        ui.pauseui.pauseTitle = Make.Text("Title", ui.pauseui.transform, "Touch to continue").gameObject;
        ui.pauseui.gameObject.SetActive(false);

        // Switching the roots on wakes their components in list order. Objects turned off above
        // (Continue, GameCompleted, Pause) stay off.
        foreach (GameObject root in roots)
            root.SetActive(true);
    }

    /// <summary>
    /// Builds the continue screen turned off, so it stays hidden when the Canvas root becomes
    /// active.
    /// </summary>
    static GameObject Continue(Transform canvas)
    {
        GameObject go = Make.Obj("Continue", canvas);
        go.SetActive(false);
        ContinueUI c = go.AddComponent<ContinueUI>();
        c.continueText = Make.Text("Text", go.transform);
        c.countDownImg = Make.Image("CountDown", go.transform);
        // The countdown number and the Running object are children of the countdown image, so they
        // show and hide with it.
        c.countDownText = Make.Text("Text", c.countDownImg.transform);
        c.effectRunning = Make.Obj("Running", c.countDownImg.transform);
        c.continueVideoButton = Make.Button("Video", go.transform).gameObject;
        Make.Text("Text", c.continueVideoButton.transform, "Continue (video)");
        c.continueButtonDiamond = Make.Button("Diamond", go.transform).gameObject;
        // priceText is an array holding one entry: the price on the diamond button.
        c.priceText = new[] { Make.Text("Price", c.continueButtonDiamond.transform) };
        // The NoThanks button is built but not stored on ContinueUI.
        Make.Button("NoThanks", go.transform);
        return go;
    }

    /// <summary>
    /// Builds the end-of-round screen, turned off in the same way as the continue screen.
    /// </summary>
    static GameObject Completed(Transform canvas)
    {
        GameObject go = Make.Obj("GameCompleted", canvas);
        go.SetActive(false);
        GameCompletedUI g = go.AddComponent<GameCompletedUI>();
        g.scoreText = Make.Text("Score", go.transform);
        g.bestScoreText = Make.Text("BestScore", go.transform);
        g.rankText = Make.Text("Rank", go.transform);
        GameObject diamonds = Make.Obj("Diamonds", go.transform);
        g.diamondIcon = Make.Image("Icon", diamonds.transform).gameObject;
        g.diamondText = Make.Text("Text", diamonds.transform);
        g.x2Diamond = Make.Button("X2Diamond", diamonds.transform).gameObject;
        g.star1 = Make.Image("Star1", go.transform).gameObject;
        g.star2 = Make.Image("Star2", go.transform).gameObject;
        g.star3 = Make.Image("Star3", go.transform).gameObject;
        g.starExplo = Make.Add<ParticleSystem>("StarExplo", go.transform).gameObject;
        // All three stars start hidden.
        foreach (GameObject star in new[] { g.star1, g.star2, g.star3 })
            star.SetActive(false);

        g.unlockSong = Make.Obj("UnlockSong", go.transform);
        g.unlockSongName = Make.Text("Name", g.unlockSong.transform);
        g.unlockSongDesc = Make.Text("Desc", g.unlockSong.transform);
        g.unlockSongPlay = Make.Button("Play", g.unlockSong.transform).gameObject;
        g.unlockPurchase = Make.Button("Purchase", g.unlockSong.transform).gameObject;
        g.unlockSongPrice = Make.Text("Price", g.unlockPurchase.transform);
        g.unlockVideo = Make.Button("Video", g.unlockSong.transform).gameObject;

        g.unlockBall = Make.Obj("UnlockBall", go.transform);
        // The ball preview is a MeshRenderer at UnlockBall/Container/Ball. None of the UnlockBall
        // buttons are stored on GameCompletedUI.
        Make.Add<MeshRenderer>("Ball", Make.Obj("Container", g.unlockBall.transform).transform);
        Transform btn = Make.Obj("Btn", g.unlockBall.transform).transform;
        Make.Button("Play", btn);
        Make.Text("Text", Make.Button("Purchase", btn).transform);
        Make.Button("Video", btn);

        // AddComponent<RectTransform> turns BottomMenu's Transform into a RectTransform, which the
        // menu, replay and share buttons then use as their parent.
        RectTransform bottom = Make.Obj("BottomMenu", go.transform).AddComponent<RectTransform>();
        g.menuButton = Make.Button("Menu", bottom);
        g.replayButton = Make.Button("Replay", bottom);
        g.shareButton = Make.Button("Share", bottom);
        return go;
    }

    // The tile: Container/Square (+PS, TOP1, TOP2, TOP-FIRE, Perfect, HitShadow) and Container/Text.
    public static void RegisterPrefabs()
    {
        // Sets up the tile's hierarchy on the object that Engine.NewPrefab returns for this path.
        GameObject tile = Engine.NewPrefab("Platform/PlatformNew");
        Platform platform = tile.AddComponent<Platform>();
        // curve starts at 0, dips to -1 at time 0.5 and returns to 0 at time 1. curve_moving runs
        // from -1 at time 0 to 1 at time 1, and by symmetry it passes 0 at time 0.5.
        platform.curve = new AnimationCurve(new Keyframe(0, 0), new Keyframe(0.5f, -1), new Keyframe(1, 0));
        platform.curve_moving = new AnimationCurve(new Keyframe(0, -1), new Keyframe(1, 1));
        Transform container = Make.Obj("Container", tile.transform).transform;

        GameObject sq = Make.Obj("Square", container);
        // The Square is flattened to 0.2 of its height. Show reads the tile's width from this
        // object's lossyScale.x.
        sq.transform.localScale = new Vector3(1, 0.2f, 1);
        sq.AddComponent<MeshRenderer>().sharedMaterial = new Material(Shader.Find("Standard"));
        sq.AddComponent<BoxCollider>();
        ParticleSystem ps = Make.Add<ParticleSystem>("PS", sq.transform);
        // The tile's particles use their own additive material.
        ps.gameObject.AddComponent<ParticleSystemRenderer>().sharedMaterial = new Material(Shader.Find("Particles/Additive"));
        Make.Add<SpriteRenderer>("TOP1", sq.transform);
        // TOP1 starts visible, while TOP2 and TOP-FIRE start hidden.
        Make.Add<SpriteRenderer>("TOP2", sq.transform).gameObject.SetActive(false);
        Make.Add<SpriteRenderer>("TOP-FIRE", sq.transform).gameObject.SetActive(false);
        Make.Add<Animator>("Perfect", sq.transform);
        HitShadowAnim shadow = Make.Add<HitShadowAnim>("HitShadow", sq.transform);
        // The hit shadow draws with the SpriteRenderer on its own object.
        shadow.sprite = shadow.gameObject.AddComponent<SpriteRenderer>();

        // Show prints a tile's text through Platform.text, then the LineBreak's TextMesh, then its
        // string. That reading needs this chain of components.
        LineBreak text = Make.Add<LineBreak>("Text", container);
        text.text = text.gameObject.AddComponent<TextMesh>();
        text.gameObject.AddComponent<MeshRenderer>();
        // The text's collider is 20 by 4 by 1, much wider than the Square.
        text.gameObject.AddComponent<BoxCollider>().size = new Vector3(20, 4, 1);
    }

    /// <summary>
    /// Reads Platform's private instance field isMoving by reflection. Show casts its value to
    /// bool, so the field must stay a bool instance field with this name, or Show fails.
    /// </summary>
    static readonly FieldInfo isMoving = typeof(Platform).GetField("isMoving", BindingFlags.NonPublic | BindingFlags.Instance);

    /// <summary>
    /// Always two decimals with a point, whatever the machine's locale: 3.14159 becomes "3.14" and
    /// -0.005f becomes "-0.01".
    /// </summary>
    static string F(float v)
    {
        return v.ToString("0.00", CultureInfo.InvariantCulture);
    }

    // What the player sees of the round: streak, pick-ups, the ball, the music and the tiles ahead.
    public static void Show(StringBuilder sb)
    {
        // Reads the static instances of GameController, Ball, GameItems and SuperpoweredSDK, so
        // this only works once the scene is built and active.
        GameController gc = GameController.controller;
        Ball ball = Ball.b;
        Vector3 p = ball.transCache.position;
        // For example: "perfect 4 (best 9), diamonds +2, speed x1.00". ", endless N" is added only
        // when endlessMode is above 0, and ", paused at" only when Time.timeScale is exactly 0.
        sb.AppendLine("perfect " + ball.perfectCount + " (best " + gc.perfectCountMax + "), diamonds +" + gc.diamond
            + ", speed x" + F(ball.timeScale) + (ball.endlessMode > 0 ? ", endless " + ball.endlessMode : "")
            + (Time.timeScale == 0 ? ", paused at " + F(gc.pauseTime) + " s" : ""));
        // "fallen" means the Ball object itself is inactive.
        sb.AppendLine("ball: x " + F(p.x) + ", y " + F(p.y) + ", z " + F(p.z) + (ball.gameObject.activeSelf ? "" : ", fallen"));
        sb.AppendLine("music: " + F(SuperpoweredSDK.instance.GetPosition()) + " s" + (SuperpoweredSDK.instance.IsPlaying() ? ", playing" : "") + ", volume " + F(SuperpoweredSDK.instance.GetVolume()));
        // Keeps tiles no more than one unit behind the ball, sorts them nearest first and takes at
        // most 8. For example, with the ball at z 10, a tile at z 9.5 is listed and one at z 8.9
        // is not.
        IEnumerable<Platform> ahead = Object.FindObjectsOfType<Platform>()
            .Where(t => t.transform.position.z >= p.z - 1).OrderBy(t => t.transform.position.z).Take(8);
        foreach (Platform t in ahead)
        {
            // c is the Square's parent, the tile's Container. A star or diamond counts as on this
            // tile when its parent is c.
            Transform c = t.sq.transform.parent;
            // A Square tagged BlockClone is printed as "fake" instead of by name. The text is
            // shown only while its object is active.
            sb.AppendLine("  tile " + (t.sq.CompareTag("BlockClone") ? "fake" : t.name) + ": x " + F(t.transform.position.x)
                + ", z " + F(t.transform.position.z) + ", width " + F(t.sq.transform.lossyScale.x)
                + ((bool)isMoving.GetValue(t) ? ", moving" : "")
                + (t.text != null && t.text.gameObject.activeSelf ? ", \"" + t.text.text.text + "\"" : "")
                + (GameItems.instance.starManager.IsActive() && GameItems.instance.starManager.transform.parent == c ? ", star" : "")
                + (GameItems.instance.diamond.activeSelf && GameItems.instance.diamond.transform.parent == c ? ", diamond" : ""));
        }
    }
}

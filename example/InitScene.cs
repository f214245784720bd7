/*
 * Builds the Init scene as root objects, each created inactive through Make.Root and given its
 * manager components and fields, then switches them on in creation order so each Awake runs after
 * the scene's fields are set. CoreData gets one single-colour gradient per ball id and the
 * achievement list, and SceneFader gets a transparent fade image and a hidden download bar. The
 * balls constant sizes the ball gradients here and the ball shop built for Home.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

// The Init scene: the managers, each on its own object kept across scenes, and the loader's overlay.
public static class InitScene
{
    public const int balls = 21;    // ball ids 0..20

    public static void Build()
    {
        List<GameObject> roots = new List<GameObject>();

        Make.Root("Canvas", roots);

        Configuration configuration = Make.Root("Configuration", roots).AddComponent<Configuration>();
        // A linear curve from (0, 0) to (1, 1).
        configuration.defaultCurve = new AnimationCurve(new Keyframe(0, 0), new Keyframe(1, 1));

        Make.Root("RemoteCfg", roots).AddComponent<RemoteCfg>();
        Make.Root("RemoteFilesData", roots).AddComponent<RemoteFilesData>();

        CoreData coreData = Make.Root("CoreData", roots).AddComponent<CoreData>();
        coreData.ballGradient = new Gradient[balls];
        for (int i = 0; i < balls; i++)
        {
            // a colour of its own for each ball
            Color color = new Color((i + 1) * 37 % 100 / 100f, (i + 1) * 59 % 100 / 100f, (i + 1) * 83 % 100 / 100f);
            coreData.ballGradient[i] = new Gradient();
            // The same colour at both ends makes the gradient one solid colour.
            coreData.ballGradient[i].colorKeys = new[] { new GradientColorKey(color, 0), new GradientColorKey(color, 1) };
        }
        coreData.achievementList = Achievements();

        Make.Root("SuperpoweredSDK", roots).AddComponent<SuperpoweredSDK>();

        GameObject sound = Make.Root("SoundManager", roots);
        // SoundManager and AudioPlayer share one object.
        sound.AddComponent<SoundManager>();
        sound.AddComponent<AudioPlayer>();

        Make.Root("AnalyticHelper", roots).AddComponent<AnalyticHelper>();

        GameObject ads = Make.Root("AdsManager", roots);
        ads.AddComponent<AppsFlyerInit>().appsFlyerKey = "APPSFLYER_DEV_KEY";
        ads.AddComponent<AdsManager>().adn.androidAppKey = "IRONSOURCE_APP_KEY";

        Make.Root("FirebaseSDK", roots).AddComponent<FirebaseSDK>();
        Make.Root("InAppPurchaser", roots).AddComponent<InAppPurchaser>();
        Make.Root("LocalizationManager", roots).AddComponent<LocalizationManager>();
        Make.Root("CoreUser", roots).AddComponent<CoreUser>();

        // the loader's overlay: a fade over the screen and the download bar
        SceneFader fader = Make.Root("SceneFader", roots).AddComponent<SceneFader>();
        fader.fade = Make.Image("Fade", fader.transform);
        // The fade starts fully transparent black and hidden.
        fader.fade.color = new Color(0, 0, 0, 0);
        fader.fade.gameObject.SetActive(false);
        fader.loadingBar = Make.Obj("LoadingBar", fader.transform);
        Make.Text("Title", fader.loadingBar.transform, "Downloading");
        fader.loadingFill = Make.Image("Fill", fader.loadingBar.transform);
        fader.loadingText = Make.Text("Percent", fader.loadingBar.transform, "0%");
        fader.loadingBar.SetActive(false);

        // Roots are activated in the order they were created, Canvas first and SceneFader last.
        foreach (GameObject root in roots)
            root.SetActive(true);
    }

    // CoreData.achievementList: one entry per AchievementType, and the new challenge (songs unlocked up to
    // RemoteCfg Unlock_NewChallenge) that opens the fake-tile grids.
    static List<AchievementObj> Achievements()
    {
        List<AchievementObj> list = new List<AchievementObj>();
        // GetValues gives each AchievementType member once.
        foreach (AchievementType type in System.Enum.GetValues(typeof(AchievementType)))
            list.Add(new AchievementObj { type = type });
        // An extra entry of type UNLOCK_SONG_5 marked newChallenge, so its goal comes from
        // RemoteCfg and not from the 5 in its name; the list holds one more entry than
        // AchievementType has members.
        list.Add(new AchievementObj { type = AchievementType.UNLOCK_SONG_5, newChallenge = true });
        return list;
    }
}

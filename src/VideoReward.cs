// VIDEOREWARD lives here too: a file VIDEOREWARD.cs and a file VideoReward.cs are one file where names ignore case.
public enum VIDEOREWARD
{
    CONTINUE,
    UNLOCKBALL,
    UNLOCKSONG,
    X2DIAMOND,
}

public static class VideoReward
{
    // Ad ids of Configuration.loadAd: -1 banner, 0 interstitial, above 0 rewarded video.
    public static class VIDEOAD
    {
        public const int INTERSTITIAL_GAMEM = 0;
        public const int INTERSTITIAL_VID = 0;
    }
}

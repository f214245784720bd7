using System;

// The IronSource network the ads go through (the native side is the Android activity, see Configuration.loadAd).
[Serializable]
public class AdIronSource
{
    public string androidAppKey;
}

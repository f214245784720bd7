// Stands in for the AppsFlyer Unity plugin (legacy 4.x static API, global namespace): it keeps the keys,
// makes the device's AppsFlyer id at init and logs every event it is asked to track.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class AppsFlyer
{
    static string devKey;
    static string appId;
    static string appsFlyerId = "";

    public static void setAppsFlyerKey(string key)
    {
        devKey = key;
    }

    public static void setAppID(string appleAppId)
    {
        appId = appleAppId;
    }

    public static void init(string key)
    {
        devKey = key;
        if (appsFlyerId == "")
            appsFlyerId = DateTimeOffset.Now.ToUnixTimeMilliseconds() + "-" + new System.Random().NextInt64(1000000000000000000, long.MaxValue);
        Debug.Log("AppsFlyer.init " + devKey + " app " + appId + " id " + appsFlyerId);
    }

    // "" until init.
    public static string getAppsFlyerId()
    {
        return appsFlyerId;
    }

    public static void trackRichEvent(string eventName, Dictionary<string, string> eventValues)
    {
        Debug.Log("AppsFlyer.trackRichEvent " + eventName + " " + string.Join(", ", eventValues.Select(kv => kv.Key + "=" + kv.Value)));
    }

    public static void updateServerUninstallToken(string token)
    {
        Debug.Log("AppsFlyer.updateServerUninstallToken " + token);
    }
}

using System;
using System.IO;
using UnityEngine;
using Xunit;

// Launches of the app that the tests share.
static class Launch
{
    public static string NewDir()
    {
        return Path.Combine(Path.GetTempPath(), "program-tests", Guid.NewGuid().ToString("N"));
    }

    // The app quits and starts again on the same data.
    public static void Again(string dir)
    {
        Host.Command("quit");
        Host.Start(dir);
        Host.Command("seconds 2");
    }

    // A later launch (the intro done) on the home screen, with the prefs the test sets first.
    public static string Home(Action prefs = null)
    {
        string dir = NewDir();
        Host.Start(dir);
        PlayerPrefs.SetInt("intro", 0);
        prefs?.Invoke();
        Again(dir);
        Assert.Equal("Home", Engine.sceneName);
        return dir;
    }
}

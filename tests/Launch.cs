using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;
using UnityEngine;
using Xunit;

// Launches of the app that the tests share.
static class Launch
{
    /// <summary>
    /// All test data lives under this one temp folder.
    /// </summary>
    static readonly string root = Path.Combine(Path.GetTempPath(), "program-tests");

    // the last run's data goes (each launch copies the songs)
    static Launch()
    {
        // Runs once, before the first launch of a test run, and clears the previous run's copied
        // songs.
        if (Directory.Exists(root))
            Directory.Delete(root, true);
    }

    public static string NewDir()
    {
        // A fresh folder name on every call, 32 hex digits; the folder itself is not made here.
        return Path.Combine(root, Guid.NewGuid().ToString("N"));
    }

    // The app quits and starts again on the same data.
    public static void Again(string dir)
    {
        Host.Command("quit");
        Host.Start(dir);
        // Two seconds let the new launch load its first scene.
        Host.Command("seconds 2");
    }

    // A later launch (the intro done) on the home screen, with the prefs the test sets first.
    public static string Home(Action prefs = null)
    {
        string dir = NewDir();
        Host.Start(dir);
        // Set on a first launch so the relaunch below skips the intro; the test's prefs also take
        // effect only at that relaunch.
        PlayerPrefs.SetInt("intro", 0);
        prefs?.Invoke();
        Again(dir);
        Assert.Equal("Home", Engine.sceneName);
        return dir;
    }

    // A file of the app's assets (src/StreamingAssets).
    public static byte[] Asset(string name)
    {
        return File.ReadAllBytes(Path.Combine(Application.dataPath, "StreamingAssets", name));
    }

    public static string FreeUrl()
    {
        // Port 0 lets the system pick a free port. The listener is stopped so a Server can bind
        // it, or so that nothing answers there.
        TcpListener l = new TcpListener(IPAddress.Loopback, 0);
        l.Start();
        int port = ((IPEndPoint)l.LocalEndpoint).Port;
        l.Stop();
        return "http://127.0.0.1:" + port + "/";
    }
}

// A plain file server on 127.0.0.1: the files the test puts in `files` (path -> bytes), 404 for the others.
class Server : IDisposable
{
    HttpListener listener = new HttpListener();
    public List<string> requests = new List<string>();
    public Dictionary<string, byte[]> files = new Dictionary<string, byte[]>();
    public string url = Launch.FreeUrl();

    public Server()
    {
        listener.Prefixes.Add(url);
        listener.Start();
        Task.Run(Serve);
    }

    void Serve()
    {
        while (listener.IsListening)
        {
            HttpListenerContext c;
            // GetContext throws once Dispose closes the listener, which ends the loop.
            try { c = listener.GetContext(); } catch (Exception) { return; }
            string path = c.Request.Url.AbsolutePath.TrimStart('/');
            // Serve runs on a pool thread while the test reads requests.
            lock (requests) requests.Add(path);
            byte[] body;
            // On a miss TryGetValue leaves body null, so a 404 has an empty body.
            c.Response.StatusCode = files.TryGetValue(path, out body) ? 200 : 404;
            if (body != null)
                c.Response.OutputStream.Write(body, 0, body.Length);
            c.Response.Close();
        }
    }

    public void Dispose()
    {
        listener.Close();
    }
}

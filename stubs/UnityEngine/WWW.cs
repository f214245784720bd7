// Stands in for UnityEngine.WWW: the request finishes in the constructor. file:// reads a file,
// jar:file://<dataPath>!/assets/<f> reads StreamingAssets/<f> (the APK's assets), http:// and https:// do a real GET.
// error is null on success, else the message ("404 Not Found" for an HTTP status). A yield on it waits one frame.
using System;
using System.IO;
using System.Net.Http;
using System.Text;
using System.Text.RegularExpressions;

namespace UnityEngine
{
    public class WWW : IDisposable
    {
        static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(10) };

        public string url { get; private set; }
        public byte[] bytes { get; private set; } = new byte[0];
        public string error { get; private set; }

        public WWW(string url)
        {
            this.url = url;
            try
            {
                int assets = url.IndexOf("!/assets/");
                if (url.StartsWith("jar:file://") && assets >= 0)
                {
                    bytes = File.ReadAllBytes(Path.Combine(Application.streamingAssetsPath, url.Substring(assets + 9)));
                }
                else if (url.StartsWith("file://"))
                {
                    bytes = File.ReadAllBytes(url.Substring(7));
                }
                else if (url.StartsWith("http://") || url.StartsWith("https://"))
                {
                    // The GET blocks the caller until the response or the 10-second timeout, so
                    // the whole frame waits; Unity's request runs in the background.
                    using (HttpResponseMessage response = client.GetAsync(url).GetAwaiter().GetResult())
                    {
                        if (response.IsSuccessStatusCode)
                        {
                            bytes = response.Content.ReadAsByteArrayAsync().GetAwaiter().GetResult();
                        }
                        else
                        {
                            error = (int)response.StatusCode + " " + Regex.Replace(response.StatusCode.ToString(), "(?<=[a-z])(?=[A-Z])", " ");
                        }
                    }
                }
                else
                {
                    error = "unsupported URL";
                }
            }
            catch (Exception e)
            {
                error = e.Message;
            }
        }

        public string text
        {
            get { return new StreamReader(new MemoryStream(bytes), Encoding.UTF8).ReadToEnd(); }
        }

        public bool isDone
        {
            get { return true; }
        }

        public float progress
        {
            get { return 1; }
        }

        public AudioClip GetAudioClip()
        {
            return new AudioClip(bytes);
        }

        // the request holds nothing once done
        public void Dispose()
        {
        }
    }
}

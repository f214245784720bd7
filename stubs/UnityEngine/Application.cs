// Stands in for UnityEngine.Application and UnityEngine.RuntimePlatform: the app's folders (set by the host),
// its names, the platform (an Android build) and Quit.
using System.IO;

namespace UnityEngine
{
    public enum RuntimePlatform
    {
        OSXPlayer = 1,
        IPhonePlayer = 8,
        Android = 11
    }

    public static class Application
    {
        public static string dataPath { get; set; } = Path.Combine(Directory.GetCurrentDirectory(), "src");
        public static string persistentDataPath { get; set; } = Path.Combine(Path.GetTempPath(), "Program");
        public static string temporaryCachePath { get; set; } = Path.Combine(Path.GetTempPath(), "Program", "cache");
        public static string streamingAssetsPath
        {
            get { return Path.Combine(dataPath, "StreamingAssets"); }
        }
        /// <summary>
        /// Fixed names here, where Unity reads them from the player settings.
        /// </summary>
        public static string productName
        {
            get { return "Program"; }
        }
        public static string identifier
        {
            get { return "com.program.game"; }
        }
        /// <summary>
        /// Always Android here, whatever the host runs on; Unity reports the platform actually
        /// running.
        /// </summary>
        public static RuntimePlatform platform
        {
            get { return RuntimePlatform.Android; }
        }
        public static int targetFrameRate = -1;

        public static void Quit()
        {
            Debug.Log("Application.Quit");
            Engine.Quit();
        }
    }
}

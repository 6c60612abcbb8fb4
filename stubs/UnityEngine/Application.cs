// Stand-in for Unity's Application, SystemInfo, QualitySettings, Debug and Time: settable values the host controls.
using System;
using System.IO;

namespace UnityEngine
{
    public enum RuntimePlatform { Android }
    public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }

    public static class Application
    {
        static string dataPath;
        public static RuntimePlatform platform => RuntimePlatform.Android;
        public static string version { get; set; } = "1.0";
        public static NetworkReachability internetReachability { get; set; } = NetworkReachability.ReachableViaLocalAreaNetwork;
        public static int targetFrameRate { get; set; } = -1;
        public static string persistentDataPath
        {
            // Defaults to a folder under the system temp path. The host may set it, and setting it
            // creates the folder. Unity's persistentDataPath is read-only.
            get { if (dataPath == null) persistentDataPath = Path.Combine(Path.GetTempPath(), "unity-standin-data"); return dataPath; }
            set { Directory.CreateDirectory(value); dataPath = value; }
        }
        public static void OpenURL(string url) => Debug.Log("Application.OpenURL: " + url);
        public static void Quit() => Debug.Log("Application.Quit");
    }

    public static class SystemInfo
    {
        public static string deviceUniqueIdentifier { get; set; } = "standin-device-0001";
    }

    public static class QualitySettings
    {
        public static int vSyncCount { get; set; } = 1;
    }

    public static class Debug
    {
        /// <summary>
        /// Always false here. In Unity it follows the development-build flag and is true in the
        /// editor.
        /// </summary>
        public static bool isDebugBuild => false;
        public static void Log(object message) => Host.Write(message?.ToString() ?? "Null");
        public static void Log(object message, Object context) => Log(message);
        public static void LogError(object message) => Host.Write("Error: " + message);
        public static void LogException(Exception exception) => Host.Write("Exception: " + exception);
        public static void ClearDeveloperConsole() { }
    }

    public static class Time
    {
        public static float time { get; internal set; }
        public static float deltaTime { get; internal set; }
        public static float unscaledTime { get; internal set; }
        public static float unscaledDeltaTime { get; internal set; }
        public static int frameCount { get; internal set; }
        public static float timeScale { get; set; } = 1;
        public static float fixedDeltaTime { get; set; } = 0.02f;
    }
}

// Stand-in for Unity's engine (UnityEngine.Application), written from this game's calls.
using System;
using System.IO;

namespace UnityEngine
{
    public static class Application
    {
        /// <summary>
        /// A writable folder, created if missing: the one the environment variable
        /// UNITY_PERSISTENT_DATA_PATH names, else "MicroTown" in the user's local application
        /// data folder (the temporary folder when there is none).
        /// </summary>
        public static string persistentDataPath
        {
            get
            {
                var path = Environment.GetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH");
                if (string.IsNullOrEmpty(path))
                {
                    var root = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
                    if (string.IsNullOrEmpty(root)) root = Path.GetTempPath();
                    path = Path.Combine(root, "MicroTown");
                }
                Directory.CreateDirectory(path);
                return path;
            }
        }

        public static string version => "1.0";

        public static bool isPlaying => true;

        public static int targetFrameRate { get; set; } = -1;

        public static bool runInBackground { get; set; }

        // Nothing is opened; the address is logged.
        public static void OpenURL(string url) => Debug.Log("Application.OpenURL: " + url);

        // Nothing happens: the host decides when to stop running frames.
        public static void Quit()
        {
        }
    }
}

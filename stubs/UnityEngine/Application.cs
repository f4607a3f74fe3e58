// Stand-in for Unity's Application: OpenURL and Quit print a line; persistentDataPath from PERSISTENT_DATA_PATH or the current directory.
using System;
using System.IO;

namespace UnityEngine
{
    public static class Application
    {
        static string dataPath;

        public static string persistentDataPath
        {
            get => dataPath ?? Environment.GetEnvironmentVariable("PERSISTENT_DATA_PATH") ?? Directory.GetCurrentDirectory();
            set => dataPath = value;
        }

        public static void OpenURL(string url) => Debug.Line("OpenURL " + url);
        public static void Quit() => Debug.Line("Quit");
    }
}

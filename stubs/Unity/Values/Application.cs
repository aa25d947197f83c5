// Stand-in for Unity's UnityEngine.Application: the app runs as a desktop player; its folders are the stand-in's
// data folders; Quit and OpenURL are recorded (and logged) for the host and tests.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Runtime.InteropServices;
using UnityEngine.StandIn;

namespace UnityEngine
{
    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);

        public static event LogCallback logMessageReceived;
        public static event LogCallback logMessageReceivedThreaded;
        public static event Action quitting;

        // A desktop player of the machine we run on.
        public static RuntimePlatform platform { get; set; } =
            RuntimeInformation.IsOSPlatform(OSPlatform.Windows) ? RuntimePlatform.WindowsPlayer
            : RuntimeInformation.IsOSPlatform(OSPlatform.OSX) ? RuntimePlatform.OSXPlayer
            : RuntimePlatform.LinuxPlayer;

        public static string identifier { get; set; } = "com.alsanor.adventurescapes5";
        public static bool runInBackground { get; set; }
        public static SystemLanguage systemLanguage { get; set; } = LanguageOfCulture(CultureInfo.CurrentUICulture);
        public static string persistentDataPath { get { return Folders.Persistent; } }
        public static string dataPath { get { return Folders.Shipped; } }
        public static string streamingAssetsPath { get { return Path.Combine(Folders.Shipped, "StreamingAssets"); } }

        public static bool QuitRequested { get; set; }
        public static readonly List<string> OpenedUrls = new List<string>();

        public static void OpenURL(string url)
        {
            OpenedUrls.Add(url);
            Debug.Log("Application.OpenURL: " + url);
        }

        // Unity sends OnApplicationQuit and ends the player; here the flag (and the event) tell the host to stop stepping.
        public static void Quit()
        {
            if (QuitRequested) return;
            QuitRequested = true;
            // The Android player's activity pauses (focus lost, paused) before it is destroyed and the app quits.
            Player.SendApplicationFocus(false);
            Player.SendApplicationPause(true);
            Player.SendApplicationQuit();
            quitting?.Invoke();
            PlayerPrefs.Save();
        }

        public static void RaiseLogMessage(string condition, string stackTrace, LogType type)
        {
            logMessageReceived?.Invoke(condition, stackTrace, type);
            logMessageReceivedThreaded?.Invoke(condition, stackTrace, type);
        }

        private static SystemLanguage LanguageOfCulture(CultureInfo culture)
        {
            while (culture != null && !culture.Equals(CultureInfo.InvariantCulture))
            {
                if (Enum.TryParse(culture.EnglishName, out SystemLanguage language)) return language;
                culture = culture.Parent;
            }
            return SystemLanguage.English;
        }
    }
}

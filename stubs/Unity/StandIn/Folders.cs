// Stand-in for the Unity player's folders: where the game keeps its data (Application.persistentDataPath)
// and where the data shipped with the game lies (what Resources and the in-process backend read).
using System;
using System.IO;

namespace UnityEngine.StandIn
{
    public static class Folders
    {
        // The data folder is a setting: ADV5_DATA, else a folder under the user's temp.
        public static string Persistent
        {
            get
            {
                var folder = Environment.GetEnvironmentVariable("ADV5_DATA");
                if (string.IsNullOrEmpty(folder)) folder = Path.Combine(Path.GetTempPath(), "adv5-data");
                Directory.CreateDirectory(folder);
                return folder;
            }
        }

        // The data shipped with the game (data/ of the repo), copied beside the program; the setting ADV5_SHIPPED names
        // another copy of it (e.g. an older build's client config or other server config documents).
        public static string Shipped
        {
            get { return Environment.GetEnvironmentVariable("ADV5_SHIPPED") ?? Path.Combine(AppContext.BaseDirectory, "data"); }
        }
    }
}

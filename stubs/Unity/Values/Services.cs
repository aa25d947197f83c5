// Stand-in for Unity's small engine services: UnityEngine.SystemInfo, Caching/Cache, Hash128, GUILayout and the
// Android bridge (AndroidJavaClass/AndroidJavaObject: there is no Java here, calls answer default values).
using System;
using System.IO;
using System.Runtime.InteropServices;
using UnityEngine.StandIn;

namespace UnityEngine
{
    public static class SystemInfo
    {
        // A stable id for this data folder: made once and kept in it.
        public static string deviceUniqueIdentifier
        {
            get
            {
                var path = Path.Combine(Folders.Persistent, "device-id.txt");
                if (!File.Exists(path)) File.WriteAllText(path, Guid.NewGuid().ToString("N"));
                return File.ReadAllText(path).Trim();
            }
        }

        public static string deviceModel { get { return "Desktop"; } }
        public static string operatingSystem { get { return RuntimeInformation.OSDescription; } }

        // No graphics device: the formats the game names are all "supported".
        public static bool SupportsRenderTextureFormat(RenderTextureFormat format) { return true; }
    }

    // The downloaded-asset cache: files under <data folder>/UnityCache.
    public static class Caching
    {
        public static long MaximumAvailableStorageSpace = long.MaxValue;

        public static string Folder { get { return Path.Combine(Folders.Persistent, "UnityCache"); } }
        public static bool ready { get { return true; } }
        public static Cache defaultCache { get { return new Cache(); } }

        public static bool ClearCache()
        {
            if (Directory.Exists(Folder)) Directory.Delete(Folder, true);
            return true;
        }
    }

    public struct Cache
    {
        public long maximumAvailableStorageSpace
        {
            get { return Caching.MaximumAvailableStorageSpace; }
            set { Caching.MaximumAvailableStorageSpace = value; }
        }
    }

    public struct Hash128
    {
        private string hex;

        public static Hash128 Parse(string hashString) { return new Hash128 { hex = (hashString ?? "").ToLowerInvariant() }; }
        public override string ToString() { return hex ?? new string('0', 32); }
    }

    public sealed class GUILayoutOption
    {
        public readonly string Kind;
        public readonly float Value;

        public GUILayoutOption(string kind, float value)
        {
            Kind = kind;
            Value = value;
        }
    }

    public static class GUILayout
    {
        public static GUILayoutOption Width(float width) { return new GUILayoutOption("Width", width); }
        public static GUILayoutOption Height(float height) { return new GUILayoutOption("Height", height); }
    }

    public class AndroidJavaObject : IDisposable
    {
        public AndroidJavaObject(string className, params object[] args)
        {
        }

        public T Call<T>(string methodName, params object[] args) { return default(T); }
        public T Get<T>(string fieldName) { return default(T); }
        public T GetStatic<T>(string fieldName) { return default(T); }
        public void Dispose() { }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className)
        {
        }
    }
}

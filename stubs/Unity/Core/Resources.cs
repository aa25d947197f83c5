// Stand-in for Unity's Resources and AssetBundle: text assets are read from the shipped data folder
// (<Shipped>/Resources/<path>.<ext>); art is missing here, so other assets are blank placeholders of the asked type.
// A stand-in bundle file lists its asset paths, one a line (scenes end in ".unity").
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using UnityEngine.StandIn;

namespace UnityEngine
{
    public static class Resources
    {
        private static readonly string[] TextExtensions = { ".txt", ".json", ".bytes", ".xml", ".csv", ".yaml", ".html", ".htm" };
        private static readonly Dictionary<string, Object> Loaded = new Dictionary<string, Object>();

        public static Object Load(string path)
        {
            return Load(path, typeof(Object));
        }

        public static T Load<T>(string path) where T : Object
        {
            return (T)Load(path, typeof(T));
        }

        public static Object Load(string path, Type type)
        {
            var key = type.FullName + ":" + path;
            if (Loaded.TryGetValue(key, out var cached) && cached) return cached;
            Object asset;
            if (type.IsAssignableFrom(typeof(TextAsset)))
            {
                var file = TextExtensions.Select(ext => Path.Combine(Folders.Shipped, "Resources", path + ext)).FirstOrDefault(File.Exists);
                if (file == null) return null;
                asset = new TextAsset(File.ReadAllBytes(file)) { name = Path.GetFileName(path) };
            }
            else
            {
                asset = Placeholders.Asset(type, Path.GetFileName(path));
            }
            Loaded[key] = asset;
            return asset;
        }
    }

    public class AssetBundle : Object
    {
        private readonly List<string> contents;
        private readonly Dictionary<string, Object> loaded = new Dictionary<string, Object>();

        private AssetBundle(string name, IEnumerable<string> contents)
        {
            this.name = name;
            this.contents = contents.Select(line => line.Trim()).Where(line => line.Length > 0).ToList();
        }

        // A missing file gives null, as in Unity.
        public static AssetBundle LoadFromFile(string path)
        {
            return File.Exists(path) ? new AssetBundle(Path.GetFileName(path), File.ReadAllLines(path)) : null;
        }

        public static AssetBundle LoadFromMemory(byte[] binary)
        {
            return new AssetBundle("", Encoding.UTF8.GetString(binary ?? new byte[0]).Split('\n'));
        }

        public bool isStreamedSceneAssetBundle
        {
            get { return GetAllScenePaths().Length > 0; }
        }

        public string[] GetAllAssetNames()
        {
            return contents.Where(path => !path.EndsWith(".unity")).Select(path => path.ToLowerInvariant()).ToArray();
        }

        public string[] GetAllScenePaths()
        {
            return contents.Where(path => path.EndsWith(".unity")).ToArray();
        }

        public T LoadAsset<T>(string name) where T : Object
        {
            return (T)LoadAsset(name, typeof(T));
        }

        public Object LoadAsset(string name, Type type)
        {
            var key = type.FullName + ":" + name;
            if (!loaded.TryGetValue(key, out var asset) || !asset)
            {
                loaded[key] = asset = Placeholders.Asset(type, Path.GetFileNameWithoutExtension(name));
            }
            return asset;
        }

        public T[] LoadAllAssets<T>() where T : Object
        {
            return GetAllAssetNames().Select(LoadAsset<T>).ToArray();
        }

        // Without a type, the kind of each asset comes from its file extension.
        public AssetBundleRequest LoadAllAssetsAsync()
        {
            var request = new AssetBundleRequest();
            request.finish = () => request.loaded = GetAllAssetNames()
                .Select(path => KindOf(path) == null ? null : LoadAsset(path, KindOf(path)))
                .Where(asset => asset != null)
                .ToArray();
            Player.Queue(request);
            return request;
        }

        private static Type KindOf(string path)
        {
            switch (Path.GetExtension(path))
            {
                case ".prefab": return typeof(GameObject);
                case ".png": case ".jpg": case ".psd": return typeof(Sprite);
                case ".txt": case ".json": case ".bytes": case ".xml": case ".csv": return typeof(TextAsset);
                case ".wav": case ".mp3": case ".ogg": return typeof(AudioClip);
                case ".mat": return typeof(Material);
                default: return null;
            }
        }

        public void Unload(bool unloadAllLoadedObjects)
        {
            if (unloadAllLoadedObjects)
            {
                foreach (var asset in loaded.Values) DestroyImmediate(asset);
            }
            loaded.Clear();
            destroyed = true;
        }
    }
}

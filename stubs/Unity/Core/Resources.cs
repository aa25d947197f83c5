// Stand-in for Unity's Resources and AssetBundle: text assets are read from the shipped data folder
// (<Shipped>/Resources/<path>.<ext>), a bundle's from its asset path (<Shipped>/<path>); art is missing here, so
// other assets are blank placeholders of the asked type.
// A stand-in bundle file lists its asset paths, one a line (scenes end in ".unity"); a prefab's line may go on with
// the components its prefab file holds and their serialized values: "<path> <Type> <field>=<value>[,<value>...] ...".
// Indented lines under a prefab's line are the objects inside it: "  <path below the root> [<Type> <field>=<value> ...]".
// A value is read as its field's type: text, numbers, enums, vectors "x,y[,z]", lists "a,b"; an object field takes the
// path of an object of the prefab ("." the root) and gets it or its component of the field's type; a sprite field
// takes "w,h", a blank sprite of that size (a pixel a unit).
// Indented lines under a scene's line are the objects of that scene ("<root>/<path below it> ..."), made in it when
// it is loaded while its bundle is (their references are paths below the line's root object; the game's components
// get blanks for the fields left empty).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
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
            var key = type.FullName + ":" + Path.Combine(Folders.Shipped, path);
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
        private static readonly List<AssetBundle> Open = new List<AssetBundle>();
        private readonly List<string> contents;
        private readonly Dictionary<string, string[]> prefabs = new Dictionary<string, string[]>(StringComparer.OrdinalIgnoreCase);
        private readonly Dictionary<string, List<string[]>> insides = new Dictionary<string, List<string[]>>(StringComparer.OrdinalIgnoreCase);
        private readonly Dictionary<string, Object> loaded = new Dictionary<string, Object>();

        private AssetBundle(string name, IEnumerable<string> lines)
        {
            this.name = name;
            var entries = new List<string[]>();
            foreach (var line in lines)
            {
                var words = line.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
                if (words.Length == 0) continue;
                if (char.IsWhiteSpace(line[0]) && entries.Count > 0) insides[Path.GetFileNameWithoutExtension(entries[^1][0])].Add(words);
                else entries.Add(words);
                if (!char.IsWhiteSpace(line[0])) insides[Path.GetFileNameWithoutExtension(words[0])] = new List<string[]>();
            }
            contents = entries.Select(words => words[0]).ToList();
            foreach (var words in entries.Where(words => words.Length > 1)) prefabs[Path.GetFileNameWithoutExtension(words[0])] = words.Skip(1).ToArray();
            Open.Add(this);
        }

        // Makes the objects that a loaded bundle lists for the scene of that name, in the scene being loaded: all
        // objects first (roots inactive), so that values may refer to any of them; then the roots wake.
        internal static void BuildScene(string sceneName)
        {
            var bundle = Open.LastOrDefault(b => b && b.GetAllScenePaths().Any(path => Path.GetFileNameWithoutExtension(path) == sceneName));
            if (bundle == null || !bundle.insides.TryGetValue(sceneName, out var inside)) return;
            var roots = new List<GameObject>();
            Transform Make(string path)
            {
                var top = path.Split('/')[0];
                var root = roots.FirstOrDefault(go => go.name == top);
                if (root == null) roots.Add(root = new GameObject(top, false, false));
                return Child(root.transform, path.Substring(top.Length));
            }
            var objects = inside.Select(words => Make(words[0]).gameObject).ToList();
            for (var i = 0; i < inside.Count; i++) Compose(objects[i], inside[i].Skip(1).ToArray(), objects[i].transform.root.gameObject);
            // The game's components get blanks for what the listing leaves empty, as missing art does.
            foreach (var component in objects.SelectMany(go => go.GetComponents<MonoBehaviour>())) Placeholders.Fill(component);
            foreach (var root in roots) root.SetActive(true);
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
                // A name without its folder finds the listed asset of that file name, as in Unity; a path in any case (as
                // GetAllAssetNames gives it, lower case) its listed asset.
                var text = Path.Combine(Folders.Shipped, contents.FirstOrDefault(path => Path.GetFileName(path) == name || path.Equals(name, StringComparison.OrdinalIgnoreCase)) ?? name);
                loaded[key] = asset = type == typeof(TextAsset) && File.Exists(text)
                    ? new TextAsset(File.ReadAllBytes(text)) { name = Path.GetFileNameWithoutExtension(name) }
                    : Placeholders.Asset(type, Path.GetFileNameWithoutExtension(name));
                var go = asset as GameObject ?? (asset as Component)?.gameObject;
                if (go != null && prefabs.TryGetValue(go.name, out var spec)) Compose(go, spec, go);
                if (go != null && insides.TryGetValue(go.name, out var inside) && inside.Count > 0)
                {
                    // All objects first, so that values may refer to any of them.
                    var objects = inside.Select(words => Child(go.transform, words[0]).gameObject).ToList();
                    for (var i = 0; i < inside.Count; i++) Compose(objects[i], inside[i].Skip(1).ToArray(), go);
                }
            }
            return asset;
        }

        // The object at that path below the root, made (with the objects on its way) when missing.
        private static Transform Child(Transform root, string path)
        {
            var at = root;
            foreach (var name in path.Split('/', StringSplitOptions.RemoveEmptyEntries).Where(name => name != "."))
            {
                var next = at.Find(name);
                if (next == null)
                {
                    next = new GameObject(name).transform;
                    next.SetParent(at, false);
                }
                at = next;
            }
            return at;
        }

        // Adds the listed components (by type name) and sets their listed fields or properties.
        private static void Compose(GameObject go, string[] spec, GameObject root)
        {
            Component component = null;
            foreach (var word in spec)
            {
                var pair = word.Split('=', 2);
                if (pair.Length == 1)
                {
                    var engine = typeof(Component).Assembly;
                    var type = AppDomain.CurrentDomain.GetAssemblies()
                        .Where(a => a == engine || a.GetReferencedAssemblies().Any(r => r.Name == engine.GetName().Name))
                        .SelectMany(assembly => assembly.GetTypes())
                        .First(t => (t.Name == word || t.FullName == word) && typeof(Component).IsAssignableFrom(t));
                    component = go.GetComponent(type) ?? go.AddComponent(type);
                    continue;
                }
                var flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
                var field = component.GetType().GetField(pair[0], flags);
                if (field != null) field.SetValue(component, Value(field.FieldType, pair[1], root));
                else component.GetType().GetProperty(pair[0], flags).SetValue(component, Value(component.GetType().GetProperty(pair[0], flags).PropertyType, pair[1], root));
            }
        }

        public static object Value(Type type, string text, GameObject root)
        {
            if (type == typeof(string)) return text;
            if (type == typeof(Sprite))
            {
                var size = Value(typeof(Vector2), text, root) is Vector2 v ? v : default;
                return Sprite.Create(new Texture2D((int)size.x, (int)size.y), new Rect(0f, 0f, size.x, size.y), new Vector2(0.5f, 0.5f), 1f);
            }
            if (typeof(Object).IsAssignableFrom(type))
            {
                var target = Child(root.transform, text).gameObject;
                return type == typeof(GameObject) ? target : (object)target.GetComponent(type);
            }
            if (type.IsEnum) return Enum.Parse(type, text);
            var parts = text.Split(',');
            if (type == typeof(Vector2)) return new Vector2(float.Parse(parts[0], CultureInfo.InvariantCulture), float.Parse(parts[1], CultureInfo.InvariantCulture));
            if (type == typeof(Vector3)) return new Vector3(float.Parse(parts[0], CultureInfo.InvariantCulture), float.Parse(parts[1], CultureInfo.InvariantCulture), parts.Length > 2 ? float.Parse(parts[2], CultureInfo.InvariantCulture) : 0f);
            if (type.IsArray)
            {
                var array = Array.CreateInstance(type.GetElementType(), parts.Length);
                for (var i = 0; i < parts.Length; i++) array.SetValue(Value(type.GetElementType(), parts[i], root), i);
                return array;
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                var list = (System.Collections.IList)Activator.CreateInstance(type);
                foreach (var part in parts) list.Add(Value(type.GetGenericArguments()[0], part, root));
                return list;
            }
            return Convert.ChangeType(text, type, CultureInfo.InvariantCulture);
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
            Open.Remove(this);
            destroyed = true;
        }
    }
}

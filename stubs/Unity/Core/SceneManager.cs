// Stand-in for Unity's UnityEngine.SceneManagement: scenes have no files here. A loaded scene is a blank placeholder,
// a root object named after it holding the MonoBehaviour of that name when one exists, the objects a loaded bundle
// lists for it (AssetBundle), or what the host registered for it (Player.RegisterScene). Single mode destroys all but
// DontDestroyOnLoad; async loads finish on a later frame.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.StandIn;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode
    {
        Single,
        Additive
    }

    internal sealed class SceneData
    {
        private static int nextHandle;

        public readonly int handle = ++nextHandle;
        public string name;
        public bool isLoaded = true;
    }

    public struct Scene
    {
        private readonly SceneData data;

        internal Scene(SceneData data)
        {
            this.data = data;
        }

        public string name
        {
            get { return data?.name; }
        }

        public string path
        {
            get { return data == null ? null : "Assets/Scenes/" + data.name + ".unity"; }
        }

        public int handle
        {
            get { return data == null ? 0 : data.handle; }
        }

        public bool isLoaded
        {
            get { return data != null && data.isLoaded; }
        }

        public bool IsValid()
        {
            return data != null;
        }

        public GameObject[] GetRootGameObjects()
        {
            var scene = data;
            return Player.GameObjects.Where(go => !go.destroyed && go.transform.parent == null && go.sceneData == scene).ToArray();
        }

        public static bool operator ==(Scene a, Scene b)
        {
            return a.data == b.data;
        }

        public static bool operator !=(Scene a, Scene b)
        {
            return a.data != b.data;
        }

        public override bool Equals(object other)
        {
            return other is Scene scene && scene.data == data;
        }

        public override int GetHashCode()
        {
            return handle;
        }
    }

    public static class SceneManager
    {
        private static readonly List<SceneData> Loaded = new List<SceneData>();
        internal static readonly Dictionary<string, Action<Scene>> Builders = new Dictionary<string, Action<Scene>>();
        internal static SceneData DontDestroyScene = new SceneData { name = "DontDestroyOnLoad" };
        private static SceneData active;
        private static SceneData building;

        public static event Action<Scene, LoadSceneMode> sceneLoaded;

        static SceneManager()
        {
            Reset();
        }

        // Where new root objects go: the scene being built, else the active scene.
        internal static SceneData TargetScene
        {
            get { return building ?? active; }
        }

        internal static void Reset()
        {
            Loaded.Clear();
            Builders.Clear();
            sceneLoaded = null;
            DontDestroyScene = new SceneData { name = "DontDestroyOnLoad" };
            active = new SceneData { name = "" };
            Loaded.Add(active);
        }

        public static Scene GetActiveScene()
        {
            return new Scene(active);
        }

        public static Scene GetSceneByName(string name)
        {
            return new Scene(Loaded.LastOrDefault(scene => scene.name == name));
        }

        public static void LoadScene(string sceneName, LoadSceneMode mode = LoadSceneMode.Single)
        {
            LoadSceneAsync(sceneName, mode);
        }

        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode = LoadSceneMode.Single)
        {
            var operation = new AsyncOperation();
            operation.finish = () => Load(sceneName, mode);
            Player.Queue(operation);
            return operation;
        }

        public static AsyncOperation UnloadSceneAsync(string sceneName)
        {
            var scene = Loaded.LastOrDefault(s => s.name == sceneName);
            if (scene == null) return null;
            var operation = new AsyncOperation();
            operation.finish = () =>
            {
                Unload(scene);
                if (active == null)
                {
                    active = new SceneData { name = "" };
                    Loaded.Add(active);
                }
            };
            Player.Queue(operation);
            return operation;
        }

        private static void Load(string sceneName, LoadSceneMode mode)
        {
            if (mode == LoadSceneMode.Single)
            {
                foreach (var old in Loaded.ToArray()) Unload(old);
            }
            var scene = new SceneData { name = sceneName };
            Loaded.Add(scene);
            if (mode == LoadSceneMode.Single || active == null) active = scene;
            var previous = building;
            building = scene;
            try
            {
                // As in Unity, the scene's objects are all there before the first Awake.
                var root = BuildPlaceholder(sceneName);
                AssetBundle.BuildScene(sceneName);
                if (Builders.TryGetValue(sceneName, out var build)) build(new Scene(scene));
                root.SetActive(true);
            }
            finally
            {
                building = previous;
            }
            sceneLoaded?.Invoke(new Scene(scene), mode);
        }

        private static GameObject BuildPlaceholder(string sceneName)
        {
            var root = new GameObject(sceneName, false, false) { placeholder = true };
            var type = RootType(sceneName);
            if (type != null) Placeholders.Fill(root.AddComponent(type));
            return root;
        }

        private static Type RootType(string sceneName)
        {
            var candidates = AppDomain.CurrentDomain.GetAssemblies()
                .Where(assembly => !assembly.IsDynamic)
                .SelectMany(assembly =>
                {
                    try
                    {
                        return assembly.GetTypes();
                    }
                    catch (System.Reflection.ReflectionTypeLoadException e)
                    {
                        return e.Types.Where(t => t != null).ToArray();
                    }
                })
                .Where(t => t.Name == sceneName && typeof(MonoBehaviour).IsAssignableFrom(t) && !t.IsAbstract && !t.ContainsGenericParameters)
                .ToList();
            return candidates.FirstOrDefault(t => t.Assembly.GetName().Name == "Adv5") ?? candidates.FirstOrDefault();
        }

        private static void Unload(SceneData scene)
        {
            if (!scene.isLoaded) return;
            foreach (var root in new Scene(scene).GetRootGameObjects()) Player.DestroyNow(root);
            scene.isLoaded = false;
            Loaded.Remove(scene);
            if (active == scene) active = Loaded.FirstOrDefault();
        }
    }
}

// The Unity player's part, no more: builds the "Start" scene as the engine would from its scene file (the object with
// StartBehaviour and its StartPrefabs, whose prefab fields are blank placeholders) and loads it. The scene files of the
// loading screen and the blur also hold a DontDestroyOnLoad component: they are loaded once at start and outlive the
// Single loads of the other scenes (SceneLoader and HardReloadController rely on it).
using System;
using System.Linq;
using Alsanor.Adv5;
using Alsanor.Adv5.Core;
using Alsanor.Adv5.Loading;
using Alsanor.Adv5.Start;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.StandIn;

namespace Adv5.Start
{
    public static class Host
    {
        public const string StartScene = "Start";

        private static readonly Type[] PersistentRoots = { typeof(LoadingRoot), typeof(BlurRoot) };

        public static void Boot()
        {
            // The game reloads itself by loading "Start" again (hard reload): the scene is built anew each time.
            Player.RegisterScene(StartScene, scene =>
            {
                var start = new GameObject("StartBehaviour");
                start.SetActive(false);
                var prefabs = start.AddComponent<StartPrefabs>();
                Placeholders.Fill(prefabs);
                start.AddComponent<StartBehaviour>().StartPrefabs = prefabs;
                start.SetActive(true);
            });
            foreach (var root in PersistentRoots)
            {
                Player.RegisterScene(root.Name, scene => scene.GetRootGameObjects().First().AddComponent<DontDestroyOnLoad>());
            }
            SceneManager.LoadScene(StartScene);
        }
    }
}

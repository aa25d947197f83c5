// The Unity player's part, no more: builds the "Start" scene as the engine would from its scene file (the object with
// StartBehaviour and its StartPrefabs, whose prefab fields are blank placeholders) and loads it. The scene files of the
// loading screen and the blur also hold a DontDestroyOnLoad component: they are loaded once at start and outlive the
// Single loads of the other scenes (SceneLoader and HardReloadController rely on it).
using System;
using System.Linq;
using Alsanor.Adv5;
using Alsanor.Adv5.Core;
using Alsanor.Adv5.Error;
using Alsanor.Adv5.Hud;
using Alsanor.Adv5.Island;
using Alsanor.Adv5.Loading;
using Alsanor.Adv5.Start;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.StandIn;
using UnityEngine.UI;

namespace Adv5.Start
{
    public static class Host
    {
        public const string StartScene = "Start";

        private static readonly Type[] PersistentRoots = { typeof(LoadingRoot), typeof(BlurRoot) };

        public static void Boot()
        {
            // The root of each of the game's scenes (a SceneRoot) holds the scene's Canvas, which SceneRoot.Canvas finds.
            foreach (var root in typeof(SceneRoot).Assembly.GetTypes().Where(type => type.IsSubclassOf(typeof(SceneRoot)) && !type.IsAbstract))
            {
                Player.RegisterScene(root.Name, scene => scene.GetRootGameObjects().First().AddComponent<Canvas>());
            }
            // The game reloads itself by loading "Start" again (hard reload): the scene is built anew each time.
            Player.RegisterScene(StartScene, scene =>
            {
                var start = new GameObject("StartBehaviour");
                start.SetActive(false);
                var prefabs = start.AddComponent<StartPrefabs>();
                // Its fields refer to prefab assets, which outlive the scene.
                foreach (var field in typeof(StartPrefabs).GetFields()) field.SetValue(prefabs, Placeholders.Asset(field.FieldType, field.Name));
                // The video player prefab shows its video through a camera of its own.
                prefabs.VideoPlayerPrefab.targetCamera = prefabs.VideoPlayerPrefab.gameObject.AddComponent<Camera>();
                start.AddComponent<StartBehaviour>().StartPrefabs = prefabs;
                start.SetActive(true);
            });
            // The scene that GlobalErrorHandler loads to show its popup.
            Player.RegisterScene("Error", scene =>
            {
                var popup = scene.GetRootGameObjects().First().AddComponent<ErrorPopup>();
                Placeholders.Fill(popup);
                popup.MessageBodyText.gameObject.AddComponent<LayoutElement>();
            });
            foreach (var root in PersistentRoots)
            {
                Player.RegisterScene(root.Name, scene => scene.GetRootGameObjects().First().AddComponent<DontDestroyOnLoad>());
            }
            // The HUD's scene file holds one group of resource views per HUD type.
            Player.RegisterScene(nameof(HudRoot), scene =>
            {
                var hud = scene.GetRootGameObjects().First().GetComponent<HudRoot>();
                foreach (var blank in hud.Groups) UnityEngine.Object.DestroyImmediate(blank.gameObject);
                hud.Groups = Enum.GetValues<HudGroupType>().Where(type => type != HudGroupType.Undefined).Select(type =>
                {
                    var group = new GameObject(type + "Hud", typeof(RectTransform)).AddComponent<HudGroup>();
                    group.transform.SetParent(hud.transform, false);
                    group.Type = type;
                    group.RectTransform = (RectTransform)group.transform;
                    Placeholders.Fill(group);
                    return group;
                }).ToArray();
            });
            // The journal button sits in a container of its own, which PhotobookButtonViewController shows or hides.
            Player.RegisterScene(nameof(IslandUIRoot), scene =>
            {
                var ui = scene.GetRootGameObjects().First().GetComponent<IslandUIRoot>();
                var container = new GameObject("JournalButtonContainer", typeof(RectTransform));
                container.transform.SetParent(ui.transform, false);
                ui.JournalButton.transform.SetParent(container.transform, false);
            });
            SceneManager.LoadScene(StartScene);
        }
    }
}

// The start: boots the game in the Unity stand-in, prints its log, and lets a person act from the terminal as on a
// device: list, click, tap, drag, pinch and scroll at screen points, set sliders and dropdowns, press keys, send the app
// to the background, wait, quit. The data folder is the setting ADV5_DATA.
// Arguments: a scene to boot instead of "Start" (IsoItemPreview: the iso-item tool; AssetBundleViewer, followed by the
// urls it downloads; HighScoreTestScript).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Alsanor.Adv5.Core;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.StandIn;
using UnityEngine.UI;

namespace Adv5.Start
{
    public static class Program
    {
        private const float SettleSeconds = 1f;
        // A person taps several times a second: after a tap the game runs on only a few frames.
        private const float TapSeconds = 0.1f;
        private const string Commands = "commands: list | click <name or path>[#n] | tap <x> <y> | drag <x1> <y1> <x2> <y2> | pinch <x> <y> <factor> | scroll <x> <y> <delta> | set <name or path>[#n] <value> | key <KeyCode> | background <seconds> | wait <seconds> | quit";

        // A scene name boots that scene instead of "Start": IsoItemPreview starts the iso-item tool, AssetBundleViewer
        // the asset-bundle viewer on the urls that follow, HighScoreTestScript the high-score list's test.
        public static int Main(string[] args)
        {
            Console.WriteLine("data folder: " + Folders.Persistent);
            // Time passes as on a device: the game's clock is the system's.
            Player.RealTime = true;
            if (args.FirstOrDefault() == Host.IsoItemToolScene)
            {
                Console.WriteLine("iso-item tool folder: " + System.IO.Path.Combine(Application.dataPath, "jj-iso-tool"));
                Host.BootIsoItemTool();
            }
            else if (args.FirstOrDefault() == Host.AssetBundleViewerScene) Host.BootAssetBundleViewer(args.Skip(1));
            else if (args.FirstOrDefault() == Host.HighScoreTestScene) Host.BootHighScoreTest();
            else Host.Boot();
            Player.Run(5f);
            Console.WriteLine(Commands);
            string line;
            while (!Application.QuitRequested && (line = Prompt()) != null)
            {
                var parts = line.Trim().Split(new[] { ' ' }, 2);
                var argument = parts.Length > 1 ? parts[1].Trim() : "";
                var numbers = argument.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries).Select(Number).ToArray();
                switch (parts[0])
                {
                    case "":
                        break;
                    case "list":
                        List();
                        break;
                    case "click":
                        Click(argument);
                        Player.Run(SettleSeconds);
                        break;
                    case "tap":
                    case "drag":
                        if (numbers.Length != (parts[0] == "tap" ? 2 : 4) || numbers.Any(float.IsNaN)) Console.WriteLine(Commands);
                        else Touch(new Vector2(numbers[0], numbers[1]), numbers.Length == 4 ? new Vector2(numbers[2], numbers[3]) : (Vector2?)null);
                        break;
                    case "pinch":
                    case "scroll":
                        if (numbers.Length != 3 || numbers.Any(float.IsNaN)) Console.WriteLine(Commands);
                        else if (parts[0] == "pinch") Pinch(new Vector2(numbers[0], numbers[1]), numbers[2]);
                        else if (!Pointer.Scroll(Pointer.At(new Vector2(numbers[0], numbers[1])), new Vector2(numbers[0], numbers[1]), numbers[2])) Console.WriteLine("nothing there takes a scroll");
                        Player.Run(SettleSeconds);
                        break;
                    case "set":
                        var target = argument.Split(new[] { ' ' }, 2);
                        Set(target[0], target.Length > 1 ? target[1].Trim() : "");
                        Player.Run(SettleSeconds);
                        break;
                    case "key":
                        KeyCode key;
                        if (!Enum.TryParse(argument, out key)) Console.WriteLine("key <KeyCode>, e.g. key Escape (Android's back)");
                        else Key(key);
                        break;
                    case "background":
                        if (numbers.Length != 1 || float.IsNaN(numbers[0])) Console.WriteLine("background <seconds>");
                        else Background(numbers[0]);
                        break;
                    case "wait":
                        if (numbers.Length == 1 && !float.IsNaN(numbers[0])) Player.Run(numbers[0]);
                        else Console.WriteLine("wait <seconds>");
                        break;
                    case "quit":
                        Application.Quit();
                        break;
                    default:
                        Console.WriteLine(Commands);
                        break;
                }
            }
            // The end of input ends the program as the player's quit does: the game's quit handlers run.
            Application.Quit();
            return 0;
        }

        private static string Prompt()
        {
            Console.Write("> ");
            return Console.ReadLine();
        }

        private static float Number(string text)
        {
            float number;
            return float.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out number) ? number : float.NaN;
        }

        private static string PathOf(Transform transform)
        {
            return transform.parent == null ? transform.name : PathOf(transform.parent) + "/" + transform.name;
        }

        // The objects a person sees: active, on enabled canvases, under no canvas group faded out, not wholly off the screen.
        private static IEnumerable<Transform> Active()
        {
            return UnityEngine.Object.FindObjectsOfType<Transform>().Where(t => t.gameObject.activeInHierarchy && t.GetComponentsInParent<Canvas>().All(canvas => canvas.enabled)
                && t.GetComponentsInParent<CanvasGroup>().All(group => group.alpha > 0f) && OnScreen(t)).OrderBy(PathOf, StringComparer.Ordinal);
        }

        // A canvas's graphic or control shows unless its rect lies wholly beyond an edge of the screen (as a HUD group slid
        // up to hide it), seen through the camera of its canvas.
        private static bool OnScreen(Transform t)
        {
            var canvas = t.GetComponentsInParent<Canvas>().LastOrDefault();
            if (!(t is RectTransform rect) || canvas == null || t.GetComponent<Graphic>() == null && t.GetComponent<Selectable>() == null) return true;
            var corners = new Vector3[4];
            rect.GetWorldCorners(corners);
            Vector2 min = RectTransformUtility.WorldToScreenPoint(canvas.worldCamera, corners[0]), max = RectTransformUtility.WorldToScreenPoint(canvas.worldCamera, corners[2]);
            return min.x < Screen.width && max.x > 0f && min.y < Screen.height && max.y > 0f;
        }

        // Each active object's path, with "#n" where several share one path (numbered in the order listed).
        private static List<KeyValuePair<Transform, string>> Named()
        {
            var active = Active().Select(t => new KeyValuePair<Transform, string>(t, PathOf(t))).ToList();
            return active.GroupBy(pair => pair.Value).SelectMany(same => same.Count() == 1 ? same : same.Select((pair, i) => new KeyValuePair<Transform, string>(pair.Key, pair.Value + "#" + (i + 1)))).ToList();
        }

        private static bool Clickable(GameObject go)
        {
            return go.GetComponent<Selectable>() != null || go.GetComponent<IPointerClickHandler>() != null;
        }

        // Every active object that shows a text or a picture or takes a click, with its path; a control's value and
        // whether it takes input; a picture's name (its sprite's) and the screen point where it shows.
        private static void List()
        {
            foreach (var named in Named())
            {
                var go = named.Key.gameObject;
                var text = go.GetComponent<TMP_Text>()?.text ?? go.GetComponent<Text>()?.text;
                var picture = Picture(go);
                if (!Clickable(go) && string.IsNullOrEmpty(text) && picture == null) continue;
                var selectable = go.GetComponent<Selectable>();
                var state = selectable is Toggle toggle ? (toggle.isOn ? " on" : " off")
                    : selectable is Slider slider ? " " + slider.value.ToString(CultureInfo.InvariantCulture)
                    : selectable is Dropdown dropdown ? " " + dropdown.value + " of " + string.Join("|", dropdown.options.Select(option => option.text)) : "";
                Console.WriteLine(named.Value + (Clickable(go) ? " [button]" : "") + state + (selectable != null && !selectable.IsInteractable() ? " [not interactable]" : "")
                    + (string.IsNullOrEmpty(text) ? "" : " \"" + text + "\"") + (picture ?? ""));
            }
        }

        // What a sprite renderer, an image with a sprite or a mesh shows, and where on screen, through the camera of its
        // canvas or its scene; null when it shows nothing.
        private static string Picture(GameObject go)
        {
            var renderer = go.GetComponent<Renderer>();
            var sprite = renderer is SpriteRenderer spriteRenderer ? spriteRenderer.sprite : go.GetComponent<Image>()?.sprite;
            var bounds = renderer != null ? renderer.bounds : new Bounds(go.transform.position, Vector3.zero);
            if (sprite == null && !(renderer is MeshRenderer && go.GetComponent<MeshFilter>()?.sharedMesh != null) || renderer != null && !renderer.enabled) return null;
            // A renderer shows through a camera of its scene (its main camera first), else (as the puzzle's pieces) through its canvas's.
            var canvas = go.GetComponentInParent<Canvas>();
            var camera = (renderer != null ? Camera.allCameras.Where(c => c.gameObject.scene == go.scene && c.targetTexture == null).OrderBy(c => c.tag != "MainCamera").FirstOrDefault() : null) ?? canvas?.worldCamera;
            var point = canvas == null && camera == null ? "" : " at " + Point(RectTransformUtility.WorldToScreenPoint(camera, bounds.center));
            return (sprite == null ? " <mesh>" : string.IsNullOrEmpty(sprite.name) ? "" : " <" + sprite.name + ">") + point;
        }

        private static string Point(Vector2 point)
        {
            return Mathf.RoundToInt(point.x) + " " + Mathf.RoundToInt(point.y);
        }

        // The active object with that path (or path ending, or name; "#n" the n-th of one path), preferring one that
        // takes clicks.
        private static GameObject Find(string target)
        {
            var matches = Named().Where(named =>
            {
                var path = named.Value;
                var plain = named.Value.Split('#')[0];
                return path == target || path.EndsWith("/" + target) || plain == target || plain.EndsWith("/" + target) || named.Key.name == target;
            }).Select(named => named.Key.gameObject).ToList();
            var go = matches.FirstOrDefault(Clickable) ?? matches.FirstOrDefault();
            if (go == null) Console.WriteLine("no active object " + target);
            return go;
        }

        private static void Click(string target)
        {
            var go = Find(target);
            if (go != null && !Pointer.Click(go)) Console.WriteLine(target + " takes no click");
        }

        // A touch at a screen point (a press, moves to the second point when given, a release), sent to the topmost
        // object there as the event system would; then the game runs on (after a tap only a few frames).
        private static void Touch(Vector2 from, Vector2? to)
        {
            var hit = Pointer.At(from);
            if (hit == null) Console.WriteLine("nothing there takes the touch");
            else if (!(to.HasValue ? Pointer.Drag(hit, from, to.Value) : Pointer.Click(hit, from))) Console.WriteLine(PathOf(hit.transform) + " takes no touch");
            Player.Run(to.HasValue ? SettleSeconds : TapSeconds);
        }

        // Two fingers around a screen point spreading by that factor (below 1: closing), as the game's pinch events
        // (begin, a pinch at each move, end) to the topmost object there that takes them, as the game's input does.
        public static void Pinch(Vector2 center, float factor)
        {
            var receiver = ExecuteEvents.GetEventHandler<IPinchHandler>(Pointer.At(center));
            if (receiver == null)
            {
                Console.WriteLine("nothing there takes a pinch");
                return;
            }
            Pointer.Pinch(center, factor, (phase, fingers) =>
            {
                var data = new PinchEventData(EventSystem.current, fingers);
                if (phase == TouchPhase.Began) ExecuteEvents.Execute<IBeginPinchHandler>(receiver, data, (handler, e) => handler.OnBeginPinch((PinchEventData)e));
                else if (phase == TouchPhase.Moved) ExecuteEvents.Execute<IPinchHandler>(receiver, data, (handler, e) => handler.OnPinch((PinchEventData)e));
                else ExecuteEvents.Execute<IEndPinchHandler>(receiver, data, (handler, e) => handler.OnEndPinch((PinchEventData)e));
            });
        }

        // Moves a slider's handle to that value (a press on it, a drag there), or picks that option (its number or text)
        // from a dropdown's list.
        private static void Set(string target, string value)
        {
            var go = Find(target);
            var slider = go?.GetComponent<Slider>();
            var dropdown = go?.GetComponent<Dropdown>();
            if (slider != null && !float.IsNaN(Number(value)))
            {
                var corners = new Vector3[4];
                ((RectTransform)slider.transform).GetWorldCorners(corners);
                var camera = slider.GetComponentInParent<Canvas>()?.worldCamera;
                Vector3 Along(float v) => Vector3.Lerp((corners[0] + corners[1]) / 2f, (corners[2] + corners[3]) / 2f, Mathf.InverseLerp(slider.minValue, slider.maxValue, v));
                Pointer.Drag(go, RectTransformUtility.WorldToScreenPoint(camera, Along(slider.value)), RectTransformUtility.WorldToScreenPoint(camera, Along(Number(value))));
            }
            else if (dropdown != null)
            {
                var index = dropdown.options.FindIndex(option => option.text == value);
                if (index < 0 && !int.TryParse(value, out index) || index < 0 || index >= dropdown.options.Count) Console.WriteLine("no option " + value + " in " + target);
                else if (dropdown.IsActive() && dropdown.IsInteractable()) dropdown.value = index;
            }
            else if (go != null)
            {
                Console.WriteLine("set <slider> <value> | set <dropdown> <option or its number>");
            }
        }

        // The key held for one frame, as the engine reports it (Escape is Android's back button).
        public static void Key(KeyCode key)
        {
            Input.SetKey(key, true);
            Player.Step();
            Input.SetKey(key, false);
            Player.Run(SettleSeconds);
        }

        // The app leaves for the background (focus lost, paused, as the engine sends them) and comes back after that
        // long; the game measures the time away on the system clock, so it really passes.
        private static void Background(float seconds)
        {
            Player.SendApplicationFocus(false);
            Player.SendApplicationPause(true);
            System.Threading.Thread.Sleep(TimeSpan.FromSeconds(seconds));
            Player.SendApplicationPause(false);
            Player.SendApplicationFocus(true);
            Player.Run(SettleSeconds);
        }
    }
}

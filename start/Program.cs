// The start: boots the game in the Unity stand-in, prints its log, and lets a person act from the terminal.
// Commands: list | click <name or path> | wait <seconds> | quit. The data folder is the setting ADV5_DATA.
// Arguments: a scene to boot instead of "Start" (IsoItemPreview: the iso-item tool).
using System;
using System.Collections.Generic;
using System.Linq;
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

        // A scene name boots that scene instead of "Start": IsoItemPreview starts the iso-item tool.
        public static int Main(string[] args)
        {
            Console.WriteLine("data folder: " + Folders.Persistent);
            if (args.FirstOrDefault() == Host.IsoItemToolScene)
            {
                Console.WriteLine("iso-item tool folder: " + System.IO.Path.Combine(Application.dataPath, "jj-iso-tool"));
                Host.BootIsoItemTool();
            }
            else Host.Boot();
            Player.Run(5f);
            Console.WriteLine("commands: list | click <name or path> | wait <seconds> | quit");
            string line;
            while (!Application.QuitRequested && (line = Prompt()) != null)
            {
                var parts = line.Trim().Split(new[] { ' ' }, 2);
                var argument = parts.Length > 1 ? parts[1].Trim() : "";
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
                    case "wait":
                        float seconds;
                        if (float.TryParse(argument, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out seconds)) Player.Run(seconds);
                        else Console.WriteLine("wait <seconds>");
                        break;
                    case "quit":
                        return 0;
                    default:
                        Console.WriteLine("commands: list | click <name or path> | wait <seconds> | quit");
                        break;
                }
            }
            return 0;
        }

        private static string Prompt()
        {
            Console.Write("> ");
            return Console.ReadLine();
        }

        private static string PathOf(Transform transform)
        {
            return transform.parent == null ? transform.name : PathOf(transform.parent) + "/" + transform.name;
        }

        private static IEnumerable<Transform> Active()
        {
            return UnityEngine.Object.FindObjectsOfType<Transform>().Where(t => t.gameObject.activeInHierarchy).OrderBy(PathOf, StringComparer.Ordinal);
        }

        private static bool Clickable(GameObject go)
        {
            return go.GetComponent<Selectable>() != null || go.GetComponent<IPointerClickHandler>() != null;
        }

        // Every active object that shows a text or takes a click, with its path.
        private static void List()
        {
            foreach (var transform in Active())
            {
                var go = transform.gameObject;
                var text = go.GetComponent<TMP_Text>()?.text ?? go.GetComponent<Text>()?.text;
                if (!Clickable(go) && string.IsNullOrEmpty(text)) continue;
                Console.WriteLine(PathOf(transform) + (Clickable(go) ? " [button]" : "") + (string.IsNullOrEmpty(text) ? "" : " \"" + text + "\""));
            }
        }

        // Clicks the active object with that path (or path ending, or name), preferring one that takes clicks.
        private static void Click(string target)
        {
            var matches = Active().Where(t => PathOf(t) == target || PathOf(t).EndsWith("/" + target) || t.name == target).Select(t => t.gameObject).ToList();
            var go = matches.FirstOrDefault(Clickable) ?? matches.FirstOrDefault();
            if (go == null) Console.WriteLine("no active object " + target);
            else if (!Pointer.Click(go)) Console.WriteLine(target + " takes no click");
        }
    }
}

// Boots the real game as the start does (Host.Boot: the "Start" scene with StartBehaviour), on a fresh data folder,
// and steps the stand-in player loop. The Unity stand-in is one global player, so tests don't run in parallel.
using System;
using System.IO;
using System.Linq;
using Adv5.Start;
using Alsanor.Adv5.Services;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.StandIn;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace Alsanor.Adv5.Tests
{
    public static class Game
    {
        // The game state is saved at most every 15 seconds: a wait that long sees the save on disk.
        public const float SaveSeconds = 20f;

        public static string NewDataFolder()
        {
            var folder = Path.Combine(Path.GetTempPath(), "adv5-tests", Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            return folder;
        }

        // A fresh copy of a folder, e.g. of the program's shipped data or of a saved data folder.
        public static string CopyOf(string folder)
        {
            var copy = NewDataFolder();
            foreach (var file in Directory.GetFiles(folder, "*", SearchOption.AllDirectories))
            {
                var target = Path.Combine(copy, Path.GetRelativePath(folder, file));
                Directory.CreateDirectory(Path.GetDirectoryName(target));
                File.Copy(file, target);
            }
            return copy;
        }

        // A fresh data folder holding the returning player's saved game (data/saves/returning-player, past the tutorial).
        public static string ReturningPlayer()
        {
            return CopyOf(Path.Combine(Folders.Shipped, "saves", "returning-player"));
        }

        // The "user" part of the game state saved in a data folder (the SBS bucket game_state), to read or to change.
        public static JToken SavedUser(string dataFolder)
        {
            return SavedState(dataFolder)["user"];
        }

        // The whole game state saved there (its "user" and "meta" parts).
        public static JToken SavedState(string dataFolder)
        {
            return JObject.Parse((string)JObject.Parse(File.ReadAllText(SavedGame(dataFolder)))["Data"]);
        }

        public static void EditSavedUser(string dataFolder, Action<JToken> edit)
        {
            var bucket = JObject.Parse(File.ReadAllText(SavedGame(dataFolder)));
            var state = JObject.Parse((string)bucket["Data"]);
            edit(state["user"]);
            bucket["Data"] = state.ToString(Newtonsoft.Json.Formatting.None);
            File.WriteAllText(SavedGame(dataFolder), bucket.ToString());
        }

        private static string SavedGame(string dataFolder)
        {
            return Directory.GetFiles(Path.Combine(dataFolder, "sbs", "kv"), "game_state.json", SearchOption.AllDirectories).Single();
        }

        // Boots on the given data folder (a new one by default) and runs the game for that long.
        public static string Boot(string dataFolder = null, float seconds = 10f)
        {
            dataFolder = dataFolder ?? NewDataFolder();
            Environment.SetEnvironmentVariable("ADV5_DATA", dataFolder);
            Player.Reset();
            Host.Boot();
            Player.Run(seconds);
            return dataFolder;
        }

        // The active object of that name, as a person would find it on screen.
        public static GameObject Find(string name)
        {
            return UnityEngine.Object.FindObjectsOfType<Transform>()
                .Select(t => t.gameObject)
                .FirstOrDefault(go => go.name == name && go.activeInHierarchy);
        }

        // A returning player, with that change to the saved game, lands on the island and closes the welcome sale.
        public static string LandOnTheIsland(Action<JToken> edit = null)
        {
            var data = ReturningPlayer();
            if (edit != null) EditSavedUser(data, edit);
            return Land(data);
        }

        // Boots on the data folder, goes past the login screen and closes the welcome sale on the island.
        public static string Land(string dataFolder)
        {
            Boot(dataFolder);
            Click("StartButton", 10f);
            Click(Find("StoreView").transform.Find("CloseButton").gameObject);
            Click(Find("NagView").transform.Find("CloseButton").gameObject, 10f);
            return dataFolder;
        }

        // A service of the running game, to read the state a job changed.
        public static T Get<T>()
        {
            return StartBehaviour.Binder.GetInstance<T>();
        }

        public static int Amount(CurrencyType type)
        {
            return Get<CurrencyStateService>().GetUsersAmountOfType(type);
        }

        // Clicks the object (at that screen point, when given) as a person would; something must take the click.
        public static void Click(GameObject target, float seconds = 2f, Vector2? at = null)
        {
            Xunit.Assert.True(at.HasValue ? Pointer.Click(target, at.Value) : Pointer.Click(target));
            Player.Run(seconds);
        }

        // Clicks the active object of that name and lets the game react.
        public static void Click(string name, float seconds = 2f)
        {
            var target = Find(name);
            if (target == null) throw new InvalidOperationException("no active object " + name);
            Pointer.Click(target);
            Player.Run(seconds);
        }
    }
}

// The forced and the optional update popup. A person's game needs an update when the server's supported_versions config
// names a minimum or store version above this client's (Resources/config/client): the test runs the program on its own
// copy of the shipped data (setting ADV5_SHIPPED) whose config says so.
using System;
using System.IO;
using System.Linq;
using Alsanor.Adv5.Core;
using Alsanor.Adv5.ForceUpdate;
using Alsanor.Adv5.Island;
using Alsanor.Adv5.Services;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;
using Assert = Xunit.Assert;

namespace Alsanor.Adv5.Tests
{
    public class UpdateTests
    {
        [Fact]
        public void ForcedUpdateShowsAndTheGameGoesNoFurther()
        {
            WithSupportedVersion("min_version", () =>
            {
                var data = Game.Boot();
                Assert.Equal("Update required", Popup().Title.text);
                Assert.Null(Game.Find("LaterButton"));

                Game.Click("UpdateButton", 10f);

                Assert.Equal(AppEnvironment.GetCurrent().UpdateUrl, Application.OpenedUrls.Last());
                Assert.NotNull(Popup());
                Assert.Null(Game.Find("LoginRoot"));
                Assert.False(Directory.Exists(Path.Combine(data, "sbs", "kv")));
            });
        }

        [Fact]
        public void OptionalUpdateIsOfferedToAReturningPlayerAndLaterGoesOn()
        {
            WithSupportedVersion("store_version", () =>
            {
                var data = Game.Boot(Game.ReturningPlayer());
                Assert.Equal("Update available", Popup().Title.text);

                Game.Click("LaterButton", 5f);
                Game.Click("StartButton", 10f);

                Assert.Null(Popup());
                Assert.True(StartBehaviour.Binder.GetInstance<SceneLoader>().GetLoadedController<IslandController>().IsInitialized);
                Assert.False(StartBehaviour.Binder.GetInstance<ClientUpdateStateService>().ShouldNotify());
                var bucket = Directory.GetFiles(Path.Combine(data, "sbs", "kv"), "game_state.json", SearchOption.AllDirectories).Single();
                var notified = (double)JObject.Parse((string)JObject.Parse(File.ReadAllText(bucket))["Data"])["user"]["update"]["notified"];
                Assert.InRange(StartBehaviour.Binder.GetInstance<IScheduler>().UtcTimeStamp - notified, 0, 60);
            });
        }

        private static UpdatePopupRoot Popup()
        {
            return Game.Find(nameof(UpdatePopupRoot))?.GetComponent<UpdatePopupRoot>();
        }

        // Runs the test on a copy of the shipped data whose supported_versions config sets that version to one above
        // this client's.
        private static void WithSupportedVersion(string key, Action test)
        {
            var shipped = Game.CopyOf(Folders.Shipped);
            var file = Path.Combine(shipped, "config", "supported_versions.json");
            var config = JObject.Parse(File.ReadAllText(file));
            foreach (var platform in config["client"].Children<JProperty>()) platform.Value[key] = "99.0.0";
            File.WriteAllText(file, config.ToString());
            Environment.SetEnvironmentVariable("ADV5_SHIPPED", shipped);
            try
            {
                test();
            }
            finally
            {
                Environment.SetEnvironmentVariable("ADV5_SHIPPED", null);
            }
        }
    }
}

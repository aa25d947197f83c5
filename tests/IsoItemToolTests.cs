// The iso-item tool (IsoItemPreview), started as `dotnet run --project start -- IsoItemPreview` does, on its own copy of
// the shipped data (setting ADV5_SHIPPED): it imports data/jj-iso-tool/non-connectables/cottage.psd, a person loads the
// example layout, selects the cottage, raises its level, duplicates it, moves the copy and exports the layout.
using System;
using System.IO;
using System.Linq;
using Adv5.Start;
using Alsanor.Adv5.Island;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

namespace Alsanor.Adv5.Tests
{
    public class IsoItemToolTests
    {
        [Fact]
        public void ImportsChangesALevelDuplicatesAndExportsALayout()
        {
            var shipped = Game.CopyOf(Folders.Shipped);
            var tool = Path.Combine(shipped, "jj-iso-tool");
            Environment.SetEnvironmentVariable("ADV5_SHIPPED", shipped);
            Environment.SetEnvironmentVariable("ADV5_DATA", Game.NewDataFolder());
            try
            {
                Player.Reset();
                Host.BootIsoItemTool();
                Player.Run(2f);
                Assert.Equal(new[] { "level1.png", "level2.png" }, Directory.GetFiles(Path.Combine(tool, "export", "cottage")).Select(Path.GetFileName).OrderBy(name => name));

                Game.Click("example");
                var touch = Game.Find("TouchInteractionReceiver");
                // The camera looks at the middle of tile 10,10, where the layout puts the cottage.
                Game.Click(touch, 1f, new Vector2(960f, 540f));
                Program.Key(KeyCode.UpArrow);
                Program.Key(KeyCode.D);
                Assert.Equal(new[] { "level2", "level2" }, Items().Select(item => item.sprite.texture.name));
                // The copy stands on tile 11,10; it is dragged one tile on, to 12,10.
                var copy = Grid.GridToScreenPosition(new Vector2(11.5f, 10.5f), Camera.main);
                Assert.True(Pointer.Drag(touch, copy, Grid.GridToScreenPosition(new Vector2(12.5f, 10.5f), Camera.main)));
                Game.Click("ExportButton", 1f);

                var layout = JArray.Parse(File.ReadAllText(Directory.GetFiles(Path.Combine(tool, "layouts"), "layout *.json").Single()));
                Assert.Equal(new[] { "cottage 10,10 level 1", "cottage 12,10 level 1" },
                    layout.Select(item => $"{item["id"]} {item["x"]},{item["y"]} level {item["level"]}"));
            }
            finally
            {
                Environment.SetEnvironmentVariable("ADV5_SHIPPED", null);
            }
        }

        private static SpriteRenderer[] Items()
        {
            return Game.Find("IsoItemContainer").GetComponentsInChildren<SpriteRenderer>();
        }
    }
}

/*
 * Estimates chest drop rates by running a SceneChestPicker 10000 times against the injected
 * SceneChestConfigService. It counts how often each chest id is picked and logs one line per id
 * with its count and its average per run.
 */
using System;
using System.Collections.Generic;
using NLog;
using Alsanor.Adv5.Core;
using Alsanor.Adv5.Services;
using SceneChestConfig = Alsanor.Adv5.Services.SceneChestConfig;

namespace Alsanor.Adv5.Testing
{
    public class ChestDropTestCommand : ICommand
    {
        private const int Iterations = 10000;
        private readonly Log Log = Log.Logger<ChestDropTestCommand>();

        [Inject]
        public SceneChestConfigService SceneChestConfigService { private get; set; }

        public void Execute()
        {
            // A picker cannot be built without the injected service, so the command logs an error
            // and stops.
            if (SceneChestConfigService == null)
            {
                Log.Error("SceneChestConfigService not initialized!");
                return;
            }

            var sceneChestPicker = new HiddenObject.SceneChestPicker
            {
                SceneChestConfigService = SceneChestConfigService
            };

            var chestIdToAmount = new Dictionary<string, int>();

            for (var i = 0; i < Iterations; i++)
            {
                List<SceneChestConfig.ChestConfig> pickedChests = sceneChestPicker.Pick();

                pickedChests.ForEach(config =>
                {
                    // The first pick of an id starts its count at 1.
                    if (!chestIdToAmount.ContainsKey(config.Id))
                        chestIdToAmount.Add(config.Id, 1);
                    else
                        chestIdToAmount[config.Id] += 1;
                });
            }

            var summary = Environment.NewLine;

            foreach (var keyValuePair in chestIdToAmount)
            {
                // The average is the count divided by the iterations, so 2500 picks gives 0.25.
                summary +=
                    $"Id: {keyValuePair.Key} | Amount: {keyValuePair.Value} | Average {keyValuePair.Value / (float)Iterations}{Environment.NewLine}";
            }

            // The iterations line is added only when at least one chest was counted.
            if (summary != Environment.NewLine)
                summary += $"Iterations: {Iterations}{Environment.NewLine}";

            Log.Debug(summary);
        }
    }
}

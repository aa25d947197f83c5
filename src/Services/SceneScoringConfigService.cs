/*
 * Indexes scoring bonus configs by star count and precomputes the highest score a scene can reach.
 * Init copies the top-level item scores onto each bonus config, builds the index, and then
 * calculates the maximum. That calculation uses the injected SceneDifficultyConfigService, which
 * must already be initialized with an entry for SceneConstants.MaxStarsPerScene.
 */
using Alsanor.Adv5.Core;
using Alsanor.Foundation.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using Alsanor.UnityFramework;

namespace Alsanor.Adv5.Services
{
    public class SceneScoringConfigService
    {
        [Inject]
        public SceneDifficultyConfigService SceneDifficultyConfigService { private get; set; }

        private Dictionary<int, SceneScoringBonusConfig> configs;

        private long maximumHighscore;


        [System.Obsolete("remove with version 1.5.0")]
        public void Init(JSONNode json)
        {
            var unwrapped = json.Unwrap();
            var scoringConfig = Newtonsoft.Json.JsonConvert.DeserializeObject<SceneScoringConfig>(unwrapped.ToString());
            Init(scoringConfig);
        }

        public void Init(SceneScoringConfig scoringConfig)
        {
            foreach (var b in scoringConfig.Boni)
            {
                // Every bonus config gets the same array reference.
                b.ItemScores = scoringConfig.ItemScores;
            }

            configs = scoringConfig.Boni.ToDictionary(
                scoring => scoring.Stars,
                scoring => scoring
            );
            // Runs after configs is built, because the calculation reads it through GetConfig.
            maximumHighscore = CalculateMaximumHighscore();
        }

        public SceneScoringBonusConfig GetConfig(int stars)
        {
            return configs[stars];
        }

        public virtual long GetMaximumHighscore()
        {
            return maximumHighscore;
        }

        private long CalculateMaximumHighscore()
        {
            var scoring       = GetConfig(SceneConstants.MaxStarsPerScene);
            var sceneDiff     = SceneDifficultyConfigService.GetConfig(SceneConstants.MaxStarsPerScene); 
            var maxDifficulty = sceneDiff.GetMaxDifficulty();
            var multiplier    = 1;
            long score        = 0;

            // Every difficulty from 0 to the max needs an entry in the difficulty table and in
            // ItemScores, or the lookups throw.
            for (var currentDifficulty = 0; currentDifficulty <= maxDifficulty; currentDifficulty++)
            {
                var amountAtDifficulty  = sceneDiff.GetAmountAtDifficulty(currentDifficulty);
                var pointsPerItem       = scoring.ItemScores[currentDifficulty];

                for (int j = 0; j < amountAtDifficulty; j++)
                {
                    score += pointsPerItem * multiplier;
                    // The multiplier carries across difficulties and grows by one per item up to
                    // MaxMultiplier: two items worth 10 and then one worth 20 give 10x1 + 10x2 +
                    // 20x3 = 90 when MaxMultiplier is at least 3.
                    if (multiplier < SceneConstants.MaxMultiplier)
                        multiplier++;
                }
            }

            // The time, hint and accuracy start scores are added on top of the item total.
            score += scoring.TimeBonus.StartScore;
            score += scoring.HintBonus.StartScore;
            score += scoring.AccuracyBonus.StartScore;

            return score;
        }
    }
}

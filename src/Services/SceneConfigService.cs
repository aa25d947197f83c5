/*
 * Holds every SceneConfig indexed by scene id and grouped into per-chapter lists, and answers
 * navigation and flower-unlock queries over them. Init must run first: it builds both dictionaries
 * and fills each config's ChapterId, ChapterNumber and IsHiddenObjectScene, which the other
 * methods read. Previous and next scenes are found by position in a chapter's list and move to the
 * neighbouring chapter number at either end.
 */
using Alsanor.Adv5.Core;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Alsanor.Adv5.Services
{
    public class SceneConfigService
    {
        public IEnumerable<SceneConfig> Configs { get { return configs.Values; } }

        private Dictionary<string, SceneConfig> configs;
        private Dictionary<int, List<SceneConfig>> chapterSceneConfigs;


        [System.Obsolete("remove with version 1.5.0")]
        public void Init(Foundation.Json.JSONNode json)
        {
            var unwrapped = json.Unwrap();
            var scenes = Newtonsoft.Json.JsonConvert.DeserializeObject<List<SceneConfig>>(unwrapped["scenes"].ToString());
            Init(scenes);
        }

        public void Init(List<SceneConfig> scenes)
        {
            // ToDictionary throws ArgumentException if two scenes share a SceneId.
            configs = scenes.ToDictionary(scene => scene.SceneId, scene => scene);

            chapterSceneConfigs = new Dictionary<int, List<SceneConfig>>();

            foreach (var conf in configs)
            {
                var config          = conf.Value;
                config.ChapterId    = config.GetChapterId();
                config.ChapterNumber = config.GetChapterNumber();

                // The derived fields are set before the config is stored under its chapter, so
                // every config in chapterSceneConfigs already carries them.
                config.IsHiddenObjectScene = !config.IsAdventureScene();

                chapterSceneConfigs.AddElementToList(config.ChapterNumber, config);
            }
        }

        public bool HasConfig(string id)
        {
            return configs.ContainsKey(id);
        }

        public SceneConfig GetConfig(string id)
        {
            return configs[id];
        }

        public List<SceneConfig> GetConfigs(int chapterNumber)
        {
            return chapterSceneConfigs[chapterNumber];
        }

        public SceneConfig GetPreviousConfig(SceneConfig config)
        {
            // Throws KeyNotFoundException if the config's chapter was never loaded.
            var configs = chapterSceneConfigs[config.ChapterNumber];
            var configIndex = configs.IndexOf(config);

            if(configIndex > 0)
                return configs[configIndex - 1];

            // At a chapter's first scene, the previous scene is the last one of chapter
            // ChapterNumber - 1; if that chapter is absent, the result is null.
            if (chapterSceneConfigs.ContainsKey(config.ChapterNumber - 1))
                return chapterSceneConfigs[config.ChapterNumber - 1].LastOrDefault();

            return null;
        }

        public SceneConfig GetNextConfig(SceneConfig config)
        {
            var configs = chapterSceneConfigs[config.ChapterNumber];
            var configIndex = configs.IndexOf(config);

            if (configIndex < configs.Count - 1)
                return configs[configIndex + 1];

            // TryGetValue overwrites the local configs list with the next chapter's list, so the
            // last scene of a chapter is followed by the first scene of ChapterNumber + 1.
            if (chapterSceneConfigs.TryGetValue(config.ChapterNumber + 1, out configs))
                return configs.FirstOrDefault();

            return null;
        }

        public IEnumerable<SceneConfig> GetConfigsInFlowersRange(int excludingMinFlowers, int includingMaxFlowers)
        {
            // The lower bound is exclusive and the upper bound inclusive: for (10, 20], a scene
            // costing 20 flowers is included and one costing 10 is not.
            return Configs.Where(s => s.IsHiddenObjectScene && excludingMinFlowers < s.Unlock.Flowers && s.Unlock.Flowers <= includingMaxFlowers);
        }

        public SceneConfig GetLastConfigInFlowersRange(int excludingMinFlowers, int includingMaxFlowers)
        {
            return Configs.LastOrDefault(s => s.IsHiddenObjectScene && excludingMinFlowers < s.Unlock.Flowers && s.Unlock.Flowers <= includingMaxFlowers);
        }

        public SceneConfig GetNextUnlockableConfig(int maxFlowers)
        {
            return Configs.FirstOrDefault(s => s.IsHiddenObjectScene && s.Unlock.Flowers > maxFlowers);
        }

        public int GetUnlockedSceneNumber(int flowers)
        {
            // Returns a count of the hidden-object scenes affordable with the given flowers, not a
            // scene id.
            return Configs.Count(c => c.IsHiddenObjectScene && c.Unlock.Flowers <= flowers);
        }

        /// <summary>
        /// Returns a list of ordered flower threshholds. This list returns an additional threshhold bigger than maxFlowers
        /// </summary>
        public List<int> GetFlowerThresholds(int minFlowers, int maxFlowers)
        {
            var thresholds = new List<int>();
            // Slot 0 starts at 0 and is overwritten by each cost at or below minFlowers, so it
            // ends up holding the last such cost visited.
            thresholds.Add(0);

            foreach (var conf in Configs)
            {
                if (conf.IsHiddenObjectScene)
                {
                    if (conf.Unlock.Flowers <= minFlowers)
                    {
                        thresholds[0] = conf.Unlock.Flowers;
                    }
                    else if (conf.Unlock.Flowers <= maxFlowers)
                    {
                        thresholds.Add(conf.Unlock.Flowers);
                    }
                    else //conf.Unlock.Flowers is larger than maxFlowers
                    {
                        thresholds.Add(conf.Unlock.Flowers);
                        // Stops at the first cost above maxFlowers after adding it. For example,
                        // costs 0, 5, 12, 20, 30 with min 6 and max 20 give [5, 12, 20, 30].
                        break;
                    }
                }
            }

            return thresholds;
        }

        public int GetChapterCount()
        {
            // Counts distinct chapter numbers, not scenes.
            return chapterSceneConfigs.Count;
        }
    }
}

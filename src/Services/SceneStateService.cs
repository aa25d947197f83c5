/*
 * Keeps the player's per-scene progress in a game-state dictionary keyed by scene id, attaches
 * each scene's static config on Init and answers unlock, progress and star queries from that data.
 * Finishing a hidden-object scene adds score to a mastery pool, turns the pool into stars against
 * the config's mastery thresholds, and updates the highscore and clue count. Finishing an
 * adventure scene instead sets its clues to a fixed completed value. Unlock checks go in order
 * through chapter availability, completion of the previous scene and flower or star counts. Init
 * must run before any other member, and the "latest" queries treat the last entry the dictionary
 * enumerates as the newest scene.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Alsanor.Adv5.Core;
using Alsanor.Coroutines;
using JetBrains.Annotations;

namespace Alsanor.Adv5.Services
{
    [PublicAPI]
    public class SceneStateService
    {
        /// <summary>
        /// Assigned only by Init and grown only by Unlock, so HasUnlocked is plain key membership.
        /// </summary>
        private GameStateDictionary<string, SceneState> scenes;

        [Inject]
        public SceneConfigService SceneConfigService { private get; set; }

        [Inject]
        public FlowerStateService FlowerStateService { private get; set; }

        [Inject]
        public CacheStateService CacheStateService { get; set; }
        
        [Inject]
        public SceneScoringConfigService SceneScoringConfigService { get; set; }

        [Inject]
        public TrackingSession TrackingSession { private get; set; }

        [Inject]
        public ChapterConfigService ChapterConfigService { private get; set; }

        public IEnumerable<SceneState> Scenes
        {
            get { return scenes.Values; }
        }

        /// <summary>
        /// Summed once in Init, then raised by one for each star TryToRewardStars awards; nothing
        /// else recomputes it, so stars changed outside this class are not reflected.
        /// </summary>
        public virtual int TotalStars { get; private set; }

        public void Init(GameStateDictionary<string, SceneState> sceneState)
        {
            scenes = sceneState;
            // Attaches each stored scene's config by id, because later code reads scene.Config for
            // mastery thresholds, chapter numbers and next-scene lookups.
            foreach (var scene in scenes)
            {
                scene.Value.Config = SceneConfigService.GetConfig(scene.Key);
            }
            TotalStars = GetTotalStars(Scenes);
        }

        public void FinishHiddenObjectScene(SceneState scene, long totalScore, bool hasFoundClue = false, long progressionBoosterScore = 0, bool setHighscore = true)
        {
            // Both the score and the booster score feed the mastery pool, but only totalScore is
            // considered for the highscore below.
            scene.MasteryToNextStar += totalScore + progressionBoosterScore;
            
            TryToRewardStars(scene);

            var maxHighscore = SceneScoringConfigService.GetMaximumHighscore();
            // A stored highscore above the configured maximum is zeroed first; with a maximum of
            // 1000 and a stored 5000, a new score of 800 then becomes the highscore.
            var resetHighscore = scene.Highscore > maxHighscore;
            if (resetHighscore)
            {
                scene.Highscore = 0;
            }
            // A score above the maximum is never stored as highscore, even though it still counted
            // toward mastery above.
            var scoreInValidRange = totalScore <= maxHighscore;
            var isNewHighscore = totalScore > scene.Highscore;
            if (setHighscore)
            {
                if (scoreInValidRange && isNewHighscore)
                {
                    scene.Highscore = totalScore;
                }
            }
            if (hasFoundClue)
            {
                scene.Clues++;
                CacheStateService.ClueFound();
            }
            // The tracking session and the cache are notified whether or not a clue was found.
            TrackingSession.Finish();
            CacheStateService.SceneFinished();
        }

        public void FinishAdventureScene(string sceneId)
        {
            var scene = scenes[sceneId];
            // Adventure completion is marked by this sentinel clue value, which
            // PreviousSceneHasClues compares with equality.
            scene.Clues = SceneConstants.AdventureSceneCompletedCluesValue;
            TrackingSession.Finish();
            CacheStateService.SceneFinished();
        }

        public void Unlock(string sceneId)
        {
            var sceneConfig = SceneConfigService.GetConfig(sceneId);
            Unlock(sceneConfig);
        }

        public void Unlock(SceneConfig sceneConfig)
        {
            var sceneState = new SceneState()
            {
                Id = sceneConfig.SceneId,
                Stars = 0,
                Clues = 0,
                MasteryToNextStar = 0,
                Highscore = 0,
                Config = sceneConfig
            };

            scenes.Add(sceneConfig.SceneId, sceneState);
            // Clears the remembered active chapter and scene, so the "latest active" getters fall
            // back to the newest unlocked scene.
            ResetLastActiveScene();
        }

        public bool CanBeUnlocked(string sceneId)
        {
            var config = SceneConfigService.GetConfig(sceneId);
            return CanBeUnlocked(config);
        }

        public bool CanBeUnlocked(SceneConfig config)
        {
            // Checks run in order and the first failure returns false: chapter availability, then
            // completion of the previous scene, then flowers or stars.
            if (!ChapterConfigService.IsChapterAvailable(config.ChapterNumber))
            {
                return false;
            }
            if (!PreviousSceneHasClues(config))
            {
                return false;
            }

            return HasEnoughFlowersOrStars(config);
        }

        public bool HasUnlocked(string sceneId)
        {
            return scenes.ContainsKey(sceneId);
        }

        public bool HasNewScene()
        {
            // Looks at the config after the last unlocked scene; with no unlocked scenes at all
            // there is nothing to compare, so it reports false.
            var lastScene = Scenes.LastOrDefault();
            if (lastScene != null)
            {
                var newConfig = SceneConfigService.GetNextConfig(lastScene.Config);
                return newConfig != null && CanBeUnlocked(newConfig);
            }
            return false;
        }

        public SceneConfig GetSceneToUnlock()
        {
            var lastScene = Scenes.LastOrDefault();
            if (lastScene != null)
            {
                var newConfig = SceneConfigService.GetNextConfig(lastScene.Config);
                // Returns the next config only when it exists and passes CanBeUnlocked, otherwise
                // null, mirroring HasNewScene.
                return newConfig != null && CanBeUnlocked(newConfig) ? newConfig : null;
            }
            return null;
        }

        public int GetLatestChapterNumber()
        {
            var lastScene = Scenes.LastOrDefault();
            // With no unlocked scenes the chapter defaults to 1.
            return lastScene != null ? lastScene.Config.ChapterNumber : 1;
        }

        public int GetLatestSceneNumber()
        {
            var lastScene = Scenes.LastOrDefault();
            var sceneNumber = lastScene != null ? lastScene.Config.GetSceneNumber() : 1;
            // The scene number is clamped into 1..MaxScenesPerChapter, and defaults to 1 with no
            // scenes.
            return Mathf.Clamp(sceneNumber, 1, SceneConstants.MaxScenesPerChapter);
        }

        public int GetLatestActiveChapterNumber()
        {
            // The remembered pair is used only when latestActiveScene is above zero; both getters
            // switch together on that single test.
            return HasLatestActiveScene() ? latestActiveChapter : GetLatestChapterNumber();
        }

        public int GetLatestActiveSceneNumber()
        {
            return HasLatestActiveScene() ? latestActiveScene : GetLatestSceneNumber();
        }

        public SceneState GetScene(string sceneId)
        {
            return HasUnlocked(sceneId) ? scenes[sceneId] : null;
        }

        public SceneState GetScene(string chapterId, int sceneNumber)
        {
            // Builds the id as chapterId, a dash and a two-digit scene number; chapter "001" and
            // scene 3 give "001-03".
            return GetScene(string.Format("{0}-{1:D2}", chapterId, sceneNumber));
        }

        public float GetChapterProgress(int chapterNumber)
        {
            float starsInChapter = GetStarsInChapter(chapterNumber);
            // The maximum counts one scene fewer than MaxScenesPerChapter; if that were 6 with 3
            // stars per scene, the maximum is 15 and 9 stars give 0.6.
            float maximumStars = (SceneConstants.MaxScenesPerChapter - 1) * SceneConstants.MaxStarsPerScene;
            return starsInChapter/maximumStars;
        }

        public int GetStarsInChapter(int chapterNumber)
        {
            var scenesInChapter = SceneConfigService.GetConfigs(chapterNumber);
            var count = 0;
            foreach (var scene in scenesInChapter)
            {
                // Only scenes the player has unlocked contribute; configured but locked scenes add
                // nothing.
                if (scenes.ContainsKey(scene.SceneId))
                {
                    count += scenes[scene.SceneId].Stars;
                }
            }
            return count;
        }

        public bool IsIsoItemUnlocked(IsoItemConfig isoItemConfig)
        {
            // Both the overall star total and the latest chapter must reach the item's unlock
            // values.
            var unlockStarsCheck = isoItemConfig.Unlock.Stars <= TotalStars;
            var unlockChapterCheck = isoItemConfig.Unlock.Chapter <= GetLatestChapterNumber();
            return unlockStarsCheck && unlockChapterCheck;
        }

        public bool PreviousSceneHasClues(SceneConfig config)
        {
            var previousSceneConfig = SceneConfigService.GetPreviousConfig(config);
            if (previousSceneConfig == null)
            {
                // A scene without a previous config, such as the first one, counts as satisfied.
                return true;
            }
            if (previousSceneConfig.IsHiddenObjectScene)
            {
                // Hidden-object scenes need at least their configured clue count; adventure scenes
                // below need exactly the completed sentinel.
                return scenes.ContainsKey(previousSceneConfig.SceneId) && scenes[previousSceneConfig.SceneId].Clues >= previousSceneConfig.TotalClues;
            }
            else
            {
                return scenes.ContainsKey(previousSceneConfig.SceneId) && scenes[previousSceneConfig.SceneId].Clues == SceneConstants.AdventureSceneCompletedCluesValue;
            }
        }

        public bool HasEnoughFlowersOrStars(SceneConfig config)
        {
            if (config.IsHiddenObjectScene)
            {
                // Hidden-object scenes gate on the player's maximum flowers, other scenes on stars
                // earned within their own chapter.
                return FlowerStateService.MaxFlowers >= config.Unlock.Flowers;
            }
            var starsInChapter = GetStarsInChapter(config.ChapterNumber);
            return starsInChapter >= config.Unlock.Stars;
        }

        public bool HasMasteredAdventureScene(int chapterNumber)
        {
            // Builds the id with a three-digit chapter and a fixed "-06" suffix; chapter 2 gives
            // "002-06".
            var sceneId = string.Format("{0:D3}-06", chapterNumber);
            return HasUnlocked(sceneId) && scenes[sceneId].IsMastered();
        }

        public int GetTotalStars(IEnumerable<SceneState> allScenes)
        {
            var totalStars = 0;
            foreach (var aSceneState in allScenes)
            {
                totalStars += aSceneState.Stars;
            }
            return totalStars;
        }
		
        public void SetLastActiveScene(int chapterNumber, int sceneNumber)
        {
            // Kept until the next Unlock resets both to zero.
            latestActiveChapter = chapterNumber;
            latestActiveScene = sceneNumber;
        }
		
        public bool IsEndOfContent()
        {
            var latestChapterNumber = GetLatestChapterNumber();
            // Content ends when the latest chapter's "-06" scene is mastered and the following
            // chapter is not available.
            return HasMasteredAdventureScene(latestChapterNumber) && !ChapterConfigService.IsChapterAvailable(latestChapterNumber + 1);
        }

        private void TryToRewardStars(SceneState scene)
        {
            // Once mastered, the pool is cleared, so further score is dropped rather than carried.
            if (scene.IsMastered())
            {
                scene.MasteryToNextStar = 0;
                return;
            }

            // Mastery is indexed by the current star count, giving the threshold for the next
            // star. With Mastery [100, 200], Stars 0 and a pool of 250, one star is awarded
            // leaving 150; the recursive call then needs 200 and stops at Stars 1, pool 150.
            var nextMasteryTarget = scene.Config.Mastery[scene.Stars];
            if (scene.MasteryToNextStar >= nextMasteryTarget)
            {
                var remainingPoints = scene.MasteryToNextStar - nextMasteryTarget;
                TotalStars = TotalStars + 1;
                scene.Stars = scene.Stars + 1;
                scene.MasteryToNextStar = remainingPoints;
                TryToRewardStars(scene);
            }
        }


        #region less important stuff

        /// <summary>
        /// Zero in latestActiveScene means no active scene has been set since the last Unlock.
        /// </summary>
        private int latestActiveChapter;
        private int latestActiveScene;

        private void ResetLastActiveScene()
        {
            latestActiveChapter = 0;
            latestActiveScene = 0;
        }

        private bool HasLatestActiveScene()
        {
            return latestActiveScene > 0;
        }

        #endregion
    }
}

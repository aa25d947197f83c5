/*
 * Derives progress and display facts from a SceneState combined with its Config and the
 * SceneConstants tables. Clue unlocking compares the star count with a per-clue star threshold
 * table, and the funnel's second scene uses a table of its own. Star progress is a fraction from 0
 * to 1 for each star slot, and the highest slot with any progress drives the clue hints. Scene and
 * chapter numbers are parsed from fixed positions in the id string.
 */
using UnityEngine;


namespace Alsanor.Adv5.Services
{
    using Alsanor.Adv5.Core;
    using Alsanor.Adv5.Data;
    using Alsanor.Adv5.Tutorial;

    public static class SceneStateExtensions
    {
        public static bool WillFindClue(this SceneState scene)
        {
            // The next clue is found when fewer clues are held than the table and the config allow
            // and the stars reach the threshold indexed by the current clue count; for example,
            // with 1 clue held, thresholds[1] gives the stars needed for the second.
            if (scene.Id == FunnelConstants.SecondSceneId)
            {
                return scene.Clues < SceneConstants.StarThresholdsForClues.Length
                    && scene.Clues < scene.Config.TotalClues
                    && scene.Stars >= SceneConstants.StarThresholdsForFunnelClues[scene.Clues];
            }
            return scene.Clues < SceneConstants.StarThresholdsForClues.Length
                && scene.Clues < scene.Config.TotalClues
                && scene.Stars >= SceneConstants.StarThresholdsForClues[scene.Clues];
        }

        public static bool IsMastered(this SceneState scene)
        {
            if (scene.Config.IsHiddenObjectScene)
            {                
                // Hidden-object scenes are mastered at full stars; other scenes are mastered when
                // the clue count equals the adventure completion value.
                return scene.Stars == SceneConstants.MaxStarsPerScene;
            }
            return scene.Clues == SceneConstants.AdventureSceneCompletedCluesValue;
        }

        public static float[] GetStarsProgress(this SceneState scene)
        {
            var values = new float[SceneConstants.MaxStarsPerScene];
            for (int i = 0; i < values.Length; i++)
            {
                values[i] = GetStarProgress(scene, i);
            }
            return values;
        }

        static float GetStarProgress(SceneState scene, int index)
        {
            // Slots below Stars are full, and the slot at Stars shows MasteryToNextStar over that
            // star's requirement, clamped to 0..1. Later slots are empty. For example, with five
            // slots, Stars 2 and mastery 30 of 120 give [1, 1, 0.25, 0, 0].
            if (index < scene.Stars)
            {
                return 1f;
            }
            else if (index == scene.Stars && scene.Config.Mastery.Length > index)
            {
                return Mathf.Clamp01((float)scene.MasteryToNextStar / (float)scene.Config.Mastery[index]);
            }

            return 0f;
        }

        public static int[] GetClueThreshold(this SceneState scene)
        {
            return scene.Id == FunnelConstants.SecondSceneId ? SceneConstants.StarThresholdsForFunnelClues : SceneConstants.StarThresholdsForClues;
        }

        public static bool ShouldShowClueHint(this SceneState scene)
        {
            var starThresholdForClues = GetClueThreshold(scene);
            // The hint shows while exactly one clue is held, the scene has more than one clue, and
            // the progress index has not passed the second clue's threshold; the button hint below
            // requires the index to equal that threshold.
            return scene.Clues == 1 && scene.Config.ClueIds.Length > 1 && GetStarIndex(scene) <= starThresholdForClues[1];
        }

        public static bool ShouldShowClueButtonHint(this SceneState scene)
        {
            var starThresholdForClues = GetClueThreshold(scene);
            return scene.Clues == 1 && scene.Config.ClueIds.Length > 1 && GetStarIndex(scene) == starThresholdForClues[1];
        }

        static int GetStarIndex(this SceneState scene)
        {
            // Scans from the last slot down and returns the highest index with any progress, or 0
            // when none has any; a partly filled slot counts, so Stars 2 with some mastery gives
            // 2.
            var starsProgress = GetStarsProgress(scene);
            for (int i = starsProgress.Length - 1; i >= 0; i--)
			{
                var value = starsProgress[i];
                if (value > 0f)
                {
                    return i;
                }
			}
            return 0;
        }

        public static bool IsAdventureScene(this SceneState scene)
        {
            // Compares only the parsed scene number, so a scene with that number in any chapter
            // matches.
            return scene.GetSceneNumber() == (SceneConstants.AdventureSceneId);
        }

        static int GetSceneNumber(this SceneState scene)
        {
            // Reads the two characters after the first four as the scene number; int.Parse throws
            // if the id is too short or those characters are not digits.
            return int.Parse(scene.Id.Substring(4, 2));
        }

        public static int GetGlobalSceneNumber(this SceneState scene)
        {
            var sceneNumber = scene.GetSceneNumber();
            var chapter     = int.Parse(scene.Id.Substring(0, 3));
            // The chapter is the first three characters, and each earlier chapter adds
            // MaxScenesPerChapter - 1 scenes; for example, with 10 per chapter, chapter 3 scene 4
            // gives 4 + 2 * 9 = 22.
            return sceneNumber + (chapter - 1) * (SceneConstants.MaxScenesPerChapter - 1);
        }
    }
}

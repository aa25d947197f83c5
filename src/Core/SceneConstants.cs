/*
 * Scene dimensions, star and object limits, clue thresholds and a builder for hidden-object
 * material paths.
 */
using UnityEngine;

namespace Alsanor.Adv5.Core
{
    public static class SceneConstants
    {
        public static readonly Vector2 SceneSize = new Vector2(2730f, 2048f); // Overall size of scene
        public static readonly float MaxReferenceAspect = 1.7777778f;
        /// <summary>
        /// Static initializers run in declaration order, so SceneSize must stay above this line.
        /// The value is 2730 / 1.7777778 ≈ 1535.6.
        /// </summary>
        public static readonly float MinHeight = SceneSize.x / MaxReferenceAspect;
        public static readonly int MaxStarsPerScene = 5;
        public static readonly int MaxObjectDifficulty = 4;
        public static readonly int MaxMultiplier = 9;
        public static readonly int MaxActiveObjects = 3;
        public static readonly int MaxScenesPerChapter = 6;
        /// <summary>
        /// readonly fixes only the array references; their elements can still be changed.
        /// </summary>
        public static readonly int[] StarThresholdsForFunnelClues = {0, 2};
        public static readonly int[] StarThresholdsForClues = {0, 3};
        public static readonly int StarsToGetAllClues = 3;
        public static readonly int AdventureSceneCompletedCluesValue = 1;
        public static readonly int AdventureSceneId = 6;
        public static readonly string CluePrefix = "clue_";

        public static string GetBalancingMaterialPath(int difficulty)
        {
            // E.g. difficulty 2 gives "Assets/Art/HiddenObject/Difficulty_2.mat".
            return string.Format("Assets/Art/HiddenObject/Difficulty_{0}.mat", difficulty);
        }
    }
}

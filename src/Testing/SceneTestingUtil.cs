/*
 * Process-wide static switches for test features. Each Toggle method only stores a flag, and each
 * matching query returns true only when that flag is set and the current AppEnvironment is CI, so
 * a flag turned on in any other environment reads as false.
 */
using Alsanor.Adv5.Core;

namespace Alsanor.Adv5.Testing
{
    public class SceneTestingUtil
    {
        public const int MaxItemAmount = 16;

        /// <summary>
        /// Static and not assigned here, so it holds 0 until some caller sets it.
        /// </summary>
        public static int TestFocusChapter;
        
        
        private static bool isInTestMode;
        /// <summary>
        /// Can be called at any time and in any environment; the CI check is applied only when the
        /// flag is read.
        /// </summary>
        public static void ToggleTestMode(bool state)
        {
            isInTestMode = state;
        }

        public static bool IsTestModeEnabled()
        {
            return isInTestMode && AppEnvironment.GetCurrent() == AppEnvironment.CI;
        }

        private static bool isHighlightCluesEnabled;
        public static void ToggleHighlightClues(bool value)
        {
            isHighlightCluesEnabled = value;
        }

        public static bool IsHighlightCluesEnabled()
        {
            return isHighlightCluesEnabled && AppEnvironment.GetCurrent() == AppEnvironment.CI;
        }

       
        private static bool isChapterSelectionEnabled; 
        public static void ToggleChapterSelection(bool state)
        {
            isChapterSelectionEnabled = state;
        }

        public static bool IsChapterSelectionEnabled()
        {
            return isChapterSelectionEnabled && AppEnvironment.GetCurrent() == AppEnvironment.CI;
        }

        
        private static bool isDebugSeasonalEnabled;
        public static void ToggleDebugSeasonal(bool state)
        {
            isDebugSeasonalEnabled = state;
        }

        public static bool IsSeasonalDebugEnabled()
        {
            return isDebugSeasonalEnabled && AppEnvironment.GetCurrent() == AppEnvironment.CI;
        }
    }
}

/*
 * Decides whether a hidden-object blocker is shown, using the scene's clue count and star count.
 * IsVisible maps each BlockerVisibility value to one condition.
 */
using UnityEngine;
using Alsanor.Adv5.Core;
using Alsanor.Adv5.Services;

// ReSharper disable all

namespace Alsanor.Adv5.HiddenObject
{
    /// <summary>
    /// A scene item whose Visibility setting, read by IsVisible, controls when the blocker is
    /// shown.
    /// </summary>
    public class HiddenObjectBlockerItem : SceneItem
    {
        [Header("Hidden Object - Blocker")]
        public BlockerVisibility          Visibility;
    }
    
    public static class HiddenObjectBlockerItemExtension
    {
        /// <summary>
        /// Example: with Clues 1 and Stars 3, From1stForever and OnlyAt2nd are true, while
        /// Until1st, From1stBefore2nd and StartUntilBeforeEncountering2nd are false.
        /// </summary>
        public static bool IsVisible(this HiddenObjectBlockerItem blocker, SceneState scene)
        {
            switch (blocker.Visibility)
            {
                case BlockerVisibility.Forever:                                  return true;
                case BlockerVisibility.Until1st:                                 return scene.Clues < 1;
                case BlockerVisibility.Until2nd:                                 return scene.Clues < 2;
                case BlockerVisibility.OnlyAt1st:                                return scene.Clues < 1 && scene.Stars == 0;
                case BlockerVisibility.OnlyAt2nd:                                return scene.Clues == 1 && scene.Stars == 3;
                case BlockerVisibility.From1stForever:                           return scene.Clues >= 1;
                case BlockerVisibility.From1stBefore2nd:                         return scene.Clues >= 1 && scene.Stars < 3;
                case BlockerVisibility.StartUntilBeforeEncountering2nd:          return scene.Stars < 3;
                case BlockerVisibility.BeforeEncountering2ndUntilEnd:            return scene.Stars >= 3;
                case BlockerVisibility.From1stUntil2nd:                          return scene.Clues >= 1 && scene.Clues < 2;
                case BlockerVisibility.From2ndForever:                           return scene.Clues >= 2;
                // Any value not listed above makes the blocker invisible.
                default:                                                         return false;
            }
        }
    }
}

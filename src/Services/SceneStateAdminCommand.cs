/*
 * Base for scene admin commands. UnlockStarsAndClues raises a scene to a target star count by
 * finishing it with the missing mastery, then sets its clues from the stars the scene ends up
 * with.
 */
using System.Linq;
using Alsanor.Adv5.Core;
using UnityEngine;
using Newtonsoft.Json;

namespace Alsanor.Adv5.Services
{
    public abstract class SceneStateAdminCommand : AdminToolCommand
    {
        protected SceneStateAdminCommand()
        { }

        [JsonIgnore]
        [Inject]
        public SceneStateService SceneStateService { get; set; }

        protected void UnlockStarsAndClues(SceneState scene, int stars, bool findClueForReachedStar)
        {
            long mastery = 0;
            // Example: with 1 star and a target of 3, mastery is Mastery[1] + Mastery[2] minus
            // MasteryToNextStar. Targets above MaxStarsPerScene are capped.
            for (int i = scene.Stars; i < Mathf.Min(stars, Core.SceneConstants.MaxStarsPerScene); i++)
            {
                mastery += scene.Config.Mastery[i];
            }

            mastery -= scene.MasteryToNextStar;

            SceneStateService.FinishHiddenObjectScene(scene, mastery, false, 0, false);
            scene.Clues = Core.SceneConstants.StarThresholdsForClues.Count(t => (findClueForReachedStar ? scene.Stars : scene.Stars - 1) >= t);
        }
    }
}

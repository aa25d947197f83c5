/*
 * Sets the stars and clues of an unlocked scene directly, clamped to the limits of the scene's
 * type, without running scene completion. Scenes that are not unlocked are left alone.
 */
using Alsanor.Adv5.Core;
using UnityEngine;
using Newtonsoft.Json;

namespace Alsanor.Adv5.Services
{
    public class UpdateSceneAdminCommand : AdminToolCommand
    {
        [JsonProperty("stars")]
        public int Stars = 0;
        [JsonProperty("clues")]
        public int Clues = 0;
        [JsonProperty("id")]
        public string SceneId;

        [JsonIgnore]
        [Inject]
        public SceneStateService SceneStateService { get; set; }

        protected override void DoExecute()
        {
            Log.Info("Apply command {0} : {1}", Name, Uuid);

            if (SceneStateService.HasUnlocked(SceneId))
            {
                SceneState scene = SceneStateService.GetScene(SceneId);
                // Adventure scenes allow no stars and up to AdventureSceneCompletedCluesValue
                // clues. Other scenes allow up to MaxStarsPerScene stars and 2 clues. Values
                // outside these ranges are clamped; for example, a requested -1 stars becomes 0.
                int maxStars = scene.Config.IsAdventureScene() ? 0 : SceneConstants.MaxStarsPerScene;
                int maxClues = scene.Config.IsAdventureScene() ? SceneConstants.AdventureSceneCompletedCluesValue : 2;

                scene.Stars = Mathf.Clamp(Stars, 0, maxStars);
                scene.Clues = Mathf.Clamp(Clues, 0, maxClues);
            }
        }
    }
}

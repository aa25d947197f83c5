/*
 * Unlocks every scene in config order up to and including the requested one, and completes each
 * scene before it. It also raises the flower maximum to the unlock value of the nearest hidden
 * object scene at or before the target. An unknown scene id changes nothing and still counts as
 * success.
 */
using Newtonsoft.Json;

namespace Alsanor.Adv5.Services
{
    public class UnlockSceneAdminCommand : SceneStateAdminCommand
    {
		[JsonProperty("id")]
		public string SceneId;

        [JsonIgnore]
        [Inject]
        public SceneConfigService SceneConfigService { get; set; }
        [JsonIgnore]
        [Inject]
        public FlowerStateService FlowerStateService { get; set; }
        [JsonIgnore]
        [Inject]
        public TutorialStateService TutorialStateService { get; set; }

        protected override void DoExecute()
        {
            if (SceneConfigService.HasConfig(SceneId))
            {
                SceneConfig lastConfigInScene = SceneConfigService.GetConfig(SceneId);
                IncreaseMaxFlowers(lastConfigInScene);

                // Configs is walked in its own order. Every scene before the target is unlocked
                // and completed, while the target is only unlocked, and the loop stops there.
                foreach (SceneConfig sceneConfig in SceneConfigService.Configs)
                {
                    TryUnlockScene(sceneConfig.SceneId);

                    if (sceneConfig != lastConfigInScene)
                    {
                        CompleteScene(sceneConfig);
                    }
                    else
                    {
                        break;
                    }
                }

                ClearTutorialStep();
            }
        }

        void IncreaseMaxFlowers(SceneConfig config)
        {
            SceneConfig lastHosConfig = config;
            // Walks back through previous configs until it finds a hidden object scene. If there
            // is none, the flower maximum is left unchanged.
            while (lastHosConfig != null && !lastHosConfig.IsHiddenObjectScene)
            {
                lastHosConfig = SceneConfigService.GetPreviousConfig(lastHosConfig);
            }

            if (lastHosConfig != null)
            {
                FlowerStateService.UpdateMaxFlowers(lastHosConfig.Unlock.Flowers);
            }
        }

        void TryUnlockScene(string sceneId)
        {
            if (!SceneStateService.HasUnlocked(sceneId))
            {
                SceneStateService.Unlock(sceneId);
            }
        }

        void CompleteScene(SceneConfig sceneConfig)
        {
            SceneState scene = SceneStateService.GetScene(sceneConfig.SceneId);
            // Hidden object scenes are finished up to StarsToGetAllClues, with the clue for the
            // last reached star counted. Other scenes just get the adventure-completed clue value.
            if (scene.Config.IsHiddenObjectScene)
            {
                UnlockStarsAndClues(scene, Core.SceneConstants.StarsToGetAllClues, true);
            }
            else
            {
                scene.Clues = Core.SceneConstants.AdventureSceneCompletedCluesValue;
            }
        }

        void ClearTutorialStep()
        {
            TutorialStateService.UpdateStep(string.Empty);
        }
    }
}

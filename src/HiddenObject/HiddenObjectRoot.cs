/*
 * Declares which sub-scenes make up a hidden object scene. GetSubScenes lists those loaded as part
 * of the scene itself: play area, UI, effects, tap-to-start, the dialogue roots and the HUD.
 * GetDeferredSubScenes lists the ones HiddenObjectController loads in the background after init.
 */
using Alsanor.Adv5.Core;
using Alsanor.Adv5.Hud;
using Alsanor.Adv5.Services;

namespace Alsanor.Adv5.HiddenObject {

    public class HiddenObjectRoot : SceneRoot<HiddenObjectRoot, HiddenObjectController> {
        /// <summary>
        /// Passed to ChestsSpriteLibraryController.Init during the loading chain.
        /// </summary>
        public SpriteLibrary ChestsSpriteLibrary;
        public override System.Type[] GetSubScenes() {
            return new [] { 
                typeof(HiddenObjectSceneRoot),
                typeof(HiddenObjectUIRoot),
                typeof(SceneEffectOverlayRoot),
                typeof(HiddenObjectTapToStartRoot),
                
                typeof(Dialogues.DialogueRoot),
                typeof(Dialogues.DialogueSceneRoot),
                typeof(Dialogues.DialogueUIRoot),

                typeof(HudRoot)
            };
        }
        /// <summary>
        /// These are needed only at pause or at the end of the round, so they load after the scene
        /// is already shown.
        /// </summary>
        public override System.Type[] GetDeferredSubScenes()
        {
	        return new[]
	        {
		        typeof(HiddenObjectPauseRoot),
		        typeof(SceneCompleteRoot),
		        typeof(SceneHighscoreRoot),
		        typeof(RewardBoxPopupRoot),
				typeof(DooberUIRoot)
	        };
        }
    }
}

// The adventure (point-and-click) scene: the scene itself, its UI (slots, hints, note lines, multiple choice), the
// overlay for collect animations, dialogues, HUD and pause.
using System;
using Alsanor.Adv5.Core;
using Alsanor.Adv5.Hud;

namespace Alsanor.Adv5.Adventure
{
    public class AdventureRoot : SceneRoot<AdventureRoot, AdventureController>
    {
        public override Type[] GetSubScenes()
        {
            return new[]
            {
                typeof(AdventureSceneRoot),
                typeof(AdventureUIRoot),
                typeof(AdventureUILinesRoot),
                typeof(AdventureUIMultipleChoiceRoot),
                typeof(SceneEffectOverlayRoot),
                typeof(Dialogues.DialogueRoot),
                typeof(Dialogues.DialogueSceneRoot),
                typeof(Dialogues.DialogueUIRoot),
                typeof(HudRoot),
                typeof(AdventurePauseRoot)
            };
        }
    }
}

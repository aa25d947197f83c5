/*
 * Holds the scene browser popup's inspector references (close button, card list, chapter
 * selection, energy cost, scroll area, travel requirements, energy discount button) and names the
 * sub-scenes that go with it.
 */
using System;
using UnityEngine.UI;
using Alsanor.Adv5.Core;

namespace Alsanor.Adv5.SceneBrowser
{
    public class SceneBrowserRoot : FullScreenPopupSceneRoot<SceneBrowserRoot, SceneBrowserController>
    {
        /// <summary>
        /// The new keyword hides the base class's CloseButton member with this field.
        /// </summary>
        new public UnityEngine.UI.Button CloseButton;
        public SceneBrowserListView Cards;
        public ChapterSelectionView ChapterSelectionView;
        public EnergyCostView EnergyCostView;
        public ScrollRect ScrollRect;
        public TravelRequirementsView TravelView;
        public UnityEngine.GameObject EnergyDiscountButtonContainer;
        public UnityEngine.UI.Button EnergyDiscountButton;
        
        /// <summary>
        /// Returns the doober UI, HUD and energy discount popup roots as this scene's sub-scenes.
        /// </summary>
        public override Type[] GetSubScenes()
        {
            return new Type[] {
                typeof(DooberUIRoot), 
                typeof(Hud.HudRoot),
                typeof(EnergyDiscountPopupRoot)
            };
        }
    }
}

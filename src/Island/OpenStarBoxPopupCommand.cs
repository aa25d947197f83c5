/*
 * Hides the island side UI and loads the star box popup additively. The popup controller is
 * initialised with the origin rect and whether it was opened from the shop. The parameterless
 * constructor passes a null origin and false.
 */
using UnityEngine;
using Alsanor.Adv5.Core;
using Alsanor.Adv5.Island;
using UnityEngine.SceneManagement;
using Alsanor.Coroutines;

namespace Alsanor.Adv5.Island
{
    public class OpenStarBoxPopupCommand : ICommand
    {
        readonly RectTransform origin;
        readonly bool isFromShop;

        public OpenStarBoxPopupCommand()
            : this(null, false)
        {
        }

        public OpenStarBoxPopupCommand(RectTransform origin, bool isFromShop)
        {
            this.origin = origin;
            this.isFromShop = isFromShop;
        }

        [Inject]
        public InjectionFactory InjectionFactory { private get; set; }

        [Inject]
        public PopupLoader PopupLoader { private get; set; }

        public void Execute()
        {
            // The side UI is hidden before the popup load is requested.
            InjectionFactory.Create<HideIslandSideUICommand>().Execute();
            PopupLoader.Load<StarboxPopupRoot, StarboxPopupController>(LoadSceneMode.Additive, true, controller => controller.Init(origin, isFromShop));
        }
    }
}

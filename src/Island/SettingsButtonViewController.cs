/*
 * Opens the settings popup from its HUD button. The island side UI and the HUD are hidden, the
 * isometry view is blurred, and the popup is loaded anchored to the button. The unblur callback
 * shows the side UI and HUD again, undoing the first step.
 */
using Alsanor.Adv5.Core;
using Alsanor.Adv5.Hud;
using Alsanor.Adv5.Settings;
using Alsanor.Adv5.Shared;


namespace Alsanor.Adv5.Island
{
    public class SettingsButtonViewController : HSNotificationButtonViewController
    {
        [Inject] public PopupLoader PopupLoader { private get; set; }
        [Inject] public BlurController BlurController { private get; set; }
        [Inject] public HudController HudController { private get; set; }

        protected override void OnButtonClicked()
        {
            InjectionFactory.Create<HideIslandSideUICommand>().Execute();
            HudController.Hide();
            BlurBackground();
            LoadSettingsPopup();
        }

        private void BlurBackground()
        {
            BlurController.Blur(BlurCamera.Isometry, null, null);
            // SetUnblurAction registers OnUnblurActions, which reverses the hiding done in
            // OnButtonClicked.
            BlurController.SetUnblurAction(OnUnblurActions);
        }

        private void LoadSettingsPopup()
        {
            PopupLoader.Load<SettingsRoot, SettingsController>(afterLoad: controller => controller.Init(view.ButtonTransform));
        }

        private void OnUnblurActions()
        {
            InjectionFactory.Create<ShowIslandSideUICommand>().Execute();
            HudController.Display();
        }
    }
}

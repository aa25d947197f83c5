/*
 * Puts the streak-earned text in both perfect-banner labels, then hands the panel to the shared
 * sub-controller flow, which starts it hidden.
 */
namespace Alsanor.Adv5.HiddenObject
{
    public class PerfectViewController : SceneCompleteSubController
    {
        public void Init(PerfectView view)
        {
            view.Text.text = LocalisationService.GetText("ho.endround.streak_earned");
            view.VFXText.text = LocalisationService.GetText("ho.endround.streak_earned");
            Init(view.gameObject, view.AnimationEventDispatcher);
        }
    }
}

/*
 * Puts the scene-cleared text in both banner labels, then hands the panel and its dispatcher to
 * the shared sub-controller flow, which starts it hidden.
 */
namespace Alsanor.Adv5.HiddenObject
{
    public class SceneClearedViewController : SceneCompleteSubController
    {
        public void Init(SceneClearedView view)
        {
            view.Text.text = LocalisationService.GetText("ho.endround.scene_cleared");
            view.VFXText.text = LocalisationService.GetText("ho.endround.scene_cleared");
            Init(view.gameObject, view.AnimationEventDispatcher);
        }
    }
}

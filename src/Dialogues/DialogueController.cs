/*
 * Scene controller for the dialogue root. Before its child scenes load, it registers its sub-scene
 * load progress with the loading controller under the Dialogue loading id, then carries on with
 * the base loading.
 */
using System.Collections;
using Alsanor.Adv5.Core;
using Alsanor.Adv5.Loading;

namespace Alsanor.Adv5.Dialogues
{
	public class DialogueController : SceneController<DialogueController, DialogueRoot, DialogueContext>
	{
		public DialogueController()
		{
		}

		[Inject]
		public LoadingController LoadingController { private get; set; }

		public override IEnumerator ContinueWithChildLoading()
		{
			LoadingController.RegisterLoadingProgressReporter(LoadingID.Dialogue, SubSceneLoadProgress);
			return base.ContinueWithChildLoading();
		}
	}
}

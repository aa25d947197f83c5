/*
 * Shows the landmark dialogue for the item's current level. It keeps only the lines of the
 * landmark's dialogue set whose text key starts with the level prefix, loads them into the
 * dialogue session, then runs the base scene command.
 */
using System.Collections;
using System.Linq;
using Alsanor.Adv5.Dialogues;
using Alsanor.Adv5.Services;

namespace Alsanor.Adv5.Landmark
{
	public class ShowLandmarkDialogueCommand : ShowDialogueSceneCommand
	{
		private readonly IsoItemState isoItem;

		public ShowLandmarkDialogueCommand(IsoItemState isoItem)
		{
			this.isoItem = isoItem;
		}

		[Inject]
		public DialogueConfigService DialogueConfigService { private get; set; }

		public override IEnumerator Execute()
		{
			string lineLayout = string.Format(LandmarkConstants.DialogueLineLayout, isoItem.Id, isoItem.Level);
			var lines = DialogueConfigService.GetAllDialogueLines(isoItem.Config.LandmarkDialogueSetId())
				.Where(config => config.TextKey.StartsWith(lineLayout)).ToList();
			// The session must be set up before base.Execute shows the scene.
			DialogueSession.Setup(lines);
			return base.Execute();
		}
	}
}

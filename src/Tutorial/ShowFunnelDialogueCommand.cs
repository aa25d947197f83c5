/*
 * Plays the funnel dialogue set in the dialogue scene, starting funnel tracking at the chairs
 * dialogue step. If the set has no lines, nothing is shown and the command ends at once.
 */
using System.Collections;
using System.Linq;
using Alsanor.Adv5.Dialogues;
using Alsanor.Adv5.Services;
using Alsanor.Coroutines;

namespace Alsanor.Adv5.Tutorial
{
    public class ShowFunnelDialogueCommand : ShowDialogueSceneCommand
    {
        [Inject]
        public DialogueConfigService DialogueConfigService { private get; set; }

        [Inject]
        public IErrorAnalyticsService ErrorAnalyticsService { private get; set; }

        public override IEnumerator Execute()
        {
            var dialogueLines = DialogueConfigService.GetAllDialogueLines(FunnelConstants.DialoguesSet);

            // With an empty set, the base dialogue scene is never opened.
            if (dialogueLines.Any())
            {
                // Logs a breadcrumb for error analytics before the session is set up.
                AddBreadcrumb();
                // The session gets its lines and its starting funnel step before base.Execute
                // shows the scene.
                DialogueSession.Setup(dialogueLines.ToList());
                SetupFunnelTracking();

                return base.Execute();
            }
            else
            {
                return Alsanor.Coroutines.Coroutines.Empty();
            }
        }

        private void SetupFunnelTracking()
        {
            DialogueSession.SetStartingFunnelStep(FunnelConstants.DialogueWithChairsFunnelStep);
        }

        private void AddBreadcrumb()
        {
            ErrorAnalyticsService.AddBreadcrumb("start dialogue [funnel]");
        }
    }
}

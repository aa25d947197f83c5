/*
 * Runs the end-of-round sequence once a scene is finished. It hides the UI and zooms the scene
 * out. It then chains coroutines that wait for the text animation, blur the scene, play the
 * completion animation for the result type, show dialogues when a clue was found, track the funnel
 * step, show the highscore and update the star achievement. The chain is started with
 * StartAndCatch, and Execute does not wait for it.
 */
using System.Collections;
using Alsanor.Adv5.Core;
using Alsanor.Adv5.Dialogues;
using Alsanor.Adv5.Services;
using Alsanor.Coroutines;

namespace Alsanor.Adv5.HiddenObject
{
    public class ShowSceneFinishedCommand : ICommand
    {
        public ShowSceneFinishedCommand() {}

        [Inject]
        public HiddenObjectSceneController HiddenObjectSceneController { private get; set; }

        [Inject]
        public HiddenObjectUIController HiddenObjectUIController { private get; set; }

        [Inject]
        public HiddenObjectSceneGestureController SceneGestureController { private get; set; }
        
        [Inject]
        public HiddenObjectSession Session { private get; set; }

        [Inject]
        public SceneCompleteController SceneCompleteController { private get; set; }

        [Inject]
        public SceneHighscoreController SceneHighscoreController { private get; set; }
        
        [Inject]
        public ITrackingService TrackingService { private get; set; }

        [Inject]
        public InjectionFactory InjectionFactory { private get; set; }

        [Inject]
        public IAchievementService AchievementService { private get; set; }
        
        public void Execute() {
            HiddenObjectUIController.HideUI(true);
            SceneGestureController.ZoomOut();

            StartSceneResultSequence();
        }

        private void StartSceneResultSequence()
        {
            var type = GetSceneCompleteType();
            HiddenObjectUIController.WaitForTextAnimationComplete()
                .ContinueWith(() => HiddenObjectSceneController.BlurAnimated())
                .ContinueWith(() => SceneCompleteController.PlayAnimation(type, Session.Scene.Config.GetSceneNumber(), Session.CurrentClueName))
                .ContinueWith(() => HandleDialogues())
                .ContinueWith(() => TrackingService.TrackFunnel(FunnelTrackingStep.EorAnimationStart))
                .ContinueWith(() => SceneHighscoreController.ShowHighscore())
                .ContinueWith(() => AchievementService.UpdateIncrementalAchievement<StarAchievement>())
                .StartAndCatch();
        }

        private SceneCompleteController.SceneCompleteType GetSceneCompleteType()
        {
            // A found clue takes priority over a perfect result. A perfect bonus without a clue
            // gives Perfect, and anything else gives SceneCleared.
            if (Session.HasFoundClue)
            {
                return SceneCompleteController.SceneCompleteType.ClueFound;
            }
            return Session.EarnsPerfectBonus ? SceneCompleteController.SceneCompleteType.Perfect : SceneCompleteController.SceneCompleteType.SceneCleared;
        }
        
        private IEnumerator HandleDialogues() {
            // When no clue was found, an empty coroutine keeps the chain going without a dialogue.
            return Session.HasFoundClue ? InjectionFactory.Create<ShowDialogueAfterHOCommand>().Execute() : Coroutines.Coroutines.Empty();
        }
    }
}

/*
 * Runs the end-of-round leaderboard. Init builds the list and the connect button, then leaves the
 * view hidden. Show activates the view and starts a coroutine that inserts the player at the
 * previous rank and plays the display sequence. The coroutine then animates either a move to the
 * new rank or a score update, and afterwards offers the connect prompt. Skip cancels the shared
 * token and ends the running tweens. Reset disposes everything and issues a fresh token, so Init
 * has to run before Show or Skip.
 */
using System;
using System.Collections;
using System.Linq;
using DG.Tweening;
using UnityEngine.UI;
using Alsanor.Adv5.Core;
using Alsanor.Adv5.Services;
using Alsanor.Coroutines;
using Alsanor.UnityFramework;

namespace Alsanor.Adv5.HiddenObject {
    public class LeaderboardViewController : IDisposable {
        [Inject]
        public InjectionFactory InjectionFactory { private get; set; }

        [Inject]
        public HiddenObjectSession Session { private get; set; }

        [Inject]
        public SocialFriendsService SocialFriendsService { private get; set; }
        
        [Inject]
        public LocalisationService LocalisationService { private get; set; }

        private LeaderboardView view;

        private ISocialUser meUser;
        private LeaderboardListController leaderboardListController;
        private LeaderboardFbConnectController fbConnectController;
        private CancellationToken cancellationToken;
        private Future<object> leaderboardSequence;
        private Sequence displaySequence;
        private Sequence updateLeaderboardSequence;

        private int meListIndex;

        /// <summary>
        /// Reset calls Dispose, which touches fbConnectController, so it has to come after
        /// InitFacebookConnectButton.
        /// </summary>
        public  void Init(LeaderboardView view) {
            this.view = view;
            meUser = SocialFriendsService.GetMeUser();
            InitTexts();
            InitLeaderboardList();
            InitFacebookConnectButton();
            Reset();
        }

        /// <summary>
        /// Reset also calls this, so every run starts with the previous sequence and tweens
        /// stopped.
        /// </summary>
        public void Dispose() {
            fbConnectController.SafeDispose();
            leaderboardSequence.SafeDispose();
            displaySequence.SafeKill(false);
            updateLeaderboardSequence.SafeKill(false);
        }

        /// <summary>
        /// Starts the sequence only while the view is inactive, so a second call while shown does
        /// nothing. The callback reads meListIndex when it runs, so after a rank change it clamps
        /// the player's new row.
        /// </summary>
        public void Show() {
            if (!view.gameObject.activeSelf) {
                view.gameObject.SetActive(true);

                Action onViewportChanged = () => leaderboardListController.ClampElementInViewport(meListIndex);

                leaderboardSequence = LeaderboardSequence()
                    .ContinueWith(() => fbConnectController.TryDisplay(onViewportChanged, true))
                    .StartAndCatch();
            }
        }

        /// <summary>
        /// The token is null only before Init. If Skip comes before Show, the token is already
        /// cancelled when the coroutine checks it, so the intro display is completed at once
        /// instead of played.
        /// </summary>
        public void Skip() {
            if (cancellationToken != null) {
                cancellationToken.Cancel();
                displaySequence.SafeKill(true);
                updateLeaderboardSequence.SafeKill(true);

                Show();
            }
        }

        public void Reset() {
            Dispose();
            view.gameObject.SetActive(false);

            cancellationToken = new CancellationToken();
            displaySequence = null;
        }

        private void InitTexts() {
            view.TitleText.text = LocalisationService.GetText("ho.highscore.leaderboard.title");
        }

        /// <summary>
        /// The list controller is created once. The dictionary maps each card controller type to
        /// the prototype view used for that kind of row.
        /// </summary>
        private void InitLeaderboardList() {
            if (leaderboardListController == null) {
                leaderboardListController = InjectionFactory.Create<LeaderboardListController>();
                leaderboardListController.Init(
                    view.ScrollRect,
                    prototypeCells: new System.Collections.Generic.Dictionary<Type, LeaderboardCardView> {
                        {typeof(LeaderboardCardViewController), view.LeaderboardCardView},
                        {typeof(LeaderboardFirstCardViewController), view.LeaderboardFirstCardView},
                        {typeof(LeaderboardMeCardViewController), view.LeaderboardMeCardView},
                    },
                    view.ScrollRectMask,
                    view.FirstElementAnchor,
                    view.TitleText.transform);
            }
        }

        private void InitFacebookConnectButton() {
            fbConnectController = InjectionFactory.Create<LeaderboardFbConnectController>();
            fbConnectController.Init(view.LeaderboardFbConnectView);
        }

        /// <summary>
        /// Disables list interaction for the whole run and re-enables it only at the end.
        /// </summary>
        private IEnumerator LeaderboardSequence() {
            leaderboardListController.Disable();

            var chapterId = Session.Scene.Config.ChapterId;
            var sceneNumber = Session.Scene.Config.GetSceneNumber();

            var highScoreList = Session.HighScoreList.ToList();
            var newHighscore = meUser.GetHighScore(chapterId, sceneNumber);
            // A previous high score of zero counts as none, so the animation starts from the new
            // score.
            var initialHighscore = Session.PreviousHighscore != 0 ? Session.PreviousHighscore : newHighscore;

            var newListIndex = Session.GetNewHighScoreRank();
            var initialListIndex = Session.GetPreviousHighScoreRank();

            var hasNewHighscore = Session.HasNewHighscore();
            // A lower index is a better rank: a previous index of 7 and a new index of 4 means the
            // player moved up.
            var hasNewRank = newListIndex < initialListIndex;

            meListIndex = initialListIndex;

            // The player is inserted at the previous index, shifting every later entry down by
            // one.
            highScoreList.Insert(meListIndex, meUser);

            leaderboardListController.UpdateData(highScoreList);
            leaderboardListController.FocusOnElement(initialListIndex);

            if (hasNewHighscore) {
                // Shows the old score at the old position first. The rank shown is index plus one,
                // so index 0 shows rank 1.
                leaderboardListController.OverrideRankAndScore(initialListIndex, initialListIndex + 1, initialHighscore);
            }

            displaySequence = leaderboardListController.DisplaySequence();

            // A cancelled token completes the display sequence immediately instead of waiting for
            // it.
            if (cancellationToken.IsCanceled) {
                displaySequence.Kill(true);
            }
            else {
                yield return displaySequence.Await();
            }

            if (hasNewRank) {
                updateLeaderboardSequence = leaderboardListController.TakeOverAnimationSequence(initialListIndex, newListIndex, newHighscore, ease: Ease.InOutSine);
                yield return updateLeaderboardSequence.Await();

                // After the takeover animation, the data is rebuilt with the player moved from the
                // old index to the new one, and meListIndex follows so viewport clamping targets
                // the new row.
                highScoreList.RemoveAt(initialListIndex);
                meListIndex = newListIndex;
                highScoreList.Insert(meListIndex, meUser);
                leaderboardListController.UpdateData(highScoreList);
            }
            else if (hasNewHighscore) {
                updateLeaderboardSequence = leaderboardListController.UpdateScore(initialListIndex, newHighscore);
                yield return updateLeaderboardSequence.Await();
            }

            leaderboardListController.Enable();
        }
    }
}

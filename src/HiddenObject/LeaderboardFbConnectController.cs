/*
 * Shows the Facebook connect prompt when the user is not connected and the tutorial is past its
 * start step, and starts the login flow from its button. Init must run first because it stores the
 * view and fills the localised texts. TryDisplay returns a coroutine that calls the caller's
 * callback each frame until the show animation reaches idle. Only then does it hook up the click
 * handler, so the button does nothing while the prompt animates in.
 */
using System;
using System.Collections;
using DG.Tweening;
using UnityEngine;
using Alsanor.Adv5.Core;
using Alsanor.Adv5.Hud;
using Alsanor.Adv5.Services;
using Alsanor.Adv5.Services.Commands;
using Alsanor.Adv5.Tutorial;
using Alsanor.Coroutines;

namespace Alsanor.Adv5.HiddenObject
{
    public class LeaderboardFbConnectController : IDisposable
    {
        [Inject]
        public SocialFriendsService SocialFriendsService { private get; set; }

        [Inject]
        public InjectionFactory InjectionFactory { private get; set; }

        [Inject]
        public LocalisationService LocalisationService { private get; set; }

        [Inject]
        public BlurController BlurController { private get; set; }

        [Inject]
        public TutorialStateService TutorialStateService { private get; set; }

        [Inject] 
        public HudController HudController { private get; set; }

        private static readonly int ShowDividerParamater = Animator.StringToHash("divider");
        private static readonly int ShowTrigger = Animator.StringToHash("show");
        private static readonly string IdleState = "idle";

        private LeaderboardFbConnectView view;

        private Sequence displaySequence;

        public void Init(LeaderboardFbConnectView view)
        {
            this.view = view;
            view.gameObject.SetActive(false);
            InitTexts();
        }

        public void Dispose()
        {
            view.gameObject.SetActive(false);
            // Removes the handler added after the show animation, so a later TryDisplay does not
            // attach it a second time.
            view.ConnectButton.onClick.RemoveAllListeners();
            displaySequence.SafeKill();
        }

        public IEnumerator TryDisplay(Action onViewportChanged, bool showDivider)
        {
            if (ShouldShowFacebookConnectButton())
            {
                view.gameObject.SetActive(true);
                view.Divider.SetActive(showDivider);
                view.Animator.SetBool(ShowDividerParamater, showDivider);
                
                // Clears stale triggers so that only the show trigger is pending.
                view.Animator.ResetAllTriggers();
                view.Animator.SetTrigger(ShowTrigger);
                
                return AwaitAnimationAndUpdate(onViewportChanged).ContinueWith(AddListener);
            }

            // When there is nothing to show, an empty coroutine still lets callers yield the
            // result.
            return Alsanor.Coroutines.Coroutines.Empty();
        }

        private void AddListener()
        {
            view.ConnectButton.onClick.AddListener(OnConnect);
        }

        private void InitTexts()
        {
            view.Description.text = LocalisationService.GetText("popup.highscore.connectinfo");
            view.ButtonText.text = LocalisationService.GetText("popup.highscore.connectbutton");
        }

        private void OnConnect()
        {
            HudController.Hide(false);
            // The HUD stays hidden through the blur and the login. RestoreHud is handed to the
            // command so the HUD can be displayed again.
            BlurController
                .BlurAndAwait(BlurCamera.All)
                .ContinueWith(() => InjectionFactory.Create<LoginWithFacebookCommand>(TrackingValues.Facebook.SourceLeaderboard, (Action) RestoreHud).Execute())
                .StartAndCatch();
        }

        private bool ShouldShowFacebookConnectButton()
        {
            return !SocialFriendsService.IsFacebookConnected()
                   && TutorialStateService.GetCurrentStep() != FunnelConstants.StartStep;
        }

        private void RestoreHud()
        {
            HudController.Display();
        }

        private IEnumerator AwaitAnimationAndUpdate(Action onUpdate)
        {
            // Calls onUpdate once per frame until the idle state is active, and not at all if it
            // already is. The loop also ends if the Animator has been destroyed.
            while (view.Animator != null && !view.Animator.IsStateActive(IdleState))
            {
                onUpdate.SafeInvoke();
                yield return null;
            }
        }
    }
}

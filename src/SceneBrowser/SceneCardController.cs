/*
 * Shared base for scene browser cards. Setup binds a SceneConfig, writes the localised name,
 * starts a thumbnail download, and fires one animator trigger based on progress: mastered,
 * unlocked, locked by clues, or a lock by progress that subclasses define. Click listeners are
 * added only for unlocked cards, either in Setup or later in UnlockSceneCard. Both buttons pass
 * the config and the play button to the callback given to Init. Reset clears triggers, sprite,
 * listeners and the download handle so the card can be set up again.
 */
using System;
using System.Collections;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using Alsanor.Adv5.Core;
using Alsanor.Adv5.Services;
using Alsanor.Coroutines;
using TextMeshProConstantsExtension = Alsanor.Adv5.Core.TextMeshProConstantsExtension;

namespace Alsanor.Adv5.SceneBrowser
{
    public abstract class SceneCardController : SceneBrowserCardController
    {
        /// <summary>
        /// Set by Setup. IsUnlocked and the click callback read it, so they depend on Setup having
        /// run.
        /// </summary>
        protected SceneConfig SceneConfig;

        /// <summary>
        /// Trigger hashes are computed once per instance, so animator calls skip string lookups.
        /// </summary>
        private readonly int unlockedTrigger = Animator.StringToHash("unlocked");
        private readonly int masteredTrigger = Animator.StringToHash("mastered");
        private readonly int lockedByCluesTrigger = Animator.StringToHash("locked_by_clues");
        private readonly int unlockingTrigger = Animator.StringToHash("unlocking_clues");

        [Inject] public SceneStateService SceneStateService { protected get; set; }
        [Inject] public EnergyStateService EnergyStateService { private get; set; }

        protected bool IsUnlocked => SceneStateService.HasUnlocked(SceneConfig.SceneId);

        private SceneCard view;
        private Action<SceneConfig, Button> onSceneSelected;
        /// <summary>
        /// Kept so that Reset can dispose the download started by Setup.
        /// </summary>
        private Future<object> thumbnailDownloadFuture;

        /// <summary>
        /// Must run before Setup and Reset, since both use view. The cast throws if baseView is not
        /// a SceneCard.
        /// </summary>
        public virtual void Init(SceneBrowserCard baseView, RectTransform leftCardPosition,
            RectTransform rightCardPosition,
            Action<SceneConfig, Button> onSceneSelected)
        {
            view = (SceneCard) baseView;
            this.onSceneSelected = onSceneSelected;
            Init(baseView, leftCardPosition, rightCardPosition);
        }

        public override void Dispose()
        {
            base.Dispose();
            Reset();
        }

        /// <summary>
        /// Clears triggers before the next Setup fires one. An Animator trigger stays set until it
        /// is consumed, so a stale one could fire alongside the new state.
        /// </summary>
        public virtual void Reset()
        {
            ResetTriggers();
            view.ScenePreview.sprite = null;
            view.Button.onClick.RemoveAllListeners();
            view.CardButton.onClick.RemoveAllListeners();
            thumbnailDownloadFuture.SafeDispose();
        }

        /// <summary>
        /// Subclasses show their own locked state here when the player lacks enough flowers or
        /// stars for this scene. They can call Lock with their own text and trigger.
        /// </summary>
        protected abstract void LockByProgress();

        public virtual void Setup(SceneConfig sceneConfig)
        {
            SceneConfig = sceneConfig;
            view.Description.text = LocalisationService.GetSceneName(sceneConfig.SceneId);
            // Setup does not wait for this download; the card's animation state and price are set
            // while it runs.
            thumbnailDownloadFuture = DownloadThumbnail().StartAndCatch();
            SetupAnimState();
            UpdateSceneCardDiscountState();
        }

        public SceneConfig GetSceneConfig() => SceneConfig;

        private void AddListeners()
        {
            view.Button.onClick.AddListener(InvokeSceneSelected);
            // The card button's listener ignores its argument, so tapping the card does the same
            // as the play button.
            view.CardButton.onClick.AddListener(data => InvokeSceneSelected());
        }

        private void InvokeSceneSelected()
        {
            onSceneSelected(SceneConfig, view.Button);
        }

        /// <summary>
        /// Plays the unlocking trigger, enables clicks and highlights the button. It then returns a
        /// one-second wait for the caller to yield on.
        /// </summary>
        public virtual IEnumerator UnlockSceneCard()
        {
            Unlocking();
            AddListeners();
            HighlightButton(true);
            return Alsanor.Coroutines.Coroutines.Yield(AwaitConstants.WaitOneSecond);
        }

        private IEnumerator DownloadThumbnail()
        {
            // Clears the preview, shows the loading indicator, passes the sprite produced by the
            // download command to SetThumbnail, then hides the indicator.
            return SetThumbnail(null)
                .ContinueWith(() => { view.LoadingIndicatorContainer.SetActive(true); })
                .ContinueWith(() => InjectionFactory.Create<DownloadSceneThumbnailCommand>(SceneConfig, view.LoadingIndicator).Execute())
                .ContinueWith(sprite => SetThumbnail(sprite))
                .ContinueWith(() => { view.LoadingIndicatorContainer.SetActive(false); });
        }

        private void SetupAnimState()
        {
            // No listeners are added while the card is locked, so it cannot be selected until
            // UnlockSceneCard runs. A locked card with enough flowers or stars uses the clue lock;
            // any other locked card uses the subclass lock.
            if (IsUnlocked)
            {
                if (SceneStateService.GetScene(SceneConfig.SceneId).IsMastered())
                {
                    Master();
                }
                else
                {
                    Unlock();
                }

                AddListeners();
            }
            else
            {
                if (SceneStateService.HasEnoughFlowersOrStars(SceneConfig))
                {
                    LockByClues();
                }
                else
                {
                    LockByProgress();
                }
            }
        }

        private void LockByClues()
        {
            Lock(LocalisationService.GetText("popup.scene_browser.locked_find_previous"), lockedByCluesTrigger);
        }

        /// <summary>
        /// Writes the given lock message and the shared locked-button label, then fires the given
        /// trigger.
        /// </summary>
        protected void Lock(string lockText, int trigger)
        {
            view.LockedText.text = lockText;
            var buttonText = LocalisationService.GetText("popup.scene_browser.locked_button");
            view.LockedButtonText.text = buttonText;
            view.Animator.SetTrigger(trigger);
        }

        private void Unlocking()
        {
            view.Animator.SetTrigger(unlockingTrigger);
        }

        private void Unlock()
        {
            view.Animator.SetTrigger(unlockedTrigger);
        }

        private void Master()
        {
            view.Animator.SetTrigger(masteredTrigger);
        }

        private void ResetTriggers()
        {
            view.Animator.ResetAllTriggers();
        }

        /// <summary>
        /// Returned as a coroutine so it fits in the ContinueWith chain. The sprite itself is
        /// assigned at once.
        /// </summary>
        private IEnumerator SetThumbnail(Sprite sprite)
        {
            view.ScenePreview.sprite = sprite;
            return Alsanor.Coroutines.Coroutines.Empty();
        }

        /// <summary>
        /// Can be called again after Setup. The label always shows the current energy cost per
        /// scene; only the button sprite marks a discount.
        /// </summary>
        public void UpdateSceneCardDiscountState()
        {
            var areScenesDiscounted = EnergyStateService.AreScenesDiscounted();

            var text = LocalisationService.GetText(
                "popup.scene_browser.play_button",
                "icon_energy", TextMeshProConstants.Energy.ToFormattedString(),
                "amount", EnergyStateService.GetEnergyPerScene());
            view.ButtonText.text = text;

            // The cast gives access to the Selectable image property, which is the graphic whose
            // sprite is swapped.
            var selectable = view.Button as Selectable;
            selectable.image.sprite = areScenesDiscounted ? view.DiscountButton : view.DefaultButton;
        }
    }
}

/*
 * Drives one star box card from setup to removal. Init fills the rarity text, title and subtitle
 * and starts the reward sprite download behind a progress preloader. ChangeParent then makes the
 * card clickable and hovering. A click or Flip turns the card once, reports its reward through
 * onFlip and may fly resource doobers. Dissolve later plays the dissolve effect; after about one
 * and a half seconds it resets the view and hands it back with the particles through onDissolved.
 */
using System;
using System.Collections;
using DG.Tweening;
using ParticlePlayground;
using UnityEngine;
using UnityEngine.Events;
using Alsanor.Adv5.Core;
using Alsanor.Adv5.Services;
using Alsanor.Coroutines;
using Alsanor.Services.AssetBundleManager;

namespace Alsanor.Adv5.Island
{
    public class StarBoxCardController
    {
        [Inject] public AudioService AudioService { private get; set; }
        [Inject] public LocalisationService LocalisationService { private get; set; }
        [Inject] public InjectionFactory InjectionFactory { private get; set; }
        [Inject] public UICameraService UICameraService { private get; set; }

        private static readonly int CardDissolveTrigger = Animator.StringToHash("disolve");
        private static readonly int CardFlippedParameter = Animator.StringToHash("fliped");

        /// <summary>
        /// Square edge lengths applied to the reward image, with a larger size for character card
        /// rewards.
        /// </summary>
        private static readonly int DefaultRewardSize = 252;
        private static readonly int CharactercardRewardSize = 435;

        private ParticlePlayground.PlaygroundParticlesC DissolveParticles;
        private StarBoxCardView view;

        private StarBoxCard card;

        private Action<RewardController> onFlip;
        private Action<StarBoxCardView, ParticlePlayground.PlaygroundParticlesC> onDissolved;

        private DownloadMonitor monitor;
        private Future spriteDownloadFuture;

        /// <summary>
        /// Moves from Idle to IsFlipping to Flipped. Only Idle lets Flip start a turn.
        /// </summary>
        public StarBoxCardState State { get; private set; }

        public void Init(StarBoxCardView view,
            StarBoxCard card,
            Action<RewardController> onFlip,
            Action<StarBoxCardView, ParticlePlayground.PlaygroundParticlesC> onDissolved)
        {
            this.view = view;

            this.card = card;

            this.onFlip = onFlip;
            this.onDissolved = onDissolved;

            State = StarBoxCardState.Idle;

            InitText();
            InitReward();
        }

        public void ChangeParent()
        {
            // Clicks are only accepted after this call, not after Init.
            view.CardButton.onClick.AddListener(OnCardClick);
            // Moves the card up to its grandparent. SetParent keeps the world position, and the
            // added CardHovering captures the new local position as its centre in Start.
            view.gameObject.transform.SetParent(view.gameObject.transform.parent.parent);
            view.gameObject.AddComponent<CardHovering>();
        }

        public void Dissolve(ParticlePlayground.PlaygroundParticlesC dissolveParticles)
        {
            // Stops any further flip clicks while the card dissolves.
            view.CardButton.onClick.RemoveAllListeners();

            DissolveParticles = dissolveParticles;
            DissolveParticles.gameObject.transform.SetParent(view.transform);
            DissolveParticles.gameObject.transform.localScale = Vector3.one;
            DissolveParticles.gameObject.transform.localRotation = Quaternion.identity;
            // Fixed local offset of the particle system inside the card.
            DissolveParticles.gameObject.transform.localPosition = new Vector3(-213, -374, 0);

            view.CardAnimator.SetTrigger(CardDissolveTrigger);

            // The particles turn on half a second in. The chain below then waits one more second
            // before Dispose, about 1.5 seconds in all. startParticle only runs as part of that
            // started chain.
            var startParticle = Coroutines.Coroutines.ContinueWith(
                Coroutines.Coroutines.Yield(AwaitConstants.WaitHalfSecond),
                () => DissolveParticles.gameObject.SetActive(true));

            Coroutines.Coroutines.Start(
                Coroutines.Coroutines.ContinueWith(
                    Coroutines.Coroutines.ContinueWith(
                        startParticle, () => AwaitConstants.WaitOneSecond),
                    () => Dispose()));
        }

        /// <summary>
        /// Returns an empty enumerator when the state is not Idle, so callers can yield on the
        /// result either way. The caller must run the returned enumerator for the turn to finish.
        /// </summary>
        public IEnumerator Flip(float delay = 0f)
        {
            if (State == StarBoxCardState.Idle)
            {
                return FlipCard(delay);
            }

            return Coroutines.Coroutines.Empty();
        }

        private void InitText()
        {
            // Builds the key by swapping "common" for the lowercased rarity name; for example,
            // Rarity.Epic gives popup.starbox.card_epic.
            view.Rarity.text = LocalisationService.GetText("popup.starbox.card_common".Replace("common", card.Rarity.ToString().ToLower()));
        }

        private void InitReward()
        {
            view.Title.text = card.RewardController.GetTitleText();
            view.Subtitle.text = card.RewardController.GetSubtitleText();

            var size = view.Image.rectTransform.sizeDelta;
            // Both sides get the same value, so the image is square.
            size.x = size.y = card.RewardController.Config.Type != RewardType.Charactercard
                ? DefaultRewardSize
                : CharactercardRewardSize;
            view.Image.rectTransform.sizeDelta = size;

            view.Preloader.SetActive(true);
            view.PreloaderProgress.fillAmount = 0f;
            // The image stays invisible behind the preloader until the sprite arrives.
            view.Image.Alpha(0f);

            monitor = new DownloadMonitor();
            monitor.OnProgress += (bundle, progress) =>
            {
                // Each progress report tweens the fill over 0.1 s instead of jumping.
                view.PreloaderProgress.DOFillAmount(progress, .1f);
            };

            // The future is kept so Dispose can release it.
            spriteDownloadFuture = Coroutines.Coroutines.ContinueWith(
                    card.RewardController.GetSprite(monitor),
                    (Sprite sprite) =>
                    {
                        view.Image.Alpha();
                        view.Image.sprite = sprite;
                        view.Preloader.SetActive(false);
                    })
                .StartAndCatch();
        }

        private void OnCardClick()
        {
            PlaySound();
            // Calls FlipCard directly and skips Flip's state check. The click listener is removed
            // inside FlipCard, so a second click cannot reach here.
            FlipCard().StartAndCatch();
        }

        /// <summary>
        /// Has no yield, so everything before the return runs at call time: setting State, invoking
        /// onFlip and removing the listener all happen immediately, and only the returned chain
        /// waits. That chain waits delay seconds, sets the flipped bool, waits a quarter second,
        /// spawns doobers and then marks the card Flipped.
        /// </summary>
        private IEnumerator FlipCard(float delay = 0f)
        {
            State = StarBoxCardState.IsFlipping;

            onFlip.Invoke(card.RewardController);

            view.CardButton.onClick.RemoveAllListeners();

            var awaitFlip = Coroutines.Coroutines.ContinueWith(
                Coroutines.Coroutines.Yield(new WaitForSeconds(delay)),
                () => view.CardAnimator.SetBool(CardFlippedParameter, true));

            return Coroutines.Coroutines.ContinueWith(
                Coroutines.Coroutines.ContinueWith(
                    Coroutines.Coroutines.ContinueWith(awaitFlip,
                        () => Coroutines.Coroutines.Yield(AwaitConstants.WaitQuaterSecond)),
                    () => SpawnDoobers()),
                () => State = StarBoxCardState.Flipped);
        }

        private void SpawnDoobers()
        {
            // Only energy and currency rewards fly doobers, and among currencies only coins and
            // diamonds do.
            if (card.RewardController.Config.Type != RewardType.Energy
                && card.RewardController.Config.Type != RewardType.Currency)
            {
                return;
            }

            var dooberResource = new DooberResource();
            if (card.RewardController is EnergyRewardController)
            {
                var rewardController = card.RewardController as EnergyRewardController;

                dooberResource.Type = ResourceType.Energy;
                dooberResource.Amount = rewardController.Amount;
            }
            else if (card.RewardController is CurrencyRewardController)
            {
                var rewardController = card.RewardController as CurrencyRewardController;

                if (rewardController.Type != CurrencyType.Coins && rewardController.Type != CurrencyType.Diamonds)
                {
                    return;
                }

                dooberResource.Type = (rewardController.Type).ToResourceType();
                dooberResource.Amount = rewardController.Amount;
            }

            // Doobers start from the card's screen position under the UI camera.
            Vector3 cameraPos = UICameraService.UICamera.WorldToScreenPoint(view.transform.position);
            var dooberFlyConfig = new DooberFlyConfig
            {
                Direction = DooberFlyDirection.ToResource,
                ShowFlourish = true,
                Resource = dooberResource,
                ScreenPos = new Vector2(cameraPos.x, cameraPos.y),
                SortingOrder = 1000,
                BlockInput = false,
                UseDooberResourceAmount = true
            };

            InjectionFactory.Create<ResourceDooberFlyCommand>(dooberResource.Type, dooberFlyConfig, false)
                .Execute().StartAndCatch();
        }

        private void PlaySound()
        {
            // Each rarity has its own turn sound, with Epic mapped to special and Legendary to
            // marvelous. Any other value falls back to the common sound.
            switch (card.Rarity)
            {
                case Rarity.Common:
                    AudioService.PlaySFX(AudioId.starbox_card_turn_common);
                    break;
                case Rarity.Rare:
                    AudioService.PlaySFX(AudioId.starbox_card_turn_rare);
                    break;
                case Rarity.Epic:
                    AudioService.PlaySFX(AudioId.starbox_card_turn_special);
                    break;
                case Rarity.Legendary:
                    AudioService.PlaySFX(AudioId.starbox_card_turn_marvelous);
                    break;
                default:
                    AudioService.PlaySFX(AudioId.starbox_card_turn_common);
                    break;
            }
        }

        private void Dispose()
        {
            // Removes the hover and resets the animator and active state, so the view is handed
            // back unflipped.
            UnityEngine.Object.Destroy(view.gameObject.GetComponent<CardHovering>());
            view.CardAnimator.SetBool(CardFlippedParameter, false);
            view.CardAnimator.ResetAllTriggers();
            view.gameObject.SetActive(false);
            monitor.SafeDispose();
            spriteDownloadFuture.SafeDispose();
            // onDissolved must run before view is cleared, because it receives the view.
            onDissolved.Invoke(view, DissolveParticles);

            view = null;

            onFlip = null;
            onDissolved = null;
        }
    }
}

/*
 * Runs the full-screen star box popup. It shows the player's star box and mastery box counts and
 * opens a box when the player presses it. The cards that come back are laid out in slots, and the
 * player flips them before opening another box or closing. Init hides the HUD, waits briefly and
 * displays the popup. Start then begins the random lid shakes and tracking, and either fires the
 * tutorial or attaches the button listeners. Each box opening runs as one chained sequence held in
 * openBoxSequence, which drives two animators and refills cardViews. UpdateButtonState is called
 * at each stage to work out the buttons from the transition flag, the box counts and the flip
 * state of the cards.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using ParticlePlayground;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using Alsanor.Adv5.Core;
using Alsanor.Adv5.Hud;
using Alsanor.Adv5.Island;
using Alsanor.Adv5.Services;
using Alsanor.Adv5.Store;
using Alsanor.Adv5.Tutorial;
using Alsanor.Coroutines;
using AnimatorExtensions = Alsanor.Adv5.Core.AnimatorExtensions;
using CoroutinesExtension = Alsanor.Adv5.Core.CoroutinesExtension;
using Object = UnityEngine.Object;
using Random = UnityEngine.Random;

namespace Alsanor.Adv5.Island
{
    public class StarboxPopupController : FullScreenPopupSceneController<StarboxPopupController, StarboxPopupRoot>
    {
        /// <summary>
        /// Offsets added to the main canvas sorting order for nested canvases: lids get +5, corner
        /// and counter labels +6, and cards +7, so a card draws over the labels and a label draws
        /// over the lids.
        /// </summary>
        private const int SubCanvasSortingCards = 7;
        private const int SubCanvasSortingLid = 5;
        private const int SubCanvasSortingLabel = 6;
        /// <summary>
        /// Pool key for the effect spawned once per card when cards are dissolved.
        /// </summary>
        private const string StarboxDissolveParticles = "starbox_dissolve_particles";

        private static readonly int CornerPositionParameter = Animator.StringToHash("corner_position");
        private static readonly int LidOpenParameter = Animator.StringToHash("lid_open");
        /// <summary>
        /// box_type holds the opening BoxType as an int, and -1 means no box is opening;
        /// ShakeBoxLidController reads it so it never shakes the box that is being opened.
        /// </summary>
        private static readonly int BoxTypeParameter = Animator.StringToHash("box_type");
        private static readonly int ClosingPopupParameter = Animator.StringToHash("closing");
        private static readonly int GetCardsFromBoxTrigger = Animator.StringToHash("open_box");
        private static readonly int CardContainerResetTrigger = Animator.StringToHash("reset");
        private static readonly int FromCornerParameter = Animator.StringToHash("from_corner");

        /// <summary>
        /// Strength vector for DOShakePosition; only y is non-zero, so the lids shake vertically by
        /// up to 20 units.
        /// </summary>
        private readonly Vector3 LidShakeDirection = new Vector3(0, 20, 0);

        /// <summary>
        /// Controllers for the cards on screen. DissolveCards empties this list and InitCardViews
        /// refills it, and every flip check runs over it, so an empty list counts as all flipped.
        /// </summary>
        private readonly List<StarBoxCardController> cardViews = new List<StarBoxCardController>();

        /// <summary>
        /// Handles kept so that Start, OnBoxOpen, Close and Dispose can stop earlier runs before
        /// starting new ones or tearing down.
        /// </summary>
        private Future starBoxShakeController;
        private Future masteryBoxShakeController;
        private Future openBoxSequence;

        /// <summary>
        /// Last value passed to UpdateButtonState; while it is true, the open, get-more, Done and
        /// close actions are all withheld.
        /// </summary>
        private bool isInTransition;

        /// <summary>
        /// While set, UpdateButtonState highlights either the Get More button or the mastery box
        /// button; Close clears it.
        /// </summary>
        private bool openFromShop;

        [Inject]
        public StarBoxStateService StarBoxStateService { private get; set; }

        [Inject]
        public IslandUIController IslandUiController { private get; set; }

        [Inject]
        public HudController HudController { private get; set; }

        [Inject]
        public IslandTooltipsController IslandTooltipsController { private get; set; }

        [Inject]
        public HudViewControllerService HudViewControllerService { private get; set; }

        [Inject]
        public DooberUIController DooberUIController { private get; set; }

        [Inject]
        public TutorialStateService TutorialStateService { private get; set; }

        [Inject]
        public SeasonalStateService SeasonalStateService { private get; set; }

        public override bool RebuildLayoutOnInit
        {
            get { return true; }
        }

        /// <summary>
        /// Sound, view reset, the button lock, the labels and the sorting run at once. The returned
        /// chain then hides the HUD, runs the base Init, hides tooltips, waits a tenth of a second,
        /// displays the popup from origin and finally calls Start.
        /// </summary>
        public IEnumerator Init(RectTransform origin, bool openFromShop)
        {
            AudioService.PlaySFX(AudioId.starbox_open_popup);
            ResetViewsAndAnimators();
            UpdateButtonState(true);
            UpdateAmountLabel();
            SetChildCanvasSortingOrder();
            SetLocalisation();
            // This is stored after the first UpdateButtonState call, so the shop highlight is
            // applied by the UpdateButtonState(false) call inside Start.
            this.openFromShop = openFromShop;
            return HudController.Hide(false)
                .ContinueWith(() => Init())
                .ContinueWith(() => this.IslandTooltipsController.Hide())
                .ContinueWith<UnityEngine.WaitForSeconds>(() => AwaitConstants.WaitTenthSecond)
                .ContinueWith(() => Display(origin))
                .ContinueWith(() => Start());
        }

        /// <summary>
        /// Stops both shake loops and any open sequence before the base teardown. cardViews is only
        /// emptied here; Close dissolves the cards before it reaches Dispose.
        /// </summary>
        public override void Dispose()
        {
            starBoxShakeController.SafeDispose();
            masteryBoxShakeController.SafeDispose();
            openBoxSequence.SafeDispose();
            cardViews.Clear();
            base.Dispose();
        }

        /// <summary>
        /// Child canvas orders are offsets from the main canvas, so they are recomputed whenever
        /// the main order changes.
        /// </summary>
        public override void SetupCanvas(int sortingOrder)
        {
            base.SetupCanvas(sortingOrder);
            SetChildCanvasSortingOrder();
        }

        /// <summary>
        /// Public entry to the listener setup that Start skips when the starbox tutorial fires.
        /// </summary>
        public void AddListenersForTutorial()
        {
            AddListeners();
        }

        protected override void OnCloseAction()
        {
            Close().StartAndCatch();
        }

        /// <summary>
        /// The box graphic (on pointer up) and its Open button both lead to OnBoxOpen.
        /// UpdateButtonState turns the graphic component off and hides the button when that box
        /// can't be opened.
        /// </summary>
        protected override void AddListeners()
        {
            SceneRoot.DoneButton.onClick.AddListener(OnAutoCollect);
            SceneRoot.GetMoreButton.onClick.AddListener(OnGetMoreAction);
            SceneRoot.StarBoxButton.onPointerUp.AddListener(e => OnOpenStarBoxButton());
            SceneRoot.MasteryBoxButton.onPointerUp.AddListener(e => OnOpenMasteryBoxButton());
            SceneRoot.OpenStarboxButton.onClick.AddListener(OnOpenStarBoxButton);
            SceneRoot.OpenMasteryboxButton.onClick.AddListener(OnOpenMasteryBoxButton);
            base.AddListeners(SceneRoot.CloseButton);
        }

        private void SetLocalisation()
        {
            SceneRoot.HeadlineStar.text = LocalisationService.GetText("popup.starbox.headline_star");
            SceneRoot.HeadlineMastery.text = LocalisationService.GetText("popup.starbox.headline_mastery");
            SceneRoot.ButtonLabel_Collect.text = LocalisationService.GetText("popup.starbox.button_collect");
            SceneRoot.ButtonLabel_OpenMastery.text =
                SceneRoot.ButtonLabel_OpenStar.text = LocalisationService.GetText("popup.starbox.button_open");
            SceneRoot.ButtonLabel_GetMore.text = LocalisationService.GetText("popup.starbox.button_getmore");
        }


        /// <summary>
        /// Returns the screen to its centred, not-closing state. It also puts the open and get-more
        /// buttons last among their siblings so they draw on top; ChangeButtonSorting moves them
        /// back first once a box has opened.
        /// </summary>
        private void ResetViewsAndAnimators()
        {
            SetFlareActive(false);
            SceneRoot.ScreenAnimator.SetBool(CornerPositionParameter, false);
            SceneRoot.ScreenAnimator.SetBool(ClosingPopupParameter, false);
            SceneRoot.OpenStarboxButton.gameObject.SetActive(true);
            SceneRoot.OpenMasteryboxButton.transform.SetAsLastSibling();
            SceneRoot.OpenStarboxButton.transform.SetAsLastSibling();
            SceneRoot.GetMoreButton.transform.SetAsLastSibling();
        }


        private void Start()
        {
            // Hides the island behind the popup, then unlocks the buttons and marks no box as
            // opening.
            InjectionFactory.Create<SetIslandVisibleCommand>(false, true).Execute();
            UpdateButtonState(false);
            SceneRoot.ScreenAnimator.SetInteger(BoxTypeParameter, -1);
            starBoxShakeController.SafeDispose();
            masteryBoxShakeController.SafeDispose();
            // Each box type gets its own endless loop; the old loops are disposed first so
            // repeated Start calls don't stack loops.
            starBoxShakeController = Coroutines.Coroutines.Start(ShakeBoxLidController(BoxType.StarBox));
            masteryBoxShakeController = Coroutines.Coroutines.Start(ShakeBoxLidController(BoxType.MasteryBox));
            Track(TrackingId.StarBox, TrackingValues.StarBox.UI, TrackingValues.StarBox.OpenScreen);
            SetFlareActive(true);
            // When the tutorial fires, no listeners are attached here; AddListenersForTutorial
            // lets another caller attach them.
            if(ShouldFireTutorial())
                InjectionFactory.Create<StarboxTutorialCommand>().Execute();
            else
                AddListeners();
        }

        private bool ShouldFireTutorial()
        {
            // The tutorial fires only if it hasn't been seen and at least one mastery box is held.
            // The active seasonal event must also have the id "tutorial", and its reward item must
            // not be collected yet.
            var show = !TutorialStateService.HasSeenStarboxTutorial()
                       && StarBoxStateService.GetAmount(BoxType.MasteryBox) >= 1
                       && SeasonalStateService.IsSeasonalActive
                       && SeasonalStateService.SeasonalState.Id == "tutorial"
                       && !SeasonalStateService.SeasonalState.CollectedIsoItems.Contains(SeasonalStateService.SeasonalState.Config.Reward.Id);

            return show; 
        }

        private void SetChildCanvasSortingOrder()
        {
            // Example with a main order of 10: both lids get 15 and all three labels get 16. The
            // glow renderers take 11, 12, 13 and so on, because the lambda increments this local;
            // the mastery glows carry on counting from where the star glows stopped.
            var mainCanvasSortingOrder = SceneRoot.Canvas.sortingOrder;

            SceneRoot.StarBoxLid.GetComponent<Canvas>().sortingOrder = mainCanvasSortingOrder + SubCanvasSortingLid;
            SceneRoot.StarBoxCornerLabel.GetComponent<Canvas>().sortingOrder =
                mainCanvasSortingOrder + SubCanvasSortingLabel;

            SceneRoot.MasteryBoxLid.GetComponent<Canvas>().sortingOrder = mainCanvasSortingOrder + SubCanvasSortingLid;
            SceneRoot.MasteryBoxCornerLabel.GetComponent<Canvas>().sortingOrder =
                mainCanvasSortingOrder + SubCanvasSortingLabel;

            SceneRoot.MasteryBoxCounterLabel.transform.parent.GetComponent<Canvas>().sortingOrder =
                mainCanvasSortingOrder + SubCanvasSortingLabel;

            SceneRoot.StarBoxGlow.GetComponentsInChildren<ParticleSystemRenderer>()
                .ForEach(p => p.sortingOrder = mainCanvasSortingOrder += 1);
            SceneRoot.MasteryBoxGlow.GetComponentsInChildren<ParticleSystemRenderer>()
                .ForEach(p => p.sortingOrder = mainCanvasSortingOrder += 1);
        }

        private void OnOpenStarBoxButton()
        {
            OnBoxOpen(BoxType.StarBox);
        }

        private void OnOpenMasteryBoxButton()
        {
            OnBoxOpen(BoxType.MasteryBox);
        }

        public void OnBoxOpen(BoxType boxType)
        {
            // Presses are ignored when no boxes of that type are left.
            if (StarBoxStateService.GetAmount(boxType) <= 0)
                return;

            UpdateButtonState(true);
            // Only one sequence may drive the animators, so any running one is disposed before the
            // new one starts.
            openBoxSequence.SafeDispose();
            openBoxSequence = CoroutinesExtension.StartAndCatch(OpenBox(boxType));
        }

        private IEnumerator OpenBox(BoxType type)
        {
            ErrorAnalyticsService.AddBreadcrumb(string.Format("open {0}", type));

            // Becomes true once any box has been opened in this popup, because the sequence sets
            // corner_position and only ResetViewsAndAnimators clears it. The value is passed to
            // the card container as from_corner.
            var fromCorner = SceneRoot.ScreenAnimator.GetBool(CornerPositionParameter);

            SceneRoot.ScreenAnimator.SetInteger(BoxTypeParameter, (int) type);
            SceneRoot.CardContainerAnimator.SetInteger(BoxTypeParameter, (int) type);
            SceneRoot.CardContainerAnimator.SetBool(FromCornerParameter, fromCorner);
            var audioId = type == BoxType.StarBox ? AudioId.starbox_sbox_confetti : AudioId.starbox_mbox_confetti;

            // HUD counters stay frozen during the reveal;
            // ContinueHudUpdatesAfterDoobersFinishAsync resumes them at the end of the chain.
            HudViewControllerService.PreventUpdates();
            // DissolveCards is not an iterator, so its body runs right here. The previous cards
            // start dissolving and cardViews is emptied before ConsumeStarBoxCommand returns the
            // cards that InitCardViews adds.
            Coroutines.Coroutines.Start(DissolveCards());

            // After the cards arrive, the lid opens for a quarter second and the boxes move to the
            // corner. The cards then leave the box and the starbox HUD is shown if needed. Once
            // the container reaches cards_open, the counts update and the cards detach.
            // UpdateButtonState(false) then shows only Done, since the new cards are face down.
            // The chain waits until every card is flipped before its final call re-enables the
            // open buttons.
            return InjectionFactory.Create<ConsumeStarBoxCommand>(type)
                .Execute()
                .OnComplete<StarBoxCard[]>(InitCardViews)
                .ContinueWith(() => SceneRoot.ScreenAnimator.SetBool(LidOpenParameter, true))
                .ContinueWith(() => AudioService.PlaySFX(audioId))
                .ContinueWith<UnityEngine.WaitForSeconds>(() => AwaitConstants.WaitQuaterSecond)
                .ContinueWith(() => SceneRoot.ScreenAnimator.SetBool(LidOpenParameter, false))
                .ContinueWith(() => SceneRoot.ScreenAnimator.SetBool(CornerPositionParameter, true))
                .ContinueWith(() => SceneRoot.CardContainerAnimator.SetTrigger(GetCardsFromBoxTrigger))
                .ContinueWith(() =>
                    HudController.CurrentHudType() == HudGroupType.StarboxPopup
                        ? Coroutines.Coroutines.Empty()
                        : HudController.Display(HudGroupType.StarboxPopup).Await())
                .ContinueWith<UnityEngine.WaitForSeconds>(() => AwaitConstants.WaitQuaterSecond)
                .ContinueWith(() => ChangeButtonSorting())
                .ContinueWith(() => SceneRoot.CardContainerAnimator.WaitForStateBecomeActive("cards_open"))
                .ContinueWith(() => UpdateAmountLabel())
                .ContinueWith(() => DetachCards())
                .ContinueWith(() => UpdateButtonState(false))
                .ContinueWith(() => SceneRoot.CardContainerAnimator.SetTrigger(CardContainerResetTrigger))
                .ContinueWith(() => SceneRoot.ScreenAnimator.SetInteger(BoxTypeParameter, -1))
                .ContinueWith(() => WaitForAllCardsFlipped())
                .ContinueWith(() => ContinueHudUpdatesAfterDoobersFinishAsync())
                .ContinueWith(() => UpdateButtonState(false));
        }

        /// <summary>
        /// Fire-and-forget: HUD updates resume once the current doober animations end, without
        /// holding up the caller.
        /// </summary>
        private void ContinueHudUpdatesAfterDoobersFinishAsync()
        {
            DooberUIController.AwaitDooberAnimationsComplete().ContinueWith(() => HudViewControllerService.ContinueUpdates()).StartAndCatch();
        }

        private void OnAutoCollect()
        {
            // Done handler: it hides itself and flips every face-down card, then resumes HUD
            // updates after all cards are flipped and the doobers end.
            SceneRoot.DoneButton.gameObject.SetActive(false);
            FlipCards();
            WaitForAllCardsFlipped().ContinueWith(() => DooberUIController.AwaitDooberAnimationsComplete())
                .ContinueWith(() => HudViewControllerService.ContinueUpdates()).StartAndCatch();
        }

        private void ChangeButtonSorting()
        {
            // Puts the open and get-more buttons behind their siblings while cards are out, the
            // reverse of ResetViewsAndAnimators.
            SceneRoot.OpenMasteryboxButton.transform.SetAsFirstSibling();
            SceneRoot.OpenStarboxButton.transform.SetAsFirstSibling();
            SceneRoot.GetMoreButton.transform.SetAsFirstSibling();
        }

        /// <summary>
        /// Card i goes into CardSlots[i], so there must be at least as many slots as cards. Each
        /// view comes from the pool by rarity and draws at +7, above the labels. Its controller
        /// refreshes Done on flip and returns the views to the pool on dissolve.
        /// </summary>
        private void InitCardViews(StarBoxCard[] cards)
        {
            SortMostValuableCardToMiddle(cards);
            for (var i = 0; i < cards.Length; ++i)
            {
                var card = cards[i];
                var cardView = GetStarBoxCardView(card.Rarity);
                cardView.canvas.sortingOrder = SceneRoot.Canvas.sortingOrder + SubCanvasSortingCards;
                cardView.transform.SetParent(SceneRoot.CardSlots[i], false);
                cardView.transform.localPosition = Vector3.zero;
                cardView.gameObject.SetActive(true);

                var controller = InjectionFactory.Create<StarBoxCardController>();
                controller.Init(cardView, card, GetOnFlipAction, OnCardDissolved);
                cardViews.Add(controller);
            }
        }

        /// <summary>
        /// Finds the first card with the highest rarity and swaps it into index 1. Example:
        /// rarities 2, 1, 3 give index 2, and the array becomes 2, 3, 1. Ties keep the earliest
        /// card, since only a strictly higher value replaces it. If no rarity is above 0, card 0 is
        /// swapped into index 1.
        /// </summary>
        private void SortMostValuableCardToMiddle(StarBoxCard[] cards)
        {
            var currentRarityValue = 0;
            var mostValuableCardIndex = 0;

            for (var i = 0; i < cards.Length; i++)
            {
                if ((int) cards[i].Rarity <= currentRarityValue) continue;
                mostValuableCardIndex = i;
                currentRarityValue = (int) cards[i].Rarity;
            }

            var tmp = cards[1];
            cards[1] = cards[mostValuableCardIndex];
            cards[mostValuableCardIndex] = tmp;
        }

        private StarBoxCardView GetStarBoxCardView(Rarity type)
        {
            // The key comes from the rarity name in lower case; for example, a rarity named Rare
            // would spawn "card_rare".
            var cardTransform = SceneRoot.cardPool.Spawn(string.Format("card_{0}", type.ToString().ToLower()));
            return cardTransform.GetComponent<StarBoxCardView>();
        }

        private void OnCardDissolved(StarBoxCardView view, PlaygroundParticlesC particles)
        {
            // Both the dissolve effect and the card view go back into the pool under the pool's
            // own transform so they can be reused.
            SceneRoot.cardPool.Despawn(particles.transform, SceneRoot.cardPool.transform);
            SceneRoot.cardPool.Despawn(view.transform, SceneRoot.cardPool.transform);
        }

        /// <summary>
        /// Flip callback: it only refreshes the Done button and does not use the reward controller.
        /// </summary>
        private void GetOnFlipAction(RewardController rewardController)
        {
            UpdateRevealButton();
        }

        private void UpdateAmountLabel()
        {
            var masteryBoxAmount = StarBoxStateService.GetAmount(BoxType.MasteryBox);
            var starBoxAmount = StarBoxStateService.GetAmount(BoxType.StarBox);
            // Each count is written to both its centre counter and its corner label. A box's glow
            // shows only while at least one box of that type remains.
            SceneRoot.StarBoxCounterLabel.text = SceneRoot.StarBoxCornerLabel.Text.text = starBoxAmount.ToString();
            SceneRoot.MasteryBoxCounterLabel.text = SceneRoot.MasteryBoxCornerLabel.Text.text =
                masteryBoxAmount.ToString();

            SceneRoot.StarBoxGlow.gameObject.SetActive(starBoxAmount > 0);
            SceneRoot.MasteryBoxGlow.gameObject.SetActive(masteryBoxAmount > 0);
        }
        
        private void DetachCards()
        {
            // Runs once the container reaches cards_open, before the container animator is reset.
            foreach (var controller in cardViews)
            {
                controller.ChangeParent();
            }
        }

        /// <summary>
        /// Dissolving and clearing happen at call time; only the returned enumerator waits. With
        /// cards present, one effect is spawned per card and a one-second wait is returned. With no
        /// cards, an empty enumerator is returned, so chains continue at once.
        /// </summary>
        private IEnumerator DissolveCards()
        {
            if (cardViews.Any())
            {
                for(var i=0; i<cardViews.Count; ++i)
                {
                    var controller = cardViews[i];
                    var dissolveFX = SceneRoot.cardPool.Spawn(StarboxDissolveParticles);
                    controller.Dissolve(dissolveFX.GetComponent<PlaygroundParticlesC>());
                }
                cardViews.Clear();
                return Coroutines.Coroutines.Yield(AwaitConstants.WaitOneSecond);
            }
            return Coroutines.Coroutines.Empty();
        }

        private void UpdateRevealButton()
        {
            // Cards that are already flipping count as done here, so Done disappears as soon as
            // the last face-down card starts turning.
            var allCardsFlipped = AllCardsFlippedOrFlipping();
            SceneRoot.DoneButton.gameObject.SetActive(!isInTransition && !allCardsFlipped);
        }

        /// <summary>
        /// Flips only face-down cards, with a delay of 0.1 s times the card index; face-down cards
        /// 0, 1 and 2 start at 0, 0.1 and 0.2 s. The collect-all sound plays once if any card was
        /// flipped.
        /// </summary>
        private void FlipCards()
        {
            var playSound = false;
            for (int i = 0; i < cardViews.Count; i++)
            {
                var controller = cardViews[i];
                if (controller.State != StarBoxCardState.CardBack) continue;
                playSound = true;
                controller.Flip(i * .1f).StartAndCatch();
            }

            if (playSound) AudioService.PlaySFX(AudioId.starbox_card_collect_all);
        }

        /// <summary>
        /// Finishes pending doobers, tags the coming payment tracking with the starbox source and
        /// opens the store additively. When the store closes, the popup refreshes its counts and
        /// buttons.
        /// </summary>
        private void OnGetMoreAction()
        {
            DooberUIController.CompleteAllDooberAnimations();
            TrackingService.Prepare(TrackingId.PaymentDetails, new Dictionary<string, object>
            {
                {TrackingKeys.PaymentDetails.ShopSource, TrackingValues.Source.StarBox}
            });
            PopupLoader.Load<StorePopupRoot, StorePopupController>(LoadSceneMode.Additive, true,
                controller =>
                    controller.Init(StoreCategory.Starbox,
                        SceneRoot.GetMoreButton.GetComponent<RectTransform>(), OnStarboxStoreCloseAction,
                        PopupSource.StarboxPopup));
        }

        private void OnStarboxStoreCloseAction()
        {
            DooberUIController.CompleteAllDooberAnimations();
            Refresh();
        }

        private IEnumerator Close()
        {
            // openFromShop is cleared before UpdateButtonState(true) so the button highlights are
            // not reapplied.
            openBoxSequence.SafeDispose();
            openFromShop = false;
            RemoveAllButtonHighlights();
            UpdateButtonState(true);
            FlipCards();
            // After every card is flipped and a frame has ended, doobers are completed and
            // awaited. The cards then dissolve, the flares stop, the popup hides, the island UI
            // returns and the controller disposes.
            return WaitForAllCardsFlipped()
                .ContinueWith<WaitForEndOfFrame>(() => Coroutines.Coroutines.Yield(AwaitConstants.WaitForEndOfFrame))
                .ContinueWith(() => DooberUIController.CompleteAllDooberAnimations())
                .ContinueWith(() => DooberUIController.AwaitDooberAnimationsComplete())
                .ContinueWith(() => DissolveCards())
                .ContinueWith(() =>
                {
                    SetFlareActive(false);
                    Hide();
                })
                .ContinueWith(() => UpdateIslandUI())
                .ContinueWith(() => Dispose());
        }

        private void UpdateIslandUI()
        {
            // Reverses Init and Start: HUD updates resume, the island notifications refresh, the
            // side UI, tooltips and island HUD show, and the island becomes visible again.
            HudViewControllerService.ContinueUpdates();
            IslandUiController.UpdateStarboxNotifications();
            IslandUiController.UpdateShopNotifications();
            IslandUiController.UpdatePhotobookButton();
            InjectionFactory.Create<ShowIslandSideUICommand>().Execute();
            IslandTooltipsController.Display();
            HudController.Display(HudGroupType.Island);
            InjectionFactory.Create<SetIslandVisibleCommand>(true).Execute();
        }

        private void UpdateButtonState(bool isInTransition)
        {
            // Worked case: not in transition, with 2 star boxes, 0 mastery boxes and all cards
            // flipped. Done is hidden, the star box open button shows, the mastery open button
            // hides and Get More shows.
            this.isInTransition = isInTransition;
            var masteryBoxAmount = StarBoxStateService.GetAmount(BoxType.MasteryBox);
            var starBoxAmount = StarBoxStateService.GetAmount(BoxType.StarBox);
            var allCardsFlipped = AllCardsFlipped();
            SceneRoot.DoneButton.gameObject.SetActive(!isInTransition && !allCardsFlipped);

            var enableOpenStarBoxButton = !isInTransition && starBoxAmount > 0 && allCardsFlipped;
            var enableOpenMasteryBoxButton = !isInTransition && masteryBoxAmount > 0 && allCardsFlipped;
            // Get More depends only on mastery boxes running out, not on star boxes.
            var enableGetMoreButton = !isInTransition && masteryBoxAmount <= 0 && allCardsFlipped;
            SceneRoot.StarBoxButton.enabled = enableOpenStarBoxButton;
            SceneRoot.OpenStarboxButton.gameObject.SetActive(enableOpenStarBoxButton);
            SceneRoot.MasteryBoxButton.enabled = enableOpenMasteryBoxButton;
            SceneRoot.OpenMasteryboxButton.gameObject.SetActive(enableOpenMasteryBoxButton);
            SceneRoot.GetMoreButton.gameObject.SetActive(enableGetMoreButton);

            // The popup can't be closed during a transition.
            SetCanClosePopup(!isInTransition);
            if (openFromShop)
            {
                if (enableGetMoreButton)
                {
                    HighlightGetMoreButton();
                }
                else
                {
                    HighlightOpenMasteryBoxButton();
                }
            }
        }

        private void SetFlareActive(bool value)
        {
            // The flare systems and both boxes' glow renderers are toggled together; Init starts
            // with them off and Start turns them on.
            foreach (var flareSystem in SceneRoot.FlareParticles)
            {
                flareSystem.enabled = value;
            }

            SceneRoot.StarBoxGlow.GetComponentsInChildren<ParticleSystemRenderer>().ForEach(p => p.enabled = value);
            SceneRoot.MasteryBoxGlow.GetComponentsInChildren<ParticleSystemRenderer>().ForEach(p => p.enabled = value);
        }

        private IEnumerator ShakeBoxLidController(BoxType type)
        {
            // Endless loop that stops only when its Future is disposed. Every 2 to 6 seconds it
            // shakes the lid if boxes of this type remain, no lid is open and this type isn't the
            // one opening.
            while (true)
            {
                yield return new UnityEngine.WaitForSeconds(Random.Range(2f, 6f));
                var amount = StarBoxStateService.GetAmount(type);
                if (amount > 0 && SceneRoot != null &&
                    !SceneRoot.ScreenAnimator.GetBool(LidOpenParameter) &&
                    SceneRoot.ScreenAnimator.GetInteger(BoxTypeParameter) != (int) type)
                {
                    ShakeBox(type);
                }
            }
        }

        private void ShakeBox(BoxType type)
        {
            // Each lid shakes for one second with its own sound.
            if (type == BoxType.StarBox)
            {
                AudioService.PlaySFX(AudioId.starbox_wiggle_starbox);
                SceneRoot.StarBoxLid.DOShakePosition(1f, LidShakeDirection);
            }
            else
            {
                AudioService.PlaySFX(AudioId.starbox_wiggle_five_starbox);
                SceneRoot.MasteryBoxLid.DOShakePosition(1f, LidShakeDirection);
            }
        }

        private void Track(string callId, string iType, string userAction)
        {
            // Sends the action together with the current star box count as E1 and the mastery box
            // count as E2.
            TrackingService.Track(callId, new Dictionary<string, object>
            {
                {TrackingKeys.StarBox.IType, iType},
                {TrackingKeys.StarBox.UserAction, userAction},
                {TrackingKeys.Purchase.E1, StarBoxStateService.GetAmount(BoxType.StarBox)},
                {TrackingKeys.Purchase.E2, StarBoxStateService.GetAmount(BoxType.MasteryBox)}
            });
        }

        private IEnumerator WaitForAllCardsFlipped()
        {
            // Polls once per frame. It finishes at once when cardViews is empty, because All
            // returns true for an empty list.
            while (!AllCardsFlipped())
            {
                yield return null;
            }
        }

        private bool AllCardsFlipped()
        {
            return cardViews.All(card => card.State == StarBoxCardState.Flipped);
        }

        private bool AllCardsFlippedOrFlipping()
        {
            return cardViews.All(card => card.State == StarBoxCardState.Flipped || card.State == StarBoxCardState.IsFlipping);
        }

        private void Refresh()
        {
            UpdateAmountLabel();
            // Keeps the current transition state and only re-derives the buttons from the new
            // counts. The starbox HUD is shown again only if the boxes sit in the corner, that is,
            // after a box has been opened.
            UpdateButtonState(isInTransition);
            if (SceneRoot.ScreenAnimator.GetBool(CornerPositionParameter))
                HudController.Display(HudGroupType.StarboxPopup);
        }

        private void RemoveAllButtonHighlights()
        {
            SpriteEffectFactory.RemoveButtonHighlight(SceneRoot.MasteryBoxButtonHighlight.gameObject);
            SpriteEffectFactory.RemoveButtonHighlight(SceneRoot.GetMoreButtonHighlight.gameObject);
        }

        private void HighlightGetMoreButton()
        {
            // Each highlight helper removes the other highlight first, so at most one of these two
            // buttons is lit.
            SpriteEffectFactory.RemoveButtonHighlight(SceneRoot.MasteryBoxButtonHighlight.gameObject);
            SpriteEffectFactory.AddButtonHighlight(SceneRoot.GetMoreButtonHighlight.gameObject);
        }

        private void HighlightOpenMasteryBoxButton()
        {
            SpriteEffectFactory.RemoveButtonHighlight(SceneRoot.GetMoreButtonHighlight.gameObject);
            SpriteEffectFactory.AddButtonHighlight(SceneRoot.MasteryBoxButtonHighlight.gameObject);
        }
    }
}

/*
 * Shows a popup that lets the player keep either the game state on this device or the one stored
 * for another user, and yields the chosen user id to whoever runs Init. The local card is filled
 * at once from the in-memory services. The remote card stays hidden until the remote state loads,
 * then shows its stats and marks the state with more scenes played as recommended. Choosing a card
 * moves it into a confirmation view: Back reverses that animation, while Confirm completes the
 * pending selection and shows a spinner. selectedCard, otherCard and cachedCardPosition are shared
 * between the select handlers, the transitions and tracking.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using Alsanor.Adv5.Core;
using Alsanor.Adv5.Hud;
using Alsanor.Adv5.SceneBrowser;
using Alsanor.Adv5.Services;
using Alsanor.Coroutines;
using Component = UnityEngine.Component;


namespace Alsanor.Adv5.FacebookConnect
{
    public class GameStateMergePopupController : PopupSceneController<GameStateMergePopupController, GameStateMergePopupRoot>
    {
        private string localUserId;
        private string remoteUserId;
        /// <summary>
        /// True when the remote state has played at least as many scenes as the local one; it
        /// drives the button colours, which card shrinks and the Recommended tracking flag.
        /// </summary>
        private bool isRemoteStateBetter;
        /// <summary>
        /// Completed by OnConfirm with the chosen user id; the enumerator returned by Init ends on
        /// it.
        /// </summary>
        private WaitForCompletion<string> waitForUserSelection;
        /// <summary>
        /// Set by the select handlers before any transition; TransitionToConfirmation,
        /// TransitionBack and OnConfirm read them.
        /// </summary>
        private GameStateMergeCard selectedCard;
        private GameStateMergeCard otherCard;
        /// <summary>
        /// Position of the selected card before it moves to the confirmation anchor, so
        /// TransitionBack can return it there.
        /// </summary>
        private Vector3 cachedCardPosition;

        [Inject] public IPersistenceStoreProxy PersistenceStoreProxy { private get; set; }
        [Inject] public SceneStateService SceneStateService { private get; set; }
        [Inject] public SceneConfigService SceneConfigService { private get; set; }
        [Inject] public FlowerStateService FlowerStateService { private get; set; }
        [Inject] public CacheStateService CacheStateService { private get; set; }
        [Inject] public IHelpshiftService HelpshiftService { private get; set; }

        public IEnumerator<string> Init(string localUserId, string remoteUserId)
        {
            this.localUserId = localUserId;
            this.remoteUserId = remoteUserId;

            waitForUserSelection = new WaitForCompletion<string>();

            InitTexts();
            InitScreens();
            InitLocalCard();
            InitRemoteCard();

            // Steps run in order: base setup, hiding the HUD, the display transition, then loading
            // the remote state. Only after that are tracking, the remote card and the listeners
            // set up, and the enumerator finally yields the id given to waitForUserSelection.
            return base.Init()
                .ContinueWith(() => TryHideHud())
                .ContinueWith(() => Display())
                .ContinueWith(() => LoadRemoteUser())
                .ContinueWith((GameState remoteGameState) =>
                {
                    TrackDisplay();

                    DisplayRemoteState(remoteGameState);

                    AddListeners();
                }).ContinueWith(() => waitForUserSelection.Await());
        }

        protected override void AddListeners()
        {
            base.AddListeners();

            SceneRoot.HelpButton.onClick.AddListener(OnHelpButton);
            SceneRoot.LocalCard.ChooseButton.onClick.AddListener(OnSelectLocalButton);
            SceneRoot.RemoteCard.ChooseButton.onClick.AddListener(OnSelectRemoteButton);
            SceneRoot.ConfirmationScreen.BackButton.onClick.AddListener(OnGoBack);
            SceneRoot.ConfirmationScreen.ConfirmButton.onClick.AddListener(OnConfirm);
        }

        private void InitLocalCard()
        {
            SceneRoot.LocalCard.TitleText.text = LocalisationService.GetText("popup.identity.ondevice");
            SceneRoot.LocalCard.JuneLevelText.text = SceneConfigService.GetUnlockedSceneNumber(FlowerStateService.MaxFlowers).ToString();
            SceneRoot.LocalCard.StarsText.text = SceneStateService.TotalStars.ToString();

            // The latest non-adventure scene is the last matching entry in Scenes; when there is
            // none, the card falls back to scene id 001-01 and number 1.
            var latestPlayedScene = SceneStateService.Scenes.LastOrDefault(scene => !scene.IsAdventureScene());
            var latestPlayedSceneId = latestPlayedScene == null ? "001-01" : latestPlayedScene.Id;

            SceneRoot.LocalCard.SceneNumberText.text = latestPlayedScene == null ? "1" : latestPlayedScene.GetGlobalSceneNumber().ToString();
            SceneRoot.LocalCard.SceneNameText.text = LocalisationService.GetSceneName(latestPlayedSceneId);
            SceneRoot.LocalCard.ChooseButtonText.text = LocalisationService.GetText("popup.identity.choose");

            // Choose buttons stay disabled until FadeInComponents enables them after the remote
            // state is shown.
            SceneRoot.LocalCard.ChooseButton.enabled = false;

            DownloadSceneThumbnails(latestPlayedSceneId, SceneRoot.LocalCard.SceneThumbnail, SceneRoot.LocalCard.Spinner, SceneRoot.LocalCard.SpinnerImage);
        }

        private void InitRemoteCard()
        {
            SceneRoot.RemoteCard.TitleText.text = LocalisationService.GetText("popup.identity.incloud");
            SceneRoot.RemoteCard.ChooseButtonText.text = LocalisationService.GetText("popup.identity.choose");

            SceneRoot.RemoteCard.ChooseButton.enabled = false;

            // Remote content stays invisible until DisplayRemoteState fills it and fades it in.
            SceneRoot.RemoteCard.ContentCanvasGroup.alpha = 0;
        }

        private void InitTexts()
        {
            SceneRoot.TitleText.text = LocalisationService.GetText("popup.identity.header");
            SceneRoot.BodyText.text = LocalisationService.GetText("popup.identity.choosewarning");
            SceneRoot.ConfirmationScreen.TitleText.text = LocalisationService.GetText("popup.identity.confirmheader");
            SceneRoot.ConfirmationScreen.BodyText.text = LocalisationService.GetText("popup.identity.continueplaying");
            SceneRoot.ConfirmationScreen.ConfirmButtonText.text = LocalisationService.GetText("popup.identity.sure");
            SceneRoot.ConfirmationScreen.BackButtonText.text = LocalisationService.GetText("popup.identity.back");
        }

        private void InitScreens()
        {
            SceneRoot.ConfirmationScreen.gameObject.SetActive(false);
            SceneRoot.Spinner.gameObject.SetActive(false);
        }

        private IEnumerator TryHideHud()
        {
            // Hides the HUD only when its controller is loaded; otherwise an empty coroutine lets
            // the chain carry on.
            return SceneLoader.HasControllerLoaded(typeof(HudController)) ? InjectionFactory.Create<HideHudCommand>().Execute() : Coroutines.Coroutines.Empty();
        }

        private IEnumerator<GameState> LoadRemoteUser()
        {
            // Unwraps the loaded optional and passes its value to the next step of Init.
            return PersistenceStoreProxy.LoadRemoteGameState(remoteUserId).ContinueWith((optional) => optional.Value);
        }

        private void DisplayRemoteState(GameState remoteGameState)
        {
            // Ties favour the remote state: with 40 scenes played on both sides, the remote card
            // is recommended.
            isRemoteStateBetter = remoteGameState.UserState.Cache.TotalScenesPlayed >= CacheStateService.TotalScenesPlayed();

            var userState = remoteGameState.UserState;
            var scenes = userState.SceneState.Values;

            var lastModified = LocalisationService.GetLocalisedDate(remoteGameState.MetaState.LastModified);
            SceneRoot.RemoteCard.LastPlayedText.text = string.Format("{0} {1}", LocalisationService.GetText("popup.identity.lastplayed"), lastModified);

            SceneRoot.RemoteCard.JuneLevelText.text = SceneConfigService.GetUnlockedSceneNumber(userState.FlowerState.MaxFlowers).ToString();
            SceneRoot.RemoteCard.StarsText.text = SceneStateService.GetTotalStars(scenes).ToString();

            var latestPlayedScene = scenes.LastOrDefault(scene => !scene.IsAdventureScene());
            var latestPlayedSceneId = latestPlayedScene == null ? "001-01" : latestPlayedScene.Id;

            SceneRoot.RemoteCard.SceneNumberText.text = latestPlayedScene == null ? "1" : latestPlayedScene.GetGlobalSceneNumber().ToString();
            SceneRoot.RemoteCard.SceneNameText.text = LocalisationService.GetSceneName(latestPlayedSceneId);

            // The recommended card gets the green sprite and the other card the orange one.
            SceneRoot.LocalCard.ChooseButtonImage.sprite = !isRemoteStateBetter ? SceneRoot.GreenButtonSprite : SceneRoot.OrangeButtonSprite;
            SceneRoot.RemoteCard.ChooseButtonImage.sprite = !isRemoteStateBetter ? SceneRoot.OrangeButtonSprite : SceneRoot.GreenButtonSprite;

            DownloadSceneThumbnails(latestPlayedSceneId, SceneRoot.RemoteCard.SceneThumbnail, SceneRoot.RemoteCard.Spinner, SceneRoot.RemoteCard.SpinnerImage);

            FadeInComponents();
        }

        private void DownloadSceneThumbnails(string sceneId, Image thumbnail, RectTransform spinner, Image spinnerImage)
        {
            spinner.gameObject.SetActive(true);

            // A minimal config with only the scene id and its derived chapter id is built for the
            // thumbnail command.
            var sceneConfig = new SceneConfig {SceneId = sceneId};
            sceneConfig.ChapterId = sceneConfig.GetChapterId();
            // Runs on its own through StartAndCatch, so Init does not wait for thumbnails; the
            // spinner is hidden once the step that assigns the sprite has run.
            InjectionFactory.Create<DownloadSceneThumbnailCommand>(sceneConfig, spinnerImage).Execute()
                .ContinueWith((Sprite sprite) =>
                {
                    var icon = sprite;
                    thumbnail.sprite = icon;

                    return icon;
                })
                .ContinueWith(() => { spinner.gameObject.SetActive(false); })
                .StartAndCatch();
        }

        private void FadeInComponents()
        {
            // The card that is not recommended is the one scaled down.
            var cardToScale = !isRemoteStateBetter ? SceneRoot.RemoteCard : SceneRoot.LocalCard;

            var sequence = DOTween.Sequence();
            // The remote content fades in over 0.9 seconds, then both grey overlays fade out
            // together. Only then are the choose buttons enabled and the non-recommended card
            // scaled to 0.95.
            sequence.Append(SceneRoot.RemoteCard.ContentCanvasGroup.DOFade(1, 0.9f));
            sequence.Append(SceneRoot.RemoteCard.GreyButtonImage.DOFade(0, FadeOutAnimationDuration).SetEase(Ease.InSine));
            sequence.Join(SceneRoot.LocalCard.GreyButtonImage.DOFade(0, FadeOutAnimationDuration).SetEase(Ease.InSine));
            sequence.AppendCallback(() =>
            {
                SceneRoot.LocalCard.ChooseButton.enabled = true;
                SceneRoot.RemoteCard.ChooseButton.enabled = true;
                sequence.Join(cardToScale.transform.DOScale(0.95f, FadeOutAnimationDuration).SetEase(Ease.OutSine)).SetDelay(0.2f);
            });
        }

        private void TransitionToConfirmation()
        {
            // The confirmation view is activated but starts transparent and non-interactive, so it
            // cannot be clicked while it fades in; OnComplete re-enables it.
            SceneRoot.ConfirmationScreen.CanvasGroup.interactable = false;
            SceneRoot.ConfirmationScreen.gameObject.SetActive(true);

            // Saved before the move so TransitionBack can put the card back where it was.
            cachedCardPosition = selectedCard.Card.position;

            SceneRoot.ConfirmationScreen.CanvasGroup.alpha = 0;

            var sequence = DOTween.Sequence();
            sequence.Append(otherCard.CanvasGroup.DOFade(0, FadeOutAnimationDuration));
            sequence.Join(SceneRoot.ChoiceTextGroup.DOFade(0, FadeOutAnimationDuration));
            sequence.Join(selectedCard.ButtonCanvasGroup.DOFade(0, FadeOutAnimationDuration));
            // The other card, the choice text and the selected card's button fade out while the
            // selected card moves to CardAnchor over 0.5 seconds; the confirmation view fades in
            // only after that.
            sequence.Join(selectedCard.Card.DOMove(SceneRoot.ConfirmationScreen.CardAnchor.position, 0.5f));
            sequence.Append(SceneRoot.ConfirmationScreen.CanvasGroup.DOFade(1, FadeInAnimationDuration));

            sequence.OnComplete(() => { SceneRoot.ConfirmationScreen.CanvasGroup.interactable = true; });

            sequence.Play();
        }

        private void TransitionBack()
        {
            SceneRoot.ConfirmationScreen.CanvasGroup.interactable = false;

            var sequence = DOTween.Sequence();
            // Reverses TransitionToConfirmation: the view fades out, the card returns to
            // cachedCardPosition as its button reappears, then the choice text and the other card
            // fade back in; the view is deactivated at the end.
            sequence.Append(SceneRoot.ConfirmationScreen.CanvasGroup.DOFade(0, FadeOutAnimationDuration));
            sequence.Append(selectedCard.Card.DOMove(cachedCardPosition, FadeInAnimationDuration));
            sequence.Join(selectedCard.ButtonCanvasGroup.DOFade(1, FadeOutAnimationDuration));
            sequence.Append(SceneRoot.ChoiceTextGroup.DOFade(1, FadeOutAnimationDuration));
            sequence.Join(otherCard.CanvasGroup.DOFade(1, FadeOutAnimationDuration));

            sequence.OnComplete(() => { SceneRoot.ConfirmationScreen.gameObject.SetActive(false); });

            sequence.Play();
        }

        private void DisplaySpinner()
        {
            SceneRoot.ConfirmationScreen.CanvasGroup.interactable = false;

            SceneRoot.Spinner.gameObject.SetActive(true);

            var sequence = DOTween.Sequence();
            sequence.Append(SceneRoot.ConfirmationScreen.CanvasGroup.DOFade(0, FadeOutAnimationDuration));
            // From() makes the spinner grow from a scale of 0.1 to its current scale while the
            // confirmation view fades out.
            sequence.Join(SceneRoot.Spinner.transform.DOScale(0.1f, FadeOutAnimationDuration).From());

            sequence.Play();
        }

        private void OnHelpButton()
        {
            HelpshiftService.DisplaySingleFAQ(HelpshiftConstants.Questions.MergeGameState);
        }

        private void OnSelectLocalButton()
        {
            AudioService.PlaySFX(AudioId.adv_button_generic);

            selectedCard = SceneRoot.LocalCard;
            otherCard = SceneRoot.RemoteCard;

            TransitionToConfirmation();
        }


        private void OnSelectRemoteButton()
        {
            AudioService.PlaySFX(AudioId.adv_button_generic);

            selectedCard = SceneRoot.RemoteCard;
            otherCard = SceneRoot.LocalCard;

            TransitionToConfirmation();
        }

        private void OnGoBack()
        {
            AudioService.PlaySFX(AudioId.adv_button_generic);

            TransitionBack();
        }

        private void OnConfirm()
        {
            AudioService.PlaySFX(AudioId.adv_button_generic);

            // Which id completes the selection depends only on which card was last selected.
            if (selectedCard == SceneRoot.LocalCard)
            {
                TrackDecision(true);

                waitForUserSelection.Complete(localUserId);
            }
            else
            {
                TrackDecision(false);

                waitForUserSelection.Complete(remoteUserId);
            }

            // After confirming, the popup stays up with the spinner; it is removed only through
            // Close.
            DisplaySpinner();
        }

        /// <summary>
        /// Left empty so that the base close hook does not dismiss the popup; it ends only through
        /// Close.
        /// </summary>
        protected override void OnCloseAction()
        {
            //Do nothing
        }

        public void Close()
        {
            // Waits for the hide transition before unloading the popup scene.
            HideAndAwait().ContinueWith(() => { SceneLoader.Unload(typeof(GameStateMergePopupRoot)); }).StartAndCatch();
        }

        [Inject] public ITrackingService ITrackingService { private get; set; }
        [Inject] public SocialStateService SocialStateService { private get; set; }
        [Inject] public IGameStateService GameStateService { private get; set; }

        private void TrackDisplay()
        {
            // The merge display counter is increased through a save and read back, so E1 already
            // includes this display.
            GameStateService.Save(SocialStateService.IncreaseMergeDisplayedCount);

            // At display time NewId is the remote id and OldId is the local one.
            var data = new System.Collections.Generic.Dictionary<string, object>
                {
                    {TrackingKeys.MergeState.WAction, TrackingValues.MergeState.PopupDisplayed},
                    {TrackingKeys.MergeState.E1, SocialStateService.GetMergeDisplayedCount()},
                    {TrackingKeys.MergeState.NewId, remoteUserId},
                    {TrackingKeys.MergeState.OldId, localUserId}
                };
            TrackingService.Track(TrackingId.MergeState, data);
        }

        private void TrackDecision(bool choseLocalId)
        {
            // Here NewId is the chosen id and OldId is the other one, and choosing local is sent
            // as PickNew. Recommended is 1 when the choice follows the recommendation. For
            // example, with the remote state better and the remote card chosen, false differs from
            // true and gives 1; choosing the local card instead gives 0.
            var data = new System.Collections.Generic.Dictionary<string, object>
                {
                    {TrackingKeys.MergeState.WAction, choseLocalId ? TrackingValues.MergeState.PickNew : TrackingValues.MergeState.PickOld},
                    {TrackingKeys.MergeState.NewId, choseLocalId ? localUserId : remoteUserId},
                    {TrackingKeys.MergeState.OldId, choseLocalId ? remoteUserId : localUserId},
                    {TrackingKeys.MergeState.Recommended, choseLocalId == isRemoteStateBetter ? 0 : 1},
                };

            TrackingService.Track(TrackingId.MergeState, data);
        }
    }
}

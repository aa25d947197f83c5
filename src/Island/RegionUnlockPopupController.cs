/*
 * Popup for unlocking an island region tied to an iso item. Init looks up the region config at the
 * item's origin and sorts the player into one of four states: missing stars, missing compasses,
 * missing both, or missing neither. That state sets the texts, label colors, visible buttons and
 * progress animation. Init then hides context menus and tooltips, blurs the isometric camera, and
 * displays from the origin before the base init. Both unlock buttons run one unlock command.
 * Closing reopens the context menu if the item is still selected, otherwise shows the side UI,
 * then unblurs and shows tooltips.
 */
using System.Collections;
using DG.Tweening;
using UnityEngine;
using Alsanor.Adv5.Core;
using Alsanor.Adv5.Services;
using Alsanor.Coroutines;

namespace Alsanor.Adv5.Island
{
    public class RegionUnlockPopupController : PopupSceneController<RegionUnlockPopupController, RegionUnlockPopupRoot>
    {
        /// <summary>
        /// The region item this popup was opened for. It is set in Init and compared with the
        /// current selection on close.
        /// </summary>
        private IsoItemState isoItem;
        private RegionConfig regionConfig;

        [Inject]
        public CurrencyStateService CurrencyStateService { get; set; }

        [Inject]
        public RegionConfigService RegionConfigService { get; set; }

        [Inject]
        public IslandContextMenuController IslandContextMenuController { get; set; }

        [Inject]
        public SelectedIsoItemProvider SelectedIsoItemProvider { get; set; }

        [Inject]
        public SceneStateService SceneStateService { get; set; }

        [Inject]
        public BlurController BlurController { private get; set; }

        [Inject]
        public IslandTooltipsController IslandTooltipsController { private get; set; }

        public IEnumerator Init(IsoItemState isoItem, RectTransform origin)
        {
            this.isoItem = isoItem;
            regionConfig = RegionConfigService.ConfigAt(isoItem.Origin);
            // The state is worked out once here and shared by the three setup steps below.
            var regionState = GetRegionState();

            InitTexts(regionState);
            InitButtons(regionState);
            InitProgress(regionState);

            AddListeners();
            IslandContextMenuController.HideAll();
            IslandTooltipsController.Hide();
            BlurController.Blur(BlurCamera.Isometry, GetType());

            // The base Init runs only after Display has completed.
            return Display(origin)
                    .ContinueWith(() => base.Init());
        }

        public void Close(bool resetOrigin = false)
        {
            // Without the null check, a missing selection and a null isoItem would compare equal
            // and reopen the menu for nothing.
            if (SelectedIsoItemProvider.SelectedIsoItem != null && SelectedIsoItemProvider.SelectedIsoItem == isoItem)
            {
                IslandContextMenuController.Display(isoItem);
            }
            else
            {
                InjectionFactory.Create<ShowIslandSideUICommand>().Execute();
            }

            BlurController.Unblur();
            IslandTooltipsController.Display();
            // Hide returns a routine here, which StartAndCatch starts; resetOrigin is passed
            // through unchanged.
            Hide(resetOrigin).StartAndCatch();
        }

        private void InitTexts(RegionState regionState)
        {
            SceneRoot.TitleText.text = LocalisationService.GetText("popup.region.title");
            SceneRoot.RequirementsTitleText.text = LocalisationService.GetText("popup.region.requirements");
            SceneRoot.RequiredStarsText.text = regionConfig.RequiredStars.ToString();

            var compassCost = regionConfig.Cost.Amount;
            // Clamped to the cost so the label never shows more than required: holding 12
            // compasses against a cost of 5 shows 5 of 5.
            var usersCompassAmount = Mathf.Min(CurrencyStateService.GetUsersAmountOfType(CurrencyType.Compasses), compassCost);
            SceneRoot.CompassLabelText.text = LocalisationService.GetText("popup.region.requirements_compass", "amount", usersCompassAmount, "compass_cost", compassCost);

            // Each state sets the body, button text and stars label. Met requirements get
            // FulfilledTextColor and missing ones DefaultTextColor.
            switch (regionState)
            {
                case RegionState.EarnStarsAndCompass:
                    InitEarnStarsAndCompassText();
                    break;

                case RegionState.EarnStars:
                    InitEarnStarsText();
                    break;

                case RegionState.InstantUnlock:
                    InitInstantUnlockText();
                    break;

                case RegionState.Unlock:
                    InitUnlockText();
                    break;
            }
        }

        private void InitEarnStarsAndCompassText()
        {
            SceneRoot.BodyText.text = LocalisationService.GetText("popup.region.earn_compass_and_stars",
                                                                "icon_stars", TextMeshProConstants.Stars.ToFormattedString(),
                                                                "icon_compass", TextMeshProConstants.Compass.ToFormattedString());
            SceneRoot.DisabledButtonText.text = LocalisationService.GetText("popup.region.unlock_button");
            // Reached only when stars are missing, so the result is positive: 10 required with 7
            // earned shows 3.
            var remainingStars = regionConfig.RequiredStars - SceneStateService.TotalStars;
            SceneRoot.StarsLabelText.text = LocalisationService.GetText("popup.region.requirements_stars", "amount", remainingStars);

            SceneRoot.StarsLabelText.color = SceneRoot.DefaultTextColor;
            SceneRoot.CompassLabelText.color = SceneRoot.DefaultTextColor;
        }

        private void InitEarnStarsText()
        {
            SceneRoot.BodyText.text = LocalisationService.GetText("popup.region.earn_stars",
                                                                "icon_stars", TextMeshProConstants.Stars.ToFormattedString());
            SceneRoot.DisabledButtonText.text = LocalisationService.GetText("popup.region.unlock_button");
            var remainingStars = regionConfig.RequiredStars - SceneStateService.TotalStars;
            SceneRoot.StarsLabelText.text = LocalisationService.GetText("popup.region.requirements_stars", "amount", remainingStars);

            SceneRoot.StarsLabelText.color = SceneRoot.DefaultTextColor;
            SceneRoot.CompassLabelText.color = SceneRoot.FulfilledTextColor;
        }

        private void InitInstantUnlockText()
        {
            SceneRoot.BodyText.text = LocalisationService.GetText("popup.region.earn_compass",
                                                                "icon_compass", TextMeshProConstants.Compass.ToFormattedString());
            SceneRoot.DisabledButtonText.text = LocalisationService.GetText("popup.region.unlock_button");
            // Stars are met in this state, so the stars label shows the done text instead of a
            // remaining count.
            SceneRoot.StarsLabelText.text = LocalisationService.GetText("popup.region.requirements_stars_done");

            // InstantUnlock means stars are met but compasses are short. The instant button offers
            // diamonds instead, priced by the currency service from the region's cost.
            var diamondCost = CurrencyStateService.GetRegionUnlockDiamondCost(regionConfig.Cost);
            SceneRoot.RequiredDiamondsText.text = LocalisationService.GetText("popup.region.buy_compass_button",
                                                                    "icon_diamond", TextMeshProConstants.Diamonds.ToFormattedString(),
                                                                    "amount", diamondCost);

            SceneRoot.StarsLabelText.color = SceneRoot.FulfilledTextColor;
            SceneRoot.CompassLabelText.color = SceneRoot.DefaultTextColor;
        }

        private void InitUnlockText()
        {
            // Both requirements are met, so the body is empty and the label goes on the live
            // unlock button instead of the disabled one.
            SceneRoot.BodyText.text = string.Empty;
            SceneRoot.UnlockButtonText.text = LocalisationService.GetText("popup.region.unlock_button");
            SceneRoot.StarsLabelText.text = LocalisationService.GetText("popup.region.requirements_stars_done");

            SceneRoot.StarsLabelText.color = SceneRoot.FulfilledTextColor;
            SceneRoot.CompassLabelText.color = SceneRoot.FulfilledTextColor;
        }

        private void InitButtons(RegionState regionState)
        {
            // The unlock button and the disabled placeholder are exclusive. In InstantUnlock the
            // placeholder and the instant button both show, and in the two earn states only the
            // placeholder shows.
            SetUnlockButtonActive(regionState == RegionState.Unlock);
            SetInstantUnlockButtonActive(regionState == RegionState.InstantUnlock);
        }

        private void SetUnlockButtonActive(bool status)
        {
            SceneRoot.UnlockButton.gameObject.SetActive(status);
            SceneRoot.DisabledButton.SetActive(!status);
        }

        private void SetInstantUnlockButtonActive(bool status)
        {
            SceneRoot.InstantUnlockButton.gameObject.SetActive(status);
        }

        private void InitProgress(RegionState regionState)
        {
            var compassCost = regionConfig.Cost.Amount;
            var regionUnlockCompassAmount = CurrencyStateService.GetUsersAmountOfType(CurrencyType.Compasses);

            var progress = DOTween.Sequence();
            // Every step appended to the sequence waits AnimationDelay first.
            progress.AppendInterval(SceneRoot.AnimationDelay);

            SceneRoot.CompassProgressImage.fillAmount = 0;
            // The fill target is owned compasses over the cost, unclamped here: owning 3 of 5
            // tweens the fill to 0.6.
            progress.Append(SceneRoot.CompassProgressImage.DOFillAmount(regionUnlockCompassAmount / (float)compassCost, SceneRoot.ProgressTweenDuration));
            // Both checkmarks start at scale zero, and only met requirements pop theirs to full
            // scale below.
            SceneRoot.StarCheckmark.transform.localScale = Vector3.zero;
            SceneRoot.CompassCheckmark.transform.localScale = Vector3.zero;

            // EarnStarsAndCompass has no case, so both checkmarks stay at zero.
            switch (regionState)
            {
                case RegionState.EarnStars:
                    // Inserted at an absolute time, so the compass checkmark overlaps the fill:
                    // with the defaults it starts 0.5 + 0.4 = 0.9 seconds in.
                    progress.Insert(SceneRoot.CheckmarkTweenDelay + SceneRoot.AnimationDelay,
                                        SceneRoot.CompassCheckmark.transform.DOScale(1, SceneRoot.CheckmarkTweenDuration).SetEase(SceneRoot.CheckmarkTweenEase));
                    break;

                case RegionState.InstantUnlock:
                    // This tween is not part of the sequence, so the star checkmark plays at once,
                    // without AnimationDelay.
                    SceneRoot.StarCheckmark.transform.DOScale(1, SceneRoot.CheckmarkTweenDuration)
                                .SetEase(SceneRoot.CheckmarkTweenEase);
                    break;

                case RegionState.Unlock:
                    SceneRoot.StarCheckmark.transform.DOScale(1, SceneRoot.CheckmarkTweenDuration)
                            .SetEase(SceneRoot.CheckmarkTweenEase);
                    progress.Insert(SceneRoot.CheckmarkTweenDelay + SceneRoot.AnimationDelay,
                                SceneRoot.CompassCheckmark.transform.DOScale(1, SceneRoot.CheckmarkTweenDuration).SetEase(SceneRoot.CheckmarkTweenEase));
                    break;
            }
        }

        protected override void AddListeners()
        {
            SceneRoot.CloseButton.onClick.AddListener(OnCloseAction);
            SceneRoot.BlockingBackground.onClick.AddListener(eventData => OnCloseAction());
            SceneRoot.UnlockButton.onClick.AddListener(Unlock);
            // Both buttons call the same Unlock, and the command is always given the instant
            // unlock button's rect.
            SceneRoot.InstantUnlockButton.onClick.AddListener(Unlock);
            base.AddListeners();
        }

        private RegionState GetRegionState()
        {
            // Stars and compasses are each compared with the region config, and the two flags
            // choose the state. For example, enough stars but 2 of 5 compasses gives
            // InstantUnlock.
            var missingStars = SceneStateService.TotalStars < regionConfig.RequiredStars;
            var missingCompass = CurrencyStateService.GetUsersAmountOfType(CurrencyType.Compasses) < regionConfig.Cost.Amount;


            if (missingStars && missingCompass)
            {
                return RegionState.EarnStarsAndCompass;
            }
            if (missingStars)
            {
                return RegionState.EarnStars;
            }
            if (missingCompass)
            {
                return RegionState.InstantUnlock;
            }
            return RegionState.Unlock;
        }

        private void Unlock()
        {
            InjectionFactory.Create<UnlockRegionCommand>(isoItem, SceneRoot.InstantUnlockButton.GetComponent<RectTransform>()).Execute();
        }

        protected override void OnCloseAction()
        {
            Close();
        }

        private enum RegionState
        {
            InstantUnlock,
            Unlock,
            EarnStarsAndCompass,
            EarnStars
        }
    }
}

/*
 * Shows the context menu for a region tile. Display looks up the RegionConfig at the item's
 * origin, fills the title and a star-requirement body, wires the buttons and only then activates
 * the panel. The popup button loads the region unlock popup additively and gives it the item and
 * the button's RectTransform. Cancel detaches listeners and runs a DeselectionCommand. Update is
 * empty, and the back button cancels only while listeners are attached.
 */
using System;
using UnityEngine;
using UnityEngine.SceneManagement;
using Alsanor.Adv5.Core;
using Alsanor.Adv5.Services;

namespace Alsanor.Adv5.Island
{
    public class ContextMenuRegionViewController : IContextMenuStateController, IDisposable
    {
        [Inject]
        public InjectionFactory InjectionFactory { get; set; }

        [Inject]
        public LocalisationService LocalisationService { get; set; }

        [Inject]
        public RegionConfigService RegionConfigService { get; set; }

        [Inject]
        public PopupLoader PopupLoader { get; set; }

        [Inject]
        public SceneStateService SceneStateService { get; set; }

        ContextMenuRegionView view;
        IsoItemState isoItem;
        RegionConfig regionConfig;
        bool isBackButtonActive;

        public ContextMenuRegionViewController(ContextMenuRegionView view)
        {
            this.view = view;
        }
        
        public void Display(IsoItemState isoItem)
        {
            this.isoItem = isoItem;
            // The region is found from the item's Origin and is looked up again on each Display.
            regionConfig = RegionConfigService.ConfigAt(isoItem.Origin);
            InitTexts();
            AddListeners();
            view.gameObject.SetActive(true);
        }

        void InitTexts()
        {
            int requiredStars = regionConfig.RequiredStars;
            // The shown count is capped at the requirement: with 12 stars required and 30 owned,
            // amount becomes 12, not 30.
            int currentShowedStars = Mathf.Min(requiredStars, SceneStateService.TotalStars);

            view.TitleText.text = LocalisationService.GetText("iso.context.region_ready_title");
            // The named placeholders amount, stars_needed and icon_stars follow the text key as
            // alternating name and value arguments.
            view.BodyText.text = LocalisationService.GetText("iso.context.region_requirements_stars", 
                                                    "amount", currentShowedStars,
                                                    "stars_needed", requiredStars,
                                                    "icon_stars", TextMeshProConstants.Stars.ToFormattedString());
        }

        public void Hide()
        {
            view.gameObject.SetActive(false);
            Dispose();
        }

        public void Update()
        {
        }

        public void OnBackButton()
        {
            if(isBackButtonActive)
            {
                OnCancelAction();
            }
        }

        public void Dispose()
        {
            RemoveListeners();
        }

        void AddListeners()
        {
            view.PopupButton.onClick.AddListener(OnPopupButton);
            view.CancelButton.onClick.AddListener(OnCancelAction);
            isBackButtonActive = true;
        }

        void RemoveListeners()
        {
            view.RemoveAllButtonListeners();
            isBackButtonActive = false;
        }

        void OnPopupButton()
        {
            // The popup controller is initialised through the load callback with the item and the
            // popup button's RectTransform.
            PopupLoader.Load<RegionUnlockPopupRoot, RegionUnlockPopupController>(LoadSceneMode.Additive, true, 
                controller => controller.Init(isoItem, view.PopupButton.GetComponent<RectTransform>()));
        }

        void OnCancelAction()
        {
            // Listeners come off before deselection runs, so a repeated click or back press does
            // not run it twice.
            RemoveListeners();
            InjectionFactory.Create<DeselectionCommand>().Execute();
        }
    }
}

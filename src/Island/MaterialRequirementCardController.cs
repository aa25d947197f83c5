/*
 * Fills one material requirement card. Init caches the player's stock of the material and sets a
 * capped count text. It sets the text colour and a checkmark from whether the requirement is met,
 * picks the icon from a sprite library, then plays a delayed progress fill and fade-in.
 */
using Alsanor.Adv5.Services;
using Alsanor.Services;
using DG.Tweening;
using UnityEngine;

namespace Alsanor.Adv5.Island
{
    public class MaterialRequirementCardController
    {
        [Inject]
        public LocalisationService LocalisationService { get; set; }

        [Inject]
        public MaterialStateService MaterialStateService { get; set; }

        private MaterialRequirementCard view;
        private RequiredMaterialConfig config;
        private int materialAmount;

        private SpriteLibraryController spriteLibraryController;

        public void Init(MaterialRequirementCard view, RequiredMaterialConfig material, float fadeInDelay, SpriteLibraryController spriteLibraryController)
        {
            this.view = view;
            config = material;
            this.spriteLibraryController = spriteLibraryController;

            // Read once here; the count text and the progress bar target use this cached value,
            // while the sufficiency checks ask the service again.
            materialAmount = MaterialStateService.GetMaterialAmount(config.Id, null);

            InitTexts();
            InitImages();

            FadeIn(fadeInDelay);
        }

        private void InitTexts()
        {
            InitAmountText();
        }

        private void InitAmountText()
        {
            var materialSufficient = MaterialStateService.HasEnough(config);
            // The shown current value is capped at the requirement, so holding 7 of a required 5
            // reads as 5 of 5.
            view.AmountText.text = LocalisationService.GetText("popup.upgrade.material.amount", "current", Mathf.Min(materialAmount, config.Amount), "required", config.Amount);
            view.AmountText.color = materialSufficient ? view.FilledAmountTextColor : view.DefaultAmountTextColor;
        }

        private void InitImages()
        {
            var materialSufficient = MaterialStateService.HasEnough(config);
            view.CompleteCheckmarkImage.gameObject.SetActive(materialSufficient);

            InitProgressBar();
            InitMaterialImage();
        }

        private void FadeIn(float delay)
        {
            var sequence = DOTween.Sequence();
            sequence.AppendInterval(delay);
            // The bar fills from 0, which InitProgressBar sets, to stock divided by requirement
            // over 0.6 seconds; 3 of 6 fills to 0.5.
            sequence.Append(view.ProgressBarImage.DOFillAmount((float) materialAmount / config.Amount, 0.6f));
            // The fade starts 0.3 seconds into the fill: with a delay of 0.8 the fill runs from
            // 0.8 to 1.4 seconds and the fade begins at 1.1.
            sequence.Insert(delay + 0.3f, view.FadeInAnimation.tween);

            sequence.Play();
        }

        private void InitMaterialImage()
        {
            var spriteId = string.Format("ic_material_{0}", config.Id);
            view.MaterialImage.sprite = spriteLibraryController.GetSprite(spriteId);
        }

        private void InitProgressBar()
        {
            view.ProgressBarImage.fillAmount = 0;
        }
    }
}

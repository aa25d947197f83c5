/*
 * Builds and drives the adventure HUD. Init sets up the slots, drag controller, hint controller,
 * fullscreen button and listeners, then returns the base Init enumerator. Dispose undoes the click
 * subscription and disposes the two controllers it created. Taps on the touch surface become
 * PointerClickCommands, and both the pause button and the back button execute
 * PauseAdventureGameplayCommand. The class also toggles the note panel, the invalid-drag icon and
 * overall HUD visibility.
 */
using System.Collections;
using UnityEngine;
using Alsanor.Adv5.Core;
using Alsanor.Adv5.Services;
using Alsanor.Adv5.Island;

namespace Alsanor.Adv5.Adventure
{
    public class AdventureUIController : SceneController<AdventureUIController, AdventureUIRoot>,
        IBackButtonHandler
    {
        private AdventureUIDragController dragController;
        private FullscreenButtonViewController fullscreenButtonViewController;
        /// <summary>
        /// Hashed once. The same parameter id serves as a bool on NotesAnimator and as a trigger on
        /// DragNotValidAnimator.
        /// </summary>
        private readonly int VisibilityParameter = Animator.StringToHash("Visibility");

        [Inject]
        public SlotsController SlotsController { get; set; }

        [Inject]
        public AdventureHintController AdventureHintController { get; set; }

        /// <summary>
        /// The setup steps run as soon as Init is called. The base coroutine is returned, not
        /// iterated here.
        /// </summary>
        public override IEnumerator Init()
        {
            InitSlots();
            InitDragController();
            InitHintButtonViewController();
            InitFullscreenButtonViewController();
            InitListeners();
            return base.Init();
        }

        public override void Dispose()
        {
            // Removes the handler that InitListeners added, so this controller stops receiving
            // clicks after disposal.
            SceneRoot.TouchInteractionReceiver.OnPointerClickAction -= OnPointerClick;
            fullscreenButtonViewController.SafeDispose();
            dragController.Dispose();
            base.Dispose();
        }

        public void ShowNote(InteractableComponent interactable)
        {
            // The note's text is looked up through the adventure localisation using the
            // interactable's NoteText key.
            SceneRoot.NotesText.text = LocalisationService.GetAdventureText(interactable.NoteText);
            SceneRoot.NotesAnimator.SetBool(VisibilityParameter, true);
        }

        public void HideNoteUI()
        {
            SceneRoot.NotesAnimator.SetBool(VisibilityParameter, false);
        }

        public void ShowInvalidDragLocationIcon(Vector2 screenPosition)
        {
            // Converts the screen point into local coordinates of the canvas rect. If the point
            // cannot be mapped, the icon is neither moved nor triggered.
            if (RectTransformUtility.ScreenPointToLocalPointInRectangle((RectTransform)SceneRoot.Canvas.transform, screenPosition, SceneRoot.Canvas.worldCamera, out var localPosition))
            {
                SceneRoot.DragNotValidIcon.anchoredPosition = localPosition;
                SceneRoot.DragNotValidAnimator.SetTrigger(VisibilityParameter);
            }
        }

        public void HideUI()
        {
            // Only the canvas group's alpha changes. Interactable and blocksRaycasts keep their
            // values, and the hint particles are switched off as well.
            SceneRoot.MainCanvasGroup.alpha = 0.0f;
            AdventureHintController.SetParticlesActive(false);
        }

        public void ShowUI()
        {
            SceneRoot.MainCanvasGroup.alpha = 1.0f;
            AdventureHintController.SetParticlesActive(true);
        }

        /// <summary>
        /// The back button takes the same path as the on-screen pause button.
        /// </summary>
        public void OnBackButton()
        {
            OnPauseButton();
        }

        private void InitSlots()
        {
            SlotsController.Init(SceneRoot.SingleSlots, SceneRoot.CombinableSlotView, SceneRoot.SlotHintAnimator);
            // The slot hint text comes from the general localisation key, not the adventure text
            // table.
            SceneRoot.SlotHintText.text = LocalisationService.GetText("adventure.hint.slot");
        }

        private void InitListeners()
        {
            SceneRoot.TouchInteractionReceiver.OnPointerClickAction += OnPointerClick;
            SceneRoot.PauseButton.onClick.AddListener(OnPauseButton);
        }

        private void InitDragController()
        {
            dragController = InjectionFactory.Create<AdventureUIDragController>();
            dragController.Init(SceneRoot);
        }

        private void InitFullscreenButtonViewController()
        {
            fullscreenButtonViewController = InjectionFactory.Create<FullscreenButtonViewController>();
            fullscreenButtonViewController.Init(SceneRoot.FullscreenButtonView);
        }

        private void InitHintButtonViewController()
        {

            AdventureHintController.Init(SceneRoot.HintButtonView, SceneRoot.HintView);
        }

        private void OnPauseButton()
        {
            // A new command instance is created for each press.
            InjectionFactory.Create<PauseAdventureGameplayCommand>().Execute();
        }

        private void OnPointerClick(UnityEngine.EventSystems.PointerEventData pointerData)
        {
            // Only the topmost raycast hit is forwarded, wrapped in a one-element list. Clicks
            // that hit no object are ignored.
            var go = pointerData.pointerCurrentRaycast.gameObject;
            if (go != null)
            {
                InjectionFactory.Create<PointerClickCommand>(
                    new System.Collections.Generic.List<Transform> { go.transform }
                ).Execute();
            }
        }
    }
}

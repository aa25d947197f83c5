/*
 * Scene root that exposes the adventure UI's references: the hint button and hint view, pause and
 * fullscreen controls, the touch receiver used for dragging, the single inventory slots, the
 * combinable slot group, and the animators and texts for notes, invalid-drag feedback and slot
 * hints.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Alsanor.Adv5.Core;
using Alsanor.Adv5.Island;

namespace Alsanor.Adv5.Adventure
{
    public class AdventureUIRoot : SceneRoot<AdventureUIRoot, AdventureUIController>
    {
        public HintButtonView HintButtonView;
        public Button PauseButton;
        public HintView HintView;
        public TouchInteractionReceiver TouchInteractionReceiver;
        public CanvasGroup MainCanvasGroup;
        public List<SlotView> SingleSlots;
        public CombinableSlotsView CombinableSlotView;
        public Animator NotesAnimator;
        public TMPro.TextMeshProUGUI NotesText;
        public RectTransform DragNotValidIcon;
        public Animator DragNotValidAnimator;
        public Animator SlotHintAnimator;
        public TMPro.TextMeshProUGUI SlotHintText;
        public FullscreenButtonView FullscreenButtonView;
    }
}

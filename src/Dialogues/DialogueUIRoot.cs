/*
 * Holds the scene references that DialogueUIController uses: a funnel set and a default set of
 * animator, event dispatcher and caption, plus the clue, texts, touch area and speaker tabs.
 */
namespace Alsanor.Adv5.Dialogues {
	using Adv5.Core;
	using Adv5.Services;
	using Coroutines;
	using DG.Tweening;
	using UnityEngine;
	using UnityEngine.EventSystems;
	using UnityEngine.UI;
	using TMPro;
	
	public class DialogueUIRoot : SceneRoot<DialogueUIRoot, DialogueUIController> {
		[Header( "funnel" )]
		public Animator FunnelAnimator;
		public AnimationEventDispatcher FunnelEventDispatcher;
		public TextMeshProUGUI FunnelCaptionText;

		[Header( "default" )]
		public Animator DefaultAnimator;
		public AnimationEventDispatcher DefaultEventDispatcher;
		public GameObject Clue;
		public TextMeshProUGUI TapToContinueText;
		public TextMeshProUGUI SpeechBubbleText;
		public TextMeshProUGUI DefaultCaptionText;
		public PointerListener TouchBlocker;
		/// <summary>
		/// Indexed by (int) DialoguePosition, so the order must match that enum.
		/// </summary>
		public DialogueTabView[] Tabs;
	}
}

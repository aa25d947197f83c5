/*
 * Scene references for the scene unlock popup: buttons, background blocker, texts, thumbnail and
 * loading fill images, character container, animator, and the event dispatcher whose indexed
 * actions drive the character entrance and listener setup.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Alsanor.Adv5.Core;

namespace Alsanor.Adv5.Island
{
	public class SceneUnlockPopupRoot : PopupSceneRoot<SceneUnlockPopupRoot, SceneUnlockPopupController>
	{
		public Button InvestigateButton;
		public Button CancelButton;
		public PointerListener BlockingBackground;
		public CanvasGroup BackgroundCanvasGroup;
		public RectTransform PopupContainer;
		public TextMeshProUGUI Title;
		public TextMeshProUGUI SceneName;
		public TextMeshProUGUI SceneNumber;
		public TextMeshProUGUI PlayPreviousSceneText;
		public TextMeshProUGUI InvestigateButtonText;
		public Image SceneThumbnail;
		public Image LoadingIndicator;
		public Transform CharacterContainer;
		public Animator Animator;
		public AnimationEventDispatcher AnimationEventDispatcher;
	}
}

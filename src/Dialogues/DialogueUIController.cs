/*
 * Shows dialogue lines, either as centred captions or as speaker lines in a speech bubble with a
 * named tab, in either a default or a funnel layout. Setup or SetupForFunnel must run first,
 * because DisplayLine uses the animator, caption text and animation waiter they choose. Each
 * DisplayLine rebinds the tap handler and starts a coroutine that plays the open animation, waits
 * for the Idle event and then writes the text. Taps and the back button call the stored onNextLine
 * callback only once Idle has been reached. A separate clue image fades in and out as lines gain
 * or lose a clue name.
 */
namespace Alsanor.Adv5.Dialogues {
	using Adv5.Core;
	using Adv5.Services;
	using Coroutines;
	using DG.Tweening;
	using UnityEngine;
	using UnityEngine.UI;
	using System;
	using System.Collections;
	using TMPro;
	using UnityEngine.EventSystems;

	public class DialogueUIController : SceneController<DialogueUIController, DialogueUIRoot>, IBackButtonHandler {
		/// <summary>
		/// Parameter hashes are computed once and shared by the panel animator and every tab
		/// animator.
		/// </summary>
		private readonly int ExecuteTrigger = Animator.StringToHash ("execute");
		private readonly int SpeakerBool = Animator.StringToHash ("is_speaker");
		private readonly int OpenBool = Animator.StringToHash ("is_open");

		private enum AnimationState { Default, Idle }

		private Animator currentAnimator;
		private TextMeshProUGUI currentCaptionText;
		private WaitForAnimationState<AnimationState> waitForAnimationState;
		private Action onNextLine;
		private Future<object> nextTextFuture;
		private string activeClueName;
		private bool backButtonActive;

		[Inject] public CharacterConfigService CharacterConfigService { private get; set; }

		/// <summary>
		/// Setup runs first and then the funnel fields overwrite the default ones. In the reverse
		/// order Setup would put the default animator and caption back.
		/// </summary>
		public void SetupForFunnel( Action onNextLine ) {
			Setup( onNextLine );

			currentAnimator = SceneRoot.FunnelAnimator;
			currentCaptionText = SceneRoot.FunnelCaptionText;
			waitForAnimationState = new WaitForAnimationState<AnimationState>(
				SceneRoot.FunnelEventDispatcher,
				AnimationState.Default
			);
		}

		/// <summary>
		/// The clue sprite is replaced only when a sprite is given, so passing null keeps the one
		/// already on the image.
		/// </summary>
		public void Setup( Action onNextLine, Sprite clueSprite = null ) {
			currentAnimator = SceneRoot.DefaultAnimator;
			currentCaptionText = SceneRoot.DefaultCaptionText;
			waitForAnimationState = new WaitForAnimationState<AnimationState>(
				SceneRoot.DefaultEventDispatcher,
				AnimationState.Default
			);

			this.onNextLine = onNextLine;

			SceneRoot.Clue.SetActive( false );

			SceneRoot.DefaultCaptionText.text = string.Empty;
			SceneRoot.SpeechBubbleText.text = string.Empty;
			SceneRoot.TapToContinueText.text = LocalisationService.GetText( "dialogue.tap_to_continue" );

			SetClueSprite( clueSprite );
		}

		public void DisplayLine( DialogueLineConfig config ) {
			InitListeners();

			// Before the new coroutine starts, the previous line's future is disposed and the
			// field is replaced, so only the newest line writes its text.
			if ( config.IsCaption() ) {
				nextTextFuture.SafeDispose();
				nextTextFuture = DisplayCaptionLine( config ).StartAndCatch();
			}
			else {
				nextTextFuture.SafeDispose();
				nextTextFuture = DisplayCharacterLine( config ).StartAndCatch();
			}

			UpdateClue( config.GetClueName() );
		}

		public void Hide() {
			Clear();
			SceneRoot.gameObject.SetActive( false );
		}

		public void OnBackButton() {
			// backButtonActive is true only between a DisplayLine and the next Clear. The Idle
			// check blocks advancing while the open animation is still playing.
			if ( backButtonActive && waitForAnimationState.HasState( AnimationState.Idle ) ) {
				onNextLine();
			}
		}

		private void OnDisplayNextLineButton( PointerEventData pointerData ) {
			if ( waitForAnimationState.HasState( AnimationState.Idle ) ) {
				onNextLine();
			}
		}

		private void InitListeners() {
			// Clearing first keeps exactly one handler, since DisplayLine runs this for every
			// line. Stacked handlers would call onNextLine several times per tap.
			SceneRoot.TouchBlocker.onClick.RemoveAllListeners();
			SceneRoot.TouchBlocker.onClick.AddListener( OnDisplayNextLineButton );

			backButtonActive = true;
		}

		private void UpdateClue( string clueName ) {
			// Only changes between empty and non-empty animate. For example, null to "a" shows the
			// clue, "a" to "b" leaves it visible, and "b" to null hides it.
			var hasClueName = !clueName.IsNullOrEmpty();
			var hadClueName = !activeClueName.IsNullOrEmpty();

			if ( !hasClueName && hadClueName ) {
				HideClue();
			} else if ( hasClueName && !hadClueName ) {
				ShowClue();
			}

			activeClueName = clueName;
		}

		private void ShowClue() {
			// This stops a running hide sequence, which targets Clue, so it cannot deactivate the
			// clue later. Alpha and scale are reset because the hide leaves them at 0 and 0.5.
			DOTween.Kill( SceneRoot.Clue );
			var image = SceneRoot.Clue.GetComponent<Image>();
			var color = image.color;
			color.a = 1f;
			image.color = color;
			SceneRoot.Clue.transform.localScale = Vector3.one;
			SceneRoot.Clue.SetActive( true );
		}

		private void HideClue() {
			var sequence = DOTween.Sequence();
			sequence.Append( SceneRoot.Clue.GetComponent<Image>().DOFade( 0f, 0.5f ) );
			// Join runs the scale in parallel with the fade, so both finish after 0.5 seconds.
			sequence.Join( SceneRoot.Clue.transform.DOScale( 0.5f, 0.5f ) );
			sequence.OnComplete( () => SceneRoot.Clue.SetActive( false ) );
			// The target lets DOTween.Kill in ShowClue find this sequence.
			sequence.SetTarget( SceneRoot.Clue );
			sequence.Play();
		}

		private void SetClueSprite( Sprite sprite ) {
			if ( sprite != null ) {
				SceneRoot.Clue.GetComponent<Image>().sprite = sprite;
			}
		}

		private IEnumerator DisplayCaptionLine( DialogueLineConfig config ) {
			CloseAllTabs();
			yield return Animate( config );

			currentCaptionText.alignment = GetTextAlignment( config );
			currentCaptionText.text = LocalisationService.GetDialogueLine( config.TextKey );

			SceneRoot.SpeechBubbleText.text = string.Empty;
		}

		private IEnumerator DisplayCharacterLine( DialogueLineConfig config ) {
			CloseInactiveTabs( config.GetSpeakerPosition() );
			yield return Animate( config );

			SceneRoot.SpeechBubbleText.alignment = GetTextAlignment( config );
			SceneRoot.SpeechBubbleText.text = LocalisationService.GetDialogueLine( config.TextKey );

			currentCaptionText.text = string.Empty;

			ShowTab( config );
		}

		private IEnumerator Animate( DialogueLineConfig config ) {
			// Resetting the waiter stops an Idle left over from the previous line from ending the
			// wait at once. Resetting the triggers stops a stale execute trigger from firing
			// again.
			waitForAnimationState.Reset();

			currentAnimator.ResetAllTriggers();
			currentAnimator.SetBool( SpeakerBool, !config.IsCaption() );
			currentAnimator.SetBool( OpenBool, true );
			currentAnimator.SetTrigger( ExecuteTrigger );

			return waitForAnimationState.Await( AnimationState.Idle );
		}

		private void CloseInactiveTabs( DialoguePosition activePosition ) {
			for ( var i = 0; i < SceneRoot.Tabs.Length; i++ ) {
				// Tabs are indexed by the enum value of DialoguePosition.
				if ( i != (int) activePosition ) {
					var tab = SceneRoot.Tabs[ i ];
					tab.Animator.SetBool( OpenBool, false );
				}
			}
		}

		private void CloseAllTabs() {
			foreach ( var tab in SceneRoot.Tabs ) {
				tab.Animator.SetBool( OpenBool, false );
			}
		}

		private void ShowTab( DialogueLineConfig config ) {
			var position = config.GetSpeakerPosition();
			var tab = SceneRoot.Tabs[ (int) position ];
			var characterConfig = CharacterConfigService.GetConfigByName( config.SpeakerName );

			tab.Animator.SetBool( OpenBool, true );
			tab.Text.color = characterConfig.GetColor();
			tab.Text.SetText( LocalisationService.GetCharacterName( characterConfig.Id ) );

			// Every other tab is closed again after the speaker's tab is opened.
			CloseInactiveTabs( position );
		}

		private TextAlignmentOptions GetTextAlignment( DialogueLineConfig config ) {
			return config.IsCaption() ? TextAlignmentOptions.Center : TextAlignmentOptions.Left;
		}

		private void Clear() {
			SceneRoot.Clue.SetActive( false );
			// With activeClueName reset, the next line that has a clue shows it again.
			activeClueName = null;
			backButtonActive = false;
			RemoveListeners();
		}
	}
}

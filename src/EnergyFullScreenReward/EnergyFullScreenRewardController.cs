/*
 * Drives the reward scene's animator. Init puts the animator in the Init state. ShowReward
 * activates the scene and plays the state named after the reward type. It waits a type-dependent
 * fraction of the clip, passes the doober spawn position to the callback, waits out the rest of
 * the clip and then deactivates the scene.
 */
namespace Alsanor.Adv5.EnergyFullScreenReward {
	using Adv5.Core;
	using Coroutines;
	using System;
	using System.Collections;
	using UnityEngine;

	/// <summary>
	/// Hands the callback a world position and a sorting order for the doobers.
	/// </summary>
	public class DooberPosition {
		public Vector3 WorldPosition;
		public int SortingOrder;
	}

	public class EnergyFullScreenRewardController : SceneController<EnergyFullScreenRewardController, EnergyFullScreenRewardRoot> {
		private const string InitStateName = "Init";

		public override IEnumerator Init() {
			return base.Init()
				.ContinueWith( () => ResetSceneAnimator() );
		}

		public IEnumerator ShowReward( EnergyRewardType rewardType, Action<DooberPosition> externalFeedbackAction ) {
			ShowRewardScreen();
			return PlayRewardAnimationClip( rewardType )
				.ContinueWith( () => WaitForEffectFinished( externalFeedbackAction, rewardType ) )
				.ContinueWith( () => HideRewardScreen() );
		}

		private IEnumerator ResetSceneAnimator() {
			SceneRoot.EnergyRefillAnimator.SetAnimationState( InitStateName );
			return Coroutines.Yield( AwaitConstants.WaitForEndOfFrame );
		}

		private void ShowRewardScreen() {
			SceneRoot.gameObject.SetActive( true );
		}

		private IEnumerator PlayRewardAnimationClip( EnergyRewardType rewardType ) {
			// The state name is the enum member name, such as "TwoBars", so animator states must
			// use exactly these names.
			SceneRoot.EnergyRefillAnimator.SetAnimationState( rewardType.ToString() );
			return Coroutines.Yield( AwaitConstants.WaitForEndOfFrame );
		}

		private IEnumerator WaitForEffectFinished( Action<DooberPosition> externalFeedbackAction, EnergyRewardType rewardType ) {
			var currentAnimationClipLength = SceneRoot.EnergyRefillAnimator.GetCurrentAnimatorStateInfo(0).length;
			// For example, a 2-second clip with TwoBars (0.5) calls the callback at 1 second and
			// then waits 1 more second. The default of 1.0 calls it at the end of the clip and
			// waits 0.
			var timeForExternalFeedback = GetExternalFeedbackTiming( rewardType ) * currentAnimationClipLength;
			var remainingTime = currentAnimationClipLength - timeForExternalFeedback;

			return Coroutines.Yield( new WaitForSeconds( timeForExternalFeedback ) )
				.ContinueWith( () => { if ( externalFeedbackAction != null ) { externalFeedbackAction( GetExternalFeedbackLocation() ); } } )
				.ContinueWith( () => new WaitForSeconds( remainingTime ) );
		}

		private static float GetExternalFeedbackTiming( EnergyRewardType rewardType ) {
			switch ( rewardType ) {
				case EnergyRewardType.OneBar:
					return 0.4f;
				case EnergyRewardType.TwoBars:
					return 0.5f;
				case EnergyRewardType.ThreeBars:
					return 0.7f;
				default:
					return 1.0f;
			}
		}

		private DooberPosition GetExternalFeedbackLocation() {
			var result = new DooberPosition();
			result.WorldPosition = SceneRoot.DoobersSpawningAnchor.position;
			// One above the reward canvas, so the doobers draw over the reward screen.
			result.SortingOrder = SceneRoot.Canvas.sortingOrder + 1;
			return result;
		}

		private void HideRewardScreen() {
			SceneRoot.gameObject.SetActive( false );
		}
	}
}

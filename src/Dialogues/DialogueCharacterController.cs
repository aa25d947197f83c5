/*
 * Shows one dialogue character as a container object holding one Spine skeleton per mood, with at
 * most one mood active at a time. AddMood builds hidden mood instances up front. Apply then
 * switches the active mood, places and flips the container for a screen position, and starts a
 * slide-and-fade-in when the character is not already fully shown. TransitionOut slides and fades
 * the active mood away and deactivates every mood when it finishes. Only one DOTween sequence is
 * kept, so each new transition kills the previous one.
 */
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using Spine.Unity;
using UnityEngine;
using Alsanor.Adv5.Core;
using Alsanor.Adv5.Services;

namespace Alsanor.Adv5.Dialogues
{
	using Debug = UnityEngine.Debug;
    using SpineAnimationState = Spine.AnimationState;

	public class DialogueCharacterController
	{
		const int MoveOffset = 200;
		const float TransitionDuration = 0.6F;
		const int PosY = -170;
		/// <summary>
		/// Uniform scale given to every mood instance in AddMood, on top of the container's facing
		/// flip.
		/// </summary>
		const int Scale = 95;

		readonly GameObject container;
		readonly Dictionary<string, SkeletonAnimation> moods = new Dictionary<string, SkeletonAnimation>();
		string characterName;
		string activeMood;
		Sequence transitionSequence;
		/// <summary>
		/// Tells Apply whether the live sequence is a fade-out, which it must reverse, or a
		/// fade-in, which it may leave running.
		/// </summary>
		bool isTransitioningOut;

		public DialogueCharacterController(string name, Transform charactersContainer)
		{
			characterName = name;
			container = new GameObject(name);
			// The parent is set with the world position kept, but the local position is
			// overwritten right after, so the container always starts at (0, -170, 0) under the
			// characters container.
			container.transform.SetParent(charactersContainer.transform, true);
			container.transform.localPosition = new Vector3(0, PosY, 0);
			container.layer = charactersContainer.gameObject.layer;
		}

		public DialoguePosition Position { get; private set; }

		public void AddMood(string name, GameObject prefab)
		{
			GameObject characterGameObject = Object.Instantiate(prefab);
			characterGameObject.layer = container.gameObject.layer;
			characterGameObject.transform.SetParent(container.transform, true);
			characterGameObject.transform.localPosition = Vector3.zero;
			characterGameObject.transform.localScale = Vector3.one * Scale;
			var skeleton = characterGameObject.GetComponent<SkeletonAnimation>();
			AddAnimations(skeleton, name);

			characterGameObject.ReplaceSpineSkeletonShader();
			characterGameObject.SetActive(false);
			// Dictionary.Add throws on a duplicate mood name, and by then the instance has already
			// been created and parented.
			moods.Add(name, skeleton);
		}

		public bool HasMood(string mood)
		{
			return moods.ContainsKey(mood);
		}

		public void Apply(string mood, DialoguePosition position, Camera camera)
		{
			// Visibility and the previous mood are read before SetMood, because SetMood activates
			// the new mood and would make IsActive true.
			bool isVisible = IsActive();
			string previousMood = activeMood;
			// SetMood must come before SetPosition, since sorting is set on the active mood's
			// renderer.
			SetMood(mood);
			SetPosition(position, camera);
			bool isTransitioning = transitionSequence != null && transitionSequence.IsActive();
			bool isFadingInSameMood = isTransitioning && !isTransitioningOut && activeMood == previousMood;
			// A fade-in restarts when the character was hidden, when a fade-out is running, or
			// when alpha is below 1. The exception is a fade-in of the same mood already under
			// way: reapplying that mood midway lets the running tween finish instead of restarting
			// it.
			if (!isVisible || (isTransitioning && isTransitioningOut) || (!isFadingInSameMood && moods[activeMood].skeleton.a < 1))
			{
				TransitionIn();
			}
		}

		void AddAnimations(SkeletonAnimation skeletonAnimation, string moodName)
		{
			// A skeleton with exactly one animation gets just a looping "<character>_<mood>".
			// Otherwise, for character Hero and mood happy, "Hero_happy" plays once and
			// "Hero_happy_loop" is queued to repeat after it.
			if (skeletonAnimation.Skeleton.Data.Animations.Count == 1)
			{
				// single looping animation for idle
				var loopingMoodAnimation = string.Format("{0}_{1}", characterName, moodName);
				skeletonAnimation.AnimationState.AddAnimation(0, loopingMoodAnimation, true, 0.0f);
			}
			else
			{
				var transitionAnimationName = string.Format("{0}_{1}", characterName, moodName);
				skeletonAnimation.AnimationState.AddAnimation(0, transitionAnimationName, false, 0.0f);

				// the first animation plays once, then the loop animation repeats
				var loopingAnimationName = string.Format("{0}_{1}_loop", characterName, moodName);
				skeletonAnimation.AnimationState.AddAnimation(0, loopingAnimationName, true, 0.0f);
			}
		}

		void TransitionIn()
		{
			isTransitioningOut = false;
			DisposeTransitionSequence();

			// With facing 1 the offset is -200, and From() makes the tween start 200 units left of
			// the current x and end at it; facing -1 mirrors this.
			int offset = MoveOffset * Position.GetFacing() * -1;
			transitionSequence = DOTween.Sequence();
			transitionSequence.Append(container.transform.DOLocalMoveX(
			  container.transform.localPosition.x + offset, TransitionDuration).From());
			transitionSequence.Join(CreateCharacterFadeTween(0, 1, TransitionDuration));
			transitionSequence.Play();
		}

		public void TransitionOut()
		{
			isTransitioningOut = true;
			DisposeTransitionSequence();

			// Unlike TransitionIn, the slide goes from the current x to x + offset, so the
			// character leaves the way it came in.
			int offset = MoveOffset * Position.GetFacing() * -1;
			transitionSequence = DOTween.Sequence();
			transitionSequence.Append(container.transform.DOLocalMoveX(
			  container.transform.localPosition.x + offset, TransitionDuration));
			transitionSequence.Join(CreateCharacterFadeTween(1, 0, TransitionDuration));
			// Moods are deactivated only when the fade-out completes. A later Apply kills this
			// sequence without completing it, so the deactivation does not fire.
			transitionSequence.OnComplete(DeactivateAllMoods);
			transitionSequence.Play();
		}

		void DisposeTransitionSequence()
		{
			if (transitionSequence != null)
			{
				// Kill(false) stops the tween where it stands, without jumping to its end or
				// firing OnComplete.
				transitionSequence.Kill(false);
			}
		}

		Tween CreateCharacterFadeTween(float startAlpha, float endAlpha, float duration)
		{
			Spine.Skeleton skeleton = moods[activeMood].GetComponent<SkeletonAnimation>().skeleton;
			// Alpha is set at once, so a fade always starts from startAlpha even if an earlier
			// fade was cut off midway; activeMood must already have been set by Apply.
			skeleton.a = startAlpha;
			var fade = DOTween.To(() => { return skeleton.a; }, (value) => { skeleton.a = value; },
								  endAlpha, duration);
			return fade;
		}

		public void Hide()
		{
			foreach (var mood in moods)
			{
				mood.Value.gameObject.SetActive(false);
			}
		}

		public bool IsActive()
		{
			return moods.Any(item => item.Value.gameObject.activeInHierarchy);
		}

		public void Dispose()
		{
			// Destroying the container also removes every mood instance parented under it.
			Object.Destroy(container);
			moods.Clear();
		}

		void SetMood(string mood)
		{
			// Null, empty or unknown moods fall back to DialogueConfigService.DefaultMood, which
			// must itself have been added or the lookup below throws.
			if (string.IsNullOrEmpty(mood) || !moods.ContainsKey(mood))
			{
				mood = DialogueConfigService.DefaultMood;
			}

			// show the appropriate mood character
			DeactivateAllMoods();
			moods[mood].gameObject.SetActive(true);

			activeMood = mood;
		}

		void SetPosition(DialoguePosition position, Camera camera)
		{
			Position = position;
			container.transform.position = ToWorld(camera);
			UpdateDirectionFacing();
			UpdateSorting();
		}

		void UpdateDirectionFacing()
		{
			int dir = Position.GetFacing();
			// Taking the absolute x before multiplying by the facing sign keeps repeated calls
			// from flipping the character back and forth.
			container.transform.localScale = new Vector3(
				Mathf.Abs(container.transform.localScale.x) * dir,
				container.transform.localScale.y,
				container.transform.localScale.z
			);
		}

		void UpdateSorting()
		{
			SkeletonAnimation characterRootSkeletonAnimation = moods[activeMood];
			// Only the active mood's renderer gets the order; the other moods keep theirs until
			// they become active and this runs again.
			characterRootSkeletonAnimation.GetComponent<Renderer>().sortingOrder = Position.GetSortingOrder();
		}

		Vector3 ToWorld(Camera camera)
		{
			// Position.GetX is treated as a screen x and projected at the near clip plane; only
			// the resulting world x is kept, with y fixed at -170 and z at 0.
			var vector = new Vector3(Position.GetX(), 0, camera.nearClipPlane);
			return new Vector3(camera.ScreenToWorldPoint(vector).x, PosY, 0);
		}

		void DeactivateAllMoods()
		{
			moods.Values.ForEach(mood => mood.gameObject.SetActive(false));
		}
	}
}

/*
 * Controls one chest in the drawer. Init stores the slot's view, chest config, reward and anchors,
 * then fills the icons and amount text and parks the chest under its start anchor at 0.55 scale.
 * TweenChest moves it to its end anchor while scaling it to 1. OpenChest plays the open animation,
 * plays the reward sound once the box-opened event arrives, and ends on the animation-finished
 * event. InitFinalState places the chest at its end anchor in the open idle pose with no tween.
 */
using System;
using System.Collections;
using DG.Tweening;
using Alsanor.Adv5.Core;
using Alsanor.Adv5.Services;
using Alsanor.Coroutines;
using UnityEngine;

namespace Alsanor.Adv5.HiddenObject
{
    public class ChestViewController : IDisposable
    {
        /// <summary>
        /// Values match the indices sent by the chest animator's events.
        /// </summary>
        private enum AnimationState
        {
            Default = -1,
            BoxOpened = 10,
            BoxAnimationFinished = 20
        }

        private const float ChestTweenDuration = 0.6f;

        private ChestView view;
        private SceneChestConfig.ChestConfig chestConfig;
        private RewardController reward;
        private RectTransform startPosition;
        private RectTransform endPosition;

        private readonly int OpenChestTrigger = UnityEngine.Animator.StringToHash("open");
        private readonly int OpenChestIdleTrigger = UnityEngine.Animator.StringToHash("open_idle");

        [Inject] public ChestsSpriteLibraryController ChestsSpriteLibraryController { private get; set; }

        [Inject] public AudioService AudioService { private get; set; }

        public void Init(ChestView view, ChestAndReward chestAndReward, RectTransform startPosition, RectTransform endPosition)
        {
            this.view = view;
            chestConfig = chestAndReward.Chest;
            reward = chestAndReward.Reward;
            this.startPosition = startPosition;
            this.endPosition = endPosition;
            InitChest();
        }

        public void Dispose()
        {
            view.AnimationEventDispatcher.Dispose();
        }

        public void Reset()
        {
            // Keeps z and moves the chest left by twice the screen width, which puts it out of
            // view until it is set up again.
            view.transform.position = new Vector3(-2 * Screen.width, 0, view.transform.position.z);
        }

        public void InitFinalState()
        {
            // worldPositionStays is true, so the chest keeps its on-screen spot when reparented
            // and the tween starts from where it stands.
            view.transform.SetParent(endPosition, true);
            view.transform.position = endPosition.position;
            view.transform.localScale = Vector3.one;
            
            view.Animator.ResetAllTriggers();
            view.Animator.SetTrigger(OpenChestIdleTrigger);
        }
        
        public IEnumerator TweenChest(float delay)
        {
            view.transform.SetParent(endPosition, true);
            
            Sequence seq = DOTween.Sequence();

            // The leading interval staggers the chests; Join runs the scale alongside the move,
            // and both last 0.6 s.
            seq.AppendInterval(delay);
            seq.Append(view.ChestTransform.DOMove(endPosition.position, ChestTweenDuration));

            seq.Join(view.transform.DOScale(Vector3.one, ChestTweenDuration));

            return seq.Await();
        }
        
        public IEnumerator OpenChest()
        {
            var waitForAnimationState =
                new WaitForAnimationState<AnimationState>(view.AnimationEventDispatcher, AnimationState.Default);
            
            view.Animator.ResetAllTriggers();
            view.Animator.SetTrigger(OpenChestTrigger);

            // Waits for BoxOpened, plays the reward sound, then waits for BoxAnimationFinished,
            // all on the same waiter.
            return waitForAnimationState.Await(AnimationState.BoxOpened)
                .ContinueWith(() => { AudioService.PlaySFX(AudioId.end_round_reward_scene_chest); })
                .ContinueWith(() => waitForAnimationState.Await(AnimationState.BoxAnimationFinished));
        }

        private void InitChest()
        {
            // The reward sprite may arrive later; the icon is set when it does, and the rest of
            // InitChest goes on without waiting.
            reward.GetSprite().ContinueWith(sprite =>
            {
                var itemSprite = sprite;
                view.RewardIcon.sprite = itemSprite;
                return itemSprite;
            }).StartAndCatch();
            view.ChestIcon.sprite = ChestsSpriteLibraryController.GetSprite(chestConfig);
            view.ChestText.text = reward.Amount.ToString();
            // worldPositionStays is false, so the chest takes the start anchor's local space; a
            // zero anchoredPosition then centres the chest transform on it.
            view.transform.SetParent(startPosition, false);
            view.ChestTransform.anchoredPosition = Vector2.zero;
            view.transform.localScale = new Vector3(0.55f, 0.55f, 1f);

            view.Animator.ResetAllTriggers();
        }
    }
}

/*
 * Shows the landmark bark, an animated character with a speech bubble whose line depends on the
 * landmark state. Init stores the item, hides the view, clears the character container and creates
 * the character controller once; SetState, Display and Hide all use that controller. Display
 * animates the bubble at once and reveals the character only after its loading future ends.
 * SetState picks a mood and a localised line, and Hide fades the bubble out as a coroutine.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Alsanor.Adv5.Core;
using Alsanor.Adv5.Services;
using Alsanor.Adv5.Shared;
using Alsanor.Coroutines;
using Random = UnityEngine.Random;

namespace Alsanor.Adv5.Landmark
{
    public class LandmarkBarkController : IDisposable
    {
        /// <summary>
        /// None means the state has no bark, so SetState leaves the mood and the text unchanged.
        /// </summary>
        private enum BarkType
        {
            Increment,
            WatchAd,
            ExtraShift,
            CoolDown,
            None
        }

        private const float SpeechBubbleTweenTime = 0.3f;
        /// <summary>
        /// Sequence indexes 1 to this count get a fixed line; every other index gets a random line.
        /// </summary>
        private const int SequentialStepCount = 8;

        /// <summary>
        /// Exclusive upper bounds for item-specific bark ids, e.g. Increment picks 1 to 29.
        /// </summary>
        private static readonly Dictionary<BarkType, int> SpecificTypeAmounts = new Dictionary<BarkType, int>
        {
            {BarkType.Increment, 30},
            {BarkType.WatchAd, 15},
            {BarkType.ExtraShift, 15},
            {BarkType.CoolDown, 15}
        };

        /// <summary>
        /// Exclusive upper bounds for generic bark ids, e.g. WatchAd picks 1 to 44.
        /// </summary>
        private static readonly Dictionary<BarkType, int> RandomTypeAmounts = new Dictionary<BarkType, int>
        {
            {BarkType.Increment, 30},
            {BarkType.WatchAd, 45},
            {BarkType.ExtraShift, 15},
            {BarkType.CoolDown, 15}
        };

        /// <summary>
        /// The moods the character is loaded with; GetCharacterMood returns only these.
        /// </summary>
        private readonly List<string> characterMoods = new List<string> {"happy", "idle", "tired", "ready"};

        private IsoItemState isoItem;
        private readonly LandmarkBarkView view;

        private UICharacterController uiCharacterController;
        private Future<bool> loadingFuture;

        public LandmarkBarkController(LandmarkBarkView view)
        {
            this.view = view;
        }

        [Inject] public InjectionFactory InjectionFactory { get; set; }
        [Inject] public LocalisationService LocalisationService { get; set; }

        public void Init(int sortingOrder, IsoItemState isoItem)
        {
            this.isoItem = isoItem;
            loadingFuture.SafeDispose();
            view.gameObject.SetActive(false);
            view.CharacterContainer.transform.RemoveChildren();
            view.SpeechbubbleGroup.alpha = 0f;
            InitCharaterController(sortingOrder);
            // One above the given order, so the bubble draws over the character.
            view.Speechbubble.sortingOrder = sortingOrder + 1;
        }

        private void InitCharaterController(int sortingOrder)
        {
            // Later Init calls keep the existing controller; only Dispose clears it.
            if (uiCharacterController == null)
            {
                uiCharacterController = InjectionFactory.Create<UICharacterController>();
                loadingFuture = uiCharacterController.Init(view.CharacterContainer.transform,
                    LandmarkConstants.LandmarkCharacterId, characterMoods, 1, 75f, LayerConstants.UI, sortingOrder);
            }
        }

        private string GetCharacterMood(BarkType barkState)
        {
            switch (barkState)
            {
                case BarkType.Increment:
                    return "ready";
                case BarkType.WatchAd:
                    return "idle";
                case BarkType.ExtraShift:
                    return "happy";
                case BarkType.CoolDown:
                    return "tired";
                default:
                    return "idle";
            }
        }

        public void SetState(LandmarkState state)
        {
            // States without a bark type are ignored.
            var barkType = GetBarkTypeByVideoAdState(state);
            if (barkType != BarkType.None)
            {
                uiCharacterController.SwitchMood(GetCharacterMood(barkType));
                view.BarkText.text = GetBarkText(barkType);
            }
        }

        public void Display()
        {
            view.gameObject.SetActive(true);
            // The character stays hidden while it loads, but the bubble starts animating right
            // away.
            view.CharacterContainer.SetActive(false);
            view.Speechbubble.gameObject.SetActive(true);
            StartSpeechbubbleTransition();

            // Awaits loading, plays the transition in only if loading succeeded, then shows the
            // container in either case.
            loadingFuture.Await()
                .ContinueWith(result =>
                {
                    if (result)
                    {
                        uiCharacterController.TransitionIn(100f, SpeechBubbleTweenTime, string.Empty);
                    }
                })
                .ContinueWith(() => { view.CharacterContainer.SetActive(true); })
                .StartAndCatch();
        }

        private void StartSpeechbubbleTransition()
        {
            // Starts 450 units below its anchor so that the tween slides it up into place.
            view.Speechbubble.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, -450f);

            var sequence = DOTween.Sequence();
            // The gradient fades in over 0.1s while the joined slide and group fade run together
            // for 0.3s.
            sequence.Append(view.SpeechbubbleGradient.DOFade(1, 0.1f));
            sequence.Join(view.Speechbubble.GetComponent<RectTransform>()
                .DOAnchorPos(Vector2.zero, SpeechBubbleTweenTime));
            sequence.Join(view.SpeechbubbleGroup.DOFade(1, SpeechBubbleTweenTime));
            sequence.Play();
        }

        public IEnumerator Hide()
        {
            // The character transition is not awaited; the returned coroutine ends when both fades
            // end.
            uiCharacterController.TransitionOut(100f, 0.2f, string.Empty);

            var sequence = DOTween.Sequence();
            sequence.Append(view.SpeechbubbleGradient.DOFade(0, SpeechBubbleTweenTime));
            sequence.Join(view.SpeechbubbleGroup.DOFade(0, SpeechBubbleTweenTime));
            return Coroutines.Coroutines.Yield(sequence.WaitForCompletion());
        }

        private int GetSequenceIndex(BarkType barkType)
        {
            // Total bars across all levels: the current level's progress plus the bars of levels 1
            // to Level-1.
            var barProgress = isoItem.LevelBarProgress;
            for (var i = 1; i < isoItem.Level; i++)
            {
                barProgress += isoItem.Config.Landmark.Dots.GetBarsPerLevel(i);
            }

            // Two bars per step, e.g. 5 total bars give 1 + 2 = 3.
            var sequenceIndex = 1 + (int) Mathf.Floor(barProgress / 2);

            if (barkType == BarkType.CoolDown)
            {
                // A cooldown bark uses the previous step; with 0 or 1 bars this gives 0, which is
                // outside the sequential range.
                sequenceIndex -= 1;
            }

            return sequenceIndex;
        }

        private string GetBarkText(BarkType barkType)
        {
            string barkId;
            var barkTypeString = barkType.ToString().ToLower();
            var sequenceIndex = GetSequenceIndex(barkType);
            var isSequential = sequenceIndex > 0 && sequenceIndex <= SequentialStepCount;

            if (isSequential)
            {
                barkId = string.Format(LandmarkConstants.SequenceBark, isoItem.Config.Id, barkTypeString,
                    sequenceIndex);
            }
            else
            {
                // Integer Range(0, 2) returns 0 or 1, a coin flip between generic and
                // item-specific barks.
                var isSpecific = Random.Range(0, 2) == 1;
                if (!isSpecific)
                {
                    barkId = string.Format(LandmarkConstants.RandomBark, barkTypeString,
                        RandomBarkId(RandomTypeAmounts, barkType));
                }
                else
                {
                    barkId = string.Format(LandmarkConstants.SpecificBark, isoItem.Config.Id, barkTypeString,
                        RandomBarkId(SpecificTypeAmounts, barkType));
                }
            }

            return LocalisationService.GetText(barkId);
        }

        private static int RandomBarkId(Dictionary<BarkType, int> lookup, BarkType barkType)
        {
            var randomAmount = lookup[barkType];
            // The integer overload excludes the maximum, so ids run from 1 to amount-1.
            return Random.Range(1, randomAmount);
        }

        private static BarkType GetBarkTypeByVideoAdState(LandmarkState landmarkState)
        {
            switch (landmarkState)
            {
                case LandmarkState.VideoAdsAvailable:
                    return BarkType.WatchAd;
                case LandmarkState.RenovationAvailable:
                    return BarkType.Increment;
                case LandmarkState.CoolingDown:
                    return BarkType.CoolDown;
                case LandmarkState.ExtraShift:
                    return BarkType.ExtraShift;
                default:
                    return BarkType.None;
            }
        }

        public void Dispose()
        {
            // Nulling the field lets a later Init create a fresh controller.
            uiCharacterController.SafeDispose();
            uiCharacterController = null;
            loadingFuture.SafeDispose();
        }
    }
}

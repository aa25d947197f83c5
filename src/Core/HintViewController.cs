/*
 * Shows hint markers that fly from a start point to a scene item, using a pool of clones of one
 * hidden template view. Init must run first: it prepares the template, so clones inherit its
 * sorting order and inactive state, and then fills the pool. Each DisplayHint takes a view,
 * parents it to the item and plays a DOTween sequence tracked per item. HideHints kills those
 * sequences and returns every active view to the pool. Both dictionaries are keyed by item, so one
 * item can hold only one hint between calls to HideHints.
 */
namespace Alsanor.Adv5.Core
{
    using System.Collections.Generic;
    using System.Linq;
    using DG.Tweening;
    using UnityEngine;
    using Alsanor.Adv5.Services;

    public class HintViewController
    {
        private static readonly int HitTrigger = Animator.StringToHash("Hit");
        private const float PunchScaleInPixels = -200f;
        private const float MaxPunchScale = -.2f;
        private HintView originalHintView;

        private List<HintView> pool;
        private Dictionary<SceneItem, HintView> activeHintViews;
        private Dictionary<SceneItem, Sequence> activeHintAnimations;
        [Inject]
        public AudioService AudioService { get; set; }

        public HintViewController()
        { }

        public void Init(HintView originalHintView)
        {
            this.originalHintView = originalHintView;
            // This happens before any clone is made, so pooled views inherit the trail's sorting
            // order and start inactive.
            this.originalHintView.TrailRenderer.sortingOrder = this.originalHintView.MainRenderer.sortingOrder;
            this.originalHintView.gameObject.SetActive(false);
            this.pool = new List<HintView>();
            this.Reset();
            this.InitPool();
        }

        public void Reset()
        {
            // Replaces both maps with empty ones; the pool and any running sequences are left
            // untouched.
            this.activeHintViews = new Dictionary<SceneItem, HintView>();
            this.activeHintAnimations = new Dictionary<SceneItem, Sequence>();
        }

        public void DisplayHint(SceneItem itemToHint, Vector2 hintStartPosition)
        {
            this.DisplayHint(itemToHint, hintStartPosition, 0f,true);
        }

        public void DisplayHint(SceneItem itemToHint, Vector2 hintStartPosition, float delay, bool isPlayingSound)
        {
            HintView hintView = this.GetOrCreateHintView();
            // Dictionary.Add throws if this item already has an active hint, so HideHints must run
            // before the same item is hinted again.
            this.activeHintViews.Add(itemToHint, hintView);
            hintView.gameObject.SetActive(true);
            hintView.transform.SetParent(itemToHint.transform);
            hintView.transform.position = hintStartPosition;
            Sequence hintAnimation = this.CreateDisplayHintTweenSequence(hintView, itemToHint, delay, isPlayingSound);
            this.activeHintAnimations.Add(itemToHint, hintAnimation);
            hintAnimation.Play();
        }

        public void HighlightActiveHints()
        {
            foreach(HintView activeHintView in this.activeHintViews.Values)
            {
                activeHintView.transform.DOPunchScale(new Vector3(.3f,.3f,0f),.2f,10);
            }
        }

        public void HideHints()
        {
            foreach (Sequence hintAnimation in this.activeHintAnimations.Values)
            {
                if (hintAnimation != null)
                {
                    // Kill does not complete the sequence, so its OnComplete removal does not run
                    // while this dictionary is being enumerated.
                    hintAnimation.Kill();
                }
            }
            this.activeHintAnimations.Clear();

            foreach (HintView hintView in this.activeHintViews.Values)
            {
                hintView.gameObject.SetActive(false);
                this.pool.Add(hintView);
            }
            this.activeHintViews.Clear();
        }

        private void InitPool()
        {
            for (int i = 0; i < this.originalHintView.InitialPoolSize; i++)
            {
                HintView hintView = this.CreateHintView();
                this.pool.Add(hintView);
            }
        }

        private Sequence CreateDisplayHintTweenSequence(HintView hintView, SceneItem itemToHint, float delay, bool isPlayingSound = true)
        {
            float moveDuration = hintView.MoveDuration;
            Ease moveXEaseType = hintView.MoveXEaseType;
            Ease moveYEaseType = hintView.MoveYEaseType;
            float inItemPunchDuration = hintView.InItemPunchDuration;
            Vector2 size;
            {
                Bounds bounds = itemToHint.Item.GetComponent<SpriteRenderer>().bounds;
                size = bounds.size;
            }
            // A negative punch shrinks the item. It scales inversely with the larger side of the
            // sprite bounds and is capped at a 20% shrink: a side of 500 gives -0.4, clamped to
            // -0.2, and a side of 2000 gives -0.1.
            float punchScale = Mathf.Max(PunchScaleInPixels/ Mathf.Max(size.x,size.y),MaxPunchScale);
            Sequence hintAnimation = DOTween.Sequence();
            // Order: delay, optional tap sound, animator trigger, then a move in which X and Y run
            // together with separate eases, an optional item punch and an optional arrive sound.
            hintAnimation.AppendInterval(delay);
            if (isPlayingSound)
            {
                hintAnimation.AppendCallback(() => this.AudioService.PlaySFX(AudioId.ho_hint_tap));
            }
            hintAnimation.AppendCallback(() => hintView.Animator.SetTrigger(HintViewController.HitTrigger));
            hintAnimation.Append(
                hintView.transform
                    .DOMoveX(itemToHint.Origin.transform.position.x, moveDuration)
                    .SetEase(moveXEaseType)
            );
            hintAnimation.Join(
                hintView.transform
                    .DOMoveY(itemToHint.Origin.transform.position.y, moveDuration)
                    .SetEase(moveYEaseType)
            );
            if (inItemPunchDuration != 0f)
            {
                hintAnimation.Append(
                    itemToHint.Item.transform
                        .DOPunchScale(new Vector3(punchScale,punchScale,0f),inItemPunchDuration,1,.25f)
                    );
            }
            if (isPlayingSound)
            {
                hintAnimation.AppendCallback(() => this.AudioService.PlaySFX(AudioId.ho_hint_arrive));
            }
            // Only the animation entry is dropped on completion; the view stays in activeHintViews
            // and stays visible until HideHints.
            hintAnimation.OnComplete(() => {
                if (this.activeHintAnimations.ContainsKey(itemToHint))
                {
                    this.activeHintAnimations.Remove(itemToHint);
                }
            });
            return hintAnimation;
        }

        private HintView GetOrCreateHintView()
        {
            // Takes from the front of the pool and instantiates only when the pool is empty.
            HintView hintView = this.pool.FirstOrDefault();
            if (hintView != null)
            {
                this.pool.RemoveAt(0);
            }
            else
            {
                hintView = this.CreateHintView();
            }
            return hintView;
        }

        private HintView CreateHintView()
        {
            return GameObject.Instantiate(this.originalHintView);
        }
    }
}

/*
 * Drives one clue icon in the scene browser: a static found or unknown display, a hidden state,
 * and a reveal animation added to a DOTween Sequence the caller owns. During the reveal the icon
 * gets its own Canvas with override sorting. At the end that Canvas is destroyed, unless the
 * caller opts out and calls ResetSortingOrder itself.
 */
using DG.Tweening;
using UnityEngine;
using Alsanor.Adv5.Core;
using Alsanor.Adv5.Services;

namespace Alsanor.Adv5.SceneBrowser
{
    public class SceneBrowserClueViewController
    {
        [Inject] public AudioService AudioService { private get; set; }

        private readonly SceneBrowserClueView view;

        public SceneBrowserClueViewController(SceneBrowserClueView view)
        {
            this.view = view;
        }

        /// <summary>
        /// Sets the resting display without animation. Unknown shows when value is false; Found and
        /// its container show when it is true. The scale goes back to one and the glows are hidden,
        /// undoing what AnimateFound leaves behind.
        /// </summary>
        public void Found(bool value)
        {
            view.gameObject.SetActive(true);
            view.Unknown.gameObject.SetActive(!value);
            view.Found.gameObject.SetActive(value);
            view.FoundContainer.gameObject.SetActive(value);
            view.FoundContainer.transform.localScale = Vector3.one;
            view.Glow1.gameObject.SetActive(false);
            view.Glow2.gameObject.SetActive(false);
        }

        public void Disabled()
        {
            view.gameObject.SetActive(false);
        }

        public void ReplaceSprite(Sprite sprite)
        {
            view.Found.sprite = sprite;
        }
        
        /// <summary>
        /// Only adds steps, and the caller must play seq. After the callback, the container grows
        /// to twice its size over 0.8 s while the glows spin opposite ways for 1.1 s and fade over
        /// their first 0.2 s. After a 1 s delay the container shrinks back to one over 0.3 s.
        /// </summary>
        public void AnimateFound(Sequence seq, bool autoResetCanvasSorting = true)
        {
            view.FoundContainer.gameObject.SetActive(false);
            view.Unknown.gameObject.SetActive(true);
            OverrideSorting();
            seq.AppendCallback(() =>
            {
                view.Unknown.gameObject.SetActive(false);
                view.Found.gameObject.SetActive(true);
                view.Glow1.gameObject.SetActive(true);
                view.Glow2.gameObject.SetActive(true);
                view.FoundContainer.gameObject.SetActive(true);
                AudioService.PlaySFX(AudioId.scenebrowser_new_clue_found);
            });
            seq.Append(view.FoundContainer.transform.DOScale(Vector3.one * 2f, 0.8f).SetEase(Ease.OutElastic));
            seq.Join(view.Glow1.transform.DOLocalRotate(Vector3.back * 90, 1.1f, RotateMode.FastBeyond360)
                .SetEase(Ease.Linear));
            seq.Join(view.Glow2.transform.DOLocalRotate(Vector3.back * -90, 1.1f, RotateMode.FastBeyond360)
                .SetEase(Ease.Linear));
            seq.Join(view.FoundContainer.transform.DOScale(Vector3.one, .3f).SetDelay(1f).SetEase(Ease.InQuad));
            seq.Join(view.Glow1.DOFade(0f, .2f).SetEase(Ease.Linear));
            seq.Join(view.Glow2.DOFade(0f, .2f).SetEase(Ease.Linear));
            if (autoResetCanvasSorting)
            {
                seq.AppendCallback(() => { ResetSortingOrder(); });
            }
        }

        /// <summary>
        /// Keeps any higher order already set, goes at least one above the Canvas found from the
        /// view, and uses sortingOrder when it is larger. For example, on the first call with a
        /// card canvas at 5 and an argument of 0, the added canvas gets 6.
        /// </summary>
        public void OverrideSorting(int sortingOrder = 0)
        {
            Canvas cardCanvas = view.GetComponentInParent<Canvas>();

            Canvas overrideCanvas = view.gameObject.GetComponent<Canvas>();
            if (overrideCanvas == null)
            {
                overrideCanvas = view.gameObject.AddComponent<Canvas>();
                overrideCanvas.overrideSorting = true;
            }

            overrideCanvas.sortingOrder = Mathf.Max(Mathf.Max(overrideCanvas.sortingOrder, cardCanvas.sortingOrder + 1),
                sortingOrder);
        }
        /// <summary>
        /// Removing the added Canvas puts the clue back into its card's draw order. Unity carries
        /// out Destroy at the end of the frame.
        /// </summary>
        public void ResetSortingOrder()
        {
            Canvas overrideCanvas = view.gameObject.GetComponent<Canvas>();
            Object.Destroy(overrideCanvas);
        }
    }
}

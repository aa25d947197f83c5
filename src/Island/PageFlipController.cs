/*
 * Animates a page turn between the photobook's index and detail spreads with a DOTween sequence
 * that rotates the flip view about Y. Each flip turns the view to 90°, swaps which page is
 * parented to it at that edge-on moment, then turns on to 180° (forward) or back to 0° (backward).
 * At the end, the moving page returns to its container and the flip view is hidden. Index pages
 * are non-interactive during flips; IndexToDetail leaves them disabled until a DetailToIndex flip
 * ends. Callers can yield PlayPageAnimation for a fixed wait or AwaitPageFlip for the sequence
 * itself, and Dispose restores alpha and interactivity.
 */
using System;
using System.Collections;
using DG.Tweening;
using UnityEngine;
using Alsanor.Adv5.Core;

namespace Alsanor.Adv5.Island {
    using Coroutines;

    public class PageFlipController : IDisposable {
        const float PageFlipDuration = 0.25f;
        Sequence seq;
        readonly PageFlipView view;

        public enum FlipDirection {
            IndexToIndexForward,
            IndexToIndexBackwards,
            IndexToDetail,
            DetailToIndex
        }

        /// <summary>
        /// Euler angles: at 90° about Y the flipping page is edge-on, which is where its contents
        /// are swapped; 180° is fully turned.
        /// </summary>
        readonly Vector3 HalfPage = new Vector3(0, 90, 0);
        readonly Vector3 FullPage = new Vector3(0, 180, 0);
        /// <summary>
        /// The fixed wait used by PlayPageAnimation is 0.325 s, independent of the sequence length,
        /// which is two 0.25 s rotations, 0.5 s in total.
        /// </summary>
        WaitForSeconds PageWaitTime = new WaitForSeconds(0.325f);

        public PageFlipController(PageFlipView view) {
            this.view = view;
            // The flip view and the detail pages start hidden or transparent until a flip needs
            // them.
            view.gameObject.SetActive(false);
            view.detailLeft.alpha = 0;
            view.detailRight.alpha = 0;
            view.DetailContainer.gameObject.SetActive(false);
        }

        /// <summary>
        /// Returns an empty coroutine when there is no sequence or it has stopped playing, so
        /// callers can always yield the result.
        /// </summary>
        public IEnumerator AwaitPageFlip() { return seq == null || !seq.IsPlaying()  ? Coroutines.Empty() : seq.Await(); }

        /// <summary>
        /// Starts the flip and yields PageWaitTime once; the tween sequence keeps running after
        /// this coroutine ends.
        /// </summary>
        public IEnumerator PlayPageAnimation(FlipDirection direction) {
            DoTheFlip(direction);
            yield return PageWaitTime;
        }

        void DoTheFlip(FlipDirection direction) {
            // Rotation is reset because backward flips leave or start the view at 180°.
            view.transform.localRotation = Quaternion.identity;
            view.gameObject.SetActive(true);
            seq = DOTween.Sequence();

            switch (direction) {
                case FlipDirection.IndexToIndexForward:
                    // Keeping world position lets the right index page stay where it is on screen
                    // while it becomes a child of the rotating view.
                    view.indexRight.transform.SetParent(view.transform, true);
                    SetIndexPagesInteractive(false);
                    seq.Append(view.transform.DOLocalRotate(HalfPage, PageFlipDuration)).SetEase(Ease.Linear);
                    // At 90° the right page goes back to its container transparent, and the left
                    // page takes its place on the view. The left page is pre-rotated 180° so it
                    // faces forward once the view reaches 180°.
                    seq.AppendCallback(() => {
                        view.indexRight.alpha = 0;
                        view.indexRight.transform.SetParent(view.IndexContainer, false);
                        view.indexLeft.transform.SetParent(view.transform, false);
                        view.indexLeft.transform.localRotation = Quaternion.Euler(FullPage);
                        });
                    seq.Append(view.transform.DOLocalRotate(FullPage, PageFlipDuration)).SetEase(Ease.Linear);
                    // The right index page fades back in alongside the second half of the
                    // rotation.
                    seq.Join(view.indexRight.DOFade(1, PageFlipDuration)).SetDelay(0.1f);
                    seq.AppendCallback(() => {
                        ResetPage(view.indexLeft, view.IndexContainer);
                        SetIndexPagesInteractive(true);
                    });
                    break;
                case FlipDirection.IndexToIndexBackwards:
                    SetIndexPagesInteractive(false);
                    // A backward flip starts from the finished forward pose: the view at 180° with
                    // the left page mirrored on it, then turns back toward 0°.
                    view.indexLeft.transform.SetParent(view.transform, true);
                    view.indexLeft.transform.localRotation = Quaternion.Euler(FullPage);
                    view.transform.localRotation = Quaternion.Euler(FullPage);
                    seq.Append(view.transform.DOLocalRotate(HalfPage, PageFlipDuration)).SetEase(Ease.Linear);
                    seq.AppendCallback(
                        () => {
                            // The left page returns to its container unrotated and transparent, so
                            // it can fade in while the right page rides the view back to 0°.
                            view.indexLeft.transform.SetParent(view.IndexContainer, false);
                            view.indexLeft.transform.localRotation = Quaternion.identity;
                            view.indexRight.transform.SetParent(view.transform, false);
                            view.indexLeft.alpha = 0;
                        });
                    seq.Append(view.transform.DOLocalRotate(Vector3.zero, PageFlipDuration))
                        .SetEase(Ease.Linear);
                    seq.Join(view.indexLeft.DOFade(1, PageFlipDuration)).SetDelay(0.1f);
                    seq.AppendCallback(() => {
                        ResetPage(view.indexRight, view.IndexContainer);
                        SetIndexPagesInteractive(true);
                    });
                    break;
                case FlipDirection.IndexToDetail:
                    // The detail container is shown first so the right detail page can fade in
                    // while the index page turns.
                    view.DetailContainer.gameObject.SetActive(true);
                    view.indexRight.transform.SetParent(view.transform, true);
                    SetIndexPagesInteractive(false);
                    seq.Append(view.transform.DOLocalRotate(HalfPage, PageFlipDuration)).SetEase(Ease.Linear);
                    seq.Join(view.detailRight.DOFade(1, PageFlipDuration));
                    // At 90° the right index page is returned transparent, and the left detail
                    // page moves onto the view turned 180°, so it reads correctly at the end.
                    seq.AppendCallback(() => {
                        view.indexRight.alpha = 0;
                        view.indexRight.transform.SetParent(view.IndexContainer, false);
                        view.detailLeft.alpha = 1;
                        view.detailLeft.transform.SetParent(view.transform, false);
                        view.detailLeft.transform.localRotation = Quaternion.Euler(FullPage);
                    });
                    seq.Append(view.transform.DOLocalRotate(FullPage, PageFlipDuration)).SetEase(Ease.Linear);
                    // The left index page is hidden under the detail spread, and index pages stay
                    // non-interactive here.
                    seq.AppendCallback(() => {
                         view.indexLeft.alpha = 0;
                         ResetPage(view.detailLeft, view.DetailContainer);
                    });
                    break;
                case FlipDirection.DetailToIndex:
                    // This mirrors IndexToDetail: the left detail page starts on the view at 180°,
                    // and the left index page is made visible underneath.
                    view.DetailContainer.gameObject.SetActive(true);
                    view.detailLeft.transform.SetParent(view.transform, true);
                    view.detailLeft.transform.localRotation = Quaternion.Euler(FullPage);
                    view.transform.localRotation = Quaternion.Euler(FullPage);
                    view.indexLeft.alpha = 1;
                    seq.Append(view.transform.DOLocalRotate(HalfPage, PageFlipDuration)).SetEase(Ease.Linear);
                    // At 90° the left detail page goes home transparent, and the right index page
                    // rides the view back to 0°.
                    seq.AppendCallback(() => {
                        view.detailLeft.alpha = 0;
                        view.detailLeft.transform.SetParent(view.DetailContainer, false);
                        view.detailLeft.transform.localRotation = Quaternion.identity;
                        view.indexRight.alpha = 1;
                        view.indexRight.transform.SetParent(view.transform, false);
                        });
                    seq.Append(view.transform.DOLocalRotate(Vector3.zero, PageFlipDuration)).SetEase(Ease.Linear);
                    seq.Join(view.detailRight.DOFade(0, PageFlipDuration));
                    seq.AppendCallback(() => {
                        // The detail container is hidden only once the flip has finished, after
                        // the right detail page has faded out.
                        view.DetailContainer.gameObject.SetActive(false);
                        ResetPage(view.indexRight, view.IndexContainer);
                        SetIndexPagesInteractive(true);
                    });
                    break;
            }
        }

        /// <summary>
        /// Returns a page to its container with no rotation and hides the flip view; every flip
        /// ends here.
        /// </summary>
        void ResetPage(CanvasGroup page, RectTransform container) {
            page.transform.SetParent(container, false);
            page.transform.localRotation = Quaternion.identity;
            view.gameObject.SetActive(false);
        }

        void SetIndexPagesInteractive(bool value) {
            view.indexLeft.interactable = value;
            view.indexRight.interactable = value;
        }
        
        /// <summary>
        /// Kills the running sequence and forces all pages visible and index pages clickable,
        /// whatever step the flip stopped at.
        /// </summary>
        public void Dispose() {
            seq.SafeKill(true);
            view.indexLeft.alpha = 1;
            view.indexRight.alpha = 1;
            view.detailLeft.alpha = 1;
            view.detailRight.alpha = 1;
            view.indexLeft.interactable = true;
            view.indexRight.interactable = true;
        }
    }
}

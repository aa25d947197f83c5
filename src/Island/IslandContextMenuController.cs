/*
 * Drives the island context menu panel. One state controller per menu kind is created at Init.
 * Display picks one for the item based on its category and modes, hides the previous one, slides
 * and fades the panel in, and hands the item to the chosen controller. HideAll animates the panel
 * out, and its end callback runs Reset, which hides every controller and leaves the panel parked
 * and inactive. A scheduled Update, started and stopped by callers, forwards to the current state,
 * as do the back button and funnel customisation.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using UnityEngine;
using Alsanor.Adv5.Core;
using Alsanor.Adv5.Services;

namespace Alsanor.Adv5.Island
{
    public class IslandContextMenuController: SceneController<IslandContextMenuController, IslandContextMenuRoot>, IBackButtonHandler
    {
        List<IContextMenuStateController> stateControllers;
        /// <summary>
        /// Holds the panel's target visibility; it flips as soon as a show or hide tween starts,
        /// not when that tween finishes.
        /// </summary>
        bool isPanelVisible = false;
        /// <summary>
        /// Only one show or hide tween exists at a time, because each new one kills the previous.
        /// </summary>
        Sequence animationSequence;
        IDisposable scheduledUpdate;

        IContextMenuStateController currentState;
        public IslandContextMenuController()
        {
        }

        public override System.Collections.IEnumerator Init()
        {
            // The controllers must exist before Reset, which iterates them to hide each one.
            CreateStateControllers();
            Reset();

            return base.Init();
        }

        public override void Dispose()
        {
            // Cancels the scheduled Update first, since Update dereferences currentState, which is
            // set to null below.
            scheduledUpdate.SafeDispose();
            scheduledUpdate = null;

            foreach(var controller in stateControllers)
            {
                controller.Dispose();
            }
            stateControllers.Clear();
            currentState = null;

            base.Dispose();
        }

        public void Display(IsoItemState contextMenuItem)
        {
            // The previous state is hidden before switching; the panel itself is left alone if
            // already visible.
            HideCurrent();
            SwitchCurrentState(contextMenuItem);

            if(currentState != null)
            {
                ShowContextMenuPanel();

                currentState.Display(contextMenuItem);
            }
        }

        public T GetCurrentState<T> () where T : IContextMenuStateController {
            // Direct cast, so it throws InvalidCastException when the current state is not a T.
            return (T)currentState;
        }


        public void HideAll()
        {
            // Reset runs only at the end of the hide tween. If the panel is already hidden,
            // HideContextMenuPanel does nothing and Reset is not called.
            HideContextMenuPanel (delegate {
                Reset();
            });
        }

        public void StartUpdate()
        {
            // The null check makes repeated calls harmless: only the first creates a schedule,
            // with a 50 ms TimeSpan under this type's name.
            if(scheduledUpdate == null)
            {
                scheduledUpdate = Scheduler.Schedule(GetType().ToString(), Update, TimeSpan.FromMilliseconds(50), true);
            }
        }

        public void StopUpdate()
        {
            scheduledUpdate.SafeDispose();
            scheduledUpdate = null;
        }

        public void Update()
        {
            // Needs a current state, so StartUpdate belongs after a Display that selected one.
            currentState.Update();
        }

        void HideCurrent()
        {
            if(currentState != null)
            {
                currentState.Hide();
            }
        }

        public void CustomiseForFunnel()
        {
            // States that are not a ContextMenuPlacementViewController are left unchanged.
            if(currentState is ContextMenuPlacementViewController)
            {
                var current = currentState as ContextMenuPlacementViewController;
                current.CustomiseForFunnel();
            }
        }

        public void RevertFunnelCustomisation()
        {
            if(currentState is ContextMenuPlacementViewController)
            {
                var current = currentState as ContextMenuPlacementViewController;
                current.RevertFunnelCustomisation();
            }
        }

        public System.Collections.IEnumerator AwaitAnimation()
        {
            // Yields one frame at a time until the current show or hide tween stops playing, and
            // returns at once when there is none.
            while (animationSequence != null && animationSequence.IsPlaying())
            {
                yield return null;
            }
        }

        #region Context Menu Panel Animation

        void ShowContextMenuPanel()
        {
            if (!isPanelVisible)
            {
                // The root is activated before animating because Reset leaves it inactive.
                SceneRoot.gameObject.SetActive(true);
                isPanelVisible = true;
                if (animationSequence != null)
                {
                    // Killing a running hide tween also drops its pending callback, since
                    // DOTween's Kill does not complete by default. As a result, a Reset queued by
                    // HideAll does not run over the menu being shown.
                    animationSequence.Kill();
                }

                var contextMenuPanelAnimationData = SceneRoot.ContextMenuAnimationsAndEffectsView.ContextMenuPanelAnimationData;

                animationSequence = DOTween.Sequence();

                // The slide to anchored Y 0 and the fade to alpha 1 run together through Join,
                // both over InAnimationDuration.
                animationSequence.Append(SceneRoot.Panel.DOAnchorPosY(0f, contextMenuPanelAnimationData.InAnimationDuration).SetEase(contextMenuPanelAnimationData.MoveInAnimationEase));

                animationSequence.Join(SceneRoot.PanelCanvasGroup.DOFade(1f, contextMenuPanelAnimationData.InAnimationDuration).SetEase(contextMenuPanelAnimationData.FadeInAnimationEase));

                animationSequence.Play();
            }
        }

        void HideContextMenuPanel (Action callback)
        {
            if (isPanelVisible == true)
            {
                isPanelVisible = false;
                if (animationSequence != null)
                {
                    animationSequence.Kill();
                }

                var contextMenuPanelAnimationData = SceneRoot.ContextMenuAnimationsAndEffectsView.ContextMenuPanelAnimationData;

                animationSequence = DOTween.Sequence();
                animationSequence.Append(SceneRoot.Panel.DOAnchorPosY(contextMenuPanelAnimationData.PanelOutYPosition, contextMenuPanelAnimationData.OutAnimationDuration).SetEase(contextMenuPanelAnimationData.MoveOutAnimationEase));
                animationSequence.Join(SceneRoot.PanelCanvasGroup.DOFade(0f, contextMenuPanelAnimationData.OutAnimationDuration).SetEase(contextMenuPanelAnimationData.FadeOutAnimationEase));
                // Appended after the joined move and fade, so the callback fires once both have
                // finished.
                animationSequence.AppendCallback (delegate {
                    callback ();
                });
                animationSequence.Play();
            }
        }

        #endregion

        void CreateStateControllers()
        {
            stateControllers = new List<IContextMenuStateController>();
            // PlacementView and ClearView are each shared by two controllers, the general one and
            // the shrub variant. Display hides the previous state before showing the next on the
            // same view.
            stateControllers.Add(InjectionFactory.Create<ContextMenuDecorationsViewController>(SceneRoot.DecorationsView));
            stateControllers.Add(InjectionFactory.Create<ContextMenuBuildingsViewController>(SceneRoot.BuildingsView));
            stateControllers.Add(InjectionFactory.Create<ContextMenuPlacementViewController>(SceneRoot.PlacementView));
            stateControllers.Add(InjectionFactory.Create<ContextMenuMovementViewController>(SceneRoot.MovementView));
            stateControllers.Add(InjectionFactory.Create<ContextMenuClearObstaclesViewController>(SceneRoot.ClearView));
            stateControllers.Add(InjectionFactory.Create<ContextMenuTimerViewController>(SceneRoot.TimerView));
            stateControllers.Add(InjectionFactory.Create<ContextMenuConstructionViewController>(SceneRoot.ConstructionView));
            stateControllers.Add(InjectionFactory.Create<ContextMenuRegionViewController>(SceneRoot.RegionView));
            stateControllers.Add(InjectionFactory.Create<ContextMenuLandmarksViewController>(SceneRoot.LandmarksView));
            stateControllers.Add(InjectionFactory.Create<ContextMenuShrubsPlacementViewController>(SceneRoot.PlacementView));
            stateControllers.Add(InjectionFactory.Create<ContextMenuClearShrubsViewController>(SceneRoot.ClearView));
        }

        void Reset()
        {
            foreach(var controller in stateControllers)
            {
                controller.Hide();
            }

            // Alpha 0 and the out Y position are the starting values the show tween animates from.
            SceneRoot.PanelCanvasGroup.alpha = 0f;

            var contextMenuPanelAnimationData = SceneRoot.ContextMenuAnimationsAndEffectsView.ContextMenuPanelAnimationData;
            SceneRoot.Panel.anchoredPosition = new Vector2(SceneRoot.Panel.anchoredPosition.x, contextMenuPanelAnimationData.PanelOutYPosition);
            SceneRoot.gameObject.SetActive(false);
        }

        void SwitchCurrentState(IsoItemState isoItem)
        {
            // Branch order matters. The shrub checks come first, so a shrub in placement mode gets
            // the shrub placement menu rather than the general one. Construction (an upgrade at
            // level 0) is tested before the timer; for example, an upgrading level-0 building gets
            // construction and a level-2 one gets the timer.
            if(isoItem.Config.Category == IsoItemCategory.Shrub && isoItem.IsInPlacementMode)
            {
                currentState = stateControllers.Find(o => o is ContextMenuShrubsPlacementViewController);
            }
            else if(isoItem.Config.Category == IsoItemCategory.Shrub)
            {
                currentState = stateControllers.Find(o => o is ContextMenuClearShrubsViewController);
            }
            else if(isoItem.IsInPlacementMode)
            {
                currentState = stateControllers.Find(o => o is ContextMenuPlacementViewController);
            }
            else if(isoItem.IsInMovementMode)
            {
                currentState = stateControllers.Find(o => o is ContextMenuMovementViewController);
            }
            else if(isoItem.IsUpgradeInProgress && isoItem.Level < 1)
            {
                currentState = stateControllers.Find(o => o is ContextMenuConstructionViewController);
            }
            else if(isoItem.IsUpgradeInProgress)
            {
                currentState = stateControllers.Find(o => o is ContextMenuTimerViewController);
            }
            else if(isoItem.Config.Category == IsoItemCategory.Region)
            {
                currentState = stateControllers.Find(o => o is ContextMenuRegionViewController);
            }
            else if(isoItem.Config.Category == IsoItemCategory.Building)
            {
                currentState = stateControllers.Find(o => o is ContextMenuBuildingsViewController);
            }
            else if(isoItem.Config.Category == IsoItemCategory.Decoration)
            {
                currentState = stateControllers.Find(o => o is ContextMenuDecorationsViewController);
            }
            else if(isoItem.Config.Category == IsoItemCategory.Obstacle)
            {
                currentState = stateControllers.Find(o => o is ContextMenuClearObstaclesViewController);
            }
            else if(isoItem.Config.Category == IsoItemCategory.Landmark)
            {
                currentState = stateControllers.Find(o => o is ContextMenuLandmarksViewController);
            }
        }

        /// <summary>
        /// this method is called when hardware back button is pressed.
        /// </summary>
        public void OnBackButton()
        {
            // Ignored when no state has been displayed yet.
            if(currentState != null)
            {
                currentState.OnBackButton();
            }
        }
    }
}

/*
 * Drives the hidden-object gameplay overlay: it slides the top and bottom bars in and out, keeps a
 * row of item-name cards for the items to find, and shows a marker where a tap missed. Init builds
 * the cards, the hint button and the fullscreen button, then wires the pause button and the
 * per-frame update. Start registers ScheduledAction with the Scheduler at a 50 ms time span; each
 * run recomputes the camera's world rectangle and dims cards whose items lie outside it. The card
 * list is shared by reference with HintButtonViewController, which picks hints from the same
 * cards. Dispose cancels the scheduled check and any pending hide.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using Alsanor.Adv5.Core;
using Alsanor.Adv5.Island;
using Alsanor.Adv5.Services;
using Alsanor.Coroutines;
using CoroutinesExtension = Alsanor.Adv5.Core.CoroutinesExtension;

namespace Alsanor.Adv5.HiddenObject {
  public class HiddenObjectUIController : SceneController<HiddenObjectUIController, HiddenObjectUIRoot>, IBackButtonHandler {
    /// <summary>
    /// Seconds for each bar slide in MoveUI; both bars use it, so they finish together.
    /// </summary>
    private const float DisplayTweenDuration = 0.2f;

    /// <summary>
    /// Hashed once so each missed tap avoids a string lookup in SetTrigger.
    /// </summary>
    private readonly int visibilityParameter = Animator.StringToHash("Visibility");
    /// <summary>
    /// InitItemNames fills this with exactly three cards, and InitHint passes this same instance to
    /// HintButtonViewController, so clearing or refilling it also changes what the hint button
    /// sees.
    /// </summary>
    private readonly List<ItemNameViewController> itemNameViewControllers = new List<ItemNameViewController>();

    private FullscreenButtonViewController fullscreenButtonViewController;
    /// <summary>
    /// Rebuilt by UpdateCameraBounds on every scheduled run and read right after by
    /// UpdateItemNamesVisibility.
    /// </summary>
    private Bounds cameraBounds;
    /// <summary>
    /// Set by DisplayUI and cleared by HideUI; OnBackButton pauses only while it is true.
    /// </summary>
    private bool isActive;
    private Vector3 cameraCenter;
    private IDisposable scheduledAction;
    /// <summary>
    /// Pending continuation from HideUI that disables the canvas; DisplayUI disposes it so a quick
    /// hide-then-show does not end with the canvas switched off.
    /// </summary>
    private Alsanor.Coroutines.Future<bool> hideFuture;

    [Inject]
    public HintButtonViewController HintButtonViewController { private get; set; }

    [Inject]
    public BonusBarViewController BonusBarViewController { private get; set; }

    [Inject]
    public HiddenObjectSceneController HiddenObjectSceneController { private get; set; }

    [Inject]
    public HiddenObjectSession Session { private get; set; }

    [Inject]
    public SceneScoring SceneScoring { private get; set; }

    /// <summary>
    /// Order matters: the cards must exist before InitHint hands their list to the hint button.
    /// </summary>
    public override IEnumerator Init() {
      InitItemNames();
      InitHint();
      InitFullscreenButtonViewController();
      AddListeners();

      return base.Init();
    }

    /// <summary>
    /// Targets are the negated halves of HideUI's, e.g. a 200-high TopUI goes to y = -100 here and
    /// to y = +100 in HideUI.
    /// </summary>
    public void DisplayUI(bool animate) {
      hideFuture.SafeDispose();
      isActive = true;
      // The canvas is enabled before the tween starts so the bars are visible while they slide.
      SceneRoot.Canvas.enabled = true;
      var top = -SceneRoot.TopUI.rect.size.y / 2f;
      var bottom = SceneRoot.BottomUI.rect.size.y / 2f;
      MoveUI(top, bottom, animate, true);
    }

    /// <summary>
    /// The canvas stays enabled until a quarter-second wait and all collected-item texts have
    /// finished, so those animations are not cut off.
    /// </summary>
    public void HideUI(bool animate) {
      isActive = false;
      var top = SceneRoot.TopUI.rect.size.y / 2f;
      var bottom = -SceneRoot.BottomUI.rect.size.y / 2f;
      MoveUI(top, bottom, animate, false);
      // Chain: an empty start, then AwaitConstants.WaitQuaterSecond, then
      // WaitForTextAnimationComplete, and only then the canvas is disabled; the handle is kept so
      // DisplayUI can cancel it.
      hideFuture = Alsanor.Coroutines.Coroutines.ContinueWith(Alsanor.Coroutines.Coroutines.Empty().ContinueWith(() => { return AwaitConstants.WaitQuaterSecond; })
                           .ContinueWith(() => WaitForTextAnimationComplete()), () => SceneRoot.Canvas.enabled = false)
      .StartAndCatch();
    }

    /// <summary>
    /// Polls once per frame and finishes only when CollectedItemTextContainer has no children left.
    /// </summary>
    public IEnumerator WaitForTextAnimationComplete() {
      while (SceneRoot.CollectedItemTextContainer.childCount > 0) {
        yield return null;
      }
    }

    /// <summary>
    /// Fills the first empty card only; when every card is occupied the item is not shown.
    /// </summary>
    public void DisplayItemName(SceneItem item) {
      foreach (var itemController in itemNameViewControllers) {
        if (itemController.IsEmpty) {
          itemController.DisplayInitial(item);
          break;
        }
      }
    }

    /// <summary>
    /// ScreenToUIPosition throws when the tap cannot be mapped onto the canvas, so no marker is
    /// placed in that case.
    /// </summary>
    public void ShowMissedTouchIcon(Vector2 clickPosition) {
      var anchoredPosition = ScreenToUIPosition(clickPosition);
      SceneRoot.MissedTouch.anchoredPosition = anchoredPosition;
      SceneRoot.MissedTouchAnimator.SetTrigger(visibilityParameter);
    }

    /// <summary>
    /// Every other occupied card ages by one before the found card swaps, e.g. counters A0 B2 C1
    /// with oldItem on A become A0 B3 C2; oldItem must be on a card, since FindItemName returns
    /// null otherwise.
    /// </summary>
    public void UpdateItemName(SceneItem oldItem, SceneItem nextItem) {
      var itemController = FindItemName(oldItem);
      IncrementOtherControllers(itemController);
      itemController.Display(nextItem);

      // The counter is reset only when the card becomes empty; a card that takes a new item keeps
      // its old count.
      if (nextItem == null) {
        itemController.ResetUntouchedCounter();
      }
    }

    public Vector3 GetItemNameWorldPosition(SceneItem item) {
      var itemController = FindItemName(item);

      // Vector3.zero is returned when no card shows the item.
      return itemController == null ? Vector3.zero : itemController.GetWorldPosition();
    }

    public List<ItemNameViewController> GetItmeNameViewControllers() {
      // Returns the live list, not a copy.
      return itemNameViewControllers;
    }

    public void Start() {
      // Any earlier registration is disposed first, so repeated Start calls keep only one.
      scheduledAction.SafeDispose();
      scheduledAction = Scheduler.Schedule(GetType().Name, ScheduledAction, TimeSpan.FromMilliseconds(50), true,
                                                default(TimeSpan));
    }

    public override void Dispose() {
      scheduledAction.SafeDispose();
      hideFuture.SafeDispose();
      fullscreenButtonViewController.SafeDispose();
      // Sets the whole UpdateAction to null, dropping every subscriber on this root, not only
      // OnUpdate.
      SceneRoot.UpdateAction = null;
      base.Dispose();
    }

    /// <summary>
    /// When animated, particles stay off during the slide and showParticles is applied only when
    /// the bottom tween completes.
    /// </summary>
    private void MoveUI(float top, float bottom, bool animate, bool showParticles) {
      if (animate) {
        SetParticlesActive(false);
        BonusBarViewController.SetParticlesActive(false);
        // The top tween has no callback; it shares the bottom tween's duration, so the bottom
        // OnComplete stands for both.
        SceneRoot.TopUI.DOAnchorPosY(top, DisplayTweenDuration);

        SceneRoot.BottomUI.DOAnchorPosY(bottom, DisplayTweenDuration).OnComplete(() => {
          SetParticlesActive(showParticles);
        });
      } else {
        // anchoredPosition is a struct, so it is copied, edited and written back.
        var topPosition = SceneRoot.TopUI.anchoredPosition;
        topPosition.y = top;
        SceneRoot.TopUI.anchoredPosition = topPosition;
        var bottomPosition = SceneRoot.BottomUI.anchoredPosition;
        bottomPosition.y = bottom;
        SceneRoot.BottomUI.anchoredPosition = bottomPosition;
        SetParticlesActive(showParticles);
      }
    }

    private void SetParticlesActive(bool status) {
      HintButtonViewController.SetParticlesActive(status);
      BonusBarViewController.SetParticlesActive(status);
    }

    /// <summary>
    /// Empty cards are skipped so a null item never matches an empty card, since Contains(null)
    /// would be true for them.
    /// </summary>
    private ItemNameViewController FindItemName(SceneItem item) {
      ItemNameViewController itemController = null;

      foreach (var controller in itemNameViewControllers) {
        if (controller.IsEmpty) {
          continue;
        }

        if (controller.Contains(item)) {
          itemController = controller;
          break;
        }
      }

      return itemController;
    }

    private void IncrementOtherControllers(ItemNameViewController itemController) {
      foreach (var controller in itemNameViewControllers) {
        // Empty cards and the card being replaced are not aged.
        if (itemController != controller && !controller.IsEmpty) {
          controller.IncrementUntouchedCounter();
        }
      }
    }

    private void InitItemNames() {
      // Old children and controllers are removed first so a repeated Init does not stack extra
      // cards.
      SceneRoot.ItemNameContainer.RemoveChildren();
      itemNameViewControllers.Clear();

      for (var i = 0; i < 3; i++) {
        var itemNameView = GameObject.Instantiate(SceneRoot.ItemNameViewPrefab);
        // false keeps the prefab's local layout instead of preserving its world position.
        itemNameView.transform.SetParent(SceneRoot.ItemNameContainer, false);
        var itemNameViewController = InjectionFactory.Create<ItemNameViewController>();
        itemNameViewController.Init(itemNameView);

        itemNameViewControllers.Add(itemNameViewController);
      }
    }

    private void InitHint() {
      var hintViewController = InjectionFactory.Create<HintViewController>();
      hintViewController.Init(SceneRoot.Hint);
      HintButtonViewController.Init(SceneRoot.HintButton, hintViewController, itemNameViewControllers);
    }

    private void InitFullscreenButtonViewController() {
      fullscreenButtonViewController = InjectionFactory.Create<FullscreenButtonViewController>();
      fullscreenButtonViewController.Init(SceneRoot.FullscreenButtonView);
    }

    private void AddListeners() {
      SceneRoot.PauseButton.onClick.AddListener(OnPauseButton);
      SceneRoot.UpdateAction += OnUpdate;
    }

    private void OnUpdate() {
      // The space-bar cheat is active only in the CI environment.
      if (AppEnvironment.GetCurrent() == AppEnvironment.CI) {
        if (Input.GetKeyDown(KeyCode.Space)) {
          OnCheatButton();
        }
      }
    }

    private void OnPauseButton() {
      InjectionFactory.Create<PauseHiddenObjectGameplayCommand>().Execute();
    }

    private void OnCheatButton() {
      // Simulates a click on the first active item with a zero screen position, only while scoring
      // runs and items remain.
      if (SceneScoring.IsActive && !Session.ActiveItems.IsNullOrEmpty()) {
        var items = new List<Transform> { Session.ActiveItems[0].transform };
        InjectionFactory.Create<PointerClickCommand>(items, Vector2.zero).Execute();
      }
    }

    private void ScheduledAction() {
      UpdateCameraBounds();
      UpdateItemNamesVisibility();
    }

    /// <summary>
    /// For an orthographic camera height is 2 × orthographicSize and width is height × aspect, e.g.
    /// size 5 and aspect 1.6 give a 16 × 10 box around the camera's x and y.
    /// </summary>
    private void UpdateCameraBounds() {
      cameraCenter = this.HiddenObjectSceneController.SceneRoot.Camera.transform.position;
      cameraCenter.z = 0f;

      var height = this.HiddenObjectSceneController.SceneRoot.Camera.orthographicSize * 2;
      // The depth of 1000 around z = 0 keeps an item's z from excluding it.
      Vector3 size = new Vector3(height * this.HiddenObjectSceneController.SceneRoot.Camera.aspect, height, 1000);
      cameraBounds.center = cameraCenter;
      cameraBounds.size = size;
    }

    /// <summary>
    /// Empty cards are skipped; active cards not mid-swap are dimmed when their item is outside the
    /// camera box, and all other occupied cards get the inactive look.
    /// </summary>
    private void UpdateItemNamesVisibility() {
      foreach (var itemController in itemNameViewControllers) {
        if (itemController.Item == null) {
          continue;
        }

        if (itemController.IsActiveItem) {
          var isInCamera = cameraBounds.Contains(itemController.Item.Origin.transform.position);
          itemController.SetItemVisible(isInCamera);
        } else {
          itemController.SetItemInactive();
        }
      }
    }

    private Vector2 ScreenToUIPosition(Vector2 screenPosition) {
      Vector2 localPoint;
      RectTransform canvasRectTransform = SceneRoot.Canvas.GetComponent<RectTransform>();

      if (RectTransformUtility.ScreenPointToLocalPointInRectangle(
            canvasRectTransform, screenPosition, SceneRoot.Canvas.worldCamera, out localPoint)) {
        return localPoint;
      }

      // Thrown when the screen point cannot be mapped into the canvas rectangle.
      throw new Exception($"Could not calculate local point in rectangle {SceneRoot.Canvas.transform.name} form touch position {screenPosition}");
    }

    public void OnBackButton() {
      // Back only opens the pause menu once initialized and while the bars are shown.
      if (IsInitialized && isActive) {
        this.OnPauseButton();
      }
    }
  }
}

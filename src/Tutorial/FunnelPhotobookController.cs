/*
 * Runs a two-message photobook tutorial overlay as one coroutine chain returned by Init. It places
 * this canvas above the puzzle canvas, fades in a dimmed background, shows the first bubble text
 * and a copy of the first character image above the dimmer, and waits for a tap. It then pages to
 * the second text and waits for another tap. Finally it removes the listener and the added canvas,
 * fades the bubble and background out, and hides the scene. Taps reach the chain only through the
 * clicked flag, which the pointer listener sets and WaitForClick consumes.
 */
using System.Collections;
using DG.Tweening;
using UnityEngine;
using UnityEngine.EventSystems;
using Alsanor.Adv5.Core;
using Alsanor.Adv5.Island;
using Alsanor.Adv5.Puzzle;
using Alsanor.Coroutines;

namespace Alsanor.Adv5.Tutorial
{
  public class FunnelPhotobookController : SceneController<FunnelPhotobookController,PhotobookTutorialRoot>
  {
    const float FadeDuration = 0.25f;
    const float CoverTransparency = 0.6f;

    [Inject]
    public PhotobookController PhotobookController {private get; set; }

    [Inject]
    public PuzzleController PuzzleController {private get;set; }

    /// <summary>
    /// Set true by the listener from AddListener. WaitForClick resets it after each wait, so the
    /// second wait needs a fresh tap.
    /// </summary>
    bool clicked = false;

    Canvas characterImageCanvas;

    readonly int FadeIn = Animator.StringToHash("fadein");
    readonly int FadeOut = Animator.StringToHash("fadeout");
    readonly int Paging = Animator.StringToHash("paging");

    public override IEnumerator Init()
    {
      // For example, a puzzle canvas order of 10 gives 31, and the cloned character card later
      // gets 32.
      SceneRoot.Canvas.sortingOrder = PuzzleController.SceneRoot.Canvas.sortingOrder + 20 + 1; // Above the puzzle piece in profile part are 20 + funnel
      // Starts fully transparent so the later fade to CoverTransparency (0.6) animates up from
      // zero.
      SceneRoot.Background.Alpha(0f);

      return base.Init()
        .OnComplete(() => 
        {
          SceneRoot.gameObject.SetActive(true);
        })
        .ContinueWith(() => AwaitConstants.WaitHalfSecond)
        .ContinueWith(() => SceneRoot.Background.DOFade(CoverTransparency,FadeDuration).WaitForCompletion())
        .OnComplete(() =>
        {
          SceneRoot.BubbleText.text = LocalisationService.GetText("popup.photobook.tutorial_1");
          SceneRoot.BubbleAnimator.SetTrigger(FadeIn);
          HighlightCharacterCard();
          // The listener is registered only here, so taps made during the earlier fade-in never
          // set clicked.
          AddListener();
        })
        .ContinueWith(() => WaitForClick())
        .OnComplete(() => SceneRoot.BubbleAnimator.SetTrigger(Paging))
        .ContinueWith(() => AwaitConstants.WaitTenthSecond)
        .ContinueWith(() =>
          {
            var text = LocalisationService.GetText("popup.photobook.tutorial_2");
            SceneRoot.BubbleText.text = text;
            return text;
          })
        .ContinueWith(() => WaitForClick())
        .OnComplete(() =>
        {
          // Cleanup runs before the fade-out, so taps during the fade no longer set clicked.
          Cleanup();
        })
        .OnComplete(() => SceneRoot.BubbleAnimator.SetTrigger(FadeOut))
        .ContinueWith(() => AwaitConstants.WaitQuaterSecond)
        .ContinueWith(() => SceneRoot.Background.DOFade(0f,FadeDuration).WaitForCompletion())
        .OnComplete(() =>
        {
          SceneRoot.gameObject.SetActive(false);
        });
    }

    void HighlightCharacterCard()
    {
      // Adds a Canvas to the first character image, then clones that object. The clone is
      // re-layered, sorted one above this canvas and parented under it. Its position is converted
      // to the screen through the photobook camera and back through this scene's camera, so it
      // appears over the original. Cleanup destroys only the Canvas component added to the
      // original.
      characterImageCanvas = PhotobookController.SceneRoot.DetailPage.CharacterPanelView.CharacterImages[0].gameObject.AddComponent<Canvas>();
      var screenPos = PhotobookController.SceneRoot.Canvas.worldCamera.WorldToScreenPoint(characterImageCanvas.transform.position);

      var clonedGameObject = GameObject.Instantiate<GameObject>(characterImageCanvas.gameObject);
      var clonedCanvas = clonedGameObject.GetComponent<Canvas>();

      clonedCanvas.gameObject.transform.SetLayer(SceneRoot.Canvas.gameObject.layer);
      clonedCanvas.overrideSorting = true; 
      clonedCanvas.sortingOrder = SceneRoot.Canvas.sortingOrder + 1;
      clonedCanvas.gameObject.transform.SetParent(SceneRoot.Canvas.gameObject.transform);
      // SetParent keeps the world transform by default, which changes local scale, so scale is
      // reset to one here.
      clonedCanvas.transform.localScale = Vector3.one;
      clonedCanvas.transform.position = SceneRoot.Canvas.worldCamera.ScreenToWorldPoint(screenPos);

      // Local z is zeroed so the clone lies in this canvas plane whatever depth ScreenToWorldPoint
      // produced.
      var localPostion = clonedCanvas.transform.localPosition;
      localPostion.z = 0;
      clonedCanvas.transform.localPosition = localPostion;
    }

    void Cleanup()
    {
      RemoveListener();
      GameObject.Destroy(characterImageCanvas);
    }

    /// <summary>
    /// Yields one frame at a time until a tap arrives, then clears the flag for the next call.
    /// </summary>
    IEnumerator WaitForClick()
    {
      while(!clicked)
      {
        yield return null;
      }
      clicked = false;
    }

    void AddListener()
    {
      SceneRoot.PointerListener.onClick.AddListener((a) => clicked = true);
    }

    void RemoveListener()
    {
      SceneRoot.PointerListener.RemoveAllListeners();
    }
  }
}

/*
 * Builds DOTween sequences that stagger list cards in or out. Each card slides its scaler's
 * vertical offset between half the viewport height and zero while its canvas group fades over 0.3
 * s. Each card starts 0.03 s after the one before it. MoveCellView sets the start offset and alpha
 * while the sequence is being built, so cards jump to those values before the sequence plays.
 */
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using Alsanor.Adv5.Core;
using Alsanor.Adv5.Services;

namespace Alsanor.Adv5.Shared
{
  public static class IListCardExtensions
  {
    /// <summary>
    /// Stagger between cards. With 10 cards the last one starts at 9 × 0.03 = 0.27 s, so the whole
    /// sequence takes about 0.27 + 0.3 = 0.57 s.
    /// </summary>
    const float AnimationDelay = 0.03f;
    const float AnimationDuration = 0.3f;

    public static Sequence ShowCardsSequence(this IEnumerable<IListCard> cards, RectTransform viewPort)
    {
      var sequence = DOTween.Sequence();
      var delay = 0f;
      foreach(var card in cards)
      {
        sequence.Insert(delay, MoveCellView(card.Scaler, viewPort.rect.height * 0.5f, 0f, card.CanvasGroup, 0f, 1f, AnimationDuration));
        delay += AnimationDelay;
      }

      return sequence;
    }

    public static Sequence HideCardsSequence(this IEnumerable<IListCard> cards, RectTransform viewPort)
    {
      var sequence = DOTween.Sequence();
      var delay = 0f;
      foreach(var card in cards)
      {
        sequence.Insert(delay, MoveCellView(card.Scaler, 0f, viewPort.rect.height * 0.5f, card.CanvasGroup, 1f, 0f, AnimationDuration));
        delay += AnimationDelay;
      }
      // After hiding, every card is put back to offset zero and full alpha. The cards enumerable
      // is walked a second time here, so it must yield the same cards again.
      sequence.OnComplete(() =>
        {
          foreach(var card in cards)
          {
            card.Scaler.VerticalOffset = 0f;
            card.CanvasGroup.alpha = 1f;
          }
        }
      );

      return sequence;
    }

    private static Sequence MoveCellView(HorizontalCellViewScaler scaler, float from, float to, CanvasGroup canvasGroup, float fromAlpha, float toAlpha, float duration)
    {
      scaler.VerticalOffset = from;
      canvasGroup.alpha = fromAlpha;
      // Pushes the start offset to the scaler right away instead of waiting for the tween's first
      // update.
      scaler.Update();
      var seq = DOTween.Sequence();
      seq.Append(DOTween.To(() => scaler.VerticalOffset, value => scaler.VerticalOffset = value, to, duration).SetEase(Ease.InOutQuad));
      seq.Join(canvasGroup.DOFade(toAlpha, duration));
      return seq;
    }
  }
}

/*
 * Shows a count or an exclamation mark on a badge by scaling its view between zero and one.
 * cachedNumber holds the whole state: 0 means hidden, a positive value is the count shown, and -1
 * means the mark is shown. Each public call returns early when the state would not change.
 */
using DG.Tweening;
using UnityEngine;

namespace Alsanor.Adv5.Core
{

    public class NotificationBadgeViewController
    {
        private NotificationBadgeView view;

        private int cachedNumber;

        public void Init(NotificationBadgeView view)
        {
            this.view = view;
            view.gameObject.SetActive(true);
            // Starting at zero scale matches the default cachedNumber of 0, which IsHidden reads
            // as hidden.
            view.transform.localScale = Vector2.zero;
        }

        public void Display(int number, bool animate = true)
        {
            if (cachedNumber == number)
            {
                return;
            }

            if (number > 0)
            {
                SetText(number);
                // Going from one count, or from the mark, to another count only replaces the text,
                // because the badge is already visible.
                if (IsHidden())
                {
                    Show(animate);
                }
            }
            else
            {
                Hide(animate);
            }
            // Stored last, after Show or Hide have read the previous state through IsHidden.
            cachedNumber = number;


        }

        private bool IsHidden()
        {
            return (cachedNumber == 0);
        }

        public void DisplayNotification(bool animate = true)
        {
            if (cachedNumber == -1)
            {
                return;
            }
            
            SetNotificationText();
            if (IsHidden())
            {
                Show(animate);
            }
            cachedNumber = -1;
        }

        public void Hide(bool animate = true)
        {
            if (cachedNumber == 0)
            {
                return;
            }
            if (animate)
            {
                HideBadgeAnimation();
            }
            else
            {
                view.transform.localScale = Vector2.zero;
            }
            cachedNumber = 0;
        }

        private void Show(bool animate)
        {
            if (animate)
            {
                ShowBadgeAnimation();
            }
            else
            {
                view.transform.localScale = Vector3.one;
            }
        }

        private void SetNotificationText()
        {
            view.Text.text = "!";
        }

        private void SetText(int number)
        {
            view.Text.text = $"{number}";
        }

        private void ShowBadgeAnimation()
        {
            view.transform.DOScale(Vector3.one, view.ScaleInAnimationDuration).
               SetEase(view.ScaleInAniamtionEase);
        }

        private void HideBadgeAnimation()
        {
            // Stops a running scale-in first so the two tweens do not act on the scale at the same
            // time.
            view.transform.DOKill();
            view.transform.DOScale(0, view.ScaleOutAnimationDuration).
                SetEase(view.ScaleOutAniamtionEase);
        }
    }
}

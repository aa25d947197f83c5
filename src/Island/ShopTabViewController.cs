/*
 * Connects one shop tab view to its category. Clicks report the category through one callback, and
 * an animation event reports it through another. A badge controller created from the injection
 * factory shows notification counts.
 */
using System;
using UnityEngine;
using Alsanor.Adv5.Core;
using Alsanor.Adv5.Services;

namespace Alsanor.Adv5.Island
{
    public class ShopTabViewController : IDisposable
    {
        private readonly int ExpandedParameter = Animator.StringToHash("Expanded");

        [Inject] public InjectionFactory InjectionFactory { protected get; set; }

        private ShopTabView view;
        private NotificationBadgeViewController notificationBadgeViewController;

        /// <summary>
        /// Write-only; it drives the animator's Expanded bool, so Init must have set the view
        /// first.
        /// </summary>
        public bool Epanded
        {
            set { view.Animator.SetBool(ExpandedParameter, value); }
        }

        public virtual void Init(
            ShopTabView view,
            ShopCategory category,
            Action<ShopCategory> selectCategoryAction,
            Action<ShopCategory> moveHighlightAction)
        {
            this.view = view;

            // Each Init call adds listeners without removing earlier ones.
            view.Button.onClick.AddListener(() => { selectCategoryAction.Invoke(category); });
            view.AniamtionEventDispatcher.OnAction += () => { moveHighlightAction.Invoke(category); };

            // InjectionFactory must be injected before Init, and Init must run before
            // DisplayNotificationBadge.
            InitNotificationBadgeViewController();
        }

        public void DisplayNotificationBadge(int number, bool animated = true)
        {
            notificationBadgeViewController.Display(number, animated);
        }

        private void InitNotificationBadgeViewController()
        {
            notificationBadgeViewController = InjectionFactory.Create<NotificationBadgeViewController>();
            notificationBadgeViewController.Init(view.NotificationBadge);
        }

        public virtual void Dispose()
        {
        }
    }
}

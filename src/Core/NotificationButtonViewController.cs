/*
 * Base for buttons with a notification badge. Init hooks the click to the subclass's
 * OnButtonClicked and builds a badge controller through the injected InjectionFactory, which must
 * be set before Init runs.
 */
using System;
using UnityEngine;
using UnityEngine.UI;


namespace Alsanor.Adv5.Core
{

    public abstract class NotificationButtonViewController : IDisposable
    {
        protected NotificationButtonView view;
        protected NotificationBadgeViewController notificationBadgeController;


        [Inject]
        public InjectionFactory InjectionFactory { protected get; set; }

        public virtual void Init(NotificationButtonView view)
        {
            this.view = view;
            AddListener();
            InitNotificationBadge();
        }
        private void AddListener()
        {
            ButtonExtensions.PreventDoubleTap(this.view.Button);
            this.view.Button.onClick.AddListener(OnButtonClicked);
        }

        private void InitNotificationBadge()
        {
            // Subclasses reach the badge through notificationBadgeController once Init has run.
            notificationBadgeController = InjectionFactory.Create<NotificationBadgeViewController>();
            notificationBadgeController.Init(view.NotificationBadge);
        }

        protected abstract void OnButtonClicked();

        public virtual void Dispose()
        {
        }
    }


}

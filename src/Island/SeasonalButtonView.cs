/*
 * Holds the seasonal HUD button's scene references (button, transform, fade group, notification
 * badge, animator and timer text) and declares no logic of its own.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Alsanor.Adv5.Core;
using Alsanor.Adv5.Hud;

namespace Alsanor.Adv5.Island
{
    public class SeasonalButtonView : ResourceHudView
	{
        public Button Button;
		public RectTransform ButtonTransform;
        public CanvasGroup CanvasGroup;
        public NotificationBadgeView NotificationBadge;
        public Animator ButtonAnimator;
        public TextMeshProUGUI TimerText;
	}
}

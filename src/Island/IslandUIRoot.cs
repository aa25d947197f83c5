/*
 * Scene references for the home island interface: one view per side button, plus the floating text
 * and friend views, read by IslandUIController.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using Alsanor.Adv5.Core;
using DG.Tweening;

namespace Alsanor.Adv5.Island
{
	public class IslandUIRoot : SceneRoot<IslandUIRoot, IslandUIController>
	{
		public CanvasGroup CanvasGroup;
		/// <summary>
		/// Side button animators switched together through the visible parameter.
		/// </summary>
		public Animator[] ButtonAnimators;
		public NotificationButtonView SettingsButton;
		public NotificationButtonView StarBoxButton;
		public NotificationButtonView ShopButton;
		public SeasonalButtonView SeasonalButton;
		public PlayButtonView PlayButton;
		public SaleButtonView SaleButton;
		public NotificationButtonView JournalButton;
		public FloatingTextView FloatingTextView;
		public FloatingFriendView FloatingFriendView;
		public FullscreenButtonView FullscreenButton;
	}
}

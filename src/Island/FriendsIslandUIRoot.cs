/*
 * Scene references for the friend-visit side interface, assigned in the scene and read by
 * FriendsIslandUIController.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using Alsanor.Adv5.Core;
using DG.Tweening;

namespace Alsanor.Adv5.Island
{
	public class FriendsIslandUIRoot : SceneRoot<FriendsIslandUIRoot, FriendsIslandUIController>
	{
		public CanvasGroup CanvasGroup;
		public NotificationButtonView SettingsButton;
		public FullscreenButtonView FullscreenButton;
		public Button HomeIslandButton;
		public Button VisitNextFriendButton;
		public Button ShrubShopOpenButton;
		public Button FriendsListButton;
		public Image CurrentFriendProfileImage;
		public Image NextFriendProfileImage;
		public TextMeshProUGUI VisitNextButtonText;
		public TextMeshProUGUI CurrentFriendLevel;
		public TextMeshProUGUI CurrentFriendName;

		/// <summary>
		/// Animators the controller switches together through the visible parameter on show and
		/// hide.
		/// </summary>
		public Animator[] FriendsIslandAnimators;
		/// <summary>
		/// Fallback picture used when a friend is missing or the loaded picture is null.
		/// </summary>
		public Sprite DefaultProfileImage;

		/// <summary>
		/// The controller highlights one of these three images at a time.
		/// </summary>
		public Image VisitNextFriendHighlightImage;
		public Image ShrubShopHighlightImage;
		public Image HomeButtonHighlighImage;

		public RectTransform ShrubShopButtonRect;
		public CanvasGroup ShrubShopCanvasGroup;
		public Animator ShrubShopButtonAnimator;

		public FloatingTextView FloatingTextView;
	}
}

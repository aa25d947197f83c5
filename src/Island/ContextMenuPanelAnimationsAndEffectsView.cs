/*
 * Holds inspector-tunable durations and eases for a context menu panel sliding and fading in and
 * out. It lives on a component so other code can read it.
 */
using System;
using DG.Tweening;
using UnityEngine;

namespace Alsanor.Adv5.Island
{
	public class ContextMenuAnimationsAndEffectsView : MonoBehaviour
	{
		public ContextMenuPanelAnimationData ContextMenuPanelAnimationData;
	}

	[Serializable]
	public class ContextMenuPanelAnimationData
	{
		[Header("Panel In Animation")]
		public float InAnimationDuration = 0.6f;

		public Ease MoveInAnimationEase = Ease.OutExpo;

		public Ease FadeInAnimationEase = Ease.OutQuart;

		[Header("Panel Out Animation")]
		public float PanelOutYPosition = -420f;

		public float OutAnimationDuration = 1f;

		public Ease MoveOutAnimationEase = Ease.OutExpo;

		public Ease FadeOutAnimationEase = Ease.OutQuart;
	}
}

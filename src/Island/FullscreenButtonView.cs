/*
 * Scene references for the fullscreen toggle: an icon for each state, the image showing it, and
 * the receiver of presses.
 */
using UnityEngine;
using UnityEngine.UI;
using Alsanor.Adv5.Core;
using DG.Tweening;

namespace Alsanor.Adv5.Island
{
	public class FullscreenButtonView : MonoBehaviour
	{
		public Sprite FullscreenSprite;
		public Sprite WindowSprite;

		public Image ButtonImage;

		public TouchInteractionReceiver TouchInteractionReceiver;
	}
}

/*
 * Scene references for VideoAdsController: an in-progress block with countdown text, an
 * unavailable block with message text, and a cancel button with its label.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Alsanor.Adv5.VideoAds
{
	public class VideoAdsRoot : Core.SceneRoot<VideoAdsRoot, VideoAdsController>
	{
		public GameObject InProgressContainer;
		public TextMeshProUGUI InProgressText;

		public GameObject UnavailableContainer;
		public TextMeshProUGUI UnavailableText;

		public Button CancelButton;
		public TextMeshProUGUI CancelButtonText;
	}
}

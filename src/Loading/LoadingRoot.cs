/*
 * Inspector-assigned UI references that LoadingController reads and animates: the main group with
 * its texts and progress bar, and the basic background container.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Alsanor.Adv5.Core;

namespace Alsanor.Adv5.Loading
{
	public class LoadingRoot : SceneRoot<LoadingRoot, LoadingController>
	{
		[Header("Loading Main")]
		public TextMeshProUGUI LoadingText;
		public TextMeshProUGUI ProgressText;
		public TextMeshProUGUI SbsUserIdText;
		public Image ProgressBar;
		public CanvasGroup LoadingMainGroup;

		[Header("Loading Basic")]
		public Transform LoadingBasicContainer;
		public Image LoadingBasicBackground;
	}
}

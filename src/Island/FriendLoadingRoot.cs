/*
 * Holds the scene references the loading controller writes to: the animator for the hide trigger,
 * three text fields and the progress bar image.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Alsanor.Adv5.Core;

namespace Alsanor.Adv5.Island
{
    public class  FriendLoadingRoot : SceneRoot<FriendLoadingRoot,FriendLoadingController>
    {
        public Animator      ScreenAnimator;
        public TextMeshProUGUI Headline1;
        public TextMeshProUGUI Headline2;
        public TextMeshProUGUI Tipp;
        public Image         ProgressBar;
    }
}

/*
 * Holds the end-of-round scene's touch blocker, tap-to-skip label, and the three banner views the
 * controller picks between.
 */
using Alsanor.Adv5.Core;
using Alsanor.Adv5.Services;
using TMPro;
using UnityEngine;

namespace Alsanor.Adv5.HiddenObject
{
    public class SceneCompleteRoot : SceneRoot<SceneCompleteRoot, SceneCompleteController>
    {
        public PointerListener TouchBlocker;
        public TextMeshProUGUI TapToSkipText;
        public SceneClearedView SceneClearedView;
        public PerfectView PerfectView;
        public ClueFoundView ClueFoundView;
    }
}

/*
 * Holds the overlay the cliffhanger controller activates to block touches while a video plays.
 */
using Alsanor.Adv5.Core;
using UnityEngine;

namespace Alsanor.Adv5.Cliffhanger {
    public class CliffhangerRoot : SceneRoot<CliffhangerRoot, CliffhangerController> {
        public GameObject TouchBlocker;
    }
}

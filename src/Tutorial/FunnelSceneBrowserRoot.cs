/*
 * Scene root with the scene browser tutorial's panels in step order, its fullscreen tap listener,
 * and the dim background image.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Alsanor.Adv5.Core;


namespace Alsanor.Adv5.Tutorial
{
    public class FunnelSceneBrowserRoot : SceneRoot<FunnelSceneBrowserRoot, FunnelSceneBrowserController>
    {
        /// <summary>
        /// Indexed by step number; the controller reads entries 0 to 2.
        /// </summary>
        public List<FunnelSceneBrowserPanel> Speechbubbles;

        public PointerListener FullscreenClickListener;

        public Image BGImage;
    }
}

/*
 * Touch-overlay scene root; each tap target's button is spawned from its ButtonTemplate.
 */
using Alsanor.Adv5.Core;
using UnityEngine;

namespace Alsanor.Adv5.Tutorial
{
    public class FunnelTouchOverlayRoot : SceneRoot<FunnelTouchOverlayRoot, FunnelTouchOverlayController>
    {
        public RectTransform ButtonTemplate;
    }
}

/*
 * Empty scene root that pairs the hard reload scene with its controller.
 */
using Alsanor.Adv5.Core;
using UnityEngine;
using UnityEngine.UI;

namespace Alsanor.Adv5.HardReload
{
    public class HardReloadRoot : SceneRoot<HardReloadRoot, HardReloadController>
    {
    }
}

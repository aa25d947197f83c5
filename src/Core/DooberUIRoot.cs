/*
 * Scene references for DooberUIController: the object pool parent, the available doober views, the
 * dummy particle prefab and the input-blocking overlay.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Alsanor.Adv5.Core
{
    public class DooberUIRoot : SceneRoot<DooberUIRoot, DooberUIController>
    {
        public Transform ObjectPool;

        public List<DooberViewBase> Doobers;
        public GameObject ParticleGameObject;
        public GameObject UIBlocker;
    }
}

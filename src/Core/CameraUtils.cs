/*
 * Finds an active GameObject by name and returns its Camera, or null if the object or the
 * component is missing.
 */
using UnityEngine;

namespace Alsanor.Adv5.Core
{
    public static class CameraUtils
    {
        public static Camera GetCamera(string name)
        {
            GameObject go = GameObject.Find(name);
            if (go != null)
            {
                return go.GetComponent<Camera>();
            }
            return null;
        }
    }
}

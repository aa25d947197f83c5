/*
 * Finds or creates a GameObject by name and makes sure it carries DontDestroyOnHardReload, so it
 * survives scene loads. It then returns that component as the host.
 */
using UnityEngine;
using Alsanor.Adv5.Core;

namespace Alsanor.Adv5.Core
{
    public static class SDKHostUtil
    {
        public static MonoBehaviour CreateHost(string name)
        {
            // GameObject.Find sees only active objects, so an inactive object with this name leads
            // to a second one being created.
            var go = GameObject.Find(name);
            if (go == null)
            {
                go = new GameObject();
                go.name = name;
            }
            if (go.GetComponent<DontDestroyOnHardReload>() == null)
            {
                go.AddComponent<DontDestroyOnHardReload>();
            }
            return go.GetComponent<DontDestroyOnHardReload>();
        }
    }
}

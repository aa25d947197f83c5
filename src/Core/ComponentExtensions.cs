/*
 * Instantiates a copy of a component's GameObject under a chosen parent, or under the original's
 * own parent, and resets its local scale to one.
 */
using UnityEngine;

namespace Alsanor.Adv5.Core
{
    public static class ComponentExtensions
    {
        public static T Clone<T>(this T original, Transform parent, bool setActive = true, bool worldPositionStays = false) where T : Component
        {
            var clone = Object.Instantiate(original);
            clone.transform.SetParent(parent, worldPositionStays);
            clone.transform.localScale = Vector3.one;
            // setActive true forces the clone active. false copies the original's activeSelf
            // rather than deactivating the clone.
            clone.gameObject.SetActive(setActive ? true : original.gameObject.activeSelf);
            return clone;
        }

        public static T CloneInHierarchy<T>(this T original, bool setActive = true, bool worldPositionStays = false) where T : Component
        {
            return original.Clone(original.transform.parent, setActive, worldPositionStays);
        }
    }
}

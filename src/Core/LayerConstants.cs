/*
 * Resolves a layer name to its index with LayerMask.NameToLayer once, when each instance is built,
 * and returns it from ToInt. An undefined name yields -1.
 */
using UnityEngine;

namespace Alsanor.Adv5.Core
{
    /// <summary>
    /// Workaround proposed by unity for custom layers
    /// http://answers.unity.com/answers/1526578/view.html
    /// </summary>
    public class LayerConstants
    {
        public static LayerConstants Default = new LayerConstants("Default");
        public static LayerConstants UI = new LayerConstants("UI");

        private readonly int layerMask;

        public LayerConstants(string layerName)
        {
            layerMask = LayerMask.NameToLayer(layerName);
        }

        public int ToInt()
        {
            return layerMask;
        }
    }
}

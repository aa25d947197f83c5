/*
 * Clue slot view: unknown and found images, found container and two glow images.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Alsanor.Adv5.SceneBrowser
{
    public class SceneBrowserClueView : MonoBehaviour
    {
        public Image Unknown;
        public Image Found;
        public RectTransform FoundContainer;
        public Image Glow1;
        public Image Glow2;
    }
}

/*
 * One scene browser tutorial panel: the label text and the rect that scales in.
 */
using UnityEngine;
using UnityEngine.UI;
using Alsanor.Adv5.Core;
using TMPro;

namespace Alsanor.Adv5.Tutorial
{
    public class FunnelSceneBrowserPanel : MonoBehaviour
    {
        public TextMeshProUGUI label;
        public RectTransform speechbubble;
    }
}

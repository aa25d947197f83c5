/*
 * Holds the Image whose fill amount shows how much of one star is earned.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Alsanor.Adv5.SceneBrowser
{
    public class SceneBrowserStarView : MonoBehaviour
    {
        public Image StarImage;
    }
}

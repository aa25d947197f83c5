/*
 * One progress bar's fill and glow images, plus two glow colours.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Alsanor.Adv5.Landmark
{
    public class BarView : MonoBehaviour
    {
        public Color GlowRenovate;
        public Color GlowVideoAd;
        public Image Glow;
        public Image Fill;
    }
}

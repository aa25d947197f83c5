/*
 * Holds inspector references for the parts of a hint button: the button itself, a progress clock
 * image, a glowing orb, on and off icons, and particle objects.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Alsanor.Adv5.Core
{
    public class HintButtonView : MonoBehaviour
    {
        public Button HintButton;
        public Image ProgressClock;
        public Transform GlowingOrb;
        public Image HintIconOn;
        public Image HintIconOff;
        public GameObject Particles;
        public ParticleSystem OrbParticles;
    }
}

/*
 * References for a level cell: scaling container, icon image, preloader and its fill, glow,
 * checkmark and flower container.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Alsanor.Adv5.Landmark
{
    public class LevelSequenceView : SequenceView
    {
        public Transform LevelContainer;
        public Image Image;
        public GameObject Preloader;
        public Image PreloaderProgress;
        public Image Glow;
        public GameObject Checkmark;
        public GameObject FlowerContainer;
    }
}

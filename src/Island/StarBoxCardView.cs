/*
 * Holds the scene references a star box card needs: reward texts and image, the flip button, its
 * animator and a download preloader with a fill image.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Alsanor.Adv5.Island
{
    public class StarBoxCardView : MonoBehaviour
    {
        public TextMeshProUGUI Title;
        public TextMeshProUGUI Subtitle;
        public TextMeshProUGUI Rarity;
        public Image Image;
        public Button CardButton;

        public Animator CardAnimator;

        public GameObject Preloader;
        public Image PreloaderProgress;
        public Canvas canvas;
    }
}

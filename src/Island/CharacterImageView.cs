/*
 * Scene references for one photo slot, which CharacterPanelViewController switches between hidden,
 * locked, in-progress, complete and solved looks.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Alsanor.Adv5.Island {
    
    public class CharacterImageView : MonoBehaviour {
        public Image ImageCharacterCards;
        public Image ImageLocked;
        public Image ImageAvailable;
        public Image Glow;
        public TextMeshProUGUI Amount;
        public Button Button;
    }
}

/*
 * Inspector-set references and colours for the character panel. CharacterPanelViewController reads
 * these colours to tint the name, the card counts and the glow on the photo in progress.
 */
using TMPro;
using UnityEngine;

namespace Alsanor.Adv5.Island {

    public class CharacterPanelView : MonoBehaviour {
        [Header("Title")]
        public TextMeshProUGUI CharacterName;
        public Color CharacterAvailable;
        public Color CharacterUnknown;
        
        [Header("Images")]
        public CharacterImageView[] CharacterImages;
        public Color CollectionComplete;
        public Color CollectionInProgress;
        
        [Header("Glow Highlight")]
        public Color ActiveCollection;
    }
}

/*
 * Shows a star or mastery reward box and returns a coroutine that ends only once the player claims
 * it. Show resets the claimed flag, wires the button, picks the image and sound, then chains the
 * popup display with a wait that polls the flag every frame. OnCloseAction sets the flag and hides
 * the popup.
 */
using System.Collections;
using DG.Tweening;
using UnityEngine;
using Alsanor.Adv5.Core;
using Alsanor.Coroutines;

namespace Alsanor.Adv5.HiddenObject {
    public class RewardBoxPopupController : PopupSceneController<RewardBoxPopupController, RewardBoxPopupRoot> {

        private bool hasClaimed;
        
        /// <summary>
        /// The flag is reset on every Show so a claim from an earlier showing does not end the wait
        /// at once.
        /// </summary>
        public IEnumerator Show(RectTransform origin, bool isMasteryBox) {
            hasClaimed = false;
            InitButton();
            InitImage(isMasteryBox);
            
            var audioId = isMasteryBox ? AudioId.highscore_highscore_mastery_star_reward : AudioId.highscore_highscore_star_reward;
            AudioService.PlaySFX(audioId);
            
            return Display(origin).ContinueWith(() => WaitForClaim());
        }

        private void InitButton() {
            AddListeners();

            SceneRoot.ButtonText.text = LocalisationService.GetText("popup.highscore.claim_button");
            // The claim button goes through the same OnCloseAction override that sets the flag.
            SceneRoot.ClaimButton.onClick.AddListener(OnCloseAction);
        }
        
        private void InitImage(bool isMasteryBox) {
            SceneRoot.MasteryboxImage.gameObject.SetActive(isMasteryBox);
            SceneRoot.StarboxImage.gameObject.SetActive(!isMasteryBox);
        }

        /// <summary>
        /// Yields one frame at a time and keeps waiting until OnCloseAction has run.
        /// </summary>
        private IEnumerator WaitForClaim() {
            while (!hasClaimed) {
                yield return null;
            }
        }
        
        protected override void OnCloseAction() {
            hasClaimed = true;
            Hide();
        }
    }
}

/*
 * Runs the dialogue scene on top of DialogueResourceLoader. Init gives the loader the character
 * container. Setup prepares the camera, resets the completion signal, applies the background and
 * shows the scene. Each DisplayLine call syncs the characters at every dialogue position with the
 * line. Finish hides all characters and completes the signal that AwaitCompletion returns. The
 * controller owns a temporary blurred render texture, which is released when it is replaced and in
 * Dispose.
 */
using System.Collections;
using Alsanor.Adv5.Core;
using Alsanor.Adv5.Services;
using UnityEngine;
using UnityEngine.UI;

namespace Alsanor.Adv5.Dialogues
{
    public class DialogueSceneController : SceneController<DialogueSceneController, DialogueSceneRoot>
    {
        [Inject]
        public CharacterConfigService CharacterConfigService { get; set; }
        [Inject]
        public DialogueResourceLoader DialogueResourceLoader { get; set; }

        /// <summary>
        /// Signal awaited by AwaitCompletion; Setup resets it and Finish completes it.
        /// </summary>
        private WaitForCompletion waitForCompletion;
        private bool blurBackgrounds;
        /// <summary>
        /// Obtained from RenderTexture.GetTemporary, so it must go back through ReleaseTemporary
        /// rather than be dropped.
        /// </summary>
        private RenderTexture blurredTexture;

        public override IEnumerator Init()
        {
            // The loader needs the container before it extracts characters, so this runs ahead of
            // any download.
            DialogueResourceLoader.Init(SceneRoot.CharacterContainer);
            waitForCompletion = new WaitForCompletion();
            return base.Init();
        }

        public override void Dispose()
        {
            // Disposes all character controllers before releasing the blurred texture.
            DialogueResourceLoader.Reset();
            if (blurredTexture != null)
            {
                RenderTexture.ReleaseTemporary(blurredTexture);
                blurredTexture = null;
            }
            base.Dispose();
        }

        public void Setup(Sprite background, bool blurBackground)
        {
            SetupCamera();
            waitForCompletion.Reset();
            SetCustomBackground(background, blurBackground);
            SceneRoot.gameObject.SetActive(true);
        }

        public void SetCustomBackground(Sprite background, bool blurBackground)
        {
            // A null sprite hides both backgrounds. Otherwise exactly one is shown, depending on
            // blurBackground.
            SceneRoot.Background.gameObject.SetActive(background != null && !blurBackground);
            SceneRoot.BlurredBackground.SetActive(background != null ? blurBackground : false);
            if (background != null)
            {
                if (blurBackground)
                {
                    // The shift divides by 2 to the power of Downsample: a 1024x768 sprite with
                    // Downsample 2 gives a 256 by 192 texture.
                    var verticalResolution = (int)(background.rect.width) >> SceneRoot.BlurSettings.Downsample;
                    var horizontalResolution = (int)(background.rect.height) >> SceneRoot.BlurSettings.Downsample;
                    if (blurredTexture != null)
                    {
                        // The previous temporary texture is released before being replaced, so
                        // repeated calls do not keep old textures alive.
                        RenderTexture.ReleaseTemporary(blurredTexture);
                    }
                    var resultTexture = RenderTexture.GetTemporary(verticalResolution, horizontalResolution);
                    blurredTexture = resultTexture;
                    BlurHelper.ApplyBlur(background.texture, resultTexture, SceneRoot.BlurSettings.BlurIterations, SceneRoot.BlurSettings.BlurSize);
                    SceneRoot.RawImage.texture = resultTexture;
                    SceneRoot.RawImage.color = SceneRoot.BlurSettings.TintColor;
                    AdjustBlurredBackgroundPosition(background);
                }
                else
                {
                    SceneRoot.Background.sprite = background;
                    ResizeBackground();
                    SceneRoot.Background.gameObject.SetActive(true);
                }
            }
        }

        public void DisplayLine(DialogueLineConfig line)
        {
            foreach (var position in DialogueLineConfig.DialoguePositions)
            {
                UpdateCharacter(line, position);
            }
        }

        public void Finish()
        {
            Hide();
            waitForCompletion.Complete();
        }

        public void SetupCamera()
        {
            SceneRoot.Camera.ApplySceneCameraSettings();
        }

        public IEnumerator AwaitCompletion()
        {
            return waitForCompletion.Await();
        }

        private void ResizeBackground()
        {
            // Scales the sprite uniformly so it covers the whole camera view.
            var worldSpaceWidth = SceneRoot.Background.sprite.bounds.size.x;
            var worldSpaceHeight = SceneRoot.Background.sprite.bounds.size.y;

            var orthographicHeight = SceneRoot.Camera.orthographicSize * 2;
            var orthographicWidth = orthographicHeight / Screen.height * Screen.width;

            var scale = SceneRoot.Background.transform.localScale;
            // For example, orthographicSize 5 gives height 10, and on a 1920x1080 screen the width
            // is about 17.78. A 20 by 10 sprite then takes max(0.889, 1) = 1.
            scale.x = scale.y = Mathf.Max(orthographicWidth / worldSpaceWidth, orthographicHeight / worldSpaceHeight);
            SceneRoot.Background.transform.localScale = scale;
        }

        private void AdjustBlurredBackgroundPosition(Sprite background)
        {
            // Shifts the raw image up by half the height lost to the sprite's aspect ratio.
            var backgroundAspectRatio = background.rect.width / background.rect.height;
            // For example, a size delta height of 1000 and a 2000x1000 sprite give aspect 2, so
            // offset = 1000 * (1 - 0.5) = 500 and y becomes 250. A square sprite gives 0.
            var offset = SceneRoot.RawImage.rectTransform.sizeDelta.y * (1f - 1f / backgroundAspectRatio);
            var position = SceneRoot.RawImage.rectTransform.anchoredPosition;
            position.y = offset / 2f;
            SceneRoot.RawImage.rectTransform.anchoredPosition = position;
        }

        private void UpdateCharacter(DialogueLineConfig dialogueLine, DialoguePosition position)
        {
            // Compares the object the line wants at this position with the character currently
            // active there.
            var objectInPosition = dialogueLine.GetObjectAtPosition(position);
            var characterId = DialogueResourceLoader.GetCharacterAtPosition(position);

            if (objectInPosition.IsNullOrEmpty())
            {
                DeactivateCharacter(characterId);
            }
            else
            {
                var id = CharacterConfigService.GetCharacterId(objectInPosition);
                // A different character first transitions the old one out. The same character
                // stays and only receives the new mood and position.
                if (id != characterId)
                {
                    DeactivateCharacter(characterId);
                }
                var mood = dialogueLine.GetMoodAtPosition(position);
                // Ids with no loaded controller resolve to the fallback character's controller
                // through the loader.
                DialogueResourceLoader.GetDialogueCharacterController(id).Apply(mood, position, SceneRoot.Camera);
            }
        }

        private void DeactivateCharacter(string characterId)
        {
            // A null or empty id means no active character stood at the position, so there is
            // nothing to transition out.
            if (!characterId.IsNullOrEmpty())
            {
                DialogueResourceLoader.GetDialogueCharacterController(characterId).TransitionOut();
            }
        }

        private void Hide()
        {
            DialogueResourceLoader.GetAllLoadedCharacters().ForEach(character => character.Hide());
        }
    }
}

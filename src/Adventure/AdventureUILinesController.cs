/*
 * Shows dialogue lines in a panel one at a time, together with the speaker's portrait. Lines form
 * a singly linked queue through LineComponent.next. ShowLines either starts the queue or appends
 * to its tail, and every tap, drag end, pinch end, scroll end or back press advances it: the
 * current line is completed, then the next line is shown, or the panel hides after the last one. A
 * multiple-choice question clears the queue, shows the question text and detaches the input
 * handlers until HideQuestionLine restores them. After Init the panel starts hidden.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Alsanor.Adv5.Core;
using Alsanor.Adv5.Services;

namespace Alsanor.Adv5.Adventure
{
    public class AdventureUILinesController : SceneController<AdventureUILinesController, AdventureUILinesRoot>, IBackButtonHandler
    {
        [Inject]
        public DialogueConfigService DialogueConfigService { private get; set; }

        [Inject]
        public AdventureCharacterDownloader AdventureCharacterDownloader { private get; set; }

        [Inject]
        public AdventureController AdventureController { private get; set; }

        [Inject]
        public CharacterConfigService CharacterConfigService { private get; set; }

        /// <summary>
        /// Head of the queue and the line currently on screen; null when nothing is queued.
        /// </summary>
        private LineComponent line;

        /// <summary>
        /// True only while the input handlers are attached, so the back button cannot advance lines
        /// during a question.
        /// </summary>
        private bool isBackButtonActive;

        public override IEnumerator Init()
        {
            SceneRoot.gameObject.SetActive(false);
            InitListeners();
            return base.Init();
        }

        public override void Dispose()
        {
            RemoveListeners();
            base.Dispose();
        }

        public void ShowLines(LineComponent line)
        {
            SceneRoot.gameObject.SetActive(true);
            // When a line is already showing, the new one waits at the tail instead of replacing
            // the text.
            if (this.line != null)
            {
                AppendToCurrentLine(line);
            }
            else
            {
                this.line = line;
                ShowNextLine(line.Line);
            }
        }

        public void ShowQuestionLine(MultipleChoiceComponent multipleChoice)
        {
            SceneRoot.gameObject.SetActive(true);
            // Passing false completes the current line and sets the head to null, so the next
            // ShowLines starts a new queue.
            CompleteLine(false);
            ShowNextLine(multipleChoice.Question);
            // Removing the handlers also clears isBackButtonActive, so taps and back presses
            // cannot advance while the question is up.
            RemoveListeners();
        }

        public void HideQuestionLine()
        {
            InitListeners();
            SceneRoot.gameObject.SetActive(false);
        }

        public void OnBackButton()
        {
            if (SceneRoot.gameObject.activeInHierarchy && isBackButtonActive)
            {
                HideOrShowNextLine();
            }
        }

        private void AppendToCurrentLine(LineComponent line)
        {
            // Find the last line.
            LineComponent last = this.line;
            // Walks the next links to reach the tail, so the cost grows with the queue length.
            while(last.next != null)
            {
                last = last.next;
            }

            // Append the new line.
            last.next = line;
        }

        private void ShowNextLine(string nextLine)
        {
            SceneRoot.LinesText.text = LocalisationService.GetAdventureText(nextLine);
            // Uses the same key as the text to look up the line config for the current chapter,
            // then resolves the speaker by name and builds a mood-specific asset name for the
            // portrait.
            var line = DialogueConfigService.GetLine(AdventureController.sceneConfig.ChapterId, nextLine);
            var speaker = CharacterConfigService.GetConfigByName(line.SpeakerName);
            var assetName = AssetBundleConstants.GetSpeakerMoodName(speaker.Id, line.Mood);
            var sprite = AdventureCharacterDownloader.LoadCharacterSprite(assetName);
            SceneRoot.CharacterImage.sprite = sprite;

            // When no sprite loads, the image is left with a null sprite and keeps its previous
            // size and pivot.
            if (sprite != null) {
                SceneRoot.CharacterImage.SetNativeSize();
                // Turns the sprite's pivot in pixels into a normalized pivot; a pivot of (256, 0)
                // on a 512×1024 texture gives (0.5, 0), which is then placed at anchored position
                // (0, 7).
                SceneRoot.CharacterImage.rectTransform.pivot = new Vector2(sprite.pivot.x / sprite.texture.width, sprite.pivot.y / sprite.texture.height);
                SceneRoot.CharacterImage.rectTransform.anchoredPosition = new Vector2(0, 7);
            }
        }

        private void InitListeners()
        {
            isBackButtonActive = true;
            SceneRoot.TouchInteractionReceiver.OnPointerClickAction += OnClick;
            SceneRoot.TouchInteractionReceiver.OnEndDragAction += OnEndDrag;
            SceneRoot.TouchInteractionReceiver.OnEndPinchAction += OnEndPinch;
            SceneRoot.TouchInteractionReceiver.OnEndScrollAction += OnEndScroll;
        }

        protected override void RemoveListeners()
        {
            isBackButtonActive = false;
            SceneRoot.TouchInteractionReceiver.OnPointerClickAction -= OnClick;
            SceneRoot.TouchInteractionReceiver.OnEndDragAction -= OnEndDrag;
            SceneRoot.TouchInteractionReceiver.OnEndPinchAction -= OnEndPinch;
            SceneRoot.TouchInteractionReceiver.OnEndScrollAction -= OnEndScroll;
        }

        private void OnClick(PointerEventData eventData)
        {
            HideOrShowNextLine();
        }

        private void OnEndDrag(PointerEventData eventData)
        {
            HideOrShowNextLine();
        }

        private void OnEndPinch(PinchEventData eventData)
        {
            HideOrShowNextLine();
        }

        private void OnEndScroll(PointerEventData eventData)
        {
            HideOrShowNextLine();
        }

        private void HideOrShowNextLine()
        {
            AudioService.PlaySFX(AudioId.adv_button_generic);
            // After the last line the panel hides and CompleteLine leaves the head null. Otherwise
            // CompleteLine moves the head to next before ShowNextLine displays it.
            if (line.next == null)
            {
                SceneRoot.gameObject.SetActive(false);
                CompleteLine(true);
            }
            else
            {
                CompleteLine(true);
                ShowNextLine(line.Line);
            }
        }

        private void CompleteLine(bool setNext)
        {
            if (line != null)
            {
                // The head advances before Complete runs on the finished line, so anything
                // Complete triggers already sees the new head.
                LineComponent completedLine = line;
                line = setNext ? line.next : null;
                completedLine.Complete();
            }
        }
    }
}

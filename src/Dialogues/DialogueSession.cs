/*
 * Tracks progress through one dialogue: its lines, the current index, optional custom backgrounds
 * and the funnel step at the start. Setup must be called before HasFinishedDialogue or GetLine.
 * GetLine is valid only while HasFinishedDialogue returns false.
 */
using System.Collections.Generic;
using Alsanor.Adv5.Services;
using UnityEngine;

namespace Alsanor.Adv5.Dialogues
{
    public class DialogueSession
    {
        private int dialogueLineIndex;
        private List<DialogueLineConfig> dialogueLines;
        private Sprite[] backgrounds;
        private FunnelTrackingStep startingFunnelStep;

        public void Setup(List<DialogueLineConfig> lines)
        {
            dialogueLines = lines;
            // Each Setup restarts from the first line.
            dialogueLineIndex = 0;
        }

        public bool HasFinishedDialogue()
        {
            return dialogueLineIndex >= dialogueLines.Count;
        }

        public void IncrementLine()
        {
            dialogueLineIndex++;
        }

        public DialogueLineConfig GetLine()
        {
            return dialogueLines[dialogueLineIndex];
        }

        public void SetCustomBackgrounds(Sprite[] backgrounds)
        {
            this.backgrounds = backgrounds;
        }

        public void SetStartingFunnelStep(FunnelTrackingStep step)
        {
            this.startingFunnelStep = step;
        }

        public FunnelTrackingStep GetCurrentFunnelStep()
        {
            // Derived from the starting step and the current line index, so SetStartingFunnelStep
            // must have been called.
            return startingFunnelStep.GetStepByIndex(dialogueLineIndex);
        }

        public Sprite GetCustomBackground(int index)
        {
            // Null when no backgrounds were set or the index is at or past the end.
            if (backgrounds == null || index >= backgrounds.Length)
            {
                return null;
            }
            return backgrounds[index];
        }
    }
}

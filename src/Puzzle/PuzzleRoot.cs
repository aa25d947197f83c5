/*
 * Scene root for the puzzle scene, paired with PuzzleController, that only holds Inspector
 * references grouped by headers. These cover the canvas, template library, touch receiver, piece
 * start points, close and start controls, the board and preview area, the piece view, reward
 * visuals and blur settings.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using Alsanor.Adv5.Core;

namespace Alsanor.Adv5.Puzzle
{
    public class PuzzleRoot : SceneRoot<PuzzleRoot, PuzzleController>
    {
        [Header("Default")]
        public Canvas Canvas;
        public PuzzleTemplateLibrary TemplateLibrary;
        public TouchInteractionReceiver TouchInteractionReceiver;
        public Transform[] StartPositions;
        public Button CloseButton;
        public GameObject CompleteParticles;
        
        [Header("StartButton")]
        public TextMeshProUGUI StartPuzzleLabel;
        public Button StartPuzzleButton;
        public Canvas StartPuzzleCanvas;

        [Header("Board")]
        public RectTransform PuzzleBoard;
        public RectTransform PuzzlePreviewArea;
        
        public PuzzlePieceView PuzzlePieceView;

        [Header("Reward")]
        public Image CompletedPhoto;
        public RectTransform PuzzleCompleteEffect;
        public PointerListener PuzzleCompleteListener;
        [Header("Blurred Background")]
        public BlurCameraSnapshotSettings BlurredBackgroundSettings;
    }
}

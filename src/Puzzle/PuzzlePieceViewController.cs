/*
 * Wraps one puzzle piece's view. Init stores the piece data, builds its mesh, and sets its sorting
 * order. The owning group assigns Container, and the connection list is stored for later lookups.
 * Highlight flashes a tinted material carrying the piece's own texture.
 */
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

namespace Alsanor.Adv5.Puzzle
{
    public class PuzzlePieceViewController
    {
        private PuzzlePiece piece;
        private PuzzlePieceView view;
        private Material defaultMaterial;

        public PuzzlePieceContainerController Container { get; set; }
        public PuzzlePieceView View { get { return view; } }
        public Vector2 FinalPosition { get { return piece.Position; } }
        public Vector2 StartPosition { get; private set; }

        public Vector2 WorldPosition
        {
            // Divides by the x scale only, so a uniform scale is assumed.
            get { return View.transform.position/View.transform.lossyScale.x; }
        }

        public IEnumerable<PuzzlePieceViewController> Connections { get; private set; }

        public Bounds Bounds
        {
            get { return view.Renderer.bounds; }
        }

        public void Init(PuzzlePiece piece, PuzzlePieceView view, Vector2 startPosition, int sortingOrder)
        {
            this.piece = piece;
            this.view = view;
            StartPosition = startPosition;
            InitMesh();
            InitRenderer(sortingOrder);
        }
        
        public void SetupConnectedPieces(IEnumerable<PuzzlePieceViewController> connected)
        {
            Connections = connected;
        }

        private void InitMesh()
        {
            var mesh = piece.CreateMesh();
            view.Filter.sharedMesh = mesh;
            // The collider shares the rendered mesh, so touches hit the drawn shape.
            view.Collider.sharedMesh = mesh;
        }
        
        private void InitRenderer(int sortingOrder)
        {
            view.Renderer.sortingOrder = sortingOrder;
        }

        public void Highlight()
        {
            defaultMaterial = view.Renderer.material;
            // Copying the texture makes the highlight show the piece's own image.
            view.HighlightMaterial.mainTexture = defaultMaterial.mainTexture;
            view.Renderer.material = view.HighlightMaterial;
            // From() animates _TintColor from white back to the highlight material's value over
            // 0.8 s, after a 0.2 s delay. On completion the saved material is restored.
            view.Renderer.material.DOColor(Color.white, "_TintColor", .8f).SetDelay(.2f).From().OnComplete(() =>
            {
                view.Renderer.material = defaultMaterial;
            });
        }
    }    
}

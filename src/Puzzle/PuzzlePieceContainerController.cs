/*
 * Groups joined puzzle pieces so they move as one. Init creates an empty holder under the board,
 * and AttachPiece reparents pieces into it, absorbing any group a piece already belonged to.
 * Dragging calls SetOffset once and then SetWorldPosition on each move. After each attach, the
 * pivot moves to the center of the pieces' bounds. Dispose destroys the holder, which takes any
 * children still under it.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using Object = UnityEngine.Object;

namespace Alsanor.Adv5.Puzzle
{
    public class PuzzlePieceContainerController : IDisposable
    {
        private const float InitialPushFactorMin = 1.1f;
        private const float InitialPushFactorMax = 1.25f;
        private const float InitialPushDurationMin = .7f;
        private const float InitialPushDurationMax = .9f;
        private const float MoveToCenterDuration = .25f;

        private Transform container;
        private RectTransform puzzleBoard;

        private Vector2 offset;
        private readonly List<PuzzlePieceViewController> attachedPieces = new List<PuzzlePieceViewController>();
        public IEnumerable<PuzzlePieceViewController> AttachedPieces
        {
            get { return attachedPieces; }
        }
        
        public void Init(RectTransform puzzleBoard)
        {
            this.puzzleBoard = puzzleBoard;
            container = new GameObject("piece_container").GetComponent<Transform>();
            container.SetParent(puzzleBoard);
            container.localScale = Vector3.one;
            container.localPosition = Vector3.zero;
        }

        public void AttachPiece(PuzzlePieceViewController piece, Vector2 deltaPosition)
        {
            var container = piece.Container;
            // A piece already in this group needs no move, and returning here also skips the
            // highlight.
            if (container == this)
                return;
            if (container != null)
            {
                // Every piece of the old group is moved over before the old holder is destroyed,
                // so its destruction takes none of them along.
                foreach (var connectedPiece in container.AttachedPieces)
                    AttachPieceInternal(connectedPiece, deltaPosition);
                container.Dispose();
            }
            else
                AttachPieceInternal(piece, deltaPosition);
            HighlightPieces();
            CenterPivot();
        }

        private void HighlightPieces()
        {
            if (attachedPieces.Count > 1)
                attachedPieces.ForEach(piece => piece.Highlight());
        }

        public void InitialPush(float delay)
        {
            // Pushes the group outward from the board origin: local position (100, 50) with factor
            // 1.2 ends at (120, 60) after 0.7 to 0.9 s. A group at the origin does not move.
            container.DOLocalMove(container.localPosition * UnityEngine.Random.Range(InitialPushFactorMin, InitialPushFactorMax),
                UnityEngine.Random.Range(InitialPushDurationMin, InitialPushDurationMax)).SetDelay(delay);
        }

        public void SetOffset(Vector2 currentPosition)
        {
            // Keeps the gap between the holder and the pointer, so dragging does not snap the
            // holder's pivot onto the touch point.
            offset = container.position - (Vector3) currentPosition;
        }

        public void SetWorldPosition(Vector2 currentPosition)
        {
            var position = ((Vector3) ClampInBoard(currentPosition + offset));
            // Only x and y follow the pointer; z keeps the holder's current value.
            position.z = container.position.z;
            container.position = position;
        }

        public void SetZOrder(int zOrder)
        {
            foreach (var sprite in container.GetComponentsInChildren<MeshRenderer>())
            {
                sprite.sortingLayerName = "Default";
                sprite.sortingOrder = zOrder;
            }
        }

        private void AttachPieceInternal(PuzzlePieceViewController piece, Vector2 delta)
        {
            // worldPositionStays true keeps the piece where it is in the world, and delta then
            // shifts it in the holder's local space.
            piece.View.transform.SetParent(container, true);
            var localPosition = (Vector2) piece.View.transform.localPosition + delta;
            piece.View.transform.localPosition = localPosition;
            piece.Container = this;
            attachedPieces.Add(piece);
        }

        private void CenterPivot()
        {
            ChangePivot(GetCenter());
        }

        private void ChangePivot(Vector2 position)
        {
            // The holder jumps to the new pivot and each piece moves back by the same amount, so
            // nothing shifts in the world. Pivot (2, 1) with the holder at (0, 0) gives delta (2,
            // 1), and each piece moves by (-2, -1).
            var delta = position - (Vector2) container.position;
            container.position = new Vector3(position.x, position.y, container.position.z);
            foreach (var piece in attachedPieces)
                piece.View.transform.position -= (Vector3) delta;
        }

        private Vector2 GetCenter()
        {
            // Starts from the first piece's bounds, so at least one piece must be attached; every
            // piece is then merged into one box.
            var bounds = attachedPieces[0].Bounds;
            foreach (var piece in attachedPieces)
                bounds.Encapsulate(piece.Bounds);
            return bounds.center;
        }
        
        private Vector2 ClampInBoard(Vector2 position)
        {
            position.x = Mathf.Clamp(position.x, puzzleBoard.rect.xMin, puzzleBoard.rect.xMax);
            position.y = Mathf.Clamp(position.y, puzzleBoard.rect.yMin, puzzleBoard.rect.yMax);
            return position;
        }

        public Tween CenterOnScreen()
        {
            return container.transform.DOLocalMove(Vector3.zero, MoveToCenterDuration);
        }
        
        public void Dispose()
        {
            attachedPieces.Clear();
            Object.Destroy(container.gameObject);
        }
    }
}

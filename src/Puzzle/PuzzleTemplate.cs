/*
 * Serializable puzzle definition holding an id and its pieces, with serialized fields so the data
 * can live inside an asset.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

namespace Alsanor.Adv5.Puzzle
{
    [Serializable]
    public class PuzzleTemplate
    {
        [SerializeField]
        private string id;

        [SerializeField]
        private PuzzlePiece[] pieces;
        
        public PuzzleTemplate(string id, PuzzlePiece[] pieces)
        {
            this.id = id;
            this.pieces = pieces;
        }
        
        public string Id { get { return id; } }

        public IEnumerable<PuzzlePiece> Pieces { get { return pieces; } }
        public int PieceCount { get { return pieces.Length; } }

        public PuzzlePiece GetPuzzlePiece(int id)
        {
            // Piece ids are 1-based: id 1 returns pieces[0], while 0 or anything above PieceCount
            // throws.
            return pieces[id - 1];
        }
    }
}

using System;
using Bellalin.Common.Models.BoardPieces;
using UnityEngine;

namespace Bellalin.Unity.Assets.Boards
{
    /// <summary>
    /// The small board of a thumbnail: like BoardView, but every piece, blocks included, is a
    /// plain sprite without animation.
    /// </summary>
    public class BoardThumbnailView : BoardView
    {
        protected override Action CreatePieceView(IBoardPiece piece, Transform parent)
        {
            return this.CreatePlainPieceView(piece, parent);
        }
    }
}

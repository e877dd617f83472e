using System;
using System.Collections.Generic;
using Bellalin.Common.Models.BoardPieces;
using Bellalin.Common.Models.Boards;
using Bellalin.Common.Models.Simulations;
using Bellalin.Unity.Assets.BoardPieces;
using UnityEngine;

namespace Bellalin.Unity.Assets.Boards
{
    /// <summary>
    /// Draws a player's board: every piece the board adds gets a pooled view under the child
    /// "BlocksContainer" (blocks as BlockView, the ship and missiles as BoardPieceView) that goes
    /// back to the pool when the piece leaves the board; the board's particles show through the
    /// child "ParticleContainer", and the child "Background" takes the solid background colour.
    /// </summary>
    public class BoardView : ViewBase<IBoard>
    {
        public GameObject BlockPrefab;
        public GameObject PiecePrefab;

        /// <summary>
        /// The pieces shown, with the way to send each one's view back to the pool
        /// </summary>
        private readonly List<KeyValuePair<IBoardPiece, Action>> pieceViews = new List<KeyValuePair<IBoardPiece, Action>>();
        private Transform piecesParent;
        private BoardParticleContainerView particleContainerView;
        private SpriteRenderer background;
        private Color solidBackgroundColor = Color.black;

        /// <summary>
        /// The simulation the board belongs to
        /// </summary>
        private ISimulation simulation;

        /// <summary>
        /// Gets or sets the colour behind the board
        /// </summary>
        public Color SolidBackgroundColor
        {
            get
            {
                return this.solidBackgroundColor;
            }

            set
            {
                this.solidBackgroundColor = value;
                if (this.background != null)
                {
                    this.background.color = value;
                }
            }
        }

        public void SetSimulation(ISimulation simulation)
        {
            this.simulation = simulation;
        }

        protected override void OnInitialize()
        {
            this.piecesParent = this.transform.FindChild("BlocksContainer") ?? this.transform;
            Transform backgroundChild = this.transform.FindChild("Background");
            this.background = backgroundChild != null ? backgroundChild.GetComponent<SpriteRenderer>() : null;
            this.SolidBackgroundColor = this.solidBackgroundColor;

            Transform particles = this.transform.FindChild("ParticleContainer");
            this.particleContainerView = particles != null ? particles.GetComponent<BoardParticleContainerView>() : null;
            if (this.particleContainerView != null)
            {
                this.particleContainerView.Initialize(this.DataContext.ParticleContainer);
            }
        }

        public void Update()
        {
            if (this.DataContext == null || this.IsDestroyed)
            {
                return;
            }

            IBoardPiece piece;
            while ((piece = this.DataContext.PopNewBoardPiecesAdded()) != null)
            {
                this.pieceViews.Add(new KeyValuePair<IBoardPiece, Action>(piece, this.CreatePieceView(piece, this.piecesParent)));
            }

            // Views of pieces that have left the board go back to the pool.
            for (int i = this.pieceViews.Count - 1; i >= 0; i--)
            {
                if (!this.pieceViews[i].Key.IsActive)
                {
                    this.pieceViews[i].Value();
                    this.pieceViews.RemoveAt(i);
                }
            }
        }

        public override void SoftDestroyChildren()
        {
            foreach (KeyValuePair<IBoardPiece, Action> pieceView in this.pieceViews)
            {
                pieceView.Value();
            }

            this.pieceViews.Clear();
            if (this.particleContainerView != null)
            {
                this.particleContainerView.SoftDestroyChildren();
            }
        }

        /// <summary>
        /// Makes the view of a piece (blocks are animated block views, other pieces plain
        /// sprites) and returns what removes it
        /// </summary>
        protected virtual Action CreatePieceView(IBoardPiece piece, Transform parent)
        {
            var block = piece as IBlock;
            if (block != null)
            {
                BlockView blockView = ViewFactory.CreateFromPool<IBlock, BlockView>(block, this.BlockPrefab, ViewType.Block, parent).GetComponent<BlockView>();
                return blockView.SoftDestroy;
            }

            return this.CreatePlainPieceView(piece, parent);
        }

        /// <summary>
        /// Makes a plain sprite view of a piece and returns what removes it
        /// </summary>
        protected Action CreatePlainPieceView(IBoardPiece piece, Transform parent)
        {
            GameObject pieceObject = ViewFactory.Create<IBoardPiece, BoardPieceView>(piece, this.PiecePrefab, parent);
            return () => Destroy(pieceObject);
        }
    }
}

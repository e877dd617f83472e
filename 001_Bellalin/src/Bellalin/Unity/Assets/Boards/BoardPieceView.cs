using Bellalin.Common.Models.BoardPieces;
using UnityEngine;

namespace Bellalin.Unity.Assets.Boards
{
    /// <summary>
    /// A board piece drawn as one sprite (the ship, a missile, or a block on a thumbnail): it sits
    /// at the piece's board position (board Y grows downwards). Its board view removes it once the
    /// piece has left the board.
    /// </summary>
    public class BoardPieceView : ViewBase<IBoardPiece>
    {
        protected override void OnInitialize()
        {
            this.UpdatePosition();
        }

        public void Update()
        {
            if (this.DataContext == null || this.IsDestroyed)
            {
                return;
            }

            this.UpdatePosition();
        }

        private void UpdatePosition()
        {
            this.transform.localPosition = new Vector3(this.DataContext.X, -(this.DataContext.Y + this.DataContext.YOffset), this.transform.localPosition.z);
            this.transform.localEulerAngles = new Vector3(0f, this.DataContext.YRotation, 0f);
        }
    }
}

/*
 * Runs a short bump toward a locked level. On entry it plays the locked-map sound. Each update
 * then pushes the avatar's X and Y offsets along a unit vector toward the level's cell and back,
 * finishing after BumpTime.
 */
using Bellalin.Common.Models.Sounds;

namespace Bellalin.Common.Models.PuzzleMode
{
    /// <summary>
    /// The avatar bumps towards a level it may not enter yet and springs back
    /// </summary>
    public class Bumping : OverworldStateBase
    {
        private const float BumpTime = 0.3f;
        private const float BumpDistance = 0.25f;

        private readonly OverworldAvatar avatar;
        private readonly float directionX;
        private readonly float directionY;
        private readonly ISoundPlayer soundPlayer;

        public Bumping(OverworldAvatar avatar, float column, float row, ISoundPlayer soundPlayer)
        {
            this.avatar = avatar;
            this.soundPlayer = soundPlayer;
            // Map position of the cell, as Overworld lays the grid out.
            var dx = -6f + Games.States.Overworld.TileSize * column - avatar.AvatarPosition.X;
            var dy = -4.2f + Games.States.Overworld.TileSize * row - avatar.AvatarPosition.Y;
            var length = (float)System.Math.Sqrt(dx * dx + dy * dy);
            // When the avatar already stands on the cell, the vector has zero length, so the
            // direction becomes (0, 0) instead of dividing by zero and the bump shows no movement.
            directionX = length > 0f ? dx / length : 0f;
            directionY = length > 0f ? dy / length : 0f;
        }

        public override OverworldState Id
        {
            get { return OverworldState.Bumping; }
        }

        public override void Enter()
        {
            soundPlayer.Play(SoundEffect.MapLocked);
        }

        public override void Update(float elapsedTime)
        {
            base.Update(elapsedTime);
            var progress = Elapsed / BumpTime;
            // A parabola that peaks at BumpDistance halfway through: at Elapsed 0.15 s, progress
            // 0.5 gives 0.25 * 4 * 0.5 * 0.5 = 0.25 map units, and from progress 1 on the offset
            // is set back to 0.
            var amount = progress < 1f ? BumpDistance * 4f * progress * (1f - progress) : 0f;
            avatar.AvatarXOffset = directionX * amount;
            avatar.AvatarYOffset = directionY * amount;
            if (progress >= 1f)
                IsComplete = true;
        }
    }
}

/*
 * Swaps the avatar's character once, at half of ChangeTime, and marks the step complete at
 * ChangeTime; the avatar does not move.
 */
using Bellalin.Common.Models.Players;

namespace Bellalin.Common.Models.PuzzleMode
{
    /// <summary>
    /// The avatar turns into another character (or disappears when none is given) halfway through
    /// a short puff
    /// </summary>
    public class ChangingAvatar : OverworldStateBase
    {
        private const float ChangeTime = 0.2f;

        private readonly OverworldAvatar avatar;
        private readonly AvatarType? newAvatarType;
        private bool hasChanged;

        public ChangingAvatar(OverworldAvatar avatar, AvatarType? newAvatarType)
        {
            this.avatar = avatar;
            this.newAvatarType = newAvatarType;
        }

        public override OverworldState Id
        {
            get { return OverworldState.ChangingAvatar; }
        }

        public override void Update(float elapsedTime)
        {
            base.Update(elapsedTime);
            // hasChanged limits the swap to a single assignment; if one update jumps past 0.2 s,
            // the swap still happens in that call, before completion is set.
            if (!hasChanged && Elapsed >= ChangeTime / 2f)
            {
                hasChanged = true;
                avatar.AvatarType = newAvatarType;
            }

            if (Elapsed >= ChangeTime)
                IsComplete = true;
        }
    }
}

/*
 * Plays a hop of the avatar on the selected level. The hop sound plays on entry, and the vertical
 * offset follows an arc over HopTime. On landing, the step clears the level's pending hop, counts
 * a squash, plays an impact sound and asks the overworld to move on to the next level.
 */
using Bellalin.Common.Models.Games.States;
using Bellalin.Common.Models.Sounds;

namespace Bellalin.Common.Models.PuzzleMode
{
    /// <summary>
    /// The avatar hops on the tile of a level it has just cleared, squashing it, then moves on
    /// when the next match should start by itself
    /// </summary>
    public class Hopping : OverworldStateBase
    {
        private const float HopTime = 0.5f;
        private const float HopHeight = 0.3f;

        private readonly OverworldAvatar avatar;
        private readonly Overworld overworld;
        private readonly bool automaticallyStartNextMatch;
        private readonly ISoundPlayer soundPlayer;

        public Hopping(OverworldAvatar avatar, Overworld overworld, bool automaticallyStartNextMatch, ISoundPlayer soundPlayer)
        {
            this.avatar = avatar;
            this.overworld = overworld;
            this.automaticallyStartNextMatch = automaticallyStartNextMatch;
            this.soundPlayer = soundPlayer;
        }

        public override OverworldState Id
        {
            get { return OverworldState.Hopping; }
        }

        public override void Enter()
        {
            soundPlayer.Play(SoundEffect.PieceHop);
        }

        public override void Update(float elapsedTime)
        {
            base.Update(elapsedTime);
            var progress = Elapsed / HopTime;
            // Peak height 0.3 at 0.25 s (progress 0.5); at 0.125 s the height is 0.3 * 4 * 0.25 *
            // 0.75 = 0.225.
            avatar.AvatarYOffset = progress < 1f ? HopHeight * 4f * progress * (1f - progress) : 0f;
            // The !IsComplete check makes the landing effects run only once, even if Update is
            // called again after the step has ended.
            if (progress >= 1f && !IsComplete)
            {
                IsComplete = true;
                var level = overworld.SelectedLevel;
                level.IsPendingHop = false;
                level.TimesSquashed++;
                soundPlayer.Play(SoundEffect.ShakeImpact);
                overworld.AutomaticallyMoveToNextLevel(automaticallyStartNextMatch);
            }
        }
    }
}

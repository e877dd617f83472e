namespace Bellalin.Common.Models.Sounds
{
    using Bellalin.Common.Models.Games;

    /// <summary>
    /// The sound player of one board in multiplayer: its sound effects come from the board's own
    /// place on screen, and a hidden board plays none. Music and the game's sound groups are
    /// left to the shared player.
    /// </summary>
    public class SourcedSoundPlayer : ISoundPlayer
    {
        private readonly ISoundPlayer soundPlayer;
        private readonly SoundSource source;

        public SourcedSoundPlayer(ISoundPlayer soundPlayer, SoundSource source)
        {
            this.soundPlayer = soundPlayer;
            this.source = source;
            this.IsEnabled = true;
        }

        /// <summary>While false, sound effects are dropped.</summary>
        public bool IsEnabled { get; set; }

        /// <summary>Plays the sound from the board's place; false when it was dropped.</summary>
        public bool Play(SoundEffect sound)
        {
            return this.Play(sound, this.source);
        }

        public bool Play(SoundEffect sound, SoundSource source)
        {
            return this.IsEnabled && this.soundPlayer.Play(sound, source);
        }

        public void Play(Music music)
        {
            this.soundPlayer.Play(music);
        }

        public void TogglePause(bool isPaused)
        {
            this.soundPlayer.TogglePause(isPaused);
        }

        public void ChangeGameState(GameStateType newState, GameStateType oldState)
        {
            this.soundPlayer.ChangeGameState(newState, oldState);
        }

        public void LoadSoundGroup(GameStateType state)
        {
            this.soundPlayer.LoadSoundGroup(state);
        }

        public void UnloadSoundGroup(GameStateType state)
        {
            this.soundPlayer.UnloadSoundGroup(state);
        }
    }
}

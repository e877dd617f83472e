namespace Bellalin.Common.Models.Sounds
{
    using Bellalin.Common.Models.Games;

    /// <summary>
    /// Plays the game's sound effects and music.
    /// </summary>
    public interface ISoundPlayer
    {
        /// <summary>Plays a sound from the middle of the screen.</summary>
        bool Play(SoundEffect sound);

        bool Play(SoundEffect sound, SoundSource source);

        /// <summary>Switches the music track.</summary>
        void Play(Music music);

        /// <summary>Muffles the music while the game is paused.</summary>
        void TogglePause(bool isPaused);

        void ChangeGameState(GameStateType newState, GameStateType oldState);

        void LoadSoundGroup(GameStateType state);

        void UnloadSoundGroup(GameStateType state);
    }
}

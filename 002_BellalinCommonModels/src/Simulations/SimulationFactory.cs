/*
 * Builds one player's simulation together with its board, board piece factory and collider, all
 * sharing the same settings, puzzle mode factory and recording repository. Create also writes the
 * slot and avatar selector onto the player, so the player object it is given is changed.
 */
using System;
using Bellalin.Common.Models.BoardPieces;
using Bellalin.Common.Models.Boards;
using Bellalin.Common.Models.Collisions;
using Bellalin.Common.Models.Games.Modes.Puzzle;
using Bellalin.Common.Models.Players;
using Bellalin.Common.Models.Replays;
using Bellalin.Common.Models.Settings;
using Bellalin.Common.Models.Sounds;

namespace Bellalin.Common.Models.Simulations
{
    public sealed class SimulationFactory : ISimulationFactory
    {
        readonly ISoundPlayer soundPlayer;
        readonly ISettings settings;
        readonly IPuzzleModeFactory puzzleModeFactory;
        readonly IRecordingRepository recordingRepository;

        public SimulationFactory(ISoundPlayer soundPlayer, ISettings settings, IPuzzleModeFactory puzzleModeFactory, IRecordingRepository recordingRepository)
        {
            this.soundPlayer = soundPlayer;
            this.settings = settings;
            this.puzzleModeFactory = puzzleModeFactory;
            this.recordingRepository = recordingRepository;
        }

        /// <summary>
        /// In multiplayer each simulation gets a sound player tagged with its slot's source; in
        /// single player the shared one is used as is. The board's SoundPlayer is set to the
        /// untagged player, while the piece factory and the simulation get the tagged one.
        /// </summary>
        public ISimulation Create(IPlayer player, float x, float? animateEnter, bool delayedEnter, int slot, bool isThumbnail, int thumbnailSlot)
        {
            ISoundPlayer playerSoundPlayer = soundPlayer;

            if (settings.MatchModeSettings.MatchPlayerSettings.IsMultiplayer)
            {
                playerSoundPlayer = new SourcedSoundPlayer(soundPlayer, SlotToSource(slot));
            }

            BoardPieceFactory boardPieceFactory = new BoardPieceFactory(player, player.RandomHelperFactory, playerSoundPlayer, settings, new BlockTypeGenerator());
            // Slot and AvatarSelector are set before the board is built. The board's character
            // index is resolved from the player's own index and slot.
            player.Slot = slot;
            player.AvatarSelector = settings.MatchModeSettings.AvatarSelector;
            Board board = new Board(settings, player, boardPieceFactory, puzzleModeFactory, settings.MatchModeSettings.AvatarSelector.GetCharacterIndex(player.CharacterIndex, slot), settings.MatchModeSettings.ShakeWhenAlmostFull, delayedEnter)
            {
                SoundPlayer = soundPlayer,
            };

            return new Simulation(playerSoundPlayer, settings, board, new Collider(), player, recordingRepository, animateEnter, delayedEnter, slot, isThumbnail, thumbnailSlot);
        }

        /// <summary>
        /// Only slots 0 to 3 have a source and any other slot throws, which limits multiplayer
        /// Create to four slots.
        /// </summary>
        SoundSource SlotToSource(int slot)
        {
            switch (slot)
            {
                case 0:
                    return SoundSource.Board1;
                case 1:
                    return SoundSource.Board2;
                case 2:
                    return SoundSource.Board3;
                case 3:
                    return SoundSource.Board4;
                default:
                    throw new ArgumentException();
            }
        }
    }
}

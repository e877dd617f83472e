using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Bellalin.Common.Models.Games.Modes;
using Bellalin.Common.Models.Games.Modes.Puzzle;
using Bellalin.Common.Models.Games.States;
using Bellalin.Common.Models.Persistence;
using Bellalin.Common.Models.Players;
using Bellalin.Common.Models.Players.Brains;
using Bellalin.Common.Models.Players.Profiles;
using Bellalin.Common.Models.PuzzleMode;
using Bellalin.Common.Models.Replays;
using Bellalin.Common.Models.Settings;
using Bellalin.Common.Models.Simulations;
using Bellalin.Common.Models.Stats;
using Bellalin.Unity.Assets.PuzzleMode;

namespace Bellalin.Tests
{
    /// <summary>
    /// A story level's board as the game starts it: the Android settings, the first world chosen
    /// as the Overworld chooses it, the puzzle read through PuzzleModeFactory, a player and its
    /// simulation made by SimulationFactory, then set up and started as Match does. Frames run the
    /// player's brain and then the simulation, as Match does.
    /// </summary>
    internal sealed class StoryBoard
    {
        public const float Frame = 1 / 60f;

        private StoryBoard(ISimulation simulation, IPlayer player)
        {
            Simulation = simulation;
            Player = player;
            Players = new List<IPlayer> { player };
            simulation.Emptied += (sender, e) => WasEmptied = true;
        }

        public ISimulation Simulation { get; private set; }
        public IPlayer Player { get; private set; }
        public List<IPlayer> Players { get; private set; }
        public bool WasEmptied { get; private set; }

        public int Matches { get { return Player.Stats.Get(StatType.MatchesInRound); } }
        public int Mismatches { get { return Player.Stats.Get(StatType.MismatchesInRound); } }

        /// <summary>
        /// Story puzzle puzzleId from 001_Bellalin/Resources/PuzzleData, read by the game's
        /// PuzzleLoader.
        /// </summary>
        public static StoryBoard FromStoryData(int puzzleId, PlayerType playerType, Func<ISettings, IPlayer, IPlayerBrain> createBrain)
        {
            ModelSetup.UseGameResources();
            var loader = new PuzzleLoader();
            var puzzles = new PuzzleModeFactory(loader.Load, loader);
            puzzles.AddPuzzleIndexMaps(PuzzleFormat.Story, UnityEngine.Resources.Load<UnityEngine.TextAsset>("PuzzleData/StoryMainData").bytes);
            puzzles.InitializePlayedPuzzlesCache();
            return Start(puzzles, puzzleId, playerType, createBrain, 0);
        }

        /// <summary>
        /// A board laid out in the puzzle file format (rows top first, one letter a block).
        /// </summary>
        public static StoryBoard LaidOut(params string[] rows)
        {
            return LaidOut(PlayerType.Local, (settings, player) => new ScriptedBrain(player, new int[0]), rows);
        }

        public static StoryBoard LaidOut(PlayerType playerType, Func<ISettings, IPlayer, IPlayerBrain> createBrain, params string[] rows)
        {
            return LaidOut(0, playerType, createBrain, rows);
        }

        /// <summary>A laid out board on which a player may make mistakesAllowed mismatches before losing.</summary>
        public static StoryBoard LaidOut(int mistakesAllowed, PlayerType playerType, Func<ISettings, IPlayer, IPlayerBrain> createBrain, params string[] rows)
        {
            byte[] text = Encoding.UTF8.GetBytes(string.Join("\n", rows) + "\n");
            var puzzles = new PuzzleModeFactory((IPuzzleModeFactory factory, int fileIndex, int offset, int? removals, out PuzzleData data) => factory.LoadPuzzleFromBinaryData(offset, text, removals, out data), null);
            puzzles.AddPuzzleIndexMaps(PuzzleFormat.Story, Encoding.UTF8.GetBytes("0 0 0 0.05\n"));
            puzzles.InitializePlayedPuzzlesCache();
            StoryBoard board = Start(puzzles, 0, playerType, createBrain, mistakesAllowed);
            board.RunUntil(() => !board.Simulation.Board.HasPendingRowToAddForInitialConfiguration, 60);
            return board;
        }

        private static StoryBoard Start(IPuzzleModeFactory puzzles, int puzzleId, PlayerType playerType, Func<ISettings, IPlayer, IPlayerBrain> createBrain, int mistakesAllowed)
        {
            GameServiceSettings serviceSettings = ModelSetup.AndroidServiceSettings();
            var settings = new Settings(serviceSettings);
            settings.MatchModeSettings = settings.MatchModesAvailable[(int)ModeType.StandardStoryPuzzle];
            settings.MatchModeSettings.NumberOfMistakesAllowed = mistakesAllowed;
            World world = Overworld.GetWorld(serviceSettings, 0, true);
            ((PuzzleAvatarSelector)settings.MatchModeSettings.AvatarSelector).CurrentWorld = world;
            settings.PuzzleSettings.SelectedWorld = world;
            settings.PuzzleSettings.SelectedLevelIndex = puzzleId; // world 1: puzzle id = level index
            settings.PuzzleSettings.PuzzleFormat = PuzzleFormat.Story;
            settings.PuzzleSettings.PuzzleId = puzzleId;

            // The seated profile of a robot is made as PlayerProfileFactory.CreateProfile makes it.
            var entitlements = ModelSetup.AndroidEntitlements();
            var profile = new NetworkProfile(new PlayerId(PlayerType.ANDROID_USER, 5ul, 0), "Player", new NullPlayerRepository(), settings, serviceSettings.PlatformServicesType, entitlements);
            var player = new Player(profile, playerType, null, player => createBrain(settings, player), type => new NetworkProfile(PlayerId.GetNewPlayerId(type, profile.PlayerId), string.Empty, null, entitlements));
            ISimulation simulation = new SimulationFactory(new SilentSoundPlayer(), settings, puzzles, new NullRecordingRepository()).Create(player, 0f, null, false, 0, false, 0);
            simulation.Setup();
            simulation.Start(new List<IPlayer> { player });
            return new StoryBoard(simulation, player);
        }

        public void Run(float seconds)
        {
            RunUntil(() => false, seconds);
        }

        /// <summary>
        /// Runs frames until the condition holds or the game time runs out; says which.
        /// </summary>
        public bool RunUntil(Func<bool> condition, float seconds)
        {
            for (float time = 0; time < seconds; time += Frame)
            {
                if (condition())
                {
                    return true;
                }

                Player.Brain.Think(Frame);
                Simulation.Update(Frame, Players);
            }

            return condition();
        }

        /// <summary>
        /// Moves the ship to the column one step at a time and fires, then lets the shot land.
        /// </summary>
        public bool ShootAt(int column)
        {
            while (Simulation.Ship.Column > column && Simulation.MoveLeft(false, Players)) { }
            while (Simulation.Ship.Column < column && Simulation.MoveRight(false, Players)) { }
            bool fired = Simulation.FireWeapon(false, false) != Bellalin.Common.Models.Input.ActionType.None;
            Run(1f);
            return fired;
        }

        /// <summary>
        /// The columns' blocks, top first, by their letter in the puzzle format.
        /// </summary>
        public string[] Columns()
        {
            return Simulation.Board.Columns.Select(column => new string(column.Select(block => Letter(block.BlockType)).ToArray())).ToArray();
        }

        private static char Letter(Bellalin.Common.Models.BoardPieces.BlockType type)
        {
            return type == Bellalin.Common.Models.BoardPieces.BlockType.ShotBlocker ? 'S' : type.ToString()[0];
        }
    }
}

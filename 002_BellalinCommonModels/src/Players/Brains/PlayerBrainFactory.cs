using Bellalin.Common.Models.Input;
using Bellalin.Common.Models.Settings;

namespace Bellalin.Common.Models.Players.Brains
{
    /// <summary>
    /// Makes the brain that fits a player's type: a local brain for people at this machine or
    /// across the network, a pathing robot for the robot difficulties, nothing otherwise
    /// </summary>
    public class PlayerBrainFactory
    {
        private readonly IInputManager inputManager;
        private readonly ISettings settings;

        public PlayerBrainFactory(IInputManager inputManager, ISettings settings)
        {
            this.inputManager = inputManager;
            this.settings = settings;
        }

        /// <summary>
        /// Makes a brain for the player
        /// </summary>
        public IPlayerBrain Create(IPlayer player)
        {
            switch (player.PlayerType)
            {
                case PlayerType.Local:
                case PlayerType.Network:
                    return new LocalBrain(player, inputManager, settings.LocalPlayerSettings);
                case PlayerType.RobotBeginner:
                case PlayerType.RobotEasy:
                case PlayerType.RobotMedium:
                case PlayerType.RobotHard:
                case PlayerType.RobotNightmare:
                    return new AIPathingBrain(CreateAISettings(player.PlayerType), player.RandomHelperFactory, player);
                default:
                    return new NullBrain();
            }
        }

        /// <summary>
        /// Gets the robot's timings: the harder the robot, the shorter its pauses and the rarer its wandering
        /// </summary>
        private static AISettings CreateAISettings(PlayerType playerType)
        {
            // 0 for beginner up to 4 for nightmare.
            var level = (int)playerType - (int)PlayerType.RobotBeginner;
            var slowness = 1f - level * 0.2f;
            return new AISettings(
                1.5f * slowness + 0.5f,
                0.25f * slowness + 0.08f,
                0.3f * slowness + 0.1f,
                1.2f * slowness + 0.3f,
                0.6f * slowness + 0.2f,
                0.6f * slowness + 0.2f,
                0.3f * slowness + 0.1f,
                0.5f * slowness,
                0.2f,
                0.8f * slowness + 0.2f,
                0.5f * slowness,
                0.3f * slowness,
                level >= 2,
                level >= 3,
                level >= 3,
                null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null,
                1f,
                playerType.ToString());
        }
    }
}

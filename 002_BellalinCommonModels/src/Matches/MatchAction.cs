namespace Bellalin.Common.Models.Matches
{
    using Bellalin.Common.Models.Players;

    /// <summary>
    /// One action of a match that a player does to another (or to the match), with the tick it
    /// applies at and its extra data. All fields are fixed at construction.
    /// </summary>
    public class MatchAction
    {
        public MatchAction(MatchActionType matchActionType, uint tick, byte[] gameState, int[] scores, IPlayer sourcePlayer, IPlayer targetPlayer, int additionalInfo1, int additionalInfo2)
        {
            this.MatchActionType = matchActionType;
            this.Tick = tick;
            this.GameState = gameState;
            this.Scores = scores;
            this.SourcePlayer = sourcePlayer;
            this.TargetPlayer = targetPlayer;
            this.AdditionalInfo1 = additionalInfo1;
            this.AdditionalInfo2 = additionalInfo2;
        }

        public MatchActionType MatchActionType { get; private set; }

        public uint Tick { get; private set; }

        /// <summary>
        /// The serialized board state for GameState actions, otherwise null.
        /// </summary>
        public byte[] GameState { get; private set; }

        /// <summary>
        /// The synchronized stats followed by the seed for ShowSimulation actions, otherwise null.
        /// </summary>
        public int[] Scores { get; private set; }

        public IPlayer SourcePlayer { get; private set; }

        public IPlayer TargetPlayer { get; private set; }

        public int AdditionalInfo1 { get; private set; }

        public int AdditionalInfo2 { get; private set; }
    }
}

/*
 * Encodes the host's round and lobby state in one layout shared by every message type of this
 * class, with each optional object preceded by a bool presence flag. The reading constructor reads
 * fields in exactly the order Serialize writes them. The limit settings and puzzle settings go
 * through private Write/Read pairs that both paths use. The writing constructor stores every
 * argument as given except the limit settings, which it copies by writing them to a memory stream
 * and reading them back with the same pair.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Bellalin.Common.Models.Games.Modes;
using Bellalin.Common.Models.Players;
using Bellalin.Common.Models.Settings;

namespace Bellalin.Common.Models.Network.Messages
{
    /// <summary>
    /// The host's state of the session: GameState starts a game or a round (seeds, stats, limits,
    /// puzzle and round settings), LobbyState ends one (winner and stats), SettingsChange carries
    /// the lobby's mode, limits and closed slots. Parts a type does not use are null.
    /// </summary>
    public class RoundStateNetworkMessage : NetworkMessage
    {
        public readonly AvatarType? ActiveAvatar;
        public readonly PlayerId LastWinner;
        public readonly byte Taunt;
        public readonly PlayerId[] PlayerIds;
        public readonly int HandicapFloor;
        public readonly List<int> Seeds;
        public readonly int[] Scores;
        public readonly ModeType ModeType;
        public readonly MatchModeLimitSettings MatchModeLimitSettings;
        public readonly PuzzleSettings PuzzleSettings;
        public readonly RoundSettings RoundSettings;
        public readonly int RoundId;
        public readonly int GameStartRoundId;
        public readonly bool[] ClosedSlots;

        /// <summary>
        /// Reading constructor; the type byte has been consumed already.
        /// </summary>
        public RoundStateNetworkMessage(NetworkMessageType messageType, PlayerId sender, BinaryReader reader)
            : base(messageType, sender)
        {
            // The avatar is a signed byte in which any negative value means none. For example, a
            // null ActiveAvatar is written as -1 and comes back as null, while avatar values must
            // lie within 0 to 127 to round-trip.
            int activeAvatar = reader.ReadSByte();
            ActiveAvatar = activeAvatar < 0 ? (AvatarType?)null : (AvatarType)activeAvatar;
            LastWinner = new PlayerId(reader);
            Taunt = reader.ReadByte();
            PlayerIds = MessageSerialization.ReadPlayerIds(reader);
            HandicapFloor = reader.ReadInt32();
            int[] seeds = MessageSerialization.ReadInts(reader);
            // Seeds is kept as a list, so an array that came back is copied into one; if none came
            // back, Seeds stays null.
            Seeds = seeds != null ? new List<int>(seeds) : null;
            Scores = MessageSerialization.ReadInts(reader);
            ModeType = (ModeType)reader.ReadByte();
            MatchModeLimitSettings = ReadMatchModeLimitSettings(reader);
            PuzzleSettings = ReadPuzzleSettings(reader);
            // Of the round settings, only the elapsed time is carried; a false flag leaves
            // RoundSettings null.
            if (reader.ReadBoolean())
            {
                RoundSettings = new RoundSettings();
                RoundSettings.ElapsedTime = reader.ReadSingle();
            }

            RoundId = reader.ReadInt32();
            GameStartRoundId = reader.ReadInt32();
            ClosedSlots = MessageSerialization.ReadBools(reader);

            VerifyTrailingGuard(reader);
        }

        public RoundStateNetworkMessage(NetworkMessageType messageType, PlayerId sender, AvatarType? activeAvatar, PlayerId lastWinner, byte taunt, PlayerId[] playerIds, int handicapFloor, List<int> seeds, int[] scores, ModeType modeType, MatchModeLimitSettings matchModeLimitSettings, PuzzleSettings puzzleSettings, RoundSettings roundSettings, int roundId, int gameStartRoundId, bool[] closedSlots)
            : base(messageType, sender)
        {
            this.ActiveAvatar = activeAvatar;
            this.LastWinner = lastWinner;
            this.Taunt = taunt;
            this.PlayerIds = playerIds;
            this.HandicapFloor = handicapFloor;
            this.Seeds = seeds;
            this.Scores = scores;
            this.ModeType = modeType;
            // Only the limits are copied. The arrays, seed list, puzzle settings and round
            // settings are stored by reference, so later changes the caller makes to them show in
            // this message.
            this.MatchModeLimitSettings = CopyMatchModeLimitSettings(matchModeLimitSettings);
            this.PuzzleSettings = puzzleSettings;
            this.RoundSettings = roundSettings;
            this.RoundId = roundId;
            this.GameStartRoundId = gameStartRoundId;
            this.ClosedSlots = closedSlots;
        }

        public override void Serialize(BinaryWriter writer, NetworkMessageSerializationSettings serializationSettings)
        {
            writer.Write((byte)MessageType);

            // No active avatar is written as -1.
            writer.Write(ActiveAvatar.HasValue ? (sbyte)ActiveAvatar.Value : (sbyte)-1);
            LastWinner.Serialize(writer);
            writer.Write(Taunt);
            MessageSerialization.WritePlayerIds(writer, PlayerIds);
            writer.Write(HandicapFloor);
            MessageSerialization.WriteInts(writer, Seeds);
            MessageSerialization.WriteInts(writer, Scores);
            writer.Write((byte)ModeType);
            WriteMatchModeLimitSettings(writer, MatchModeLimitSettings);
            WritePuzzleSettings(writer, PuzzleSettings);
            writer.Write(RoundSettings != null);
            if (RoundSettings != null)
            {
                writer.Write(RoundSettings.ElapsedTime);
            }

            writer.Write(RoundId);
            writer.Write(GameStartRoundId);
            MessageSerialization.WriteBools(writer, ClosedSlots);

            AddTrailingGuard(writer);
        }

        /// <summary>
        /// The message keeps the limits as they were when it was made, because the host applies
        /// its own message to the live limits it was made from.
        /// </summary>
        private static MatchModeLimitSettings CopyMatchModeLimitSettings(MatchModeLimitSettings settings)
        {
            // The copy is a byte-for-byte round trip. The writer fills the stream, Flush pushes
            // any buffered bytes into it, and the position is reset to zero so the reader starts
            // at the presence flag. A null input writes false and returns null.
            using (MemoryStream stream = new MemoryStream())
            {
                BinaryWriter writer = new BinaryWriter(stream);
                WriteMatchModeLimitSettings(writer, settings);
                writer.Flush();
                stream.Position = 0;
                return ReadMatchModeLimitSettings(new BinaryReader(stream));
            }
        }

        /// <summary>
        /// Writes the winning score options and choices of the limits, and every modifier's
        /// availability with the draw ranges.
        /// </summary>
        private static void WriteMatchModeLimitSettings(BinaryWriter writer, MatchModeLimitSettings settings)
        {
            // The presence flag comes first so the reader can return null without touching the
            // rest of the stream.
            writer.Write(settings != null);
            if (settings == null)
            {
                return;
            }

            MessageSerialization.WriteInts(writer, settings.ScoreToWinOptions);
            // The selected index is one byte, as are the six count bounds below, so each must lie
            // in 0 to 255.
            writer.Write((byte)settings.SelectedOptionIndex);
            writer.Write(settings.IsRubberBandingEnabled);
            writer.Write(settings.UseSameBoards);
            writer.Write(settings.BlockBadMoves);
            writer.Write(settings.SlowDownFinalShot);

            // Past the flag, the modifier settings are used without a null test, so any non-null
            // limit must carry them.
            ConfigurationModifierSettings modifiers = settings.ConfigurationModifierSettings;
            writer.Write(modifiers.IsDailyModifierEnabled);
            writer.Write((byte)modifiers.MinimumModifierCount);
            writer.Write((byte)modifiers.MaximumModifierCount);
            writer.Write((byte)modifiers.MinimumPropCount);
            writer.Write((byte)modifiers.MaximumPropCount);
            writer.Write((byte)modifiers.MinimumTotalPropAndModifierCount);
            writer.Write((byte)modifiers.MaximumTotalPropAndModifierCount);
            // Enum.GetValues returns the members sorted by value on every call, so writer and
            // reader walk the modifiers alike, with one availability byte per member except None.
            // With, say, None and three other modifiers, three bytes follow. Both ends need the
            // same enum members for the bytes to line up.
            foreach (ConfigurationModifier modifier in Enum.GetValues(typeof(ConfigurationModifier)))
            {
                if (modifier != ConfigurationModifier.None)
                {
                    writer.Write((byte)modifiers.GetModifier(modifier));
                }
            }
        }

        private static MatchModeLimitSettings ReadMatchModeLimitSettings(BinaryReader reader)
        {
            if (!reader.ReadBoolean())
            {
                return null;
            }

            int[] scoreToWinOptions = MessageSerialization.ReadInts(reader);
            int selectedOptionIndex = reader.ReadByte();
            bool isRubberBandingEnabled = reader.ReadBoolean();
            bool useSameBoards = reader.ReadBoolean();
            bool blockBadMoves = reader.ReadBoolean();
            bool slowDownFinalShot = reader.ReadBoolean();

            ConfigurationModifierSettings modifiers = new ConfigurationModifierSettings();
            modifiers.IsDailyModifierEnabled = reader.ReadBoolean();
            // C# evaluates arguments left to right, so these six reads take the bytes in the order
            // they were written: modifier minimum and maximum, prop minimum and maximum, total
            // minimum and maximum. The parameters of SetMinMaxRanges must follow that order.
            modifiers.SetMinMaxRanges(reader.ReadByte(), reader.ReadByte(), reader.ReadByte(), reader.ReadByte(), reader.ReadByte(), reader.ReadByte());
            foreach (ConfigurationModifier modifier in Enum.GetValues(typeof(ConfigurationModifier)))
            {
                if (modifier != ConfigurationModifier.None)
                {
                    modifiers.SetModifier(modifier, (ConfigurationModifierAvailability)reader.ReadByte());
                }
            }

            // The options, index and modifiers go through the constructor. The four flags are set
            // afterwards because they are not constructor arguments, even though they were read
            // before the modifiers.
            MatchModeLimitSettings settings = new MatchModeLimitSettings(scoreToWinOptions, selectedOptionIndex, modifiers);
            settings.IsRubberBandingEnabled = isRubberBandingEnabled;
            settings.UseSameBoards = useSameBoards;
            settings.BlockBadMoves = blockBadMoves;
            settings.SlowDownFinalShot = slowDownFinalShot;
            return settings;
        }

        /// <summary>
        /// Writes the puzzle that is played, the segments known so far and the difficulty range the
        /// next segments are picked from.
        /// </summary>
        private static void WritePuzzleSettings(BinaryWriter writer, PuzzleSettings settings)
        {
            writer.Write(settings != null);
            if (settings == null)
            {
                return;
            }

            writer.Write((byte)settings.PuzzleFormat);
            // The reader takes the id and floor back as four-byte ints and the difficulties as
            // four-byte floats, so the written values must have those types.
            writer.Write(settings.PuzzleId);
            writer.Write(settings.PuzzleFloor);
            MessageSerialization.WriteInts(writer, settings.AllPuzzleIds);
            writer.Write(settings.MinimumPuzzleDifficulty);
            writer.Write(settings.MaximumPuzzleDifficulty);
        }

        private static PuzzleSettings ReadPuzzleSettings(BinaryReader reader)
        {
            if (!reader.ReadBoolean())
            {
                return null;
            }

            PuzzleSettings settings = new PuzzleSettings();
            settings.PuzzleFormat = (PuzzleFormat)reader.ReadByte();
            settings.PuzzleId = reader.ReadInt32();
            settings.PuzzleFloor = reader.ReadInt32();
            // The list is emptied first so it holds only the sent ids, whatever the new settings
            // object started with.
            settings.AllPuzzleIds.Clear();
            settings.AllPuzzleIds.AddRange(MessageSerialization.ReadInts(reader));
            settings.MinimumPuzzleDifficulty = reader.ReadSingle();
            settings.MaximumPuzzleDifficulty = reader.ReadSingle();
            return settings;
        }
    }
}

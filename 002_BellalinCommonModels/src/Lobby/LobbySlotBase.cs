/*
 * Stores the constructor's arguments in the properties ILobbySlot exposes. The virtual OnInput
 * reports no change and Update does nothing, so subclasses override whichever they need. Title,
 * Controller, Slot and the arrow flags can only be changed by subclasses.
 */
namespace Bellalin.Common.Models.Lobby
{
    using Bellalin.Common.Models.Challenges;
    using Bellalin.Common.Models.Input;
    using Bellalin.Common.Models.Players.Profiles;
    using Bellalin.Common.Models.Resources;
    using Bellalin.Common.Models.Settings;

    /// <summary>
    /// The parts every lobby slot shares: its type, title, owner and position.
    /// </summary>
    public abstract class LobbySlotBase : ILobbySlot
    {
        protected LobbySlotBase(LobbySlotType slotType, StringId title, IPlayerProfile player, IController controller, IChallengeMaker challenges, ISettings settings, int slot)
        {
            this.SlotType = slotType;
            this.Title = title;
            // Every slot starts with StringId.Null as its subtitle; the owner or a subclass sets a
            // real one later.
            this.Subtitle = StringId.Null;
            this.Profile = player;
            this.Controller = controller;
            this.ChallengeMaker = challenges;
            this.Settings = settings;
            this.Slot = slot;
        }

        public LobbySlotType SlotType { get; private set; }

        public StringId Title { get; protected set; }

        public StringId Subtitle { get; set; }

        /// <summary>Set when the title or subtitle changed, so the view redraws them and clears it.</summary>
        public bool IsTitleDirty { get; set; }

        public IPlayerProfile Profile { get; private set; }

        public IController Controller { get; protected set; }

        public IChallengeMaker ChallengeMaker { get; private set; }

        public ISettings Settings { get; private set; }

        public int Slot { get; protected set; }

        public bool IsSelected { get; set; }

        public bool ShouldCondense { get; set; }

        public bool ShouldHide { get; set; }

        /// <summary>
        /// Both arrow flags start false; a subclass sets them from its scroll position.
        /// EarnedMedalsSlot with 10 medals at offset 0, for example, shows no up arrow and a down
        /// arrow, because 0 is less than 10 - 4.
        /// </summary>
        public bool ShowUpArrow { get; protected set; }

        public bool ShowDownArrow { get; protected set; }

        /// <summary>
        /// Returning false means a slot without choices or scrolling ignores every action and never
        /// reports a change.
        /// </summary>
        public virtual bool OnInput(ActionType input)
        {
            return false;
        }

        public virtual void Update(float elapsedTime)
        {
        }
    }
}

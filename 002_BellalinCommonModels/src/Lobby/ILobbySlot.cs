namespace Bellalin.Common.Models.Lobby
{
    using Bellalin.Common.Models.Challenges;
    using Bellalin.Common.Models.Input;
    using Bellalin.Common.Models.Players.Profiles;
    using Bellalin.Common.Models.Resources;
    using Bellalin.Common.Models.Settings;

    /// <summary>
    /// One panel of a lobby or challenges screen, owned by one player's profile and controller.
    /// </summary>
    public interface ILobbySlot
    {
        LobbySlotType SlotType { get; }

        StringId Title { get; }

        StringId Subtitle { get; }

        IPlayerProfile Profile { get; }

        IController Controller { get; }

        IChallengeMaker ChallengeMaker { get; }

        ISettings Settings { get; }

        int Slot { get; }

        bool IsSelected { get; set; }

        bool ShouldCondense { get; }

        /// <summary>Set on a slot being dropped, so views still drawing it fade it out.</summary>
        bool ShouldHide { get; set; }

        /// <summary>Handles one menu action; true when the slot changed.</summary>
        bool OnInput(ActionType input);

        void Update(float elapsedTime);
    }
}

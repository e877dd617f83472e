namespace Bellalin.Common.Models.Lobby
{
    using Bellalin.Common.Models.Input;
    using Bellalin.Common.Models.Players.Profiles;
    using Bellalin.Common.Models.Resources;
    using Bellalin.Common.Models.Settings;

    /// <summary>
    /// A profile shown outside the lobby (e.g. on an unlock popup) as an avatar slot: it holds the
    /// profile and its challenges, and takes no input.
    /// </summary>
    public sealed class ProfileHolder : LobbySlotBase
    {
        public ProfileHolder(IPlayerProfile profile, ISettings settings)
            : base(LobbySlotType.Avatar, StringId.Null, profile, NullController.Instance, profile.Challenges, settings, profile.Slot)
        {
        }
    }
}

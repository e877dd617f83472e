using Bellalin.Common.Models.Network.Voice;
using Bellalin.Common.Models.Players.History;

namespace Bellalin.Common.Models.Players.Profiles
{
	/// <summary>
	/// A profile as a network session sees it: its machine, the history and acks exchanged with
	/// it, and its voice.
	/// </summary>
	public interface INetworkProfile : IPlayerProfile
	{
		MultiplayerProfileState MultiplayerProfileState { get; set; }
		uint IntroductionTick { get; set; }
		uint LocalStateHistoryTick { get; set; }
		ulong MachineId { get; set; }
		PlayerId MachineParentId { get; set; }
		IHistoryAckManager HistoryAckManager { get; }
		IPlayerHistory PlayerHistory { get; }
		MessageQueue MessageQueue { get; }
		IVoiceChannel VoiceChannel { get; set; }
		VoiceState NetworkVoiceState { get; set; }
		byte[] AdditionalData { get; set; }

		void SetPlayerId(PlayerId playerId, PlayerId machineParentId);
	}
}

namespace Bellalin.Common.Models.Players.History
{
	/// <summary>
	/// The part of a player's history bytes still to send: HistoryDataLength bytes of HistoryData
	/// from HistoryPositionStart.
	/// </summary>
	public struct HistoryWindow
	{
		public readonly PlayerId Player;
		public readonly uint HistoryPositionStart;
		public readonly uint HistoryDataLength;
		public readonly byte[] HistoryData;

		public HistoryWindow(PlayerId player, uint historyPositionStart, uint historyDataLength, byte[] historyData)
		{
			Player = player;
			HistoryPositionStart = historyPositionStart;
			HistoryDataLength = historyDataLength;
			HistoryData = historyData;
		}
	}
}

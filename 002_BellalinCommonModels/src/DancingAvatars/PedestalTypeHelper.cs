using System;

namespace Bellalin.Common.Models.DancingAvatars
{
	/// <summary>
	/// Maps finishing places to pedestals.
	/// </summary>
	public static class PedestalTypeHelper
	{
		/// <summary>
		/// Place 1 is the winner's pedestal. Places are 1-based and shared places share a pedestal.
		/// A place past the players in the match (e.g. an empty seat) gets none, and so does everyone
		/// when all players share one place (a match with no winner).
		/// </summary>
		public static PedestalType? PlaceToPedestalType(int place, int numberOfPlayers, int[] placements)
		{
			if (place < 1 || place > Math.Max(numberOfPlayers, 1) || place > 4)
			{
				return null;
			}
			bool allShareOnePlace = placements.Length > 1;
			for (int i = 1; i < placements.Length && allShareOnePlace; i++)
			{
				allShareOnePlace = placements[i] == placements[0];
			}
			return allShareOnePlace ? (PedestalType?)null : (PedestalType)(place - 1);
		}

		public static bool IsWinner(PedestalType pedestalType)
		{
			return pedestalType == PedestalType.First;
		}
	}
}

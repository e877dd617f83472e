/*
 * Classifies player types as human, robot or either, and maps each robot type to its display
 * string id.
 */
using System;

using Bellalin.Common.Models.Resources;

namespace Bellalin.Common.Models.Players
{
	public static class PlayerTypeExtensions
	{
		public static bool IsHuman(this PlayerType playerType)
		{
			return (playerType == PlayerType.Local || playerType == PlayerType.Network);
		}

		public static bool IsHumanOrRobot(this PlayerType playerType)
		{
			// This relies on the enum order: every declared value from Local through Network
			// counts, unlike IsHuman, which accepts only those two.
			return (playerType >= PlayerType.Local && playerType <= PlayerType.Network);
		}

		public static bool IsRobot(this PlayerType playerType)
		{
			return (playerType >= PlayerType.RobotBeginner && playerType <= PlayerType.RobotNightmare);
		}

		public static StringId ToBotName(this PlayerType playerType)
		{
			if (!IsRobot(playerType))
			{
				throw new ArgumentException("Given player type is not a robot: " + playerType);
			}

			switch (playerType)
			{
				case PlayerType.RobotBeginner:
					return StringId.RobotBeginner;
				case PlayerType.RobotEasy:
					return StringId.RobotEasy;
				case PlayerType.RobotMedium:
					return StringId.RobotMedium;
				case PlayerType.RobotHard:
					return StringId.RobotHard;
				case PlayerType.RobotNightmare:
					return StringId.RobotNightmare;
				// This is reached only by a value in the robot range that has no case of its own,
				// and it also throws.
				default:
					throw new ArgumentException("Given player type is not a robot: " + playerType);
			}
		}
	}
}

using Bellalin.Common.Models.Input;
using Bellalin.Common.Models.Players.Brains;
using Bellalin.Common.Models.Players.Profiles;

namespace Bellalin.Common.Models.Players
{
	/// <summary>
	/// Makes session seats: the brain factory drives each seat, the profile factory gives robot and
	/// empty seats a profile of their own.
	/// </summary>
	public class PlayerFactory : IPlayerFactory
	{
		private readonly PlayerBrainFactory playerBrainFactory;
		private readonly IPlayerProfileFactory playerProfileFactory;

		public PlayerFactory(PlayerBrainFactory playerBrainFactory, IPlayerProfileFactory playerProfileFactory)
		{
			this.playerBrainFactory = playerBrainFactory;
			this.playerProfileFactory = playerProfileFactory;
		}

		public IPlayer Create(IPlayerProfile profile, PlayerType playerType, IController controller)
		{
			return new Player(profile, playerType, controller, playerBrainFactory.Create, playerProfileFactory.CreateProfile);
		}
	}
}

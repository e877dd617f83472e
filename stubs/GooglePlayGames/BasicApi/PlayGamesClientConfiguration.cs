// Stand-in for Google Play Games (not on this machine): the client configuration and its builder.
namespace GooglePlayGames.BasicApi
{
	/// <summary>What the Play Games client is set up to offer.</summary>
	public struct PlayGamesClientConfiguration
	{
		PlayGamesClientConfiguration(bool enableSavedGames)
		{
			this.EnableSavedGames = enableSavedGames;
		}

		public bool EnableSavedGames { get; private set; }

		public class Builder
		{
			bool enableSavedGames;

			public Builder EnableSavedGames()
			{
				this.enableSavedGames = true;
				return this;
			}

			public PlayGamesClientConfiguration Build()
			{
				return new PlayGamesClientConfiguration(this.enableSavedGames);
			}
		}
	}
}

// Stand-in for Google Play Games (not on this machine): the changes a commit makes to a saved game's metadata.
namespace GooglePlayGames.BasicApi.SavedGame
{
	public struct SavedGameMetadataUpdate
	{
		SavedGameMetadataUpdate(Builder builder)
		{
			this.UpdatedDescription = builder.description;
		}

		public string UpdatedDescription { get; private set; }

		public struct Builder
		{
			internal string description;

			public Builder WithUpdatedDescription(string description)
			{
				this.description = description;
				return this;
			}

			public SavedGameMetadataUpdate Build()
			{
				return new SavedGameMetadataUpdate(this);
			}
		}
	}
}

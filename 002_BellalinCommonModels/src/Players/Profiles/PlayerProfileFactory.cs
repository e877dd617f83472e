using Bellalin.Common.Models.Achievements;
using Bellalin.Common.Models.Entitlements;
using Bellalin.Common.Models.Network.Graphics;
using Bellalin.Common.Models.Persistence;
using Bellalin.Common.Models.Settings;

namespace Bellalin.Common.Models.Players.Profiles
{
	/// <summary>
	/// Base of the platform profile factories. The platform builds the primary (signed-in)
	/// profile; this keeps it in the profile manager, and makes the profiles for guests, robots and
	/// empty seats, which are never saved.
	/// </summary>
	public abstract class PlayerProfileFactory : IPlayerProfileFactory
	{
		private readonly ISettings settings;
		private readonly IEventTracker eventTracker;

		protected PlayerProfileFactory(IPictureFactory pictureFactory, ISettings settings, IPlayerRepository playerRepository, EntitlementManager entitlementManager, IEventTracker eventTracker)
		{
			this.settings = settings;
			this.eventTracker = eventTracker;
			PictureFactory = pictureFactory;
			PlayerRepository = playerRepository;
			EntitlementManager = entitlementManager;
			ProfileManager = new PlayerProfileManager();
		}

		public IPlayerProfileManager ProfileManager { get; private set; }

		public IPlayerProfile PrimaryProfile
		{
			get { return ProfileManager.PrimaryProfile; }
		}

		/// <summary>
		/// Set once a remote lookup has handed out the primary profile.
		/// </summary>
		public bool PrimaryProfileUsed { get; protected set; }

		protected IPictureFactory PictureFactory { get; private set; }
		protected IPlayerRepository PlayerRepository { get; private set; }
		protected EntitlementManager EntitlementManager { get; private set; }

		/// <summary>
		/// A profile for a seat that is not signed in: a local guest of the primary profile, a robot
		/// or an empty seat. It has no repository, so it is never saved.
		/// </summary>
		public IPlayerProfile CreateProfile(PlayerType playerType)
		{
			PlayerId parent = PrimaryProfile != null ? PrimaryProfile.PlayerId : PlayerId.Empty;
			return new NetworkProfile(PlayerId.GetNewPlayerId(playerType, parent), string.Empty, null, EntitlementManager);
		}

		public abstract INetworkProfile CreateNetworkProfile(PlayerId playerId);

		/// <summary>
		/// Stores the extra profile data a remote machine sent along with its player.
		/// </summary>
		public void UpdateProfileAdditionalData(INetworkProfile profile, byte[] additionalData, bool isNewProfile)
		{
			profile.AdditionalData = additionalData;
			profile.HasUpdated = true;
		}

		/// <summary>
		/// Asks the platform for the primary profile and, when it gives a new one, makes it the
		/// manager's primary profile (replacing the previous one).
		/// </summary>
		protected void UpdatePrimaryProfile()
		{
			IPlayerProfile profile = CreatePrimaryProfile(settings);
			IPlayerProfile current = ProfileManager.PrimaryProfile;
			if (profile == null || profile == current)
			{
				return;
			}

			if (current != null && ProfileManager.Contains(current))
			{
				ProfileManager.ReplaceProfile(current, profile);
			}
			else
			{
				ProfileManager.AddProfile(profile);
			}

			profile.LivesManager.EventTracker = eventTracker;
			if (eventTracker != null)
			{
				eventTracker.SetPrimaryUser(profile.PlayerId);
			}
		}

		/// <summary>
		/// The signed-in player's profile, or null while there is none yet.
		/// </summary>
		protected abstract IPlayerProfile CreatePrimaryProfile(ISettings settings);
	}
}

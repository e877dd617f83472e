using System;

using Bellalin.Common.Models.Input;
using Bellalin.Common.Models.Players.Profiles;

namespace Bellalin.Common.Models.PlatformServices
{
	/// <summary>
	/// The platform's own UI over the game: sign-in and profile screens, and whether the game is
	/// in the background.
	/// </summary>
	public interface IPlatformOverlay
	{
		event EventHandler OnIsGameInBackgroundChanged;

		bool IsGameInBackground { get; }
		bool IsUserSigningIn { get; }

		void Update();
		void ShowProfileUX(IController controller, IPlayerProfile viewerProfile, IPlayerProfile profileToView);
		bool ShowSignInUX(IController controller, IPlayerProfile primaryProfile, bool isGuest, Action<IController, IPlayerProfile> onSignInComplete);
	}
}

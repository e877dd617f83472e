/*
 * Adapts the platform overlay to Android. Pause notifications drive a background flag that raises
 * OnIsGameInBackgroundChanged on each change, and sign-in goes through Unity's Social local user.
 * The sign-in completion callback isn't run from the authentication callback; it is stored and
 * invoked by the next Update call.
 */
using System;
using Bellalin.Common.Models.Input;
using Bellalin.Common.Models.Players.Profiles;
using Bellalin.Common.Models.PlatformServices;
using Bellalin.Common.Models.Sessions;
using UnityEngine;

namespace Dramelix.PlatformSpecific.PlatformInterop
{
   internal sealed class AndroidPlatformOverlay : IPlatformOverlay, IApplicationEventSink
   {
      private Action callbackForNextUpdate;
      private bool isGameInBackground;

      public AndroidPlatformOverlay()
      {
         this.callbackForNextUpdate = null;
         this.isGameInBackground = false;
      }

      public event EventHandler OnIsGameInBackgroundChanged;


      #region IPlatformOverlay Members

      public bool IsGameInBackground
      {
         get
         {
            return this.isGameInBackground;
         }

         // Raises the event only when the value actually changes, so setting true twice raises it
         // once.
         set
         {
            if (isGameInBackground != value)
            {
               this.isGameInBackground = value;
               this.OnIsGameInBackgroundChanged(this, System.EventArgs.Empty);
            }
         }
      }


      public bool IsUserSigningIn
      {
         get
         {
            return false;
         }
      }


      public void Update()
      {
         // Runs at most one stored callback per call and clears it afterwards; a second sign-in
         // result that arrives before Update replaces the first.
         if (this.callbackForNextUpdate != null)
         {
            this.callbackForNextUpdate();
            this.callbackForNextUpdate = null;
         }
      }

      public void SetIsApplicationPaused(bool isPaused)
      {
         // Pausing counts as being in the background, and resuming as being in the foreground.
         this.IsGameInBackground = isPaused;
      }


      public IPlatformDialog CreateDialog(string title, string description, string button1, string button2)
      {
         return null;
      }

      public IPlatformDialog CreateErrorDialog(SessionState sessionState, int errorCode, string errorMessage)
      {
         return null;
      }


      public void ShowProfileUX(IController controller, IPlayerProfile viewerProfile, IPlayerProfile profileToView)
      {
      }


      public void ShowInviteUX(IController controller, IPlayerProfile invitingProfile, ISession session)
      {
      }


      public bool ShowSignInUX(IController controller, IPlayerProfile primaryProfile, bool isGuest, Action<IController, IPlayerProfile> onSignInComplete)
      {
         // Returns true at once, before authentication finishes. The outcome is stored in
         // PlatformServices.HasAPISucceededAuth, and onSignInComplete is queued for the next
         // Update with the same controller and profile whether sign-in succeeded or not.
         UnityEngine.Social.localUser.Authenticate((bool success) =>
         {
            PlatformServices.HasAPISucceededAuth = success;
            this.callbackForNextUpdate = () => onSignInComplete(controller, primaryProfile);
         });

         return true;
      }

      #endregion
   }
}

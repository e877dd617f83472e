/*
 * Score entry for one scoreboard row, holding the reported rank, character index, value and
 * platform, with its name and picture falling back to the attached player profile.
 */
namespace Bellalin.Common.Models.Stats
{
   using Bellalin.Common.Models.Network.Graphics;
   using Bellalin.Common.Models.Players.Profiles;
   using Bellalin.Common.Models.PlatformServices;
   
   public class Score : IScore
   {
      private readonly string nameOverride;

      public Score(ScoreboardId scoreboardId, string playerName, int rank, int characterIndex, int value, PlatformServicesType platformType, IPlayerProfile playerProfile)
      {
         this.ScoreboardId = scoreboardId;
         this.nameOverride = playerName;
         this.Rank = rank;
         this.CharacterIndex = characterIndex;
         this.Value = value;
         this.PlatformType = platformType;
         this.PlayerProfile = playerProfile;
      }

      public ScoreboardId ScoreboardId { get; private set; }

      public int CharacterIndex { get; private set; }

      public PlatformServicesType PlatformType { get; private set; }

      public IPlayerProfile PlayerProfile { get; private set; }

      public int Rank { get; private set; }

      public int Value { get; private set; }

      /// <summary>
      /// Order of preference: a non-empty override name, then the profile's name, then the override
      /// as given, which is null or empty at that point.
      /// </summary>
      public string PlayerName
      {
         get
         {
            if (!string.IsNullOrEmpty(this.nameOverride))
            {
               return this.nameOverride;
            }
            if (this.PlayerProfile != null)
            {
               return this.PlayerProfile.Name;
            }
            return this.nameOverride;
         }
      }

      /// <summary>
      /// Null when no profile is attached.
      /// </summary>
      public IPicture ProfilePicture
      {
         get
         {
            if (this.PlayerProfile != null)
            {
               return this.PlayerProfile.Picture;
            }
            return null;
         }
      }
   }
}

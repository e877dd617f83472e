/*
 * Submits a single player's main stat as a high score at the end of each round, and owns the
 * resulting set request until the next round or disposal. StartRound chooses whom to watch, and
 * StopRound reads the stat and hands it to the scoreboard service.
 */
namespace Bellalin.Common.Models.Stats
{
   using System;
   using System.Collections.Generic;
   using Bellalin.Common.Models.Players;
   using Bellalin.Common.Models.Players.Profiles;
   using Bellalin.Common.Models.PlatformServices;
   
   public class ScoreKeeper : IDisposable
   {
      private readonly IScoreboardService service;
      private int previousHighScore;
      private IPlayerProfile playerToWatch;
      private PlatformServicesType playerToWatchPlatformType;
      private ScoreboardId scoreboardId;
      private StatType mainStat;
      private IScoreboardSetResult setResult;

      public ScoreKeeper(IScoreboardService service, ScoreboardId scoreboardId)
      {
         this.service = service;
         this.scoreboardId = scoreboardId;
      }

      /// <summary>
      /// Only a round with exactly one player and both stat types given is watched; any other round
      /// clears playerToWatch, so StopRound submits nothing. The previous request is disposed first
      /// so that it is released before a new round starts.
      /// </summary>
      public void StartRound(List<IPlayer> players, StatType? bestMainStat, StatType? mainStat)
      {
         if (this.setResult != null)
         {
            this.setResult.Dispose();
            this.setResult = null;
         }
         if (players.Count == 1 && bestMainStat.HasValue && mainStat.HasValue)
         {
            IPlayer player = players[0];
            this.playerToWatch = player.Profile;
            this.playerToWatchPlatformType = player.Profile.PlatformServicesType;
            this.mainStat = mainStat.Value;
            this.previousHighScore = this.playerToWatch.Stats.Get(bestMainStat.Value);
         }
         else
         {
            this.playerToWatch = null;
         }
      }

      public void StopRound(float gameTime)
      {
         if (this.playerToWatch != null)
         {
            int mainStatValue = this.playerToWatch.Stats.Get(this.mainStat);
            // A null name makes Score.PlayerName fall back to the profile's name, and the rank is
            // passed as 0.
            Score score = new Score(this.scoreboardId, null, 0, this.playerToWatch.CharacterIndex, mainStatValue, this.playerToWatchPlatformType, this.playerToWatch);
            if (this.setResult != null)
            {
               this.setResult.Dispose();
            }
            // SaveHighScore may return null when the score is not submitted, so setResult can be
            // null afterwards.
            this.setResult = this.service.SaveHighScore(this.scoreboardId, score);
         }
      }

      public void Dispose()
      {
         if (this.setResult != null)
         {
            this.setResult.Dispose();
            this.setResult = null;
         }
      }
   }

   /// <summary>
   /// Event data carrying the StatType that an event refers to.
   /// </summary>
   public sealed class StatEvent : EventArgs
   {
      public StatType Stat { get; set; }
   }
}

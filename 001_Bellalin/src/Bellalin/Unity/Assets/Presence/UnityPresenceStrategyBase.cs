/*
 * Works out a presence type and a localized status string from the game state, mode, session state
 * and privacy. DeterminePresence runs DeterminePresenceType and then LocalizePresenceType; both
 * are virtual, so derived strategies can replace either step. This base version leaves the string
 * empty. Every assignment goes through SetIfValueless, so the first rule that matches wins and a
 * type passed in by the caller is not overwritten. Mode-name and world/level numbering helpers are
 * protected for derived classes.
 */
using Bellalin.Common.Models.Games;
using Bellalin.Common.Models.Games.Modes;
using Bellalin.Common.Models.Network.Presence;
using Bellalin.Common.Models.Resources;
using Bellalin.Common.Models.Sessions;
using System;

namespace Bellalin.Unity.Assets.Presence
{
    public class UnityPresenceStrategyBase : IUnityPresenceStrategy
    {
        public UnityPresenceStrategyBase()
        {
        }

        /// <summary>
        /// The type is settled first so that the localizing step receives the final type by ref.
        /// </summary>
        public void DeterminePresence(
            ModeType modeType, 
            int currentScore,
            SessionState sessionState,
            GameStateType gameStateType,
            int levelId,
            int starRating,
            SessionPrivacy sessionPrivacy,
            int numberOfOpenSlots,
            ref PresenceType? presenceType, 
            out string localizedString)
        {
            this.DeterminePresenceType(modeType, currentScore, sessionState, gameStateType, levelId, starRating, sessionPrivacy, numberOfOpenSlots, ref presenceType);
            this.LocalizePresenceType(modeType, currentScore, sessionState, gameStateType, levelId, starRating, sessionPrivacy, numberOfOpenSlots, ref presenceType, out localizedString);
        }

        /// <summary>
        /// Runs two rule chains in sequence. The first covers idle, paused and entering-game
        /// states; the second covers tutorials, matchmaking and multiplayer, and ends in
        /// HardCodedUnknown. Because SetIfValueless keeps an existing value, the second chain only
        /// fills a type that the first left empty. Every branch of the second chain assigns a
        /// value, so presenceType always has one on return. Example: InPauseGameMenu sets PauseGame
        /// in the first chain, and whatever the second chain picks is then ignored.
        /// </summary>
        protected virtual void DeterminePresenceType(
            ModeType modeType, 
            int currentScore,
            SessionState sessionState,
            GameStateType gameStateType,
            int levelId,
            int starRating,
            SessionPrivacy sessionPrivacy,
            int numberOfOpenSlots,
            ref PresenceType? presenceType)
        {
            // The lobby also counts as a matchmaking screen, so lobby states meet the
            // isInMatchMakingScreen tests below as well.
            bool isInMatchMakingLobby = gameStateType == GameStateType.InMatchMakingLobby;
            bool isInMatchMakingScreen = 
                        gameStateType == GameStateType.MultiplayerWaitingForCreateSessionResponse
                        || gameStateType == GameStateType.MultiplayerWaitingForJoinSessionResponse
                        || gameStateType == GameStateType.MultiplayerWaitingForRandomMatchmakingResponse
                        || gameStateType == GameStateType.MultiplayerWaitingForLeaveSessionResponse
                        || gameStateType == GameStateType.MultiplayerWaitingForStartSessionResponse
                        || gameStateType == GameStateType.MultiplayerWaitingForKickResponse
                        || gameStateType == GameStateType.MultiplayerWaitingForReportHackerResponse
                        || gameStateType == GameStateType.MultiplayerWaitingForPublicMatchmakingSessionResponse
                        || isInMatchMakingLobby;

            // A lobby with no session yet falls into Base; a lobby with a session goes on to the
            // matchmaking checks.
            if (gameStateType == GameStateType.NoGameState
                || gameStateType == GameStateType.PlayerTutorialSlotMatch
                || gameStateType == GameStateType.PlayerTutorialCascadeMatch
                || gameStateType == GameStateType.WaitForSessionServerToCreateSessionToJoin
                || gameStateType == GameStateType.WaitForOtherHostMigrationClient
                || gameStateType == GameStateType.WaitForOtherHostMigrationHost
                || gameStateType == GameStateType.NewHostStartingNewSession
                || gameStateType == GameStateType.WaitForOtherHostMigrationContestedHost
                || gameStateType == GameStateType.WaitForSessionServerToCreateSessionToHost
                || gameStateType == GameStateType.PlayerTutorialCascadeMatchWaitingToDrop
                || gameStateType == GameStateType.TransitioningToOffline
                || gameStateType == GameStateType.TransitioningToOnline
                || gameStateType == GameStateType.WaitingForRemotePlayer
                || gameStateType == GameStateType.WaitingForRemotePlayerSettings
                || gameStateType == GameStateType.JoinScreenOnlyOnePlayerLeft
                || gameStateType == GameStateType.Sending
                || gameStateType == GameStateType.RankUp
                || gameStateType == GameStateType.WorldRewardScreen
                || (isInMatchMakingLobby && sessionState == SessionState.None))
            {
                this.SetIfValueless(ref presenceType, PresenceType.Base);
            }
            else if (gameStateType == GameStateType.InPostReplayScreen)
            {
                this.SetIfValueless(ref presenceType, PresenceType.PostReplayScreen);
            }
            else if (gameStateType == GameStateType.InPauseGameMenu
                     || gameStateType == GameStateType.InPauseReplayMenu
                     || gameStateType == GameStateType.InPauseReplayExitConfirmMenu)
            {
                this.SetIfValueless(ref presenceType, PresenceType.PauseGame);
            }
            else if (gameStateType == GameStateType.PlayerInGame 
                    || (isInMatchMakingScreen && sessionState == SessionState.SessionStart))
            {
                if (modeType == ModeType.Header_Multiplayer)
                {
                    this.SetIfValueless(ref presenceType, PresenceType.EnteringMultiplayer);
                }
                else if (modeType.IsStoryMode())
                {
                    this.SetIfValueless(ref presenceType, PresenceType.EnteringWorld);
                }
                else if (modeType.IsArcade())
                {
                    this.SetIfValueless(ref presenceType, PresenceType.EnteringArcadeGame);
                }
                else if (sessionPrivacy == SessionPrivacy.Private)
                {
                    this.SetIfValueless(ref presenceType, PresenceType.EnteringPrivateMultiplayer);
                }
            }

            // Second chain: tutorial steps, and matchmaking screens whose session has not started,
            // count as playing.
            if (gameStateType == GameStateType.PlayerTutorialDropBlock
                    || gameStateType == GameStateType.PlayerTutorialMatch
                    || gameStateType == GameStateType.PlayerTutorialScore
                    || gameStateType == GameStateType.PlayerTutorialClickBlock
                    || gameStateType == GameStateType.PlayerTutorialChoosingLocationForNextBlock
                    || gameStateType == GameStateType.PlayerTutorialClickedNextBlock
                    || gameStateType == GameStateType.PlayerTutorialBombCascadeMatch
                    || gameStateType == GameStateType.PlayerTutorialScoreFlying
                    || gameStateType == GameStateType.PlayerTutorialBombCascadeMatchDetonatingBomb
                    || (isInMatchMakingScreen && sessionState != SessionState.SessionStart))
            {
                if (modeType == ModeType.Header_Multiplayer)
                {
                    this.SetIfValueless(ref presenceType, PresenceType.InCreatingMultiplayer);
                }
                else if (modeType.IsStoryMode())
                {
                    this.SetIfValueless(ref presenceType, PresenceType.PlayingWorld);
                }
                else if (modeType.IsArcade())
                {
                    this.SetIfValueless(ref presenceType, PresenceType.PlayingArcadeGame);
                }
                else
                {
                    // Remaining modes are split by privacy; any value other than Private or Public
                    // gives the in-progress type.
                    switch (sessionPrivacy)
                    {
                        case SessionPrivacy.Private:
                            {
                                this.SetIfValueless(ref presenceType, PresenceType.InPrivateMultiplayer);
                                break;
                            }
                        case SessionPrivacy.Public:
                            {
                                this.SetIfValueless(ref presenceType, PresenceType.InCustomMatchMultiplayer);
                                break;
                            }
                        default:
                            {
                                this.SetIfValueless(ref presenceType, PresenceType.InProgressMultiplayer);
                                break;
                            }
                    }
                }
            }
            else if (gameStateType == GameStateType.PlayerGameOverOneMoreMove
                || (ModeTypeExtensions.IsMultiplayer(modeType) 
                && sessionPrivacy != SessionPrivacy.Private)
                    || (isInMatchMakingScreen && sessionState == SessionState.SessionStart))
            {
                if (modeType == ModeType.Header_Multiplayer)
                {
                    this.SetIfValueless(ref presenceType, PresenceType.EnteringMatchMakingMultiplayer);
                }
                else if (modeType.IsStoryMode())
                {
                    this.SetIfValueless(ref presenceType, PresenceType.EnteringMatchMakingWorld);
                }
                else if (modeType.IsArcade())
                {
                    this.SetIfValueless(ref presenceType, PresenceType.EnteringMatchMakingArcadeGame);
                }
                else
                {
                    switch (sessionPrivacy)
                    {
                        case SessionPrivacy.Private:
                            {
                                this.SetIfValueless(ref presenceType, PresenceType.EnteringMatchMakingPrivateMultiplayer);
                                break;
                            }
                        case SessionPrivacy.Public:
                            {
                                this.SetIfValueless(ref presenceType, PresenceType.EnteringMatchMakingCustomMatchMultiplayer);
                                break;
                            }
                        default:
                            {
                                this.SetIfValueless(ref presenceType, PresenceType.EnteringMatchMakingInProgressMultiplayer);
                                break;
                            }
                    }
                }
            }
            else
            {
                // Fallback for anything not matched above, so that a type is always set.
                this.SetIfValueless(ref presenceType, PresenceType.HardCodedUnknown);
            }
        }

        /// <summary>
        /// The base strategy produces no text; a derived strategy can override this to fill
        /// localizedString. The out parameter still has to be assigned.
        /// </summary>
        protected virtual void LocalizePresenceType(
            ModeType modeType, 
            int currentScore,
            SessionState sessionState,
            GameStateType gameStateType,
            int levelId,
            int starRating,
            SessionPrivacy sessionPrivacy,
            int numberOfOpenSlots,
            ref PresenceType? presenceType, 
            out string localizedString)
        {
            localizedString = string.Empty;
        }

        /// <summary>
        /// NoType and Story3 both map to the story name. Any mode not listed throws
        /// NotImplementedException, so a mode that can reach this method needs a case here.
        /// </summary>
        protected string GetLocalizedGameModeName(ModeType modeType)
        {
            switch (modeType)
            {
                case ModeType.NoType:
                case ModeType.Story3:
                    {
                        return Resources.Strings.Localize(StringId.Mode_Story);
                    }

                case ModeType.Arcade1:
                    {
                        return Resources.Strings.Localize(StringId.Mode_Puzzle);
                    }

                case ModeType.ArcadeScore1:
                    {
                        return Resources.Strings.Localize(StringId.Options_ScoreFreePlay);
                    }

                case ModeType.Header_Singleplayer:
                    {
                        return Resources.Strings.Localize(StringId.GameTitle_Singleplayer);
                    }

                case ModeType.Header_Puzzle:
                    {
                        return Resources.Strings.Localize(StringId.Options_ArcadeFreePlay);
                    }

                case ModeType.Multiplayer_Score:
                    {
                        return Resources.Strings.Localize(StringId.GameTitle_Multiplayer);
                    }

                default:
                    {
                        throw new NotImplementedException("ModeType " + modeType + " not implemented in UnityPresenceFactory.GetLocalizedGameModeName");
                    }
            }
        }

        /// <summary>
        /// Assigns only when empty, which gives earlier rules and caller-supplied types priority
        /// over later rules.
        /// </summary>
        protected void SetIfValueless(ref PresenceType? presenceType, PresenceType value)
        {
            if (!presenceType.HasValue)
            {
                presenceType = value;
            }
        }

        /// <summary>
        /// Passes the world and level numbers into the localized format. For example, levelId 205
        /// gives world 2, level 6.
        /// </summary>
        protected string GetWorldAndLevelIdentifier(int levelId)
        {
            return Resources.Strings.Localize(StringId.LevelProgress_WorldAndLevelIdentifier, this.GetWorldNumber(levelId), this.GetLevelNumber(levelId));
        }

        /// <summary>
        /// Worlds are blocks of 100 level ids: ids 0–99 are world 0 and ids 100–199 are world 1.
        /// </summary>
        protected int GetWorldNumber(int levelId)
        {
            return levelId / 100;
        }

        /// <summary>
        /// Turns the zero-based position within the world into a one-based number: 100 gives level
        /// 1, and 199 gives level 100.
        /// </summary>
        protected int GetLevelNumber(int levelId)
        {
            return (levelId % 100) + 1;
        }
    }
}

/*
 * Lobby slot that lists a player's challenges and scrolls through them with menu input. The
 * constructor takes a one-time snapshot of the active challenges. The scroll range covers those
 * plus the completed count, which is read from the challenge maker on each use. OnInput moves
 * Offset, plays a sound when it changes and recomputes both arrow flags to match the new position.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Bellalin.Common.Models.Challenges;
using Bellalin.Common.Models.Input;
using Bellalin.Common.Models.Players;
using Bellalin.Common.Models.Players.Profiles;
using Bellalin.Common.Models.Resources;
using Bellalin.Common.Models.Settings;
using Bellalin.Common.Models.Sounds;

namespace Bellalin.Common.Models.Lobby
{
	public sealed class ChallengesSlot : LobbySlotBase
	{
		private const int PAGESIZE = 6;
		/// <summary>
		/// Offset may range from 0 up to the total minus this value; with 10 challenges the largest
		/// Offset is 6, and with fewer than 4 no downward move is allowed.
		/// </summary>
		private const int OFFSETFROMTOTAL = 4;

		private ISoundPlayer soundPlayer;
		public ChallengesSlot(IController controller, IPlayerProfile player, IChallengeMaker challenges, ISettings settings, int slot, ISoundPlayer soundPlayer)
			: base(LobbySlotType.Challenges, StringId.ActiveQuests, player, controller, challenges, settings, slot)
		{
			this.soundPlayer = soundPlayer;
			// Keeps only entries that are set, have a real id and are not yet completed, so the
			// snapshot holds no gaps.
			List<Challenge> best = new List<Challenge>();
			for (int i = 0; i < ChallengeMaker.ActiveChallenges.Length; i++)
			{
				if (ChallengeMaker.ActiveChallenges[i] != null
					&& ChallengeMaker.ActiveChallenges[i].Id != ChallengeAndMedalId.Null
					&& !ChallengeMaker.ActiveChallenges[i].HasBeenCompleted)
				{
					best.Add(ChallengeMaker.ActiveChallenges[i]);
				}
			}

			this.ActiveChallenges = best.ToArray();

			int total = this.ActiveChallenges.Length + this.NumberOfCompletedChallenges;
			this.ShowDownArrow = this.Offset < total - OFFSETFROMTOTAL;
			this.ShowUpArrow = this.Offset > 0;
		}

		public Challenge[] ActiveChallenges { get; private set; }
		public IEnumerable<Challenge> CompletedChallenges
		{
			get { return this.ChallengeMaker.CompletedChallenges; }
		}
		public int NumberOfCompletedChallenges
		{
			get { return this.ChallengeMaker.NumberOfCompletedChallenges; }
		}

		/// <summary>
		/// Starts at 0, so right after construction the up arrow is hidden.
		/// </summary>
		public int Offset { get; private set; }

		/// <summary>
		/// Returns true only when Offset actually changed; a move past either end, or any other
		/// action, returns false, though the arrow flags are still refreshed.
		/// </summary>
		public override bool OnInput(ActionType input)
		{
			bool movedVertically = false;

			int total = this.ActiveChallenges.Length + this.NumberOfCompletedChallenges;
			if (input.Matches(ActionType.MenuUp))
			{
				if (this.Offset > 0)
				{
					this.Offset -= 1;
					movedVertically = true;
					this.soundPlayer.Play(SoundEffect.MenuUp);
				}
			}
			else if (input.Matches(ActionType.MenuDown))
			{
				if (this.Offset < total - OFFSETFROMTOTAL)
				{
					this.Offset += 1;
					movedVertically = true;
					this.soundPlayer.Play(SoundEffect.MenuUp);
				}
			}
			else if (input.Matches(ActionType.PageHome))
			{
				if (this.Offset != 0)
				{
					this.Offset = 0;
					movedVertically = true;
					this.soundPlayer.Play(SoundEffect.MenuUp);
				}
			}
			else if (input.Matches(ActionType.PageEnd))
			{
				if (this.Offset < total - OFFSETFROMTOTAL)
				{
					this.Offset = total - OFFSETFROMTOTAL;
					movedVertically = true;
					this.soundPlayer.Play(SoundEffect.MenuUp);
				}
			}
			else if (input.Matches(ActionType.PageUp))
			{
				if (this.Offset > 0)
				{
					// Steps back a page and clamps at 0; from Offset 4 this gives -2, then 0.
					this.Offset -= PAGESIZE;
					this.Offset = Math.Max(this.Offset, 0);
					movedVertically = true;
					this.soundPlayer.Play(SoundEffect.MenuUp);
				}
			}
			else if (input.Matches(ActionType.PageDown))
			{
				if (this.Offset < total - OFFSETFROMTOTAL)
				{
					this.Offset += PAGESIZE;
					// Clamps to the last valid position; with a total of 10 and Offset 3 the step
					// gives 9, then 6.
					this.Offset = Math.Min(total - OFFSETFROMTOTAL, Offset);
					movedVertically = true;
					this.soundPlayer.Play(SoundEffect.MenuUp);
				}
			}

			this.ShowDownArrow = this.Offset < total - OFFSETFROMTOTAL;
			this.ShowUpArrow = this.Offset > 0;

			return movedVertically;
		}
	}
}

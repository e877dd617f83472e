/*
 * Shows a player's setup panel for a simulation: a text list of the chosen lobby stats and a
 * centered message about whether the player can play. StatLabels says how each stat type is
 * titled, converted and formatted, and AnimateIn runs DataContext.LobbyStats through it into the
 * "Label" child's text. OnInitialize records the player's state and builds the status message
 * once. Update then rebuilds that message on any frame where the state differs from the one
 * recorded. Two coroutines give delayed, staggered reveal effects for text and objects.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

using Bellalin.Common.Models.Lobby;
using Bellalin.Common.Models.Players;
using Bellalin.Common.Models.Resources;
using Bellalin.Common.Models.Stats;
using Bellalin.Common.Models.Utilities;
using Bellalin.Unity.Assets.Resources;


using Tuple = Bellalin.Common.Models.Utilities.Tuple<System.Func<bool, Bellalin.Common.Models.Resources.StringId>, Bellalin.Common.Models.Resources.StringId, System.Func<int, float>, System.Func<Bellalin.Common.Models.Stats.IStatTracker, bool>>;

namespace Bellalin.Unity.Assets.Simulations
{
	public class ConfigureStatsView : ViewBase<SimulationToConfigure>
	{
		/// <summary>
		/// Each entry holds four parts. One picks the title from a multiplayer flag. Two is the
		/// format string. Three turns the raw integer stat into a display number. Four reports,
		/// from the tracker, that the stat has no value yet. For example, MatchTimeElapsed is
		/// stored in tenths of a second, so a raw 754 becomes 75.4.
		/// </summary>
		public static readonly Dictionary<StatType, Tuple> StatLabels = new Dictionary<StatType, Tuple>(StatTypeComparer.Instance)
		{
			{ StatType.MatchScore, new Tuple(b => StringId.Blank, StringId.SpeedrunScore, v => v, t => false) },
			{ StatType.ChainCount, new Tuple(b => StringId.Blank, StringId.SpeedrunScore, v => v, t => false) },
			{ StatType.NumGemsCollected, new Tuple(b => StringId.BlankMysterious, StringId.SpeedrunScore, v => v, t => false) },
			{ StatType.TotalNearDeathSaves, new Tuple(b => StringId.BlankMysterious, StringId.SpeedrunScore, v => v, t => false) },
			{ StatType.TotalBonusBlocksCleared, new Tuple(b => StringId.BlankMysterious, StringId.SpeedrunScore, v => v, t => false) },
			{ StatType.BestDecel, new Tuple(b => StringId.BlankMysterious, StringId.SpeedrunScore, v => v, t => false) },
			{ StatType.BestLightningChain, new Tuple(b => StringId.BlankMysterious, StringId.SpeedrunScore, v => v, t => false) },
			{ StatType.MatchTimeElapsed, new Tuple(b => b ? StringId.StatMatchTimeElapsed : StringId.StatBestMatchTime, StringId.Seconds, v => v < int.MaxValue ? v / 10f : 0f, t => t.Get(StatType.MatchTimeElapsed) == int.MaxValue) },
			{ StatType.LowestStackHeight, new Tuple(b => StringId.StatLowestStackHeight, StringId.StatLowestStackHeightTimed, t => t / 100f, t => t.Get(StatType.MatchCount) == 0) },
			{ StatType.ClearedBlockCount, new Tuple(b => StringId.StatBestClears, StringId.SpeedrunScore, v => v, t => false) },
			{ StatType.BestChainBonus, new Tuple(b => StringId.StatBestChainBonus, StringId.SpeedrunScore, v => v, t => false) },
			{ StatType.BestBigBlock, new Tuple(b => StringId.Blank, StringId.SpeedrunScore, v => v, t => false) },
			{ StatType.GarbageBlasted, new Tuple(b => StringId.StatGarbageBlasted, StringId.SpeedrunScore, v => v, t => false) },
			{ StatType.NumStoneAffixesMatched, new Tuple(b => StringId.Blank, StringId.SpeedrunScore, v => v, t => false) },
			{ StatType.GarbageAveragedCount, new Tuple(b => StringId.Blank, StringId.SpeedrunScore, v => v, t => false) },
			{ StatType.TimeInDanger, new Tuple(b => StringId.StatTimeInDanger, StringId.Seconds, v => v / 10f, t => false) },
			{ StatType.NumStoneAffixesTransformed, new Tuple(b => StringId.Blank, StringId.SpeedrunScore, v => v, t => false) },
			{ StatType.NumGarbageBlocksTransformedIntoGems, new Tuple(b => StringId.StatNumGarbageBlocksTransformedIntoGemsTitle, StringId.SpeedrunScore, v => v, t => false) },
			{ StatType.NumFragileBlocksCleared, new Tuple(b => StringId.StatNumFragileBlocksClearedTitle, StringId.SpeedrunScore, v => v, t => false) },
			{ StatType.BlocksClearedCenter, new Tuple(b => StringId.StatBlocksClearedCenter, StringId.StatBlocksClearedCenterFormat, t => t / 1000f, t => t.Get(StatType.BlocksClearedCenter) == 0) },
			{ StatType.TotalObstacleWeight, new Tuple(i => StringId.StatTotalObstacleWeight, StringId.StatTotalObstacleWeightFormat, i => 1 + i, t => false) },
		};
		public GameObject OptionsPrefab;

		/// <summary>
		/// Holds the status text object, which RebuildString creates on first use for a human
		/// player.
		/// </summary>
		private bool canJoin;
		private TMPro.TextMeshPro options;
		/// <summary>
		/// The player state last seen, so that Update rebuilds the message only when it changes.
		/// </summary>
		private PlayerState previousPlayerState;

		public void AnimateIn()
		{
			if (DataContext == null)
				return;

			var label = transform.FindChild("Label").GetComponent<TMPro.TextMeshPro>();
			var builder = new StringBuilder();
			var mainStats = DataContext.Player.Stats;
			var isMultiplayer = !DataContext.IsSinglePlayer;

			foreach (var statType in DataContext.LobbyStats)
			{
				// The indexer throws KeyNotFoundException for a lobby stat type with no entry
				// here.
				var statDescriptor = StatLabels[statType];
				var result = statDescriptor.Three(mainStats.Get(statType));
				var stat = string.Empty;
				Func<float, string> converter = null;

				// MatchTimeElapsed counts as unset while its raw value is int.MaxValue, so it
				// prints the localized Unset text instead of 0.
				if (statDescriptor.Four(mainStats))
				{
					stat = Strings.Localize(StringId.Unset);
				}
				else
				{
					// Stats whose format is Seconds go through TimeToString, so 754 tenths, or
					// 75.4 s, is shown as 1 minute and 15.4 seconds. All other stats pass the
					// converted value into their own format string.
					converter = statDescriptor.Two != StringId.Seconds
						? (Func<float, string>)(f => Strings.Localize(statDescriptor.Two, f))
						: TimeToString;
					stat = converter(result);
				}

				builder.AppendFormat("{0}: {1}\n", Strings.Localize(statDescriptor.One(isMultiplayer)), stat);
			}

			label.text = builder.ToString();
		}

		public void Update()
		{
			// Polled every frame. The status message is rebuilt only on a change of state, not
			// every frame.
			if (previousPlayerState != DataContext.Player.PlayerState)
			{
				previousPlayerState = DataContext.Player.PlayerState;
				RebuildString();
			}
		}

		protected override void OnInitialize()
		{
			// Records the starting state before the first build, so the next Update does not
			// rebuild the same text again.
			previousPlayerState = DataContext.Player.PlayerState;
			RebuildString();
		}

		/// <summary>
		/// Hides the text, waits order × 0.5 seconds, then spins through numbers for 0.3 seconds
		/// before showing the real value. It ends with a slide-in from the right and a fade-in.
		/// </summary>
		private IEnumerator AnimateText(TMPro.TextMeshPro subject, int order, float value, Func<float, string> valueToString)
		{
			subject.gameObject.SetActive(false);

			var delay = order * 0.5f;

			for (var f = 0f; f < delay; f += Time.deltaTime)
				yield return null;

			subject.gameObject.SetActive(true);

			// A value of zero or below spins between 0 and 9. Otherwise it spins up to the value
			// itself, at 47 per second below 10 and 497 per second at 10 or above.
			var denom = value > 0 ? value : 9;
			var currentValue = value;
			var velocity = 0f;

			if (denom < 0)
				velocity = 0.0047f;
			else if (denom < 10)
				velocity = 47f;
			else
				velocity = 497;

			for (var timeRemaining = 0.3f; timeRemaining > 0; timeRemaining -= Time.deltaTime)
			{
				currentValue += velocity * Time.deltaTime;

				// Wrapping with the modulo keeps the spinning number no larger than the target, so
				// 5.3 with a target of 5 becomes 0.3.
				if (currentValue > denom)
				{
					currentValue %= denom;
				}

				subject.text = valueToString(currentValue);
				yield return null;
			}

			// Sets the exact final value, since the spin rarely stops on it.
			subject.text = valueToString(value);

			var originalPosition = subject.transform.localPosition;
			var delta = new UnityEngine.Vector3(0.125f, 0, 0);
			var originalColor = subject.color;
			var color = originalColor;
			color.a = 0;
			// Starts 0.125 units to the right and fully transparent. The loop then moves it back
			// and raises alpha over about 1/6 second.
			subject.transform.localPosition = originalPosition + delta;
			subject.color = color;

			for (var f = 0f; f < 1f; f += Time.deltaTime * 6f)
			{
				delta.x = 0.125f * (1f - f);
				subject.transform.localPosition = originalPosition + delta;
				color.a = f;
				subject.color = color;
				yield return null;
			}

			// Restores the exact position and color, because the loop ends a frame short of f = 1.
			subject.transform.localPosition = originalPosition;
			subject.color = originalColor;
		}

		/// <summary>
		/// Waits order × 0.4 seconds, then fades the object from transparent to opaque over 0.25
		/// seconds. It sets opacity to exactly 1 at the end.
		/// </summary>
		private IEnumerator FadeIn(GameObjectPlus subject, int order)
		{
			subject.GameObject.SetActive(false);

			var delay = order * 0.4f;

			for (var f = 0f; f < delay; f += Time.deltaTime)
				yield return null;

			subject.SetOpacity(0);
			subject.GameObject.SetActive(true);

			for (var f = 0f; f < 0.25f; f += Time.deltaTime)
			{
				subject.SetOpacity(f * 4);
				yield return null;
			}

			subject.SetOpacity(1);
		}

		private string TimeToString(float time)
		{
			// For example, 3725.5 seconds gives sec 5.5 and min 62. Integer division then gives hr
			// 1, so it prints 1 hour, 2 minutes and 5.5 seconds.
			var sec = time % 60;
			var min = (int)(time / 60);
			var hr = min / 60;

			if (hr > 0)
				return Strings.Localize(StringId.HoursMinutesSeconds, (int)Mathf.Floor(hr), (int)Mathf.Floor(min % 60), sec);
			if (min > 0)
				return Strings.Localize(StringId.MinutesSeconds, (int)Mathf.Floor(min), sec);

			return Strings.Localize(StringId.Seconds, sec);
		}

		private void RebuildString()
		{
			// Only human players get a status message. For other players, any text object already
			// created is blanked rather than destroyed.
			if (DataContext.Player.IsHuman)
			{
				var formatBuilder = new StringBuilder();
				// Story mode is checked first, then single player. Only in multiplayer does Active
				// versus any other state decide between the can-play and cannot-play text.
				var messageId = DataContext.IsStoryMode
					? StringId.StoryConfigureUnablePlay
					: DataContext.IsSinglePlayer
						? StringId.FtueConfigureUnablePlay
						: DataContext.Player.PlayerState == PlayerState.Active
							? StringId.SetupCanPlay
							: StringId.SetupCannotPlay;
				formatBuilder.AppendFormat("<align=center>{0}</align>", Strings.Localize(messageId, DataContext.Player.LocalController.PlatformInputType, DataContext.Settings.GameServiceSettings.PlatformServicesType));

				// Created once from OptionsPrefab and made a child of this view at a fixed local
				// offset. Later rebuilds reuse it.
				if (options == null)
				{
					var theObj = Instantiate<GameObject>(OptionsPrefab);
					theObj.transform.SetParent(transform);
					theObj.transform.localPosition = new UnityEngine.Vector3(-1.8f, -1.05f, -4.0f);
					options = theObj.GetComponent<TMPro.TextMeshPro>();
				}

				options.text = formatBuilder.ToString();
			}
			else if (options != null)
			{
				options.text = string.Empty;
			}
		}
	}
}

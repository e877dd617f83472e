using System.Collections.Generic;

using Bellalin.Common.Models.Players;

namespace Bellalin.Common.Models.DancingAvatars
{
	/// <summary>
	/// An avatar dancing on screen (lobby, unlock screens). It appears after Delay seconds, plays
	/// its queued dance motions in order and then its default one, until ShouldHide is set.
	/// </summary>
	public class DancingAvatar
	{
		private readonly Queue<DanceMotion> danceMotions = new Queue<DanceMotion>();
		private float timeLeftInMotion;

		public DancingAvatar()
		{
			Slot = -1;
			DefaultDanceMotion = DanceMotionType.RobotStandard;
			CurrentDanceMotion = DefaultDanceMotion;
		}

		/// <summary>
		/// The player this avatar stands for, if any.
		/// </summary>
		public IPlayer Player { get; set; }

		public bool IsEnabled { get; set; }
		public int CharacterIndex { get; set; }
		public bool CanChangeAvatar { get; set; }
		public bool BringAvatarToForeground { get; set; }

		/// <summary>
		/// The lobby slot it stands in; -1 while it has none.
		/// </summary>
		public int Slot { get; set; }

		/// <summary>
		/// Seconds left before the avatar appears.
		/// </summary>
		public float Delay { get; set; }

		public bool ShouldHide { get; set; }
		public EmotionType EmotionType { get; set; }
		public PedestalType? PedestalType { get; set; }

		public DanceMotionType DefaultDanceMotion { get; private set; }
		public DanceMotionType CurrentDanceMotion { get; private set; }

		/// <summary>
		/// Seconds over which the view blends into the current motion.
		/// </summary>
		public float TransitionTime { get; private set; }

		public bool IsVisible
		{
			get { return IsEnabled && !ShouldHide && Delay <= 0f; }
		}

		/// <summary>
		/// An avatar for a lobby player, in its slot with its character. A first appearance marches
		/// in before dancing.
		/// </summary>
		public static DancingAvatar Create(IPlayer player, bool isFirstRun)
		{
			var avatar = new DancingAvatar
			{
				Player = player,
				IsEnabled = true,
				CharacterIndex = player.CharacterIndex,
				Slot = player.Slot,
				CanChangeAvatar = true
			};
			if (isFirstRun)
			{
				avatar.AddDanceMotionToQueue(DanceMotionType.MarchStandard, 1.0f, 0.1f);
			}
			return avatar;
		}

		public void AddDanceMotionToQueue(DanceMotionType danceMotionType, float duration, float transitionTime)
		{
			danceMotions.Enqueue(new DanceMotion(danceMotionType, duration, transitionTime));
		}

		/// <summary>
		/// The motion danced once the queue is empty.
		/// </summary>
		public void SetDefaultDanceMotion(DanceMotionType danceMotionType, float transitionTime)
		{
			DefaultDanceMotion = danceMotionType;
			if (danceMotions.Count == 0 && timeLeftInMotion <= 0f)
			{
				CurrentDanceMotion = danceMotionType;
				TransitionTime = transitionTime;
			}
		}

		public void OnVictory(bool isRobot)
		{
			EmotionType = EmotionType.Happy;
		}

		public void OnReady()
		{
			EmotionType = EmotionType.Happy;
		}

		public void OnUnready()
		{
			EmotionType = EmotionType.Neutral;
		}

		public void Update(float elapsedTime)
		{
			if (!IsEnabled || ShouldHide)
			{
				return;
			}
			if (Delay > 0f)
			{
				Delay -= elapsedTime;
				return;
			}
			timeLeftInMotion -= elapsedTime;
			if (timeLeftInMotion <= 0f)
			{
				if (danceMotions.Count > 0)
				{
					DanceMotion next = danceMotions.Dequeue();
					CurrentDanceMotion = next.Type;
					TransitionTime = next.TransitionTime;
					timeLeftInMotion = next.Duration;
				}
				else if (CurrentDanceMotion != DefaultDanceMotion)
				{
					CurrentDanceMotion = DefaultDanceMotion;
				}
			}
		}

		private struct DanceMotion
		{
			public readonly DanceMotionType Type;
			public readonly float Duration;
			public readonly float TransitionTime;

			public DanceMotion(DanceMotionType type, float duration, float transitionTime)
			{
				Type = type;
				Duration = duration;
				TransitionTime = transitionTime;
			}
		}
	}
}

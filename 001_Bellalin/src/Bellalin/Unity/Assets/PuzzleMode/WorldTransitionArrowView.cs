using Bellalin.Common.Models.Games.States;
using Bellalin.Unity.Assets.Resources;
using DG.Tweening;
using UnityEngine;

namespace Bellalin.Unity.Assets.PuzzleMode
{
	/// <summary>
	/// View for the two arrows updated when transitioning between worlds
	/// </summary>
	public class WorldTransitionArrowView : ViewBase<Overworld>
	{
		/// <summary>
		/// Both the constructor and OnInitialize do nothing, so this view adds no behaviour of its
		/// own.
		/// </summary>
		public WorldTransitionArrowView()
		{
		}

		protected override void OnInitialize()
		{
		}
	}
}

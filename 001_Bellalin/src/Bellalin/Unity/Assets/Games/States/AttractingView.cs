/*
 * Pulses the StartText opacity and starts the cutscene on a touch.
 */
using Bellalin.Common.Models.Games.States;
using Bellalin.Common.Models.Input;
using Bellalin.Unity.Assets.Input;
using TMPro;
using UnityEngine;

namespace Bellalin.Unity.Assets.Games.States {
	public class AttractingView : ViewBase<Attracting> {
		private GameObjectPlus startTextGameObject;
        private float startTime;

		protected override void OnInitialize() {
			this.startTextGameObject = new GameObjectPlus(this.transform.FindChild("StartText").gameObject);
            // Sets the starting opacity before the first frame.
            this.Update();
		}

		protected void Update() {
            this.startTime += Time.deltaTime;

			// The sine keeps opacity between 0.2 and 1.0, with a full pulse every 2π seconds.
			float opacity = Mathf.Sin(this.startTime) * 0.4f + 0.6f;
			this.startTextGameObject.SetOpacity(opacity);

			if (TouchController.Instance.PointsOfFirstContact.Count > 0) {
				this.DataContext.OnInput(NullController.Instance, ActionType.StartCutscene);
			}
		}
	}
}

using UnityEngine;

namespace Bellalin.Unity.Assets.Trials
{
	/// <summary>
	/// The sprites of the upsell screens, on the object made from the UpsellAtlas prefab (which is
	/// named "UpsellAtlases" once made).
	/// </summary>
	public class UpsellAtlases : MonoBehaviour
	{
		public Sprite DemoBuyButton;
		public Sprite DemoCancelButton;

		/// <summary>
		/// Gets the atlases of the object named UpsellAtlases, or null while there is none
		/// </summary>
		public static UpsellAtlases Instance
		{
			get
			{
				var gameObject = GameObject.Find(nameof(UpsellAtlases));
				return gameObject == null ? null : gameObject.GetComponent<UpsellAtlases>();
			}
		}
	}
}

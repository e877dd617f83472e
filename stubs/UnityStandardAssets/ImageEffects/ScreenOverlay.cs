// Stand-in for Unity's Standard Assets image effect ScreenOverlay (not on this machine): nothing
// is rendered; the intensity is a plain value that can be set and read back.
using UnityEngine;

namespace UnityStandardAssets.ImageEffects
{
	public class ScreenOverlay : MonoBehaviour
	{
		public float intensity = 1.0f;
	}
}

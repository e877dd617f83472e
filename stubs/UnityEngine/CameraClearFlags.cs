// Stand-in for UnityEngine (Unity is not on this machine): what a camera clears its view with.
namespace UnityEngine
{
	/// <summary>What a camera clears its view with.</summary>
	public enum CameraClearFlags
	{
		Skybox = 1,
		SolidColor = 2,
		Depth = 3,
		Nothing = 4
	}
}

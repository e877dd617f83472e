// Stand-in for UnityEngine (Unity is not on this machine): a sound filter; only its switch is kept.
namespace UnityEngine
{
	/// <summary>Muffles the sound of the sources on its object: only its switch is kept.</summary>
	public sealed class AudioLowPassFilter : Behaviour
	{
	}
}

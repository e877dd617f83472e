// Stand-in for UnityEngine (Unity is not on this machine): a sound asset; nothing is heard.
namespace UnityEngine
{
	/// <summary>A sound asset: its length in seconds only.</summary>
	public sealed class AudioClip : Object
	{
		AudioClip()
		{
		}

		public float length { get; internal set; }
	}
}

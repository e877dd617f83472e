// Stand-in for UnityEngine (Unity is not on this machine): whether a message sent by name must find a receiver.
namespace UnityEngine
{
	/// <summary>Whether a message sent by name must find a receiver.</summary>
	public enum SendMessageOptions
	{
		RequireReceiver = 0,
		DontRequireReceiver = 1
	}
}

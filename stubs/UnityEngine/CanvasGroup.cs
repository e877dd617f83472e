// Stand-in for UnityEngine (Unity is not on this machine): fades a UI branch; alpha is a plain value.
namespace UnityEngine
{
	/// <summary>Fades a UI branch: alpha is a plain value.</summary>
	public sealed class CanvasGroup : Behaviour
	{
		public float alpha { get; set; } = 1f;

	}
}

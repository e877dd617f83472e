// Stand-in for TextMesh Pro (not on this machine): what happens to text that does not fit its box.
namespace TMPro
{
	public enum TextOverflowModes
	{
		Overflow = 0,
	}
}

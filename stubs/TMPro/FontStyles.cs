// Stand-in for TextMesh Pro (not on this machine): font style flags.
namespace TMPro
{
	public enum FontStyles
	{
		Normal = 0,
		Bold = 1,
	}
}

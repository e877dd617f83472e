// Stand-in for TextMesh Pro (not on this machine): where text sits in its box (horizontal | vertical flags).
namespace TMPro
{
	public enum TextAlignmentOptions
	{
		TopLeft = 257,
		Left = 513,
		Center = 514,
		Right = 516,
		Bottom = 1026,
		BottomRight = 1028,
	}
}

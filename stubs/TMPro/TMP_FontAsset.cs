// Stand-in for TextMesh Pro (not on this machine): a font. Nothing is drawn; it is a named asset.
namespace TMPro
{
	public class TMP_FontAsset : UnityEngine.Object
	{
	}
}

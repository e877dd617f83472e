// Stand-in for TextMesh Pro (not on this machine): a text component of a UI canvas.
namespace TMPro
{
	public class TextMeshProUGUI : TMP_Text
	{
	}
}

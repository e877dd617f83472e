// Stand-in for TextMesh Pro (not on this machine): a text component placed in the world.
namespace TMPro
{
	public class TextMeshPro : TMP_Text
	{
		/// <summary>World text: a font size of 10 is one unit.</summary>
		protected override float UnitsPerPoint
		{
			get { return 0.1f; }
		}
	}
}

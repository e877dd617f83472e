// Stand-in for TextMesh Pro (not on this machine): the layout of a text.
namespace TMPro
{
	public class TMP_TextInfo
	{
		internal TMP_TextInfo(int characterCount)
		{
			this.characterCount = characterCount;
		}

		/// <summary>Characters shown, rich-text tags not counted.</summary>
		public int characterCount;
	}
}

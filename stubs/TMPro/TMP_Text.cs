// Stand-in for TextMesh Pro (not on this machine): the base of the text components. Nothing is
// drawn; the text and the values set on it are kept, the character count follows the text (rich-text
// tags left out, a <sprite> counting as one character), and sizes are estimated from its length.
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{
	/// <summary>Not abstract here (unlike TextMesh Pro), so a blank one can stand for a scene's text field.</summary>
	public class TMP_Text : MaskableGraphic
	{
		string textValue = string.Empty;

		public virtual string text
		{
			get { return this.textValue; }
			set { this.textValue = value ?? string.Empty; }
		}

		/// <summary>The alpha of the text color.</summary>
		public float alpha
		{
			get { return this.color.a; }
			set
			{
				Color c = this.color;
				this.color = new Color(c.r, c.g, c.b, value);
			}
		}

		public TMP_FontAsset font { get; set; }

		public float fontSize { get; set; } = 36;

		public float fontSizeMin { get; set; } = 18;

		public float fontSizeMax { get; set; } = 72;

		public bool enableAutoSizing { get; set; }

		public FontStyles fontStyle { get; set; } = FontStyles.Normal;

		public TextAlignmentOptions alignment { get; set; } = TextAlignmentOptions.TopLeft;

		public bool enableWordWrapping { get; set; } = true;

		public TextOverflowModes OverflowMode { get; set; } = TextOverflowModes.Overflow;

		public float outlineWidth { get; set; }

		/// <summary>How many characters are shown (from the start); the rest is hidden.</summary>
		public int maxVisibleCharacters { get; set; } = 99999;

		/// <summary>The layout of the current text: its character count.</summary>
		public TMP_TextInfo textInfo
		{
			get { return new TMP_TextInfo(CountCharacters(this.text)); }
		}

		public float minWidth
		{
			get { return 0; }
		}

		/// <summary>-1: the text does not stretch into spare room.</summary>
		public float flexibleWidth
		{
			get { return -1; }
		}

		public float preferredWidth
		{
			get { return this.GetPreferredValues(this.text).x; }
		}

		/// <summary>The box of the text in the object's own space, centred on its origin.</summary>
		public Bounds bounds
		{
			get { return new Bounds(Vector3.zero, this.GetPreferredValues(this.text) * this.UnitsPerPoint); }
		}

		/// <summary>Size of one font point in the object's units (canvas pixels for UI text).</summary>
		protected virtual float UnitsPerPoint
		{
			get { return 1f; }
		}

		/// <summary>
		/// Nothing is drawn, so there is no mesh to rebuild: the text info and sizes are always worked out
		/// from the current text.
		/// </summary>
		public void ForceMeshUpdate()
		{
		}

		/// <summary>
		/// The size the text needs, estimated: each character half the font size wide, each line 1.2
		/// times the font size high.
		/// </summary>
		public Vector2 GetPreferredValues(string text)
		{
			string[] lines = (text ?? string.Empty).Split('\n');
			int longest = 0;
			foreach (string line in lines)
			{
				longest = Mathf.Max(longest, CountCharacters(line));
			}

			return new Vector2(longest * this.fontSize * 0.5f, lines.Length * this.fontSize * 1.2f);
		}

		/// <summary>Characters of the text as shown: rich-text tags count nothing, a sprite tag one.</summary>
		static int CountCharacters(string text)
		{
			int count = 0;
			for (int i = 0; i < text.Length; i++)
			{
				int close = text[i] == '<' ? text.IndexOf('>', i) : -1;
				if (close > i + 1 && (char.IsLetter(text[i + 1]) || text[i + 1] == '/' || text[i + 1] == '#'))
				{
					if (string.CompareOrdinal(text, i + 1, "sprite", 0, 6) == 0)
					{
						count++;
					}

					i = close;
					continue;
				}

				count++;
			}

			return count;
		}
	}
}

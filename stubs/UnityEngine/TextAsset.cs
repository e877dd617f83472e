// Stand-in for UnityEngine (Unity is not on this machine): a text or binary file from Resources.
using System.Text;

namespace UnityEngine
{
	/// <summary>The contents of a resource file.</summary>
	public class TextAsset : Object
	{
		readonly byte[] data;

		TextAsset() : this(new byte[0])
		{
		}

		internal TextAsset(byte[] data)
		{
			this.data = data;
		}

		public byte[] bytes
		{
			get { return this.data; }
		}

		public string text
		{
			get { return Encoding.UTF8.GetString(this.data); }
		}

		public override string ToString()
		{
			return this.text;
		}
	}
}

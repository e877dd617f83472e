// Stand-in for UnityEngine (Unity is not on this machine): web requests. There is no network here: a
// file:// URL or a plain path is read from disk; any other URL fails at once with error set.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace UnityEngine
{
	/// <summary>A request that is done when made: a local file's bytes, or an error.</summary>
	public class WWW : YieldInstruction
	{
		readonly byte[] data = new byte[0];

		public WWW(string url) : this(url, null, null)
		{
		}

		public WWW(string url, byte[] postData, Dictionary<string, string> headers)
		{
			this.url = url;
			string path = url.StartsWith("file://", StringComparison.OrdinalIgnoreCase) ? new Uri(url).LocalPath : url;
			if (url.Contains("://") && !url.StartsWith("file://", StringComparison.OrdinalIgnoreCase))
			{
				this.error = "Cannot connect to destination host";
			}
			else if (!File.Exists(path))
			{
				this.error = "Cannot open file " + path;
			}
			else
			{
				this.data = File.ReadAllBytes(path);
			}
		}

		public string url { get; private set; }

		/// <summary>Null on success, else what went wrong.</summary>
		public string error { get; private set; }

		public bool isDone
		{
			get { return true; }
		}

		public byte[] bytes
		{
			get { return this.data; }
		}

		public string text
		{
			get { return Encoding.UTF8.GetString(this.data); }
		}
	}
}

using System.IO;

using Bellalin.Common.Models.Reports;

namespace Bellalin.Common.Models.Persistence
{
	/// <summary>
	/// Keeps analytic events that could not be uploaded yet in a file on this machine, and says
	/// where they are uploaded to (Url; empty for nowhere).
	/// </summary>
	public class LocalAnalyticEventRepository
	{
		private readonly string filePath;

		public LocalAnalyticEventRepository(string directory, string url)
		{
			filePath = Path.Combine(directory, "AnalyticEvents.xml");
			Url = url;
		}

		public string Url { get; private set; }

		/// <summary>
		/// The stored events; none when nothing is stored or the file cannot be read.
		/// </summary>
		public AnalyticEvents LoadReports()
		{
			try
			{
				if (File.Exists(filePath))
				{
					return new BinaryXmlReader<AnalyticEvents>().Read(File.ReadAllBytes(filePath));
				}
			}
			catch (IOException)
			{
			}
			catch (System.Runtime.Serialization.SerializationException)
			{
			}
			return new AnalyticEvents();
		}

		public void SaveReports(AnalyticEvents events)
		{
			File.WriteAllBytes(filePath, ToBytes(events));
		}

		public void Clear()
		{
			if (File.Exists(filePath))
			{
				File.Delete(filePath);
			}
		}

		/// <summary>
		/// The events as the XML that is uploaded.
		/// </summary>
		public byte[] ToBytes(AnalyticEvents events)
		{
			return new BinaryXmlWriter<AnalyticEvents>().Write(events);
		}
	}
}

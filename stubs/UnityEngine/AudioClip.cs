// Stand-in for UnityEngine (Unity is not on this machine): a sound asset; nothing is heard.
namespace UnityEngine
{
	/// <summary>A sound asset: its length in seconds only.</summary>
	public sealed class AudioClip : Object
	{
		AudioClip()
		{
		}

		public float length { get; internal set; }

		public int samples { get; private set; }

		public int channels { get; private set; }

		public int frequency { get; private set; }

		float[] data;

		/// <summary>A clip of lengthSamples silent samples per channel, to be filled with SetData.</summary>
		public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
		{
			AudioClip clip = new AudioClip();
			clip.name = name;
			clip.samples = lengthSamples;
			clip.channels = channels;
			clip.frequency = frequency;
			clip.length = frequency > 0 ? (float)lengthSamples / frequency : 0f;
			clip.data = new float[lengthSamples * channels];
			return clip;
		}

		/// <summary>Copies samples (-1 to 1, channels interleaved) into the clip from offsetSamples on.</summary>
		public bool SetData(float[] data, int offsetSamples)
		{
			if (this.data == null)
			{
				return false;
			}
			int start = offsetSamples * this.channels;
			int count = System.Math.Min(data.Length, this.data.Length - start);
			if (count > 0)
			{
				System.Array.Copy(data, 0, this.data, start, count);
			}
			return true;
		}
	}
}

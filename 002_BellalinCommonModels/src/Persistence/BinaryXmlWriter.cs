using System.IO;
using System.Runtime.Serialization;

namespace Bellalin.Common.Models.Persistence
{
    /// <summary>
    /// Writes data as xml bytes using a <see cref="DataContractSerializer"/>. Keeping the serializer behind this type
    /// means the implementation can be swapped out easily.
    /// </summary>
    public sealed class BinaryXmlWriter<T>
    {
        /// <summary>
        /// Writes the given data as xml.
        /// </summary>
        /// <param name="data">The data to write as xml.</param>
        /// <returns>The encoded xml bytes.</returns>
        public byte[] Write(T data)
        {
            // A new serializer is built on each call, so the writer holds no state between writes.
            var serializer = new DataContractSerializer(typeof(T));
            byte[] bytes;
            using (var memoryStream = new MemoryStream())
            {
                serializer.WriteObject(memoryStream, data);
                // ToArray copies the buffer before the stream is disposed.
                bytes = memoryStream.ToArray();
            }

            return bytes;
        }
    }
}
